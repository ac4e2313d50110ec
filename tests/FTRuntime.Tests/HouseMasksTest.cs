// Job: 2D house puzzles, masks and cube ending: a press on Albert's breast pocket opens it
// (new sprite, the paper shows, the pocket's view change becomes usable) once only; with the
// cube placed (a saved step restored), holding it five seconds ends the level; with the music
// mask on Albert, the box's last mask taken keeps the step, looking at the radio counts the music as
// heard, and a mask taken off can be put on again.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test builds its scene inside Host.Build, steps one frame so the new objects can start, then
/// drives it with clicks, pointer holds and timed runs before checking puzzle state. The slot field
/// is filled by the third test's build and read in its body.
/// </summary>
public class HouseMasksTest : EngineTest
{
    [Fact]
    public void PressingThePocketOpensItOnce()
    {
        // These are declared null outside the build lambda so the lambda can assign them and the
        // assertions after it can read them.
        SpriteRenderer pocket = null, paper = null;
        ButtonInteractable button = null;
        // The sprite is made from a blank 1x1 texture. Its content never matters, because the test
        // only checks with Assert.Same that the pocket ends up showing this exact sprite.
        Sprite open = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        Host.Build(() =>
        {
            Rooms.Camera3D();
            button = Rooms.Box("PocketButton", Vector3.zero).AddComponent<ButtonInteractable>();
            var pocketGo = new GameObject("Pocket", typeof(SpriteRenderer));
            pocket = pocketGo.GetComponent<SpriteRenderer>();
            // The view change starts disabled, so finding it enabled after the press shows that
            // the press turned it on.
            pocketGo.AddComponent<ChangeCameraView2D>().enabled = false;
            paper = new GameObject("Paper", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            // The paper starts hidden for the same reason.
            paper.enabled = false;
            var puzzle = new GameObject("BreastPocket").AddComponent<BreastPocketPuzzle>();
            // The button is the puzzle's only interactable, so pressing it is the whole puzzle.
            puzzle.interactables = new List<InteractableBase> { button };
            Set(puzzle, "pocket", pocket);
            Set(puzzle, "newSprite", open);
            Set(puzzle, "paper", paper);
        });
        // One frame lets the puzzle and button start before the first click.
        Host.Frame();

        Rooms.Click(button.transform.position);
        // Half a second gives the press time to reach the puzzle before anything is checked.
        Host.Run(0.5f);
        Assert.Same(open, pocket.sprite);
        Assert.True(paper.enabled);
        Assert.True(pocket.GetComponent<ChangeCameraView2D>().enabled);
        // The disabled button is what makes the second press below do nothing.
        Assert.False(button.enabled);

        // The button is spent: pressing it again neither reopens nor throws.
        pocket.sprite = null;
        // The sprite was cleared just before this press. If the pocket opened again it would show
        // the open sprite, so a null sprite afterwards shows the second press changed nothing.
        Rooms.Click(button.transform.position);
        Host.Run(0.5f);
        Assert.Null(pocket.sprite);
    }

    [Fact]
    public void HoldingThePlacedCubeEndsTheLevel()
    {
        // The level is expected to end by making the Transition scene active, so that scene must
        // be in the build list.
        Host.SetBuildScenes("Menu", "House", "Transition");
        AlbertEnd2DPuzzle end = null;
        ButtonHoldInteractable cube = null;
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            // An empty interactables list is enough for the manager to exist and hold nothing.
            new GameObject("Interactables").AddComponent<InteractablesManager>().interactables = new List<InteractableBase>();
            var view = new GameObject("AlbertView").AddComponent<Camera2DView>();
            view.transform.position = new Vector3(0, 0, -10);
            // Rooms.Cameras2D links the 3D camera with Albert's 2D view.
            Rooms.Cameras2D(cam, view);
            new GameObject("SpaceText").AddComponent<UISpaceText>();
            new GameObject("Inventory").AddComponent<InventoryVisualiser>();
            SettingsButton();

            cube = Rooms.Box("Cube", Vector3.zero).AddComponent<ButtonHoldInteractable>();
            Set(cube, "myInteractAudio", Rooms.Sound());
            // The cube starts disabled, so reaching the Transition scene below shows that the
            // restored step made it holdable.
            cube.enabled = false;
            var albert = new GameObject("Albert", typeof(SpriteRenderer));
            var withCube = new GameObject("AlbertWithCube");
            withCube.transform.SetParent(albert.transform, false);
            // The with-cube body is an inactive child of Albert.
            withCube.SetActive(false);
            // The end puzzle's object carries two AudioSources.
            end = new GameObject("End", typeof(AudioSource), typeof(AudioSource)).AddComponent<AlbertEnd2DPuzzle>();
            // The cube place at x = 3 is the puzzle's only interactable. It sits away from the
            // cube at the origin, so the hold at the cube's screen point hits only the cube.
            end.interactables = new List<InteractableBase> { Rooms.Box("CubePlace", new Vector3(3, 0, 0)).AddComponent<PlaceInteractable>() };
            Set(end, "cubeHold", cube);
            Set(end, "oldBody", new GameObject("OldBody"));
            Set(end, "newBody", new GameObject("NewBody"));
            Set(end, "AlbertWithoutCube", new GameObject("AlbertWithoutCube"));
            Set(end, "AlbertWithCube", withCube);
            // Host.MakeAudioClip builds a 2-second clip for the ending sound.
            Set(end, "endSound", Host.MakeAudioClip("end", 2f));
            // The camera curve rises linearly from 0 to 1 over 0 to 1.
            Set(end, "cameraEndCurve", AnimationCurve.Linear(0, 0, 1, 1));
            // Each of the three fields gets a SpriteRenderer on its own GameObject named after the
            // field.
            foreach (string s in new[] { "CSTransitionPortal", "albertHands", "closeUpAlbert" })
                Set(end, s, new GameObject(s).AddComponent<SpriteRenderer>());
            Set(end, "drosteFirst", new GameObject("Droste"));
        });
        Host.Frame();
        // Setting step 1 and calling Initialize restores the step as a save would. It runs after
        // the first frame so the puzzle's own startup has already happened.
        end.CurrentPuzzleStep = 1;
        end.Initialize();
        Host.Frame();

