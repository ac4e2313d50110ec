// Job: dialogue, tutorial hints and speech text: hints typed out for registered objects and kept
// dismissed across room loads; a dialogue advanced by clicks; speech-bubble text revealed.
using System.Collections.Generic;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HintsDialogueTest : EngineTest
{
    TextMeshProUGUI hintText;
    Dictionary<string, GameObject> highlights;

    static T UI<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    // The room as its scene holds it: saving, the settings holder, music, and the hint canvas with
    // two objects that register hints.
    void BuildRoom()
    {
        Rooms.Camera3D();
        new GameObject("Serializer").AddComponent<Serializer>().TurnOffSerialiser = false;
        var settings = new GameObject("Settings").AddComponent<SettingsHolder>();
        settings.Id = "settings";
        settings.interactables = new List<InteractableBase>();
        Set(settings, "cameraNodes", new List<CameraNode>());
        new GameObject("Settings Menu").AddComponent<SettingBaseMenu>().enabled = false;
        var music = new GameObject("Music").AddComponent<MusicManager>();
        Set(music, "levelMusic", music.gameObject.AddComponent<AudioSource>());
        Set(music, "possibleMusic", new List<AudioClip> { Host.MakeAudioClip("theme", 60) });

        var canvas = new GameObject("Tutorial", typeof(Canvas), typeof(CanvasGroup));
        var tutorial = canvas.AddComponent<TutorialManager>();
        hintText = UI<TextMeshProUGUI>("Hint", canvas.transform);
        hintText.gameObject.AddComponent<Localize>();
        Set(tutorial, "screenText", hintText);
        Set(tutorial, "textBackground", UI<Image>("Hint Background", canvas.transform));
        Set(tutorial, "backgroundImage", UI<Image>("Background", canvas.transform));
        Set(tutorial, "tutorialText", UI<TextMeshProUGUI>("Title", canvas.transform));
        Set(tutorial, "TutorialCanvas", canvas.GetComponent<CanvasGroup>());

        highlights = new Dictionary<string, GameObject>();
        foreach (string id in new[] { "Drawer", "Chest" })
        {
            var target = Rooms.Box(id, Vector3.zero).AddComponent<TutorialObject>();
            Set(target, "identifier", id);
            Set(target, "text", (LocalizedString)"Tutorial/Focus");
            highlights[id] = new GameObject(id + " Highlight");
            Set(target, "highlight", highlights[id]);
        }
    }

    void BuildChapterLoader()
    {
        var canvas = new GameObject("Canvas", typeof(CanvasGroup));
        var loader = new GameObject("ChapterLoad").AddComponent<ChapterLoad>();
        Set(loader, "canvasGrp", canvas.GetComponent<CanvasGroup>());
        foreach (string label in new[] { "titleLbl", "subLbl", "continueLbl" })
            Set(loader, label, new GameObject(label, typeof(TextMeshProUGUI)).AddComponent<Localize>());
        Set(loader, "anim", canvas.AddComponent<Animator>());
        Set(loader, "loadIcon", new GameObject("LoadIcon").AddComponent<Image>());
    }

    // The game saves (as on a puzzle step) and the room is entered again from its save.
    void SaveAndReenter()
    {
        Serializer.instance.SaveAutoSaveData();
        ChapterLoadHelper.instance.levelToLoad = "Room";
        ChapterLoadHelper.instance.loadSaveData = true;
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("ChapterLoader");
        Assert.True(Host.RunUntil(() => !ChapterLoadHelper.instance.loadSaveData, 5f));
        Host.Run(0.5f);
    }

    // Asks for a hint as a puzzle does and waits; true when its text was typed out.
    bool HintShown(string id)
    {
        hintText.text = "";
        TutorialManager.instance.ActivateHint(id, 0.5f);
        Host.Run(3f);
        return hintText.text == "Look closer." && hintText.maxVisibleCharacters == 12;
    }

    [Fact]
    public void AHintTypesOutAndOnceDismissedStaysAwayInLaterVisits()
    {
        Host.SetBuildScenes("Intro", "Menu", "Room", "ChapterLoader");
        Host.OnSceneLoad("Room", BuildRoom);
        Host.OnSceneLoad("ChapterLoader", BuildChapterLoader);
        Host.Build(() => new GameObject("ChapterLoadHelper").AddComponent<ChapterLoadHelper>());
        UnityEngine.SceneManagement.SceneManager.LoadScene("Room");
        Host.Frame();

        Assert.False(HintShown("Wardrobe"));
        Assert.Equal("", hintText.text);

        TutorialManager.instance.ActivateHint("Drawer", 0.5f);
        Host.Run(1.2f);
        Assert.True(highlights["Drawer"].activeSelf);
        Assert.Equal("Look closer.", hintText.text);
        Assert.InRange(hintText.maxVisibleCharacters, 1, 11);
        Host.Run(2f);
        Assert.Equal(12, hintText.maxVisibleCharacters);
        TutorialManager.instance.DeactivateHint("Drawer");
        Assert.False(highlights["Drawer"].activeSelf);

        SaveAndReenter();
        Assert.False(HintShown("Drawer"));
        Assert.True(HintShown("Chest"));
        TutorialManager.instance.DeactivateHint("Chest");

        SaveAndReenter();
        Assert.False(HintShown("Chest"));
        Assert.False(HintShown("Drawer"));
    }
}
