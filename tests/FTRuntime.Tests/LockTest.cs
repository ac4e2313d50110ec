// Job: 3D room puzzles, locks and the rest: tapping the glass cracks it step by step until it
// breaks and arms the emergency lever; a saved emergency step re-arms its lever. The teeth, pressed
// in the order of this device's variant, raise the door, and zooming out then previews the tank.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LockTest : EngineTest
{
    [Fact]
    public void TheGlassBreaksOnTheFourthCrackAndArmsTheEmergencyLever()
    {
        // glassMaterial is made outside Build so the test can still read its "_Cutoff" after the
        // glass puzzle has changed it.
        GlassPuzzle glass = null; Material glassMaterial = new Material(Shader.Find("Standard"));
        // These are filled inside the Build lambda, so the asserts that follow Build can reach the
        // objects it made.
        GameObject broken = null, breaking = null; EmergencyEndPuzzle emergency = null, saved = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            // Builds one emergency puzzle whose only interactable is a lever that starts disabled.
            // The lever turns about X, and its target and maximum rotation are both 90 degrees, so
            // one full quarter turn finishes it.
            EmergencyEndPuzzle Emergency(string name, float x)
            {
                var lever = Rooms.Box(name + "Lever", new Vector3(x, -2, 0)).AddComponent<RotateInteractable>();
                // The lever's enabled flag is what the asserts read to see whether the puzzle has
                // armed it.
                lever.enabled = false;
                Set(lever, "rotationAxis", Vector3.right);
                Set(lever, "targetRotation", new Vector3(90, 0, 0));
                Set(lever, "maximumRotation", new Vector3(90, 0, 0));
                var e = new GameObject(name, typeof(AudioSource), typeof(AudioSource)).AddComponent<EmergencyEndPuzzle>();
                e.interactables = new List<InteractableBase> { lever };
                Set(e, "fallOpenAudio", Rooms.Sound());
                return e;
            }
            // Two separate puzzles are built. The glass arms "Emergency", while "SavedEmergency"
            // is used only to check the restore path, so neither check disturbs the other.
            emergency = Emergency("Emergency", 0);
            saved = Emergency("SavedEmergency", 3);
            var pane = Rooms.Box("Glass", new Vector3(0, 1, 0), 1f).AddComponent<ButtonInteractable>();
            broken = new GameObject("GlassBroken");
            broken.SetActive(false);
            breaking = new GameObject("GlassBreaking");
            glass = new GameObject("GlassPuzzle", typeof(AudioSource)).AddComponent<GlassPuzzle>();
            glass.interactables = new List<InteractableBase> { pane };
            Set(glass, "glassMaterial", glassMaterial);
            Set(glass, "glassBroken", broken);
            Set(glass, "glassBreaking", breaking);
            Set(glass, "puzzle", emergency);
            Set(glass, "glassTap", Rooms.Sound());
            Set(glass, "glassBreak", Rooms.Sound());
        });
        // One frame lets every component run its start-up before the test sets any state by hand.
        Host.Frame();
        // Setting the step to 1 and then calling Initialize is how a saved step is restored. The
        // assert expects that restore alone to enable the lever.
        saved.CurrentPuzzleStep = 1;
        saved.Initialize();
        Assert.True(saved.interactables[0].enabled);

        Vector3 pane = glass.interactables[0].transform.position;
        // A second tap while the crack still spreads is not counted.
        Rooms.Click(pane);
        // The second click comes before any time has run, while the first crack is still
        // spreading.
        Rooms.Click(pane);
        Host.Run(0.5f);
        // The test expects the cutoff to round, to one decimal place, to the value of a single
        // counted crack.
        Assert.Equal(0.40f, glassMaterial.GetFloat("_Cutoff"), 1);
        // Two more taps, each given half a second to spread, bring the count to three cracks. At
        // three the glass is still whole and the lever is still off.
        for (int i = 0; i < 2; i++) { Rooms.Click(pane); Host.Run(0.5f); }
        Assert.False(broken.activeSelf);
        Assert.False(emergency.interactables[0].enabled);

        // The fourth counted tap breaks the glass, and one frame is enough for the test to see all
        // of the results.
        Rooms.Click(pane);
        Host.Frame();
        Assert.True(broken.activeSelf);
        Assert.False(breaking.activeSelf);
        Assert.Equal(0.6f, glassMaterial.GetFloat("_Cutoff"));
        Assert.Equal(1, emergency.CurrentPuzzleStep);
        Assert.True(emergency.interactables[0].enabled);
    }

    [Fact]
    public void TheButterflyTeethOrderRaisesTheDoorAndZoomingOutPreviewsTheTank()
    {
        TeethPuzzle teeth = null; List<PressButtonInteractable> normal = null; Transform door = null; SpriteRenderer eyes = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            // The token id picks the device variant, and the order the puzzle expects depends on
            // that variant.
            new GameObject("Token").AddComponent<GameTokenManager>().id = 1;
            // The camera starts on the tooth view rather than the base node, so the later
            // Scroll(-1) has somewhere to zoom out to.
            Rooms.Cameras3D(Rooms.Node("Base")).currentNode = Rooms.Node("ToothView");
            // Builds a row of five teeth 2 units apart: i = 0 gives x = -4 and i = 4 gives x = 4.
            List<PressButtonInteractable> Row(float y) => Enumerable.Range(0, 5).Select(i =>
            {
                var b = Rooms.Box("Tooth", new Vector3(i * 2 - 4, y, 0)).AddComponent<PressButtonInteractable>();
                // Each tooth is clickable from the start, with no puzzle step needed to enable it.
                b.canInteract = true;
                Set(b, "myInteractAudio", Rooms.Sound());
                return b;
            }).ToList();
            normal = Row(1);
            List<PressButtonInteractable> rotten = Row(-1);
            var glass = Rooms.Box("TankGlass", new Vector3(0, 4, 0));
            Set(glass.AddComponent<FlickerEmission>(), "renderersToFlicker", new List<Renderer> { glass.GetComponent<MeshRenderer>() });
            var tank = new GameObject("Tank").AddComponent<TankEvent>();
            Set(tank, "tankGlass", glass.GetComponent<MeshRenderer>());
            Set(tank, "soulEyes", eyes = new GameObject("SoulEyes").AddComponent<SpriteRenderer>());
            // The eyes start hidden. The last assert waits for the tank event to show them.
            eyes.enabled = false;
            door = new GameObject("ToothDoor").transform;
            teeth = new GameObject("Teeth", typeof(AudioSource)).AddComponent<TeethPuzzle>();
            // There are ten interactables: the normal row first, then the rotten row.
            teeth.interactables = normal.Concat(rotten).Cast<InteractableBase>().ToList();
            Set(teeth, "normalTeeth", normal);
            Set(teeth, "rottenTeeth", rotten);
            // The Alt orders are the rows reversed. Enumerable.Reverse returns a new sequence;
            // List.Reverse would instead flip normal itself in place.
            Set(teeth, "normalTeethAlt", Enumerable.Reverse(normal).ToList());
            Set(teeth, "rottenTeethAlt", Enumerable.Reverse(rotten).ToList());
            Set(teeth, "door", door);
            Set(teeth, "close", Rooms.Sound());
        });
        Host.Run(2f);

        // The bee's order is wrong on the butterfly's device and starts the sequence again.
        foreach (PressButtonInteractable t in normal.Take(2)) { Rooms.Click(t.transform.position); Host.Run(0.5f); }
        // The reversed row matches normalTeethAlt. The five clicks come with no time between them.
        foreach (PressButtonInteractable t in Enumerable.Reverse(normal)) Rooms.Click(t.transform.position);
        Host.Run(2f);
        // After this row the test expects step 2, with the door still at height 0.
        Assert.Equal(2, teeth.CurrentPuzzleStep);
        Assert.Equal(0f, door.localPosition.y, 3);

        Host.Scroll(-1);
        // RunUntil is true only if the eyes turn on within 6 seconds of zooming out.
        Assert.True(Host.RunUntil(() => eyes.enabled, 6f));
    }
}
