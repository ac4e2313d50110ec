// Job: 2D house puzzles, coffin letters and coin: once the letters are activated, toggling the
// variant's answer opens the coffin and a press on the lid slides it away, the other variant's
// answer leaves it shut; the two coins laid on Albert's eyes, taken together or one at a time, raise
// the Preta from the coffin, and restored at the last Preta the coin puzzle still unlocks the clock's
// third effect from the last view.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;

public class HouseCoffinTest : EngineTest
{
    /// <summary>
    /// Each answer lists the variant's letters as indexes into the sixteen buttons. The two sets
    /// share no index, so pressing one set leaves every letter of the other unpressed, and letters
    /// 2, 3, 9 and 14 belong to neither.
    /// </summary>
    static readonly int[] beeAnswer = { 1, 6, 7, 10, 11, 13 };
    static readonly int[] butterflyAnswer = { 0, 4, 5, 8, 12, 15 };

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void TheVariantsLettersOpenTheCoffin(int tokenId)
    {
        List<ButtonInteractable> letters = null;
        AlbertLetterPuzzle puzzle = null;
        GameObject lid = null, coffinNew = null;
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            new GameObject("Token").AddComponent<GameTokenManager>().id = tokenId;
            new GameObject("Interactables").AddComponent<InteractablesManager>().interactables = new List<InteractableBase>();
            var letterView = new GameObject("Letters").AddComponent<Camera2DView>();
            letterView.transform.position = new Vector3(0, 0, -10);
            var coffinView = new GameObject("Coffin").AddComponent<Camera2DView>();
            coffinView.transform.position = new Vector3(0, -20, -10);
            Rooms.Cameras2D(cam, letterView);

            letters = Enumerable.Range(0, 16).Select(i =>
            {
                var go = new GameObject("Letter" + i, typeof(BoxCollider), typeof(SpriteRenderer), typeof(AudioSource));
                // The letters lie in two rows of eight, with letter i at x = i % 8 - 3.5, so
                // letter 10 lands at (-1.5, -1) in the lower row.
                go.transform.position = new Vector3(i % 8 - 3.5f, i < 8 ? 1 : -1, 0);
                go.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
                var b = go.AddComponent<ButtonInteractable>();
                // The letters start disabled, and they are pressed only after puzzle.Activate()
                // below.
                b.enabled = false;
                return b;
            }).ToList();
            lid = new GameObject("Lid", typeof(BoxCollider), typeof(Animator), typeof(ButtonInteractable), typeof(ChangeCameraView2D));
            // The lid sits at y -20, under the coffin view, away from the letter view at the
            // origin.
            lid.transform.position = new Vector3(0, -20, 0);
            // The lid's Animator and button start disabled, so the asserts can see that opening
            // the coffin turns the Animator on and that a later toggle leaves the button off.
            lid.GetComponent<Animator>().enabled = false;
            lid.GetComponent<ButtonInteractable>().enabled = false;
            coffinNew = new GameObject("CoffinNew");
            coffinNew.SetActive(false);
            var select = (SimpleAudioEvent)Rooms.Sound();
            // One clip per letter, 0.3 seconds long, which is the same time each Press waits.
            select.clips = Enumerable.Range(0, 16).Select(i => Host.MakeAudioClip("letter" + i, 0.3f)).ToArray();

            puzzle = new GameObject("LetterPuzzle", typeof(AudioSource)).AddComponent<AlbertLetterPuzzle>();
            puzzle.interactables = letters.Cast<InteractableBase>().ToList();
            Set(puzzle, "coffinView", coffinView);
            Set(puzzle, "myView", letterView);
            Set(puzzle, "coffinLid", lid);
            Set(puzzle, "coffinOld", new GameObject("CoffinOld"));
            Set(puzzle, "coffinNew", coffinNew);
            Set(puzzle, "greyLetters", Enumerable.Range(0, 16).Select(i => new GameObject("Grey" + i).AddComponent<SpriteRenderer>()).ToList());
            Set(puzzle, "selectLetter", select);
            foreach (string s in new[] { "openEvent", "slideEvent", "deselectLetter" }) Set(puzzle, s, Rooms.Sound());
        });
        Host.Frame();
        puzzle.Activate();

        int[] own = tokenId == 0 ? beeAnswer : butterflyAnswer;
        int[] other = tokenId == 0 ? butterflyAnswer : beeAnswer;
        // Pressing the other variant's whole answer keeps the step at 1, so a complete set from
        // the wrong variant leaves the coffin shut.
        foreach (int i in other) Press(letters[i]);
        Host.Run(1f);
        Assert.Equal(1, puzzle.CurrentPuzzleStep);

        // Toggling the wrong letters off again and the right ones on opens the lid.
        foreach (int i in other.Concat(own)) Press(letters[i]);
        Host.Run(1f);
        Assert.Equal(2, puzzle.CurrentPuzzleStep);
        Assert.True(lid.GetComponent<Animator>().enabled);
        // Once the coffin opens, the lid loses its ChangeCameraView2D, and the next press goes to
        // the lid's ButtonInteractable.
        Assert.Null(lid.GetComponent<ChangeCameraView2D>());

        Press(lid.GetComponent<ButtonInteractable>());
        // After four seconds the coffin has swapped to CoffinNew and the lid object is inactive.
        Host.Run(4f);
        Assert.True(coffinNew.activeSelf);
        Assert.False(lid.activeSelf);

        // A letter toggled off and on again after the coffin is open does not open it twice.
        Press(letters[own[0]]);
        Press(letters[own[0]]);
        Host.Run(1f);
        Assert.False(lid.GetComponent<ButtonInteractable>().enabled);
    }

    static void Press(Component c)
    {
        Rooms.Click(c.transform.position);
        Host.Run(0.3f);
    }

    /// <summary>
    /// BuildCoinRoom's callback fills these fields, and the three coin tests share them.
    /// </summary>
    AlbertCoinPuzzle coins;
    List<PickUpInteractable> pickups;
    List<PlaceInteractable> eyes;
    List<UIInteractable> slots;
    ChangeCameraView2D preta;
    GameObject old, firstNew, secondNew, photoRose;

    void BuildCoinRoom(int tokenId)
    {
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            new GameObject("Token").AddComponent<GameTokenManager>().id = tokenId;
            slots = Rooms.Inventory(2);
            var albertView = new GameObject("Albert").AddComponent<Camera2DView>();
            albertView.transform.position = new Vector3(0, 0, -10);
            var coffinView = new GameObject("Coffin").AddComponent<Camera2DView>();
            coffinView.transform.position = new Vector3(0, -20, -10);
            Rooms.Cameras2D(cam, albertView);
            new GameObject("SettingsMenu").AddComponent<SettingBaseMenu>().enabled = false;
            // The object carries two AudioSources. GetComponents returns them in order, so index 0
            // is given as the menu music and index 1 as the level music.
            var music = new GameObject("Music", typeof(AudioSource), typeof(AudioSource)).AddComponent<MusicManager>();
            Set(music, "menuMusic", music.GetComponents<AudioSource>()[0]);
            Set(music, "levelMusic", music.GetComponents<AudioSource>()[1]);
            var mood = new GameObject("Mood", typeof(Volume)).AddComponent<MoodEnhancer2D>();
            Set(mood, "vignette", new GameObject("Vignette").AddComponent<Image>());
            Set(mood, "flickerImg", new GameObject("Flicker").AddComponent<Image>());
            Set(mood, "postFXVolume", mood.GetComponent<Volume>());
            var heater = new GameObject("Heater", typeof(AudioSource), typeof(AudioSource)).AddComponent<HeaterPuzzle>();
            heater.interactables = new List<InteractableBase>();
            new GameObject("Tutorial").AddComponent<TutorialManager>().enabled = false;
            Set(heater, "creepyStove", Rooms.Sound());
            Set(heater, "otherheaterSource", heater.GetComponents<AudioSource>()[1]);
            foreach (string f in new[] { "redBeeFlames", "blueBeeFlames", "redButFlames", "blueButFlames",
                "redBeeFlamesSmall", "blueBeeFlamesSmall", "redButFlamesSmall", "blueButFlamesSmall" })
                Set(heater, f, new GameObject(f));

            // Makes an object with a sprite and an Animator, placed under parent or at the root
            // when parent is null, and leaves it active or inactive as asked.
            GameObject Part(string name, Transform parent = null, bool active = true)
            {
                var go = new GameObject(name, typeof(SpriteRenderer), typeof(Animator));
                go.transform.SetParent(parent, false);
                go.SetActive(active);
                return go;
            }
            // Two coins at x -3 and 3, both named Coin to match the eyes' ObjectName.
            pickups = new[] { -3f, 3f }.Select(x =>
            {
                var c = Rooms.Box("Coin", new Vector3(x, -3, 0)).AddComponent<PickUpInteractable>();
                c.Name = "Coin";
                Set(c, "demoMode", true);
                return c;
            }).ToList();
            // The eyes sit at x -1 and 1, and the tests drag the coin from slots[i] onto eyes[i].
            eyes = new[] { -1f, 1f }.Select(x =>
            {
                var e = Rooms.Box("Eye", new Vector3(x, 1, 0)).AddComponent<PlaceInteractable>();
                e.gameObject.AddComponent<SpriteRenderer>();
                e.ObjectName = "Coin";
                e.InteractablesToEnable = new List<InteractableBase>();
                e.RenderersToEnable = new List<Renderer>();
                return e;
            }).ToList();
            old = Part("AlbertInCoffin");
            // The Preta's later forms sit at y -20, under the coffin view, and start inactive.
            // PretaOut's Animator starts disabled so the last assert can see it switched on.
            firstNew = Rooms.Box("PretaRising", new Vector3(0, -20, 0));
            firstNew.AddComponent<ButtonInteractable>();
            firstNew.SetActive(false);
            secondNew = Rooms.Box("PretaOut", new Vector3(2, -20, 0));
            secondNew.AddComponent<ButtonInteractable>();
            secondNew.AddComponent<Animator>().enabled = false;
            secondNew.SetActive(false);
            // NewPreta starts inactive and disabled. Laying both coins activates its object, and
            // its view change becomes enabled about two seconds later.
            preta = Rooms.Box("NewPreta", new Vector3(0, 3, 0)).AddComponent<ChangeCameraView2D>();
            preta.view = coffinView;
            preta.enabled = false;
            preta.gameObject.AddComponent<Animator>();
            preta.gameObject.SetActive(false);
            var stang = Part("Stang", null, false);
            Rooms.Box("StangButton", new Vector3(0, 5, 0), 0.5f, stang.transform).AddComponent<ButtonInteractable>();
            photoRose = new GameObject("PhotoRose");
            // PhotoRose starts inactive, and after the first frame it is active only for tokenId
            // 1, as the first coin test asserts.
            photoRose.SetActive(false);

            coins = new GameObject("Coins", typeof(AudioSource)).AddComponent<AlbertCoinPuzzle>();
            // The list holds the eyes first and then the coins, and the last test appends a stone
            // after them.
            coins.interactables = eyes.Cast<InteractableBase>().Concat(pickups).ToList();
            Set(coins, "views", Enumerable.Range(0, 5).Select(i => new GameObject("View" + i).AddComponent<ChangeCameraView2D>()).ToList());
            Set(coins, "preta1", new List<GameObject> { stang });
            Set(coins, "preta2", new List<GameObject> { Part("Preta2a"), Part("Mirror") });
            Set(coins, "preta3", new List<GameObject> { Part("Peekhole"), Part("Preta3b") });
            foreach (string f in new[] { "pretaOff", "oldHeaterStuff", "newHeaterStuff", "AlbertStuff" })
                Set(coins, f, new List<GameObject> { new GameObject(f) });
            Set(coins, "newObjects", new List<GameObject> { new GameObject("Bones"), Rooms.Box("Bone", new Vector3(-4, 0, 0)).AddComponent<ButtonInteractable>().gameObject });
            Set(coins, "old", old);
            Set(coins, "firstNew", firstNew);
            Set(coins, "secondNew", secondNew);
            Set(coins, "shadow", new GameObject("Shadow"));
            Set(coins, "newPretaAnim", preta.GetComponent<Animator>());
            Set(coins, "ear", new GameObject("Ear").AddComponent<ChangeCameraView2D>());
            Set(coins, "photoIda", new GameObject("PhotoIda"));
            Set(coins, "photoRose", photoRose);
            foreach (string f in new[] { "peekholeCodeBig", "peekholeCodeBigDone", "bloodImage" })
                Set(coins, f, new GameObject(f).AddComponent<SpriteRenderer>());
            Set(coins, "peekholeCodeNormal", new GameObject("CodeNormal"));
            Set(coins, "peekholeCodeAlt", new GameObject("CodeAlt"));
            Set(coins, "pretaTransform", Rooms.Sound());
            foreach (string f in new[] { "RaiseFromCoffin", "ClimbOutCoffin", "Crawl" })
                Set(coins, f, (SimpleAudioEvent)Rooms.Sound());
        });
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void TheCoinsOnTheEyesRaiseThePreta(int tokenId)
    {
        BuildCoinRoom(tokenId);
        Host.Frame();
        Assert.Equal(tokenId == 1, photoRose.activeSelf);

        // Picking up both coins fills slots 0 and 1 and brings the step to 1.
        foreach (PickUpInteractable c in pickups) Press(c);
        Host.Run(0.5f);
        Assert.Equal(1, coins.CurrentPuzzleStep);
        for (int i = 0; i < 2; i++)
        {
            Rooms.DragFromSlot(slots[i], eyes[i].transform.position);
            Host.Run(0.5f);
        }
        // Filling both eyes moves the step from 1 to 4 and activates the Preta.
        Assert.Equal(4, coins.CurrentPuzzleStep);
        Assert.True(preta.gameObject.activeSelf);

        // The Preta's zoom wakes after a moment; the coffin view then shows Albert rising.
        Host.Run(2f);
        // The Preta is pressed after its two-second wake, and 2.5 seconds later Albert in the
        // coffin is hidden.
        Press(preta);
        Host.Run(2.5f);
        Assert.False(old.activeSelf);
        // Pressing the rising Preta's button gives step 5, and pressing the climbing one gives
        // step 6 with its Animator on.
        Press(firstNew.GetComponent<ButtonInteractable>());
        Assert.Equal(5, coins.CurrentPuzzleStep);
        Host.Run(1f);
        Press(secondNew.GetComponent<ButtonInteractable>());
        Assert.Equal(6, coins.CurrentPuzzleStep);
        Assert.True(secondNew.GetComponent<Animator>().enabled);
    }

    [Fact]
    public void CoinsTakenAndLaidOneAtATimeAlsoWakeThePreta()
    {
        BuildCoinRoom(0);
        Host.Frame();
        for (int i = 0; i < 2; i++)
        {
            // Each coin is taken and dragged straight from slot 0 onto its eye, so the second drag
            // relies on slot 0 being free again once the first coin is laid.
            Press(pickups[i]);
            Host.Run(0.5f);
            Rooms.DragFromSlot(slots[0], eyes[i].transform.position);
            Host.Run(0.5f);
        }
        Assert.Equal(4, coins.CurrentPuzzleStep);
        Host.Run(2f);
        // Laying the coins one at a time also reaches step 4, and two seconds on the Preta's view
        // change is enabled.
        Assert.True(preta.enabled);
    }

    [Fact]
    public void ACoinPuzzleRestoredAtTheLastPretaStillUnlocksTheClocksThirdEffect()
    {
        BuildCoinRoom(0);
        ClockTimePuzzle clock = null;
        Camera2DView lastView = null;
        List<GameObject> effects = null;
        // A second Build adds the last view, a stone button and the clock to the coin room that is
        // already built.
        Host.Build(() =>
        {
            lastView = new GameObject("LastView").AddComponent<Camera2DView>();
            lastView.transform.position = new Vector3(0, 20, -10);
            var stone = new GameObject("Stone", typeof(SpriteRenderer)).AddComponent<ButtonInteractable>();
            coins.interactables.Add(stone);
            Set(coins, "lastView", lastView);
            effects = Enumerable.Range(0, 3).Select(i => new GameObject("Effect" + i)).ToList();
            effects.ForEach(e => e.SetActive(false));
            clock = new GameObject("Clock").AddComponent<ClockTimePuzzle>();
            clock.interactables = new List<InteractableBase>();
            Set(clock, "effects", effects);
        });
        Host.Frame();
        // The clock is restored at step 2 with all three effects off, so effects[2] is the one the
        // test expects to come on.
        clock.CurrentPuzzleStep = 2;
        clock.Initialize();
        // Step 8 stands for a game saved at the last Preta, and Initialize restores from it before
        // any view change.
        coins.CurrentPuzzleStep = 8;
        coins.Initialize();
        Host.Run(1f);

        // Moving the camera to the last view is the trigger here: a second later effects[2] is
        // active and the clock has gone from step 2 to step 3.
        CameraManager2D.instance.SetCameraNode(lastView, E_ViewDirection.Forward, true);
        Host.Run(1f);
        Assert.True(effects[2].activeSelf);
        Assert.Equal(3, clock.CurrentPuzzleStep);
    }
}
