// Job: achievements and collectible scrolls (AchievementManager, SteamAchievementHandler,
// AchievementVisualiser, ScrollManager): an earned achievement is kept, sent to Steam and shown.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using Xunit;

public class AchievementsTest : EngineTest
{
    Canvas popup;
    GameObject bee;
    AchievementVisualiser visualiser;
    List<Button> level12D;
    List<Button> scrolls;
    GameObject[] clueHolders;

    /// <summary>
    /// A 4×4 sprite pivoted at its centre, used only to fill the sprite fields and lists
    /// ScrollManager is given.
    /// </summary>
    static Sprite NewSprite() { return Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.one * 0.5f); }

    /// <summary>
    /// Makes a row of 40×40 buttons on the canvas at height y, with x = 50, 100, 150… (for example,
    /// index 3 sits at x 200). Each ButtonImageBehaviour gets its own Image as its target through
    /// the private field "targetGraphic".
    /// </summary>
    static List<Button> Buttons(Transform canvas, int count, float y)
    {
        return Enumerable.Range(0, count).Select(i =>
        {
            var go = new GameObject("Button", typeof(RectTransform), typeof(Image), typeof(Button), typeof(ButtonImageBehaviour));
            go.transform.SetParent(canvas, false);
            ((RectTransform)go.transform).sizeDelta = new Vector2(40, 40);
            ((RectTransform)go.transform).anchoredPosition = new Vector2(50 + 50 * i, y);
            Set(go.GetComponent<ButtonImageBehaviour>(), "targetGraphic", go.GetComponent<Image>());
            return go.GetComponent<Button>();
        }).ToList();
    }

    void BuildRoom()
    {
        Rooms.Camera3D();
        new GameObject("EventSystem", typeof(EventSystem));
        // The serializer is switched on so that settings reach disk; the test's last assertion
        // reads them back from Settings.json.
        new GameObject("Serializer").AddComponent<Serializer>().TurnOffSerialiser = false;

        popup = new GameObject("AchievementPopup", typeof(RectTransform), typeof(Canvas), typeof(AudioSource)).GetComponent<Canvas>();
        // The popup canvas starts hidden, so the later checks of popup.enabled show that the
        // achievement opened it and that it closed again.
        popup.enabled = false;
        var manager = popup.gameObject.AddComponent<AchievementManager>();
        var badge = new GameObject("Badge", typeof(RectTransform), typeof(Image));
        new GameObject("Icon", typeof(RectTransform), typeof(Image)).transform.SetParent(badge.transform, false);
        Set(manager, "achievementImage", badge.GetComponent<Image>());
        Set(manager, "achievementSound", Rooms.Sound());

        var scrollManager = new GameObject("ScrollManager").AddComponent<ScrollManager>();
        clueHolders = new[] { new GameObject("Clue1"), new GameObject("Clue2"), new GameObject("Clue3") };
        for (int i = 0; i < 3; i++) Set(scrollManager, "popUp" + (i + 1) + "Holder", clueHolders[i]);
        Set(scrollManager, "allIcons", Enumerable.Range(0, 129).Select(_ => NewSprite()).ToList());
        Set(scrollManager, "lines", Enumerable.Range(0, 8).Select(_ => NewSprite()).ToList());
        Set(scrollManager, "blackCube", NewSprite());
        Set(scrollManager, "whiteCube", NewSprite());
        foreach (var (field, n) in new[] { ("type1Images", 9), ("type2Images", 2), ("type3Images", 2) })
            Set(scrollManager, field, Enumerable.Range(0, n).Select(_ => new GameObject("Image", typeof(RectTransform)).AddComponent<Image>()).ToList());

        var menu = new GameObject("Achievements", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
        visualiser = menu.AddComponent<AchievementVisualiser>();
        level12D = Buttons(menu.transform, 6, 400);
        // The loop counter is copied into a local first, because a lambda capturing i itself would
        // see its final value 6 in every listener rather than 0 to 5.
        for (int i = 0; i < 6; i++) { int index = i; level12D[i].onClick.AddListener(() => visualiser.ShowAchievementLabel(index)); }
        Set(visualiser, "achievementsLevel12D", level12D);
        Set(visualiser, "achievementsLevel13D", Buttons(menu.transform, 6, 350));
        Set(visualiser, "achievementsLevel22D", Buttons(menu.transform, 6, 300));
        Set(visualiser, "achievementsLevel23D", Buttons(menu.transform, 6, 250));
        Set(visualiser, "scrolls", scrolls = Buttons(menu.transform, 4, 200));
        Set(visualiser, "achievementLbl", new GameObject("Label", typeof(TextMeshProUGUI)).AddComponent<Localize>());
        // Makes 24 terms, Achievement1 to Achievement24, as many as the four rows of six buttons
        // set just above.
        Set(visualiser, "achievementsTerms", Enumerable.Range(1, 24).Select(i => (LocalizedString)("Achievement" + i)).ToList());

        // The butterfly room's lantern: the bee variant's insect, let out with a press.
        bee = Rooms.Box("Bee", Vector3.zero, 0.5f);
        bee.AddComponent<Animator>().enabled = false;
        Set(bee.AddComponent<ButtonInteractable>(), "myInteractAudio", Rooms.Sound());
        var lantern = new GameObject("Lantern").AddComponent<ButterflyLanternPuzzle>();
        lantern.interactables = new List<InteractableBase> { bee.GetComponent<ButtonInteractable>() };
        Set(lantern, "cameraNodes", new List<CameraNode>());
        foreach (string field in new[] { "butterfly", "beeSmall", "butterflySmall" }) Set(lantern, field, new GameObject(field));
        Set(lantern, "bee", bee);
        Set(lantern, "beeSound", Rooms.Sound());
    }

    [Fact]
    public void ALanternAchievementIsKeptSentToSteamAndHighlightedUntilSeen()
    {
        // Steam is marked initialized before the room is built, so it is already set when the bee
        // is clicked.
        SteamManager.Initialized = true;
        Host.Build(BuildRoom);
        Host.Run(0.1f);

        // Clicking the bee earns Level12DAch4. The expected highlights below have true only at
        // index 3, the fourth button of the level-1 2D row.
        Rooms.Click(bee.transform.position);
        Assert.Equal("true", Serializer.instance.GetSetting("Level12DAch4"));
        Assert.True(Steamworks.SteamUserStats.GetAchievement("Level12DAch4", out bool achieved) && achieved);
        Assert.Contains("Level12DAch4", Steamworks.SteamUserStats.Stored);
        Assert.True(popup.enabled);
        // Four more seconds of play are enough for the popup to hide itself again.
        Host.Run(4f);
        Assert.False(popup.enabled);

        // After the highlights are refreshed, only the earned achievement's button is
        // interactable, and its badge pulses until it is clicked.
        visualiser.UpdateHighlights();
        Assert.Equal(new[] { false, false, false, true, false, false }, level12D.Select(b => b.interactable));
        ButtonImageBehaviour badge = level12D[3].GetComponent<ButtonImageBehaviour>();
        Assert.True(badge.isHighlighting);
        Host.Run(1f);
        Vector3 at = level12D[3].transform.position;
        Host.Click(at.x, at.y);
        Assert.False(badge.isHighlighting);

        // A second press on the bee must not reopen the popup, since the achievement is already
        // held. One frame later, the earlier click on the badge has also been stored as
        // Level12DAch4Seen.
        Rooms.Click(bee.transform.position);
        Host.Frame();
        Assert.False(popup.enabled);
        Assert.Equal("true", Serializer.instance.GetSetting("Level12DAch4Seen"));

        // The first scroll enables the first scroll button. Showing scroll 1 activates exactly one
        // of the three clue holders, and the found flag is written to the settings file under the
        // test's dataFolder.
        AchievementManager.instance.Scroll1();
        Assert.True(scrolls[0].interactable);
        ScrollManager.instance.SetScroll(1);
        Assert.Single(clueHolders, h => h.activeSelf);
        Assert.Contains("\"scroll1Found\":\"true\"", System.IO.File.ReadAllText(dataFolder + "/Serialization/SaveFiles/Settings.json"));
    }
}
