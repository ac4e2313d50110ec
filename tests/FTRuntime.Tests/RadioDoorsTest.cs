// Job: the radio (RadioInteractable with its RadioSlideInteractable indicator): dragging the dial to a
// station plays its tune and shows its notes, at the variant's own positions, and Harvey shows up on
// his own station; the level music is turned down while the radio's view is shown. The right door
// (OpenRightDoorPuzzle): the key placed in its lock, near or from the zoomed-out view, and turned opens it.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Tests the radio dial against each variant's station positions and the music mixer volume, then
/// the right door's key, lock and restore.
/// </summary>
public class RadioDoorsTest : EngineTest
{
    /// <summary>
    /// These fields are filled in BuildRadio and read by the tests after Build returns.
    /// </summary>
    RadioInteractable dial;
    RadioSlideInteractable indicator;
    AudioClip houseTrack;
    GameObject harvey;
    AudioMixer music;
    ChangeCameraView2D toRadio;

    // The 2D camera rig on the main camera, starting in the given view.

    void BuildRadio(int variant)
    {
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            // The token id is the variant, which decides where the stations sit. For example, the
            // house station is at 0.5 in variant 0 and at 0.19 in variant 1.
            new GameObject("Token").AddComponent<GameTokenManager>().id = variant;
            new GameObject("Serializer").AddComponent<Serializer>().TurnOffSerialiser = false;
            var view = new GameObject("Radio View").AddComponent<Camera2DView>();
            var hall = new GameObject("Hall View").AddComponent<Camera2DView>();
            // Both views sit at the camera's own position, so changing view leaves the camera
            // where it is.
            view.transform.position = hall.transform.position = cam.transform.position;
            view.backView = hall;
            toRadio = Rooms.Box("Radio Corner", new Vector3(0, -3, 0)).AddComponent<ChangeCameraView2D>();
            toRadio.view = view;
            Rooms.Cameras2D(cam, view);

            var rose = new GameObject("Rose Old").AddComponent<RoseOldPuzzle>();
            harvey = new GameObject("Harvey");
            // Harvey starts hidden. The test expects him shown only while the dial rests on his
            // station.
            harvey.SetActive(false);
            Set(rose, "rose", new GameObject("Rose").transform);
            Set(rose, "harvey", harvey);
            Set(rose, "view", view);

            var letter = new GameObject("Letter", typeof(TextMeshPro));
            dial = Rooms.Box("Dial", Vector3.zero).AddComponent<RadioInteractable>();
            dial.gameObject.AddComponent<AudioSource>();
            dial.moveDirection = Vector2.right;
            // The dial can slide at most one unit to the right along the x axis.
            dial.maximumDisplacement = Vector3.right;
            indicator = Rooms.Box("Indicator", new Vector3(0, 2, 0)).AddComponent<RadioSlideInteractable>();
            indicator.maximumDisplacement = Vector3.right;
            // The indicator and the dial each hold the other.
            Set(indicator, "draaiKnop", dial);
            Set(dial, "indicator", indicator);
            Set(dial, "visual", new GameObject("Visual").transform);
            Set(dial, "smallRadio", new GameObject("Small Radio").transform);
            Set(dial, "letterPrefab", letter);
            Set(dial, "myView", view);
            Set(dial, "music", music = new AudioMixer());
            Set(dial, "myInteractAudio", Rooms.Sound());
            // The house track is kept in a field, so the test can check with Assert.Same that this
            // very clip is the one playing.
            houseTrack = Host.MakeAudioClip("house", 30f);
            Set(dial, "Housetrack", houseTrack);
            foreach (string clip in new[] { "FamilyJazztune", "WhiteDoorDiscoTrack", "TPWPianoMainTheme", "harveyTheme" })
                Set(dial, clip, Host.MakeAudioClip(clip, 30f));
        });
        Host.Frame();
    }

    /// Drags the dial sideways by a fraction of its range, holds it there a moment and lets go.
    void Turn(float fraction)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(dial.transform.position);
        // The drag is fraction × one eighth of the screen width. For example, on an 800 px screen,
        // 0.5 gives 50 px.
        float pixels = fraction * Screen.width / 8f;
        // Steps are sized so that each frame moves at most 2 px: 50 px takes 25 steps. A negative
        // fraction drags left, as 0.19 - 0.5 = -0.31 does in variant 1.
        int steps = Mathf.CeilToInt(Mathf.Abs(pixels) / 2f);
        Host.Pointer(p.x, p.y);
        Host.Press();
        Host.Frame();
        for (int i = 0; i < steps; i++)
        {
            p.x += pixels / steps;
            Host.Pointer(p.x, p.y);
            Host.Frame();
        }
        // Holding 0.5 s before release lets the dial settle on the spot. The 0.5 s after lets the
        // tune and notes react.
        Host.Run(0.5f);
        Host.Release();
        Host.Run(0.5f);
    }

    /// <summary>
    /// These are the texts of every TMP_Text under the dial; the tests treat them as the shown
    /// notes.
    /// </summary>
    string[] Notes() => dial.GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();

    [Theory]
    [InlineData(0, 0.5f, 0.19f)]
    [InlineData(1, 0.19f, 0.5f)]
    public void TheDialPlaysTheStationsOfTheVariant(int variant, float station, float elsewhere)
    {
        BuildRadio(variant);
        // Starting off station, no notes are shown yet.
        Turn(elsewhere);
        Assert.Empty(Notes());

        // Turn moves relative to where the dial is, so this lands on the station itself.
        Turn(station - elsewhere);
        AudioSource tune = dial.GetComponent<AudioSource>();
        Assert.Same(houseTrack, tune.clip);
        Assert.True(tune.isPlaying);
        // The indicator must read the station's value to two decimal places.
        Assert.Equal(station, indicator.GetCurrentValue(), 2);
        Assert.NotEmpty(Notes());
        Assert.StartsWith(string.Concat(Notes()), "AGAB");

        // This lands on 0.62, where Harvey's station is expected in both variants.
        Turn(0.62f - station);
        Assert.True(harvey.activeSelf);
        // Moving on by 0.1, to 0.72, takes the dial off Harvey's station, so he must hide again.
        Turn(0.1f);
        Assert.False(harvey.activeSelf);
    }

    [Fact]
    public void TheLevelMusicIsTurnedDownInTheRadiosView()
    {
        BuildRadio(0);
        // The setting is 0.5, so the expected mixer levels are derived from it.
        Serializer.instance.ChangeSetting("MusicVolume", "0.5");
        Turn(0.5f);
        AudioSource tune = dial.GetComponent<AudioSource>();

        // One frame of scroll down, then stop, moves to the hall, the radio view's back view. The
        // 1.5 s lets the change finish.
        Host.Scroll(-1);
        Host.Frame();
        Host.Scroll(0);
        Host.Run(1.5f);
        Assert.True(music.GetFloat("MusicVolume", out float away));
        // Away from the radio, the music is at the setting in dB: 20·log10(0.5) ≈ -6.02. The radio
        // tune is silent.
        Assert.Equal(20 * Mathf.Log10(0.5f), away, 3);
        Assert.Equal(0f, tune.volume, 3);

        // Clicking the radio corner returns to the radio's view.
        Rooms.Click(toRadio.transform.position);
        Host.Run(1f);
        music.GetFloat("MusicVolume", out float near);
        // In the radio view the music is scaled by 0.0001: 20·log10(0.00005) ≈ -86.02 dB. The tune
        // rises to 0.35.
        Assert.Equal(20 * Mathf.Log10(0.0001f * 0.5f), near, 3);
        Assert.Equal(0.35f, tune.volume, 3);
    }

    OpenRightDoorPuzzle door;
    PlaceInteractable keyhole, farKeyhole;
    RotateInteractable lockTurn;
    PickUpInteractable key;
    UIInteractable slot;
    GameObject oldDoor, newDoor;

    /// <summary>
    /// With savedStep at 0 the door is built fresh. A positive value restores the puzzle to that
    /// step after the first frame.
    /// </summary>
    void BuildDoor(int savedStep = 0)
    {
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            var view = new GameObject("Door View").AddComponent<Camera2DView>();
            var hall = new GameObject("Hall View").AddComponent<Camera2DView>();
            view.transform.position = hall.transform.position = cam.transform.position;
            Rooms.Cameras2D(cam, view);
            // A single inventory slot holds the picked-up key.
            slot = Rooms.Inventory(1)[0];

            key = Rooms.Box("Key", new Vector3(-3, 2, 0)).AddComponent<PickUpInteractable>();
            key.Name = "Key";
            Set(key, "demoMode", true);
            // This builds a place spot that takes only an object named "Key", matching key.Name.
            // It gets empty enable lists.
            PlaceInteractable Lock(string name, Vector3 at)
            {
                var spot = new GameObject(name, typeof(BoxCollider), typeof(SpriteRenderer)).AddComponent<PlaceInteractable>();
                spot.transform.position = at;
                spot.ObjectName = "Key";
                spot.InteractablesToEnable = new List<InteractableBase>();
                spot.RenderersToEnable = new List<Renderer>();
                return spot;
            }
            keyhole = Lock("Keyhole", new Vector3(2, 0, 0));
            farKeyhole = Lock("Keyhole Far", new Vector3(-2, 0, 0));
            lockTurn = Rooms.Box("Key Turn", new Vector3(2, -2, 0), 1f).AddComponent<RotateInteractable>();
            lockTurn.enabled = false;
            Set(lockTurn, "rotationAxis", Vector3.forward);
            Set(lockTurn, "targetRotation", new Vector3(0, 0, 90));
            Set(lockTurn, "maximumRotation", new Vector3(0, 0, 90));
            oldDoor = Rooms.Box("Old Door", new Vector3(0, 3, 0));
            oldDoor.AddComponent<SpriteRenderer>();
            oldDoor.AddComponent<ChangeCameraView2D>();
            newDoor = new GameObject("New Door");
            newDoor.SetActive(false);

            door = new GameObject("Right Door").AddComponent<OpenRightDoorPuzzle>();
            new GameObject("Lock Sound", typeof(AudioSource)).transform.SetParent(door.transform, false);
            // Only the near keyhole and the lock turn are the puzzle's interactables. The far
            // keyhole is passed in as zoomedOutInteractable instead.
            door.interactables = new List<InteractableBase> { keyhole, lockTurn };
            door.Id = "right-door";
            Set(door, "cameraNodes", new List<CameraNode>());
            // Each pair names a private field of the door and the value Set writes into it.
            foreach (var (field, value) in new (string, object)[] { ("thisView", view), ("backView", hall), ("oldDoor", oldDoor),
                ("keyoldDoor", new GameObject("Key Door").AddComponent<SpriteRenderer>().gameObject), ("newDoor", newDoor),
                ("zoomedOutInteractable", farKeyhole), ("openEvent", Rooms.Sound()), ("lastKeySound", Rooms.Sound()) })
                Set(door, field, value);
        });
        Host.Frame();
        if (savedStep > 0)
        {
            door.CurrentPuzzleStep = savedStep;
            door.Initialize();
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TheKeyPlacedAndTurnedOpensTheRightDoor(bool fromAfar)
    {
        BuildDoor();
        // A click on the key picks it up into the slot.
        Rooms.Click(key.transform.position);
        Host.Run(0.5f);
        Assert.Same(key, slot.myInteractable);

        // Either keyhole must take the key, advance to step 1 and empty the slot.
        Rooms.DragFromSlot(slot, (fromAfar ? farKeyhole : keyhole).transform.position);
        Host.Run(0.5f);
        Assert.Equal(1, door.CurrentPuzzleStep);
        Assert.True(lockTurn.enabled);
        Assert.Null(slot.myInteractable);

        // A quarter turn of the key, gripped at its right edge.
        Vector3 centre = Camera.main.WorldToScreenPoint(lockTurn.transform.position);
        // The radius is the screen distance to a point 0.4 units right of the centre, inside the
        // lock turn's one-unit box.
        float radius = Camera.main.WorldToScreenPoint(lockTurn.transform.position + Vector3.right * 0.4f).x - centre.x;
        // This turns 90° in 3° steps, a = 0, 3, … 90, which is 31 frames.
        Rooms.Turn(centre, radius, 90, 3);
        Host.Run(0.5f);
        // Rooms.Turn leaves the pointer pressed, so the key is let go here.
        Host.Release();
        Host.Run(1f);
        Assert.Equal(2, door.CurrentPuzzleStep);
        Assert.False(oldDoor.GetComponent<SpriteRenderer>().enabled);
        Assert.False(oldDoor.GetComponent<ChangeCameraView2D>().enabled);
        Assert.True(newDoor.activeSelf);

        // The run must have logged no errors before the scene is reset.
        Assert.Empty(Host.Errors);
        Host.Reset();
        // Rebuilding at saved step 2 checks that the opened door is restored without being played
        // again.
        BuildDoor(savedStep: 2);
        Assert.False(keyhole.enabled);
        Assert.False(oldDoor.GetComponent<SpriteRenderer>().enabled);
        Assert.True(newDoor.activeSelf);
    }
}
