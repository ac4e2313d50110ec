// Job: the blood pump family: with the glass placed, turning the straw crank drains the blood and
// opens the valve door; with the pump's doors restored open, the pump plays the round's sequence.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Both puzzles share one room. BuildRoom restores each puzzle to a given step, and the two facts
/// pick different steps.
/// </summary>
public class BloodPumpTest : EngineTest
{
    /// <summary>
    /// These fields are filled by BuildRoom so the facts can press and inspect the same objects.
    /// </summary>
    BloodPuzzle blood;
    BloodRotateInteractable crank;
    EndPumpPuzzle pump;
    List<PressButtonInteractable> keys;
    FlickSwitchInteractable power;
    ButtonInteractable handle;
    LeverRotateInteractable lever;
    Transform valveDoor;
    GameObject bloodFX;
    MeshRenderer lightDoor;

    /// <summary>
    /// BuildRoom builds the camera manager, shake, soul, stained glass, straw crank, blood puzzle
    /// and pump, then runs one frame. Only after that does it set each puzzle's CurrentPuzzleStep
    /// and call Initialize, so Initialize sees the restored step. Finally it runs 1 s.
    /// </summary>
    void BuildRoom(int bloodStep, int pumpStep)
    {
        Host.Build(() =>
        {
            Rooms.Camera3D();
            var cameras = new GameObject("CameraManager").AddComponent<CameraManager3D>();
            // The base node and the current node are the same fresh node, which has a child named
            // "ViewPoint".
            cameras.baseNode = cameras.currentNode = new GameObject("BaseNode").AddComponent<CameraNode>();
            new GameObject("ViewPoint").transform.SetParent(cameras.baseNode.transform, false);
            // Camera movement and rotation acceleration both use a linear 0-to-1 curve.
            cameras.CameraMovement = cameras.RotationAcceleratonCurve = AnimationCurve.Linear(0, 0, 1, 1);
            new GameObject("Shake").AddComponent<CameraShake>();
            // One short sound is reused for every audio event field below.
            SimpleAudioEvent click = Rooms.Sound(0.1f);

            // The soul's object gets an AudioSource before CorruptedSoulAnims is added.
            var soul = new GameObject("Soul", typeof(AudioSource)).AddComponent<CorruptedSoulAnims>();
            Set(soul, "soulRenderer", Rooms.Box("SoulBody", new Vector3(0, 20, 0)).GetComponent<MeshRenderer>());
            Set(soul, "CSMoveAnimator", soul.gameObject.AddComponent<Animator>());
            Set(soul, "CSAnimator", new GameObject("SoulAnim").AddComponent<Animator>());
            var glass = new GameObject("StainedGlass").AddComponent<StainedGlassPuzzle>();
            glass.interactables = new List<InteractableBase>();
            Set(glass, "cameraNodes", new List<CameraNode>());
            // The light door is the second entry in the glass's door list. The pump fact later
            // checks its emission colour. It sits at height 20, away from the controls the facts
            // click.
            lightDoor = Rooms.Box("LightDoor1", new Vector3(0, 20, 0)).GetComponent<MeshRenderer>();
            Set(glass, "doors", new List<Transform> { new GameObject("LightDoor0").transform, lightDoor.transform });

            // The glass stand and the straw crank.
            var stand = Rooms.Box("GlassStand", new Vector3(-3, 2, 0)).AddComponent<BloodGlassPlaceInteractable>();
            Rooms.Box("Glass", Vector3.zero, 0.1f, stand.transform);
            crank = Rooms.Box("Crank", new Vector3(-3, -1, 0), 1.5f).AddComponent<BloodRotateInteractable>();
            crank.gameObject.AddComponent<AudioSource>();
            // The crank starts disabled and is listed among the blood puzzle's interactables.
            crank.enabled = false;
            // The crank turns about the forward axis with a maximum of 180 degrees and a target of
            // 90 degrees.
            Set(crank, "rotationAxis", Vector3.forward);
            Set(crank, "maximumRotation", new Vector3(0, 0, 180));
            Set(crank, "targetRotation", new Vector3(0, 0, 90));
            // The straw and blood parts are bare transforms.
            foreach (string f in new[] { "straw", "blood" }) Set(crank, f, new GameObject(f).transform);
            Set(crank, "bloodFX", new GameObject("BloodDrops").AddComponent<ParticleSystem>());
            Set(crank, "bloodFXMat", new Material(Shader.Find("Standard")));
            Set(crank, "CameraNodeSwitch", new GameObject("SwitchNode"));
            Set(crank, "pipeShakers", new List<Transform>());
            Set(crank, "leverHatchSource", crank.GetComponent<AudioSource>());
            foreach (string f in new[] { "myInteractAudio", "suckEvent", "leverHatchOpens", "shakeSound" }) Set(crank, f, click);
            blood = new GameObject("Blood", typeof(AudioSource)).AddComponent<BloodPuzzle>();
            blood.interactables = new List<InteractableBase> { stand, crank };
            Set(blood, "cameraNodes", new List<CameraNode>());
            Set(blood, "bloodEvent", click);

            // The pump: eight keys, the power switch, the pump handle and the hatch lever.
            keys = Enumerable.Range(0, 8).Select(i =>
            {
                var k = Rooms.Box("PumpKey" + i, new Vector3(i - 4, 3, 0)).AddComponent<PressButtonInteractable>();
                k.canInteract = true;
                k.canBeInteractedWith = false;
                Set(k, "myInteractAudio", click);
                return k;
            }).ToList();
            power = Rooms.Box("PumpSwitch", new Vector3(2, -2, 0)).AddComponent<FlickSwitchInteractable>();
            handle = Rooms.Box("PumpHandle", new Vector3(3, -2, 0)).AddComponent<ButtonInteractable>();
            lever = Rooms.Box("HatchLever", new Vector3(4, -2, 0)).AddComponent<LeverRotateInteractable>();
            lever.enabled = false;
            // The pump's object carries two AudioSources, added before EndPumpPuzzle.
            pump = new GameObject("Pump", typeof(AudioSource), typeof(AudioSource)).AddComponent<EndPumpPuzzle>();
            new GameObject("BackPlate").transform.SetParent(pump.transform, false);
            // Interactables are listed in this order: keys 0 to 7, then power, handle and lever.
            pump.interactables = keys.Cast<InteractableBase>().Concat(new InteractableBase[] { power, handle, lever }).ToList();
            Set(pump, "cameraNodes", new List<CameraNode>());
            foreach (string f in new[] { "pointer", "pump", "leftDoor", "rightDoor", "hiddenDoor" }) Set(pump, f, new GameObject(f).transform);
            // The valve door is kept so the first fact can check that its local rotation ends
            // within 1 degree of Euler(-105, 0, 0).
            Set(pump, "bloodValveDoor", valveDoor = new GameObject("ValveDoor").transform);
            Set(pump, "pumpLight", Rooms.Box("PumpLight", new Vector3(0, 20, 0)).GetComponent<MeshRenderer>());
            Set(pump, "paper", Rooms.Box("Paper", new Vector3(0, 20, 0)).GetComponent<MeshRenderer>());
            var pumpNode = Rooms.Box("PumpNode", new Vector3(0, 20, 0)).AddComponent<CameraNode>();
            pumpNode.gameObject.AddComponent<ZoomInteractable>().enabled = false;
            Set(pump, "pumpNode", pumpNode);
            Set(pump, "pumpNode2", new GameObject("PumpNode2"));
            Set(pump, "blood", new GameObject("BloodLevel").AddComponent<SetFillAmount>());
            Set(pump, "bloodFX", bloodFX = new GameObject("BloodFX"));
            // The blood effect starts inactive, and the pump fact expects it to be active once the
            // sequence is done.
            bloodFX.SetActive(false);
            var pumps = ScriptableObject.CreateInstance<SimpleAudioEvent>();
            // goodPump holds eight clips of 0.2 s each.
            pumps.clips = Enumerable.Range(0, 8).Select(i => Host.MakeAudioClip("pump" + i, 0.2f)).ToArray();
            Set(pump, "goodPump", pumps);
            foreach (string f in new[] { "doorsOpen", "rumbleBlood", "failPump", "scrollPaper", "moveForward", "futurePump" }) Set(pump, f, click);
        });
        Host.Frame();
        blood.CurrentPuzzleStep = bloodStep;
        blood.Initialize();
        pump.CurrentPuzzleStep = pumpStep;
        pump.Initialize();
        Host.Run(1f);
    }

