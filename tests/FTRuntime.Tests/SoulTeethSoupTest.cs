// Job: soul, teeth and soup. SpoonPuzzle: once the mask puzzle activates it, pressing the corner frees
// the scroll, sliding the scroll aside frees the spoon, taking it ends the puzzle. Tooth2DPuzzle: the six
// sliders set to the variant's code open the shutter and free the chalk. Saved steps are restored.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test builds a room from code, drives it with clicks and drags, and then rebuilds it with a
/// saved step to check the restored state.
/// </summary>
public class SoulTeethSoupTest : EngineTest
{
    SpoonPuzzle puzzle;
    RoseMaskPuzzle mask;
    GameObject corner, square;
    DisplaceInteractable scroll;
    PickUp2DInteractable spoon;

    /// <summary>
    /// Builds a world object at the position with a half-unit collider, a sprite renderer and an
    /// audio source, then adds T.
    /// </summary>
    static T Sprite<T>(string name, Vector3 position) where T : Component
    {
        var go = new GameObject(name, typeof(BoxCollider), typeof(SpriteRenderer), typeof(AudioSource));
        go.transform.position = position;
        go.GetComponent<BoxCollider>().size = Vector3.one * 0.5f;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Builds the mask puzzle next to the spoon puzzle; the test later expects the mask at step 6
    /// once the scroll is slid. A saved step above zero is written after the first frame and
    /// followed by Initialize.
    /// </summary>
    void BuildKitchen(int savedStep = 0)
    {
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("Managers", typeof(InteractablesManager), typeof(InventorySystem));
            mask = new GameObject("Rose Mask", typeof(AudioSource)).AddComponent<RoseMaskPuzzle>();
            mask.interactables = new List<InteractableBase>();
            Set(mask, "cameraNodes", new List<CameraNode>());
            Set(mask, "rose", new GameObject("Rose").transform);

            // The corner starts inactive; Activate is expected to show it.
            corner = Sprite<ButtonInteractable>("Corner", new Vector3(2, 1, 0)).gameObject;
            corner.SetActive(false);
            square = new GameObject("Square");
            scroll = Sprite<DisplaceInteractable>("Scroll", new Vector3(0, 0, 0));
            scroll.enabled = false;
            scroll.moveDirection = Vector2.right;
            // The scroll starts at its minimum. Its maximum also moves it down, to y -1.1, and
            // that full offset is the expected position after the drag and after a restore.
            scroll.minimalDisplacement = new Vector3(-1.977f, 0, 0);
            scroll.maximumDisplacement = new Vector3(1.582f, -1.1f, 0);
            scroll.currentDisplacement = scroll.minimalDisplacement;
            Set(scroll, "goalValue", 1f);
            // The scroll's component is disabled and its object is inactive until the corner is
            // pressed.
            scroll.gameObject.SetActive(false);
            spoon = Sprite<PickUp2DInteractable>("Spoon", new Vector3(-2, 2, 0));
            spoon.RenderersToDisable = new List<Renderer>();

            puzzle = new GameObject("Spoon Puzzle").AddComponent<SpoonPuzzle>();
            puzzle.interactables = new List<InteractableBase>();
            puzzle.Id = "spoon";
            Set(puzzle, "cameraNodes", new List<CameraNode>());
            Set(puzzle, "corner", corner);
            Set(puzzle, "square", square);
            Set(puzzle, "scroll", scroll.gameObject);
            Set(puzzle, "spoon", spoon);
            Set(puzzle, "blue", new GameObject("Blue").AddComponent<SpriteRenderer>());
            Set(puzzle, "mirrorCode", new GameObject("Mirror Code").AddComponent<SpriteRenderer>());
            Set(puzzle, "mirrorCode2", new GameObject("Mirror Code 2").AddComponent<SpriteRenderer>());
        });
        Host.Frame();
        if (savedStep > 0)
        {
            puzzle.CurrentPuzzleStep = savedStep;
            puzzle.Initialize();
        }
    }

    /// <summary>
    /// Presses on the target and moves the pointer right by pixels / 20 per frame for 20 frames,
    /// then releases and runs 0.5 s.
    /// </summary>
    void Drag(Transform target, float pixels)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(target.position);
        Host.Pointer(p.x, p.y);
        Host.Press();
        Host.Frame();
        for (int i = 1; i <= 20; i++) { Host.Pointer(p.x + pixels * i / 20f, p.y); Host.Frame(); }
        Host.Release();
        Host.Run(0.5f);
    }

    [Fact]
    public void TheCornerTheScrollAndTheSpoonInTurn()
    {
        BuildKitchen();
        // Activate is called directly by the test.
        puzzle.Activate();
        Assert.True(corner.activeSelf);

        Rooms.Click(corner.transform.position);
        Host.Run(0.5f);
        Assert.Equal(2, puzzle.CurrentPuzzleStep);
        Assert.False(square.activeSelf);
        Assert.True(scroll.enabled);
        Assert.False(spoon.enabled);

        // A quarter of the screen width slides the scroll to its maximum and gives step 3.
        Drag(scroll.transform, Screen.width / 4f);
        Assert.Equal(3, puzzle.CurrentPuzzleStep);
        Assert.Equal(6, mask.CurrentPuzzleStep);
        Assert.Equal(scroll.maximumDisplacement, scroll.transform.localPosition);
        Assert.True(spoon.enabled);

        Rooms.Click(spoon.transform.position);
        Host.Run(0.5f);
        Assert.Equal(4, puzzle.CurrentPuzzleStep);
        // Taking the spoon gives step 4 and puts it in the inventory.
        Assert.Contains(spoon, InventorySystem.instance.interactables);

        Assert.Empty(Host.Errors);
        Host.Reset();
        // Rebuilt at step 4, the corner is hidden, the scroll is shown at its maximum, and the
        // spoon is disabled and not drawn.
        BuildKitchen(savedStep: 4);
        Assert.False(corner.activeSelf);
        Assert.True(scroll.gameObject.activeSelf);
        Assert.Equal(new Vector3(1.582f, -1.1f, 0), scroll.transform.localPosition);
        Assert.False(spoon.enabled);
        Assert.False(spoon.GetComponent<SpriteRenderer>().enabled);
    }

    Tooth2DPuzzle tooth;
    List<IndexSliderInteractable> sliders;
    Transform shutter;
    PickUp2DInteractable chalk;

    /// <summary>
    /// Six sliders are spaced one unit apart from x -2.5. Each slides 0.15 units right across 3
    /// options. otherSliders gets one new transform per slider.
    /// </summary>
    void BuildToothRoom(int variant, int savedStep = 0)
    {
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("Token").AddComponent<GameTokenManager>().id = variant;
            new GameObject("Managers", typeof(InteractablesManager), typeof(InventorySystem));
            sliders = Enumerable.Range(0, 6).Select(i =>
            {
                var slider = Sprite<IndexSliderInteractable>("Slider" + i, new Vector3(i - 2.5f, 0, 0));
                slider.moveDirection = Vector2.right;
                slider.minimalDisplacement = slider.currentDisplacement = slider.transform.localPosition;
                slider.maximumDisplacement = slider.transform.localPosition + new Vector3(0.15f, 0, 0);
                Set(slider, "options", 3);
                return slider;
            }).ToList();
            chalk = Sprite<PickUp2DInteractable>("Chalk", new Vector3(0, 2.5f, 0));
            chalk.RenderersToDisable = new List<Renderer>();
            shutter = new GameObject("Shutter").transform;

            tooth = new GameObject("Tooth Puzzle", typeof(AudioSource)).AddComponent<Tooth2DPuzzle>();
            tooth.interactables = sliders.Cast<InteractableBase>().ToList();
            tooth.Id = "tooth";
            Set(tooth, "cameraNodes", new List<CameraNode>());
            Set(tooth, "door", shutter);
            Set(tooth, "otherDoor", new GameObject("Other Shutter"));
            Set(tooth, "chalk", chalk);
            Set(tooth, "piecesParent", new GameObject("Pieces"));
            Set(tooth, "otherSliders", sliders.Select(s => new GameObject("Other Slider").transform).ToList());
            Set(tooth, "shutterOpen", Rooms.Sound());
        });
        Host.Frame();
        if (savedStep > 0)
        {
            tooth.CurrentPuzzleStep = savedStep;
            tooth.Initialize();
        }
    }

    /// Slides each slider to the given notch (of three) from where it stands.
    void SetSliders(int[] notches)
    {
        for (int i = 0; i < 6; i++)
            Drag(sliders[i].transform, (notches[i] - sliders[i].CurrentIndex) * Screen.width / 16f);
    }

    /// <summary>
    /// Each variant's code is the other variant's otherCode.
    /// </summary>
    [Theory]
    [InlineData(0, new[] { 1, 0, 2, 0, 1, 1 }, new[] { 2, 0, 1, 1, 0, 2 })]
    [InlineData(1, new[] { 2, 0, 1, 1, 0, 2 }, new[] { 1, 0, 2, 0, 1, 1 })]
    public void TheVariantsCodeOpensTheShutter(int variant, int[] code, int[] otherCode)
    {
        BuildToothRoom(variant);
        // The other variant's code is set first and must leave the puzzle at step 0 with the chalk
        // disabled.
        SetSliders(otherCode);
        Assert.Equal(otherCode, sliders.Select(s => s.CurrentIndex));
        Assert.Equal(0, tooth.CurrentPuzzleStep);
        Assert.False(chalk.enabled);

        SetSliders(code);
        // Three seconds after the right code, the step is 1 and the shutter has reached y -3.158.
        Host.Run(3f);
        Assert.Equal(1, tooth.CurrentPuzzleStep);
        Assert.Equal(-3.158f, shutter.localPosition.y, 3);
        Rooms.Click(chalk.transform.position);
        Host.Run(0.5f);
        Assert.Equal(2, tooth.CurrentPuzzleStep);

        Assert.Empty(Host.Errors);
        Host.Reset();
        // Rebuilt at step 2, the shutter is at the same y after 0.5 s, and the chalk's sprite
        // renderer is off.
        BuildToothRoom(variant, savedStep: 2);
        Host.Run(0.5f);
        Assert.Equal(-3.158f, shutter.localPosition.y, 3);
        Assert.False(chalk.GetComponent<SpriteRenderer>().enabled);
    }
}