        // Held at once, before any tap on Albert has shown his text.
        Vector3 p = Camera.main.WorldToScreenPoint(cube.transform.position);
        Host.Pointer(p.x, p.y);
        Host.Press();
        // Holding for 5.5 s is half a second longer than the five seconds the level needs.
        Host.Run(5.5f);
        Host.Release();
        // RunUntil waits at most 10 s. The separate assert then fails showing the actual scene
        // name if the wait timed out.
        Host.RunUntil(() => SceneManager.GetActiveScene().name == "Transition", 10f);
        Assert.Equal("Transition", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TheMusicMaskCountsOnceTheRadioIsSeen()
    {
        AlbertMaskPuzzle masks = null;
        PickUpInteractable musicMask = null;
        PlaceInteractable musicPlace = null;
        ChangeCameraView2D toRadio = null, toAlbert = null;
        ButtonInteractable takeOff = null;
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            // This fills the class field slot with the one slot of a one-slot inventory. The test
            // body drags from it outside this lambda.
            slot = Rooms.Inventory(1)[0];
            // View places a named 2D view at x, at z = -10.
            Camera2DView View(string name, float x)
            {
                var v = new GameObject(name).AddComponent<Camera2DView>();
                v.transform.position = new Vector3(x, 0, -10);
                return v;
            }
            // Albert's view is at x 0, the radio's at 20 and the blood view at -20. Only Albert
            // and the radio are linked as right and left neighbours.
            Camera2DView albertView = View("Albert", 0), radioView = View("Radio", 20), bloodView = View("Blood", -20);
            albertView.rightView = radioView;
            radioView.leftView = albertView;
            Rooms.Cameras2D(cam, albertView);
            // Each arrow sits 2 units right of and 2 below the centre of the view it leaves: x 2
            // in Albert's view at 0, x 22 in the radio's view at 20.
            toRadio = Rooms.Box("ToRadio", new Vector3(2, -2, 0)).AddComponent<ChangeCameraView2D>();
            toRadio.direction = E_ViewDirection.Right;
            toRadio.view = radioView;
            toAlbert = Rooms.Box("ToAlbert", new Vector3(22, -2, 0)).AddComponent<ChangeCameraView2D>();
            toAlbert.direction = E_ViewDirection.Left;
            toAlbert.view = albertView;

            SettingsButton();
            // The music manager gets two sources: the first becomes menuMusic and the second
            // levelMusic.
            var music = new GameObject("Music", typeof(AudioSource), typeof(AudioSource)).AddComponent<MusicManager>();
            Set(music, "menuMusic", music.GetComponents<AudioSource>()[0]);
            Set(music, "levelMusic", music.GetComponents<AudioSource>()[1]);
            var mood = new GameObject("Mood", typeof(Volume)).AddComponent<MoodEnhancer2D>();
            Set(mood, "vignette", new GameObject("Vignette").AddComponent<Image>());
            Set(mood, "flickerImg", new GameObject("Flicker").AddComponent<Image>());
            Set(mood, "postFXVolume", mood.GetComponent<Volume>());
            // The Volume gets a profile made at runtime that holds a ColorAdjustments override.
            mood.GetComponent<Volume>().sharedProfile = ScriptableObject.CreateInstance<VolumeProfile>();
            mood.GetComponent<Volume>().sharedProfile.Add<UnityEngine.Rendering.Universal.ColorAdjustments>();
            var radio = Rooms.Box("Radio", new Vector3(20, 0, 0)).AddComponent<RadioInteractable>();
            radio.gameObject.AddComponent<AudioSource>();
            Set(radio, "myInteractAudio", Rooms.Sound());
            Set(radio, "visual", new GameObject("RadioVisual").transform);
            Set(radio, "letterPrefab", new GameObject("Letter", typeof(TMPro.TextMeshPro)));
            // The box puzzle has no interactables. The test calls MasksPickedUp on the mask puzzle
            // directly instead of playing the box.
            new GameObject("Box").AddComponent<AlbertBoxPuzzle>().interactables = new List<InteractableBase>();

            // Mask places a pickup at height -3 and x, with demoMode set, under its own name.
            PickUpInteractable Mask(string name, float x)
            {
                var m = Rooms.Box(name, new Vector3(x, -3, 0)).AddComponent<PickUpInteractable>();
                m.Name = name;
                Set(m, "demoMode", true);
                return m;
            }
            // Face places a spot at height 1 that accepts only the object named wants, with empty
            // lists of things to enable.
            PlaceInteractable Face(string wants, float x)
            {
                var p = Rooms.Box(wants + "Place", new Vector3(x, 1, 0)).AddComponent<PlaceInteractable>();
                p.gameObject.AddComponent<SpriteRenderer>();
                p.ObjectName = wants;
                p.InteractablesToEnable = new List<InteractableBase>();
                p.RenderersToEnable = new List<Renderer>();
                return p;
            }
            // Deer at -2, music at 0 and snow at 2 line up under the faces at the same x.
            PickUpInteractable deer = Mask("DeerMask", -2), snow = Mask("SnowMask", 2);
            musicMask = Mask("MusicMask", 0);
            musicPlace = Face("MusicMask", 0);
            takeOff = Rooms.Box("TakeOff", new Vector3(0, 3, 0)).AddComponent<ButtonInteractable>();
            takeOff.enabled = false;
            masks = new GameObject("Albert", typeof(AudioSource)).AddComponent<AlbertMaskPuzzle>();
            // The faces go in deer, music, snow order, followed by the take-off button.
            masks.interactables = new List<InteractableBase> { Face("DeerMask", -2), musicPlace, Face("SnowMask", 2), takeOff };
            // The six fields take three pickups, so each mask fills two fields. The deer pickup
            // serves as both deerMask and bloodMaskPickup.
            foreach (var (field, mask) in new[] { ("deerMask", deer), ("musicMask", musicMask), ("snowMask", snow),
                ("bloodMaskPickup", deer), ("musicMaskPickup", musicMask), ("snowMaskPickup", snow) })
                Set(masks, field, mask);
            Set(masks, "cubePlace", Rooms.Box("CubePlace", new Vector3(4, 1, 0)).AddComponent<PlaceInteractable>());
            foreach (string go in new[] { "oldBody", "normalStanding", "dancingStanding", "music", "indicator", "codeSchool" })
                Set(masks, go, new GameObject(go));
            Set(masks, "bloodDrip", new GameObject("BloodDrip", typeof(SpriteRenderer)));
            Set(masks, "blood", new GameObject("Blood", typeof(AudioSource)));
            Set(masks, "snow", new GameObject("Snow").AddComponent<CanvasGroup>());
            var soul = new GameObject("SoulMachine").AddComponent<SoulMachinePuzzle>();
            soul.interactables = new List<InteractableBase>();
            // The soul machine puzzle exists but stays disabled.
            soul.enabled = false;
            Set(soul, "blinkLightSmall", new GameObject("BlinkSmall"));
            Set(soul, "blinkLightBig", new GameObject("BlinkBig"));
            Set(masks, "eyeRenderer", new GameObject("Eye").AddComponent<SpriteRenderer>());
            foreach (string small in new[] { "deerMaskSmall", "musicMaskSmall", "snowMaskSmall" })
                Set(masks, small, new GameObject(small).AddComponent<SpriteRenderer>());
            // The wind sound uses the Albert object's own AudioSource.
            Set(masks, "windSource", masks.GetComponent<AudioSource>());
            Set(masks, "danceObjects", new List<Transform>());
            Set(masks, "myView", albertView);
            Set(masks, "radioView", radioView);
            Set(masks, "bloodView", bloodView);
        });
        Host.Frame();