    void Press(Component c) => Rooms.Click(c.transform.position);

    [Fact]
    public void TurningTheStrawCrankOpensTheValveDoor()
    {
        // The blood puzzle is restored at step 1 and the pump at step 0.
        BuildRoom(1, 0);
        // The crank is turned around its own centre on screen.
        Vector3 centre = Camera.main.WorldToScreenPoint(crank.transform.position);
        Rooms.Turn(centre, 50, 90, 3);
        Host.Release();
        Host.Run(3f);
        Assert.True(crank.GetIsFinished());
        // Finishing the crank moves the blood puzzle from step 1 to step 2, opens the valve door,
        // and enables the hatch lever, which was disabled when the room was built.
        Assert.Equal(2, blood.CurrentPuzzleStep);
        Assert.True(Quaternion.Angle(valveDoor.localRotation, Quaternion.Euler(-105f, 0, 0)) < 1f);
        Assert.True(lever.enabled);
    }

    [Fact]
    public void TheRoundsSequenceOnThePumpFillsTheFuture()
    {
        // The blood puzzle is restored at step 2 and the pump at step 1.
        BuildRoom(2, 1);
        Press(power);
        // Get reads the pump's private field by name; after the power switch is pressed it must be
        // true.
        Assert.True(Get<bool>(pump, "started"));
        // The order the other player reads out for this round.
        List<int> order = Get<List<List<int>>>(pump, "sequencesA")[Get<int>(pump, "sequenceIndex")];
        // (order[0] + 1) % 8 always picks a key other than the sequence's first one. For example,
        // if order[0] is 7, key 0 is pressed.
        Press(keys[(order[0] + 1) % 8]);
        Press(handle); // a wrong key stops the pump
        Assert.False(Get<bool>(pump, "started"));
        Host.Run(1f);

        // After the power is pressed again, the order is read afresh from sequencesA at the
        // current sequenceIndex instead of reusing the earlier list.
        Press(power);
        order = Get<List<List<int>>>(pump, "sequencesA")[Get<int>(pump, "sequenceIndex")];
        // Each key in the order is followed by a press of the handle.
        foreach (int key in order)
        {
            Press(keys[key]);
            Press(handle);
        }
        Host.Run(3f);
        // Success moves the pump from step 1 to step 2, turns on the blood effect, and sets the
        // light door's emission to white times 1.3.
        Assert.Equal(2, pump.CurrentPuzzleStep);
        Assert.True(bloodFX.activeSelf);
        Assert.Equal(Color.white * 1.3f, lightDoor.material.GetColor("_EmissionColor"));
    }
}
