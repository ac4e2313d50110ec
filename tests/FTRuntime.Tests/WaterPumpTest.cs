// Job: water and pump (ValvePuzzle, EndPumpPuzzle2D): the wheel placed on the valve and turned opens the
// pump's hatch; with the power on, pumping the eight valves in the order of a sequence fills the soul
// machine's blood; a wrong valve stops the pump; the saved steps are restored.
using System.Collections.Generic;
using System.Linq;
using FTRuntime;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WaterPumpTest : EngineTest
{
    EndPumpPuzzle2D pump;
    SoulMachinePuzzle soulMachine;
    List<ButtonInteractable> buttons;
    ButtonInteractable bloodJug;
    GameObject lightGood;
    SpriteRenderer hint;
    Sprite beeSprite;
    List<Sprite> hints;
    Transform topDoor;
    ValvePuzzle valve;
    PickUpInteractable wheel;
    PlaceInteractable wheelSpot;
    RotateInteractable wheelTurn;
    UIInteractable slot;

    /// <summary>
    /// Parenting comes before the position is set, so the button ends at the given world position
    /// whatever its parent.
    /// </summary>
    static ButtonInteractable Button(string name, Vector3 position, Transform parent = null)
    {
        var go = new GameObject(name, typeof(BoxCollider), typeof(SpriteRenderer), typeof(AudioSource));
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        go.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
        return go.AddComponent<ButtonInteractable>();
    }

    /// <summary>
    /// variant becomes the GameTokenManager id. A savedStep above 0 restores the puzzles after the
    /// build instead of playing them.
    /// </summary>
    void BuildPumpRoom(int variant, int savedStep = 0)
    {
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            new GameObject("Token").AddComponent<GameTokenManager>().id = variant;
            var view = new GameObject("Pump View").AddComponent<Camera2DView>();
            view.transform.position = cam.transform.position;
            Rooms.Cameras2D(cam, view);
            Set(new GameObject("Drip", typeof(AudioSource)).AddComponent<BloodDripSound>(), "bloodDrip", Rooms.Sound());

            soulMachine = new GameObject("Soul Machine").AddComponent<SoulMachinePuzzle>();
            soulMachine.interactables = Enumerable.Range(0, 4).Select(i =>
            {
                var b = Button("Soul" + i, new Vector3(i, 4, 0));
                b.enabled = false;
                return (InteractableBase)b;
            }).ToList();
            Set(soulMachine, "cameraNodes", new List<CameraNode>());
            Set(soulMachine, "CSBig", Enumerable.Range(0, 2).Select(i => new GameObject("CS" + i, typeof(AudioSource)).AddComponent<SpriteRenderer>()).ToList());
            Set(soulMachine, "smallTurnThing", new GameObject("Turn").transform);
            Set(soulMachine, "blinkLightBlood", new GameObject("Blood Light"));
            Set(soulMachine, "blinkLightBloodSmall", new GameObject("Blood Light Small"));
            Set(soulMachine, "lightBeepZoomedOut", new GameObject("Beep Out").AddComponent<AudioSource>());
            Set(soulMachine, "lightBeepZoomedIn", new GameObject("Beep In").AddComponent<AudioSource>());
            Set(soulMachine, "lightBeep", Rooms.Sound());
            Set(soulMachine, "addBubbles", Rooms.Sound());

            var switchHolder = new GameObject("Switch Holder").transform;
            switchHolder.position = new Vector3(-3, -2, 0);
            // The order matters: 0 is Power, 1 is the Plunger and 2-9 are Valve0-Valve7, which is
            // why PumpValve adds 2.
            buttons = new List<ButtonInteractable> { Button("Power", new Vector3(-3, -2, 0), switchHolder), Button("Plunger", new Vector3(3, -2, 0)) };
            buttons.AddRange(Enumerable.Range(0, 8).Select(i => Button("Valve" + i, new Vector3(i - 3.5f, 0, 0))));
            var jugHolder = new GameObject("Jug", typeof(Animator)).transform;
            jugHolder.position = new Vector3(0, 2, 0);
            bloodJug = Button("Blood", new Vector3(0, 2, 0), jugHolder);
            bloodJug.enabled = false;
            // The jug holder gets four Drop children beside the blood button, which starts
            // disabled until the blood is full.
            for (int i = 0; i < 4; i++) new GameObject("Drop" + i).transform.SetParent(jugHolder, false);
            var pipe = new GameObject("Pipe", typeof(SwfClip), typeof(AudioSource)).AddComponent<SwfClipController>();
            pipe.enabled = false;
            lightGood = new GameObject("Light Good");
            lightGood.SetActive(false);
            topDoor = new GameObject("Top Door").transform;
            var texture = new Texture2D(4, 4);
            // All sprites share one 4x4 texture but are separate objects, so Assert.Same can tell
            // the bee from hints[1].
            hints = Enumerable.Range(0, 8).Select(i => Sprite.Create(texture, new Rect(0, 0, 4, 4), Vector2.zero)).ToList();
            beeSprite = Sprite.Create(texture, new Rect(0, 0, 4, 4), Vector2.zero);
            hint = new GameObject("Hint").AddComponent<SpriteRenderer>();
            var press = Rooms.Sound();
            press.clips = Enumerable.Range(0, 8).Select(i => Host.MakeAudioClip("press" + i, 0.3f)).ToArray();

            pump = new GameObject("Pump").AddComponent<EndPumpPuzzle2D>();
            new GameObject("Rumble", typeof(AudioSource)).transform.SetParent(pump.transform, false);
            // The pump's interactables are the ten buttons in the same order as above.
            pump.interactables = buttons.Cast<InteractableBase>().ToList();
            pump.Id = "end-pump";
            Set(pump, "cameraNodes", new List<CameraNode>());
            Set(pump, "hintSprites", hints);
            Set(pump, "beeSprite", beeSprite);
            Set(pump, "hintRenderer", hint);
            Set(pump, "pumpLightGood", lightGood);
            Set(pump, "pumpLightBad", new GameObject("Light Bad"));
            Set(pump, "backView", view);
            Set(pump, "bloodRenderer", bloodJug.GetComponent<SpriteRenderer>());
            Set(pump, "bloodRendererLine", new GameObject("Line", typeof(AudioSource)).AddComponent<SpriteRenderer>());
            Set(pump, "topDoor", topDoor);
            Set(pump, "currentView", Rooms.Box("Zoom", new Vector3(0, -4, 0)).AddComponent<ChangeCameraView2D>());
            Set(pump, "pipe", pipe);
            Set(pump, "pressureAudio", new GameObject("Pressure").AddComponent<AudioSource>());
            Set(pump, "hatchSource", new GameObject("Hatch").AddComponent<AudioSource>());
            // Each named field gets a fresh transform.
            foreach (string t in new[] { "pointer", "pump", "blood", "bloodDarker", "botDoor", "pumpHintMask", "shakeHolderMachine", "shakeHolderPipe" })
                Set(pump, t, new GameObject(t).transform);
            foreach (string sound in new[] { "powerSwitch", "plungerFail", "pressureDrop", "plungerRumble", "bloodJugFill", "bloodJugEmpty", "hatchOpen" })
                Set(pump, sound, Rooms.Sound());
            Set(pump, "plungerPress", press);

            // The valve room beside it, and the inventory the wheel goes through.
            slot = Rooms.Inventory(1)[0];
            wheel = Rooms.Box("Wheel", new Vector3(5, 3, 0)).AddComponent<PickUpInteractable>();
            wheel.Name = "Wheel";
            Set(wheel, "demoMode", true);
            wheelSpot = Rooms.Box("Valve Stem", new Vector3(5, 1, 0)).AddComponent<PlaceInteractable>();
            wheelSpot.gameObject.AddComponent<SpriteRenderer>();
            wheelSpot.ObjectName = "Wheel";
            wheelSpot.InteractablesToEnable = new List<InteractableBase>();
            wheelSpot.RenderersToEnable = new List<Renderer>();
            // The wheel turns about z toward a 90° target, also its maximum. It stays inactive
            // until the wheel is placed on the stem.
            wheelTurn = Rooms.Box("Valve Wheel", new Vector3(5, -1.5f, 0), 1f).AddComponent<RotateInteractable>();
            Set(wheelTurn, "rotationAxis", Vector3.forward);
            Set(wheelTurn, "targetRotation", new Vector3(0, 0, 90));
            Set(wheelTurn, "maximumRotation", new Vector3(0, 0, 90));
            wheelTurn.gameObject.SetActive(false);
            valve = new GameObject("Valve").AddComponent<ValvePuzzle>();
            valve.interactables = new List<InteractableBase> { wheelSpot, wheelTurn };
            valve.Id = "valve";
            Set(valve, "cameraNodes", new List<CameraNode>());
            Set(valve, "backView", view);
            Set(valve, "valveSmall", new GameObject("Valve Small"));
            Set(valve, "bloodView", Rooms.Box("Blood View", new Vector3(5, -4, 0)).AddComponent<ChangeCameraView2D>());
            Get<ChangeCameraView2D>(valve, "bloodView").enabled = false;
        });
        Host.Frame();
        if (savedStep > 0)
        {
            // Restoring needs the valve at step 2 and then the pump at savedStep, each followed by
            // its own Initialize.
            valve.CurrentPuzzleStep = 2;
            valve.Initialize();
            pump.CurrentPuzzleStep = savedStep;
            pump.Initialize();
        }
    }

    void Click(ButtonInteractable button) => Rooms.Click(button.transform.position);

    void PumpValve(int valve)
    {
        // A valve is chosen first and then the plunger pressed. 0.3 s lets that pump finish before
        // the next.
        Click(buttons[valve + 2]);
        Click(buttons[1]);
        Host.Run(0.3f);
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void PumpingASequenceFillsTheBlood(int variant)
    {
        BuildPumpRoom(variant);
        // The click moves the wheel into the single slot, and dragging it onto the stem takes the
        // valve to step 1 and shows the turnable wheel.
        Rooms.Click(wheel.transform.position);
        Host.Run(0.5f);
        Rooms.DragFromSlot(slot, wheelSpot.transform.position);
        Host.Run(0.5f);
        Assert.Equal(1, valve.CurrentPuzzleStep);
        Assert.True(wheelTurn.isActiveAndEnabled);

        // A quarter turn of the wheel, gripped at its right edge.
        Vector3 centre = Camera.main.WorldToScreenPoint(wheelTurn.transform.position);
        // Radius in pixels of a point 0.4 world units right of the wheel's centre, so the turn
        // grips inside its 1-unit box.
        float radius = Camera.main.WorldToScreenPoint(wheelTurn.transform.position + Vector3.right * 0.4f).x - centre.x;
        Rooms.Turn(centre, radius, 90, 3);
        Host.Release();
        Host.Run(1f);
        Assert.Equal(2, valve.CurrentPuzzleStep);
        Assert.True(Get<ChangeCameraView2D>(valve, "bloodView").enabled);
        Assert.Equal(1, pump.CurrentPuzzleStep);
        // The turned valve also moves the pump to step 1 and lowers the top door to y = -0.4.
        Assert.Equal(-0.4f, topDoor.localPosition.y, 3);

        Click(buttons[0]);
        // Power on lights the good light.
        Assert.True(lightGood.activeSelf);
        // After valve 3, variant 0 shows the bee and variant 1 shows hints[1]. Pumping valve 3
        // again is wrong: the light goes off and the hint is cleared.
        PumpValve(3);
        Assert.Same(variant == 0 ? beeSprite : hints[1], hint.sprite);
        PumpValve(3);
        Assert.False(lightGood.activeSelf);
        Assert.Null(hint.sprite);

        // The power has to be switched on again before the full sequence, which is the same for
        // both variants.
        Click(buttons[0]);
        foreach (int valve in new[] { 3, 0, 2, 7, 6, 4, 5, 1 }) PumpValve(valve);
        Assert.Equal(7, soulMachine.CurrentPuzzleStep);
        Host.Run(5f);
        Assert.Equal(2, pump.CurrentPuzzleStep);
        // After 5 s the pump is at step 2, the top door is back at y = 0 and the blood jug can be
        // clicked.
        Assert.Equal(0f, topDoor.localPosition.y, 3);
        Assert.True(bloodJug.enabled);

        Click(bloodJug);
        Host.Run(1f);
        Assert.Equal(3, pump.CurrentPuzzleStep);
        Assert.False(bloodJug.enabled);
        // The jug ends at local y = -7.911, disabled, with the pump at step 3.
        Assert.Equal(-7.911f, bloodJug.transform.localPosition.y, 3);

        // No errors may have been logged before the room is thrown away and rebuilt from saved
        // step 3.
        Assert.Empty(Host.Errors);
        Host.Reset();
        BuildPumpRoom(variant, savedStep: 3);
        Host.Run(1f);
        // The restored state shows without any replay: the wheel is visible but not turnable, the
        // blood view is on, and the jug is emptied and disabled.
        Assert.True(wheelTurn.gameObject.activeSelf);
        Assert.False(wheelTurn.enabled);
        Assert.True(Get<ChangeCameraView2D>(valve, "bloodView").enabled);
        Assert.False(bloodJug.enabled);
        Assert.Equal(-7.911f, bloodJug.transform.localPosition.y, 3);
        Assert.Equal(0f, topDoor.localPosition.y, 3);
    }
}