        // Clicking the music mask puts it into the single slot. Dragging that slot onto the music
        // face puts it on, which should bring the step to 2.
        Rooms.Click(musicMask.transform.position);
        Host.Run(0.5f);
        Rooms.DragFromSlot(slot, musicPlace.transform.position);
        Host.Run(2.5f);
        Assert.Equal(2, masks.CurrentPuzzleStep);
        // The box's last mask taken while this one is worn leaves the step as it is.
        masks.MasksPickedUp();
        Assert.Equal(2, masks.CurrentPuzzleStep);

        // With Albert dancing to the music mask, looking at the radio counts the music as heard.
        Rooms.Click(toRadio.transform.position);
        Host.Run(1f);
        Assert.Equal(3, masks.CurrentPuzzleStep);
        // Taken off again, the mask goes back to the inventory and can be put on once more.
        Rooms.Click(toAlbert.transform.position);
        Host.Run(1f);
        Rooms.Click(takeOff.transform.position);
        Host.Run(0.5f);
        Assert.Contains(musicMask, InventorySystem.instance.interactables);
        // The mask is back in the same slot, so the same drag should put it on a second time and
        // take it out of the inventory.
        Rooms.DragFromSlot(slot, musicPlace.transform.position);
        Host.Run(2.5f);
        Assert.DoesNotContain(musicMask, InventorySystem.instance.interactables);
    }

    /// <summary>
    /// Set only by the third test's build and used in its body.
    /// </summary>
    UIInteractable slot;


    // The settings button the HUD holds; its menu stays closed.
    static void SettingsButton()
    {
        var settings = new GameObject("Settings", typeof(RectTransform), typeof(Image), typeof(Button));
        var menu = new GameObject("SettingsMenu").AddComponent<SettingBaseMenu>();
        // Disabling the menu component keeps its menu closed.
        menu.enabled = false;
        Set(menu, "settings", settings.GetComponent<RectTransform>());
    }
}
