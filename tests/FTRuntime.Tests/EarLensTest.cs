// Job: 3D room puzzles, ear, lens and peephole: the lens carousel opens when both drawers are
// dragged out, the lens is turned to 180 degrees and taken, and a saved step is restored.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class EarLensTest : EngineTest
{
    // Presses on a world point, moves the pointer along the given points, one frame each, and lets go.
    static void Drag(Vector3 from, IEnumerable<Vector3> path)
    {
        // Converts through Camera.main, so the camera built by Camera3D must be the main camera.
        Vector3 p = Camera.main.WorldToScreenPoint(from);
        Host.Pointer(p.x, p.y);
        Host.Press();
        Host.Frame();
        foreach (Vector3 w in path)
        {
            p = Camera.main.WorldToScreenPoint(w);
            Host.Pointer(p.x, p.y);
            Host.Frame();
        }
        // Holds the pointer at the last point for half a second before releasing, so the control
        // can settle while it is still held.
        Host.Run(0.5f);
        Host.Release();
        Host.Frame();
    }

    /// <summary>
    /// Yields `steps` points after `from` and ending exactly at `to`. The start is left out because
    /// Drag has already pressed there. With 20 steps the points are from + 1/20, 2/20, …, 20/20 of
    /// the way.
    /// </summary>
    static IEnumerable<Vector3> Line(Vector3 from, Vector3 to, int steps = 20)
    {
        return Enumerable.Range(1, steps).Select(i => Vector3.Lerp(from, to, i / (float)steps));
    }

    /// <summary>
    /// The interactables are ordered drawer, drawer, rotator, lens. The test relies on that order
    /// when it reaches index 2 for the rotator and index 3 for the lens.
    /// </summary>
    LensPuzzle Carousel(float x, out Transform carousel)
    {
        SimpleAudioEvent sound = Rooms.Sound();
        // This lazy query runs only once, when ToList is called below, so each drawer box is
        // created once. Enumerating it again would create new boxes.
        var drawers = new[] { -1f, 1f }.Select(dx =>
        {
            // The drawers sit one unit either side of the puzzle's x at height 2. Each slides up
            // by at most 0.5.
            var d = Rooms.Box("Drawer", new Vector3(x + dx, 2, 0)).AddComponent<DisplaceInteractable>();
            d.minimalDisplacement = d.currentDisplacement = d.transform.position;
            d.maximumDisplacement = d.transform.position + new Vector3(0, 0.5f, 0);
            d.moveDirection = Vector2.up;
            Set(d, "goalValue", 1f);
            return (InteractableBase)d;
        });
        var lens = Rooms.Box("Lens", new Vector3(x, -2, 0)).AddComponent<PickUpInteractable>();
        lens.Name = "Lens";
        var rotator = Rooms.Box("LensHolder", new Vector3(x, 0, 0), 1f).AddComponent<LensRotateInteractable>();
        Set(rotator, "rotationAxis", Vector3.forward);
        Set(rotator, "maximumRotation", new Vector3(0, 0, 180));
        Set(rotator, "portalPieces", new List<Transform>());
        Set(rotator, "lens", lens);
        Set(rotator, "myInteractAudio", sound);
        carousel = new GameObject("Carousel").transform;
        var puzzle = new GameObject("LensPuzzle").AddComponent<LensPuzzle>();
        puzzle.interactables = drawers.Concat(new InteractableBase[] { rotator, lens }).ToList();
        Set(puzzle, "carousel", carousel.gameObject);
        Set(puzzle, "curve", AnimationCurve.Linear(0, 0, 1, 1));
        return puzzle;
    }

    [Fact]
    public void TheCarouselOpensTurnsAndClosesAsTheLensIsFreedAndASavedStepIsRestored()
    {
        LensPuzzle live = null, saved = null; Transform liveCarousel = null, savedCarousel = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("Interactables").AddComponent<InteractablesManager>().interactables = new List<InteractableBase>();
            new GameObject("Inventory").AddComponent<InventorySystem>();
            Set(new GameObject("WoodCreak", typeof(AudioSource)).AddComponent<WoodCreakSound>(), "woodCreakSound", Rooms.Sound());
            live = Carousel(-3, out liveCarousel);
            saved = Carousel(3, out savedCarousel);
        });
        Host.Frame();
        // Jumping straight to step 2 and calling Initialize restores that state: the carousel is
        // already turned to 120 degrees and the rotator (index 2) is disabled.
        saved.CurrentPuzzleStep = 2;
        saved.Initialize();
        Assert.Equal(120f, savedCarousel.localEulerAngles.y, 1);
        Assert.False(saved.interactables[2].enabled);

        Vector3 Pos(LensPuzzle p, int i) => p.interactables[i].transform.position;
        // Gives 40 points on a circle of radius 0.4 around c, at angles from 5° to 200° in 5°
        // steps. The drag at 289 presses at angle 0, so it sweeps the rotator past 180°.
        IEnumerable<Vector3> HalfTurn(Vector3 c) =>
            Enumerable.Range(1, 40).Select(i => c + 0.4f * new Vector3(Mathf.Cos(i * 5 * Mathf.Deg2Rad), Mathf.Sin(i * 5 * Mathf.Deg2Rad), 0));

        // A drawer pulled half way stays open, both pulled out open the carousel.
        Drag(Pos(live, 0), Line(Pos(live, 0), Pos(live, 0) + new Vector3(0, 0.6f, 0)));
        // The second drawer is pulled two units, far beyond its limit. The step stays 0 until the
        // first drawer is also pulled fully. The puzzle then reaches step 1 and the carousel turns
        // to 120 degrees within 1.2 seconds.
        Drag(Pos(live, 1), Line(Pos(live, 1), Pos(live, 1) + new Vector3(0, 2, 0)));
        Assert.Equal(0, live.CurrentPuzzleStep);
        Drag(Pos(live, 0), Line(Pos(live, 0), Pos(live, 0) + new Vector3(0, 2, 0)));
        Host.Run(1.2f);
        Assert.Equal(1, live.CurrentPuzzleStep);
        Assert.Equal(120f, liveCarousel.localEulerAngles.y, 1);

        Drag(Pos(live, 2) + new Vector3(0.4f, 0, 0), HalfTurn(Pos(live, 2)));
        Assert.Equal(2, live.CurrentPuzzleStep);
        Assert.True(live.interactables[3].enabled);

        // The lens is clicked in both puzzles. The live puzzle reaches step 3 by play and the
        // restored one from step 2, and both carousels end at 240 degrees.
        foreach (LensPuzzle p in new[] { live, saved }) Rooms.Click(Pos(p, 3));
        Host.Run(1.5f);
        Assert.Equal(3, live.CurrentPuzzleStep);
        Assert.Equal(3, saved.CurrentPuzzleStep);
        Assert.Equal(240f, liveCarousel.localEulerAngles.y, 1);
        Assert.Equal(240f, savedCarousel.localEulerAngles.y, 1);
    }
}
