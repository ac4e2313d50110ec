// Job: save and load progress and the settings file (Serializer): a drawer dragged open is autosaved
// after ten seconds, a puzzle taken two steps at once, and loading the room again through the chapter
// loader restores both; settings persist.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using Xunit;

/// <summary>
/// The room is the "Room" scene. Its objects are built by the BuildRoom hook each time that scene
/// loads, so every load, including the one through the chapter loader, makes fresh objects that
/// saved data must fill.
/// </summary>
public class SerializerTest : EngineTest
{
    AlbertNosePuzzle puzzle;
    ToggleActive swab;
    ButtonInteractable nose, blood;
    DisplaceInteractable drawer;

    /// <summary>
    /// Swab, nose and blood stand in a row. Each Id is copied from its name, and that Id is what
    /// the save file shows, as in "Id":"Drawer". Nose and blood start disabled, and the swab's
    /// newStateInteractables lists only the nose.
    /// </summary>
    void BuildRoom()
    {
        Rooms.Camera3D();
        new GameObject("Serializer").AddComponent<Serializer>().TurnOffSerialiser = false;
        swab = Rooms.Box("Swab", new Vector3(-1, 0, 0)).AddComponent<ToggleActive>();
        nose = Rooms.Box("Nose", new Vector3(0, 0, 0)).AddComponent<ButtonInteractable>();
        blood = Rooms.Box("Blood", new Vector3(1, 0, 0)).AddComponent<ButtonInteractable>();
        foreach (InteractableBase it in new InteractableBase[] { swab, nose, blood })
        {
            it.Id = it.name;
            Set(it, "myInteractAudio", Rooms.Sound());
            it.gameObject.AddComponent<SpriteRenderer>().enabled = false;
        }
        nose.enabled = blood.enabled = false;
        drawer = Rooms.Box("Drawer", new Vector3(-2, 1.5f, 0)).AddComponent<DisplaceInteractable>();
        drawer.Id = "Drawer";
        // The minimum and current displacement equal the drawer's start at x -2; the maximum is
        // one unit right, and the restored drawer is expected at x -1.
        drawer.minimalDisplacement = drawer.currentDisplacement = new Vector3(-2, 1.5f, 0);
        drawer.maximumDisplacement = new Vector3(-1, 1.5f, 0);
        drawer.moveDirection = Vector2.right;
        Set(drawer, "goalValue", 1f);
        foreach (string list in new[] { "initialStateRenderers", "newStateRenderers" }) Set(swab, list, new List<SpriteRenderer>());
        foreach (string list in new[] { "initialStateColliders", "newStateColliders" }) Set(swab, list, new List<Collider>());
        foreach (string list in new[] { "initialStateObjects", "newStateObjects" }) Set(swab, list, new List<GameObject>());
        Set(swab, "initialStateInteractables", new List<InteractableBase>());
        Set(swab, "newStateInteractables", new List<InteractableBase> { nose });
        puzzle = new GameObject("Nose Puzzle").AddComponent<AlbertNosePuzzle>();
        puzzle.Id = "nose-puzzle";
        puzzle.interactables = new List<InteractableBase> { swab, nose, blood };
        Set(puzzle, "cameraNodes", new List<CameraNode>());
        Set(puzzle, "swabSmall", new GameObject("SwabSmall").AddComponent<SpriteRenderer>());
        Set(puzzle, "bloodSmall", new GameObject("BloodSmall").AddComponent<SpriteRenderer>());
    }

    /// <summary>
    /// Requests "Room" with loadSaveData set, then loads the ChapterLoader scene. It waits up to 5
    /// s for loadSaveData to be cleared, fails if it is not, then runs 0.2 s more.
    /// </summary>
    void LoadThroughChapterLoader()
    {
        ChapterLoadHelper.instance.levelToLoad = "Room";
        ChapterLoadHelper.instance.loadSaveData = true;
        UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("ChapterLoader");
        Assert.True(Host.RunUntil(() => !ChapterLoadHelper.instance.loadSaveData, 5f));
        Host.Run(0.2f);
    }

