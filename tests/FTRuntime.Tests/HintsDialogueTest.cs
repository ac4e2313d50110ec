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
    /// <summary>
    /// These fields point at the current room's hint text and highlights. BuildRoom reassigns them
    /// on every load, so after a re-entry they refer to the new objects.
    /// </summary>
    TextMeshProUGUI hintText;
    Dictionary<string, GameObject> highlights;

    /// <summary>
    /// Creates a named child that has a RectTransform and adds component T to it.
    /// worldPositionStays is false, so the child keeps its local layout under the parent.
    /// </summary>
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
        new GameObject("Settings Menu").AddComponent<SettingBaseMenu>().enabled = false; // not part of this job: kept off
        var music = new GameObject("Music").AddComponent<MusicManager>();
        Set(music, "levelMusic", music.gameObject.AddComponent<AudioSource>());
        // A single generated clip is the only entry in the music manager's list.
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
        // Only "Drawer" and "Chest" are registered. Each gets the same localized term and its own
        // inactive-by-default highlight object, which the hint is expected to switch on.
        foreach (string id in new[] { "Drawer", "Chest" })
        {
            var target = Rooms.Box(id, Vector3.zero).AddComponent<TutorialObject>();
            Set(target, "identifier", id);
            Set(target, "text", (LocalizedString)"Tutorial/Focus");
            highlights[id] = new GameObject(id + " Highlight");
            Set(target, "highlight", highlights[id]);
        }
    }

    // The game saves (as on a puzzle step) and the room is entered again from its save.
    void SaveAndReenter()
    {
        // Saving comes first, so the dismissed-hint state is in the auto save before ChapterLoader
        // is asked to load "Room" from it.
        Serializer.instance.SaveAutoSaveData();
        ChapterLoadHelper.instance.levelToLoad = "Room";
        ChapterLoadHelper.instance.loadSaveData = true;
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("ChapterLoader");
        // The load counts as done when loadSaveData is cleared. If that does not happen within 5
        // s, the assert fails the test; otherwise a further 0.5 s lets the room settle.
        Assert.True(Host.RunUntil(() => !ChapterLoadHelper.instance.loadSaveData, 5f));
        Host.Run(0.5f);
    }

    // Asks for a hint as a puzzle does and waits; true when its text was typed out.
    bool HintShown(string id)
    {
        // The text is cleared first, so a hint left over from an earlier call cannot pass the
        // check.
        hintText.text = "";
        TutorialManager.instance.ActivateHint(id, 0.5f);
        Host.Run(3f);
        // "Look closer." is 12 characters long, so the hint passes only when that text has been
        // set and fully typed out.
        return hintText.text == "Look closer." && hintText.maxVisibleCharacters == 12;
    }

    [Fact]
    public void AHintTypesOutAndOnceDismissedStaysAwayInLaterVisits()
    {
        // Registering "Room" with OnSceneLoad means BuildRoom runs on every load. That includes
        // each SaveAndReenter, so each visit gets fresh objects.
        Host.SetBuildScenes("Intro", "Menu", "Room", "ChapterLoader");
        Host.OnSceneLoad("Room", BuildRoom);
        Host.OnSceneLoad("ChapterLoader", () => Rooms.ChapterLoader());
        Host.Build(() => new GameObject("ChapterLoadHelper").AddComponent<ChapterLoadHelper>());
        UnityEngine.SceneManagement.SceneManager.LoadScene("Room");
        Host.Frame();

        // "Wardrobe" has no registered TutorialObject, so no text appears.
        Assert.False(HintShown("Wardrobe"));
        Assert.Equal("", hintText.text);

        TutorialManager.instance.ActivateHint("Drawer", 0.5f);
        Host.Run(1.2f);
        Assert.True(highlights["Drawer"].activeSelf);
        Assert.Equal("Look closer.", hintText.text);
        // After 1.2 s of a 0.5 s-delayed hint, the text is set but only partly revealed: between 1
        // and 11 of its 12 characters.
        Assert.InRange(hintText.maxVisibleCharacters, 1, 11);
        Host.Run(2f);
        Assert.Equal(12, hintText.maxVisibleCharacters);
        // Dismissing the hint hides its highlight at once, with no frame run in between.
        TutorialManager.instance.DeactivateHint("Drawer");
        Assert.False(highlights["Drawer"].activeSelf);

        SaveAndReenter();
        // After re-entering from the save, the dismissed Drawer hint no longer shows, but Chest,
        // never dismissed, still types out.
        Assert.False(HintShown("Drawer"));
        Assert.True(HintShown("Chest"));
        TutorialManager.instance.DeactivateHint("Chest");

        SaveAndReenter();
        // After the second save, both hints stay away.
        Assert.False(HintShown("Chest"));
        Assert.False(HintShown("Drawer"));
    }

    [Fact]
    public void ADialogueAdvancesALinePerClickAndSpeechTextRevealsInFull()
    {
        CorruptedSoulInteractable soul = null; DialogueManager dialogue = null; UISpaceText speech = null;
        RectTransform holder = null; Text message = null; TextMeshProUGUI talk = null;
        var lines = new[] { "Who is there?", "I have waited long.", "Free me." };
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
            var hud = new GameObject("HUD", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
            // The HUD is centred on the screen and sized to it, so screen-point clicks at
            // holder.position land on the dialogue box.
            hud.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            ((RectTransform)hud.transform).sizeDelta = new Vector2(Screen.width, Screen.height);

            // The dialogue box: a button over it proceeds the dialogue, as the scene wires it.
            dialogue = hud.AddComponent<DialogueManager>();
            holder = UI<Image>("Dialogue", hud.transform).rectTransform;
            holder.sizeDelta = new Vector2(700, 150);
            // The dialogue box's button calls ProceedMessage, so each click on the holder's centre
            // advances the dialogue by one line.
            holder.gameObject.AddComponent<Button>().onClick.AddListener(dialogue.ProceedMessage);
            var parent = UI<Image>("Message Box", holder);
            parent.rectTransform.sizeDelta = new Vector2(600, 100);
            message = UI<Text>("Message", parent.transform);
            message.rectTransform.sizeDelta = new Vector2(560, 80);
            Set(dialogue, "holderTransform", holder);
            Set(dialogue, "messageText", message);
            Set(dialogue, "expressionImage", UI<Image>("Face", holder));
            Set(dialogue, "textAvailabeImage", UI<Image>("More", holder));
            Set(dialogue, "lettersPerSecond", 40f);
            Set(dialogue, "waitAfterReveal", 0.2f);
            Set(dialogue, "textBoxAnimation", AnimationCurve.Linear(0, 0, 1, 1));

            var talkObject = ScriptableObject.CreateInstance<DialogueObject>();
            talkObject.Message = new List<ExpressionLinePair>();
            // Each line is added with only its text; no expression is set.
            foreach (string line in lines) talkObject.Message.Add(new ExpressionLinePair { Line = line });
            soul = Rooms.Box("Soul", Vector3.zero).AddComponent<CorruptedSoulInteractable>();
            Set(soul, "talk", talkObject);

            speech = hud.AddComponent<UISpaceText>();
            talk = UI<TextMeshProUGUI>("Speech", hud.transform);
            Set(speech, "talkText", talk);
            Set(speech, "background", UI<Image>("Bubble", hud.transform).rectTransform);
        });
        Host.Frame();

        // Clicking the soul starts the dialogue, and the first line is shown after 2.5 s.
        Rooms.Click(soul.transform.position);
        Host.Run(2.5f);
        Assert.Equal(lines[0], message.text);
        for (int i = 1; i < 3; i++)
        {
            Host.Click(holder.position.x, holder.position.y);
            Host.Run(2f);
            Assert.Equal(lines[i], message.text);
        }
        // With the last line on screen, there is no current dialogue left, and one more click
        // closes the box.
        Assert.Null(dialogue.GetCurrentDialogue());
        Host.Click(holder.position.x, holder.position.y);
        Host.Run(1f);
        Assert.False(holder.gameObject.activeSelf);

        speech.ShowText("The clock is wrong.");
        Host.Run(0.6f);
        // After 0.6 s, "The clock is wrong." (19 characters) is only partly revealed, 1 to 18
        // characters; after another second all 19 show.
        Assert.InRange(talk.maxVisibleCharacters, 1, 18);
        Host.Run(1f);
        Assert.Equal("The clock is wrong.", talk.text);
        Assert.Equal(19, talk.maxVisibleCharacters);
    }
}
