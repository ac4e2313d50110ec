// Job: words, slates and scrolls (SymbolBoxPuzzle): turning the four symbol bands to the variant's
// code opens the box and frees the coal, the other variant's code does not, and the saved step is restored.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class WordsSlatesTest : EngineTest
{
    SymbolBoxPuzzle box;
    List<ButtonInteractable> arrows;
    GameObject oldBox, newBox;
    PickUp2DInteractable coal;
    CrowPuzzle crow;

    /// <summary>
    /// Builds the whole scene inside Host.Build, then runs one frame so the components start up
    /// before the test reads them. A saved step above zero is restored afterwards by setting
    /// CurrentPuzzleStep and calling Initialize again.
    /// </summary>
    void BuildSymbolBox(int variant, int savedStep = 0)
    {
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            // The token id is the variant, and it decides which of the two codes in the test data
            // opens the box.
            new GameObject("Token").AddComponent<GameTokenManager>().id = variant;
            new GameObject("Managers", typeof(InteractablesManager), typeof(InventorySystem));
            var tutorial = new GameObject("Tutorial").AddComponent<TutorialManager>();
            Set(tutorial, "textBackground", new GameObject("Hint Background", typeof(Image)).GetComponent<Image>());
            var view = new GameObject("Box View").AddComponent<Camera2DView>();
            view.transform.position = cam.transform.position;
            Rooms.Cameras2D(cam, view);

            crow = new GameObject("Crow", typeof(AudioSource)).AddComponent<CrowPuzzle>();
            crow.interactables = new List<InteractableBase>();
            Set(crow, "cameraNodes", new List<CameraNode>());

            // Arrow i sits at x = -1 for even i and x = 1 for odd i, and at y = i/2 - 1.5. Each
            // band gets one pair on its own row, for example arrows 6 and 7 at y 1.5.
            arrows = Enumerable.Range(0, 8).Select(i => Rooms.Box("Arrow" + i, new Vector3(i % 2 * 2 - 1, i / 2 - 1.5f, 0)).AddComponent<ButtonInteractable>()).ToList();
            oldBox = new GameObject("Closed Box");
            newBox = new GameObject("Open Box");
            for (int i = 0; i < 3; i++) new GameObject("Part" + i).transform.SetParent(newBox.transform, false);
            coal = new GameObject("Coal", typeof(BoxCollider), typeof(SpriteRenderer)).AddComponent<PickUp2DInteractable>();
            // The coal hangs under the open box's third part.
            coal.transform.SetParent(newBox.transform.GetChild(2), false);
            // The position is set after parenting, so the coal sits at y 2.5 in world space, above
            // the highest arrow row at 1.5.
            coal.transform.position = new Vector3(0, 2.5f, 0);
            coal.RenderersToDisable = new List<Renderer>();

            box = new GameObject("Symbol Box", typeof(AudioSource)).AddComponent<SymbolBoxPuzzle>();
            box.interactables = arrows.Cast<InteractableBase>().ToList();
            box.Id = "symbol-box";
            Set(box, "cameraNodes", new List<CameraNode>());
            foreach (string band in new[] { "symbolBandTL", "symbolBandTR", "symbolBandBL", "symbolBandBR" })
                Set(box, band, new GameObject(band).transform);
            // Seven symbols per band, which matches the modulo 7 the test uses to reach a code
            // from another code.
            Set(box, "options", 7);
            Set(box, "oldBox", oldBox);
            Set(box, "newBox", newBox);
            Set(box, "openEvent", Rooms.Sound());
            Set(box, "myView", view);
        });
        Host.Frame();
        if (savedStep > 0)
        {
            box.CurrentPuzzleStep = savedStep;
            box.Initialize();
        }
    }

    /// Presses each band's right arrow the given number of times: the band shows that symbol.
    void Turn(params int[] symbols)
    {
        // Band k's right arrow is arrows[2k+1]. It is clicked symbols[k] times, so a band starting
        // at symbol 0 ends on that symbol.
        for (int band = 0; band < 4; band++)
            for (int i = 0; i < symbols[band]; i++) Rooms.Click(arrows[band * 2 + 1].transform.position);
        Host.Run(1f);
    }

    [Theory]
    [InlineData(0, new[] { 1, 5, 3, 6 }, new[] { 2, 0, 4, 3 })]
    [InlineData(1, new[] { 2, 0, 4, 3 }, new[] { 1, 5, 3, 6 })]
    public void TheVariantsSymbolsOpenTheBox(int variant, int[] code, int[] otherCode)
    {
        BuildSymbolBox(variant);
        Turn(otherCode);
        Assert.True(oldBox.activeSelf);
        Assert.False(coal.enabled);

        // Clicks needed per band to reach the code from otherCode, wrapping at seven. For variant
        // 0, band 0 shows 2 and needs 1: (1 - 2 + 7) % 7 = 6 clicks, and 2 + 6 = 8 wraps to 1.
        Turn(code.Select((s, band) => (s - otherCode[band] + 7) % 7).ToArray());
        Assert.Equal(1, box.CurrentPuzzleStep);
        Assert.False(oldBox.activeSelf);
        Assert.False(crow.canScreech);
        Assert.All(arrows, a => Assert.False(a.enabled));

        Rooms.Click(coal.transform.position);
        Host.Run(0.5f);
        Assert.Equal(2, box.CurrentPuzzleStep);
        Assert.Contains(coal, InventorySystem.instance.interactables);

        // Errors are checked before Host.Reset, then the box is rebuilt at step 2 to check that
        // the opened state and the taken coal are restored.
        Assert.Empty(Host.Errors);
        Host.Reset();
        BuildSymbolBox(variant, savedStep: 2);
        Assert.False(oldBox.activeSelf);
        Assert.False(coal.enabled);
        Assert.False(coal.GetComponent<SpriteRenderer>().enabled);
    }
}