    /// <summary>
    /// The build scenes and load hooks are registered before any scene loads. The helper is built
    /// in the current scene, so its instance exists before the chapter loader runs.
    /// </summary>
    void Setup()
    {
        Host.SetBuildScenes("Intro", "Menu", "Room", "ChapterLoader");
        Host.OnSceneLoad("Room", BuildRoom);
        Host.OnSceneLoad("ChapterLoader", () => Rooms.ChapterLoader());
        Host.Build(() => new GameObject("ChapterLoadHelper").AddComponent<ChapterLoadHelper>());
    }

    [Fact]
    public void TwoStepsAreSavedAndComeBackWhenTheRoomLoadsFromSave()
    {
        Setup();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Room");
        Host.Frame();
        Rooms.Drag(drawer.transform, Screen.width * 0.3f);
        Assert.True(drawer.GetIsFinished());
        // No autosave folder exists at 8 s, but the files are there by 10.5 s.
        string saveFolder = dataFolder + "/Serialization/SaveFiles/Room/AutoSave";
        Host.Run(8f);
        Assert.False(System.IO.Directory.Exists(saveFolder));
        Host.Run(2.5f);
        Assert.Equal(0, puzzle.CurrentPuzzleStep);
        // The finished drawer is saved with MyCurrentState 2 and also appears in
        // EndStatesRoom.json.
        Assert.Contains("\"Id\":\"Drawer\",\"MyCurrentState\":2", System.IO.File.ReadAllText(saveFolder + "/Interactables.json"));
        Assert.Contains("\"Drawer\":", System.IO.File.ReadAllText(dataFolder + "/EndStatesRoom.json"));

        // Clicking swab then nose moves the puzzle two steps within 1.2 s, and the blood entry is
        // then in the autosave.
        Rooms.Click(swab.transform.position);
        Rooms.Click(nose.transform.position);
        Host.Run(1.2f);
        Assert.Equal(2, puzzle.CurrentPuzzleStep);
        Assert.Contains("\"Id\":\"Blood\"", System.IO.File.ReadAllText(saveFolder + "/Interactables.json"));

        // A setting is changed before the reload so its value can be checked after loading.
        Serializer.instance.ChangeSetting("MusicVolume", 0.25);
        LoadThroughChapterLoader();
        Assert.True(Serializer.instance.IsLoadingFromAutoSave);
        Assert.Equal(2, puzzle.CurrentPuzzleStep);
        Assert.False(swab.enabled);
        Assert.True(nose.enabled && blood.enabled);
        // After loading, the swab is off, nose and blood are on, the blood sits at y -1.5, and the
        // drawer is back at its maximum x -1.
        Assert.Equal(-1.5f, blood.transform.localPosition.y, 2);
        Assert.True(drawer.GetIsFinished());
        Assert.Equal(-1f, drawer.transform.localPosition.x, 3);
        Assert.Equal(0.25, Serializer.instance.GetSetting("MusicVolume"));
    }

    /// <summary>
    /// Without a prior save, the chapter loader leaves the room as built, and no save folder for
    /// the room is created.
    /// </summary>
    [Fact]
    public void LoadingWithNoSaveFolderLeavesTheFreshRoom()
    {
        Setup();
        LoadThroughChapterLoader();
        Assert.Equal(0, puzzle.CurrentPuzzleStep);
        Assert.True(swab.enabled);
        Assert.False(nose.enabled || blood.enabled);
        Assert.False(System.IO.Directory.Exists(dataFolder + "/Serialization/SaveFiles/Room"));
    }

    /// <summary>
    /// Disabling the puzzle disables the swab. Re-enabling it turns the swab back on but leaves
    /// nose and blood disabled, as they were built.
    /// </summary>
    [Fact]
    public void APuzzleSwitchedOffAndOnGivesBackOnlyWhatItSwitchedOff()
    {
        Setup();
        UnityEngine.SceneManagement.SceneManager.LoadScene("Room");
        Host.Frame();
        puzzle.enabled = false;
        Assert.False(swab.enabled);
        puzzle.enabled = true;
        Assert.True(swab.enabled);
        Assert.False(nose.enabled || blood.enabled);
    }
}
