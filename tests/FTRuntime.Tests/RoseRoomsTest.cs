// Job: Rose's 2D rooms (LanternPuzzle): lighting the candle holder frees the lantern, picking it up
// completes the puzzle and puts it in the inventory; the saved step is restored through Initialize.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RoseRoomsTest : EngineTest
{
    LanternPuzzle puzzle;
    ToggleActive candleHolder;
    PickUpInteractable lantern;

    void BuildLanternRoom(int savedStep = 0)
    {
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("Managers", typeof(InteractablesManager), typeof(InventorySystem));
            lantern = new GameObject("Lantern", typeof(BoxCollider), typeof(SpriteRenderer), typeof(AudioSource)).AddComponent<PickUpInteractable>();
            lantern.transform.position = new Vector3(1, 0, 0);
            lantern.RenderersToDisable = new List<Renderer>();
            candleHolder = Rooms.Box("CandleHolder", new Vector3(-1, 0, 0)).AddComponent<ToggleActive>();
            foreach (string list in new[] { "initialStateRenderers", "newStateRenderers" }) Set(candleHolder, list, new List<SpriteRenderer>());
            foreach (string list in new[] { "initialStateColliders", "newStateColliders" }) Set(candleHolder, list, new List<Collider>());
            foreach (string list in new[] { "initialStateObjects", "newStateObjects" }) Set(candleHolder, list, new List<GameObject>());
            Set(candleHolder, "initialStateInteractables", new List<InteractableBase>());
            Set(candleHolder, "newStateInteractables", new List<InteractableBase> { lantern });
            Set(candleHolder, "myInteractAudio", Rooms.Sound());
            puzzle = new GameObject("Lantern Puzzle").AddComponent<LanternPuzzle>();
            puzzle.interactables = new List<InteractableBase> { lantern };
            puzzle.Id = "lantern";
            Set(puzzle, "cameraNodes", new List<CameraNode>());
            Set(puzzle, "candleHolder", candleHolder);
        });
        Host.Frame();
        if (savedStep > 0)
        {
            puzzle.CurrentPuzzleStep = savedStep;
            puzzle.Initialize();
        }
    }

    [Fact]
    public void LightingTheCandleFreesTheLanternAndAReloadKeepsItTaken()
    {
        BuildLanternRoom();
        Rooms.Click(lantern.transform.position);
        Host.Run(0.5f);
        Assert.False(lantern.GetIsFinished());

        Rooms.Click(candleHolder.transform.position);
        Assert.True(lantern.enabled);
        Rooms.Click(lantern.transform.position);
        Host.Run(0.5f);
        Assert.True(puzzle.GetIsFinished());
        Assert.Equal(1, puzzle.CurrentPuzzleStep);
        Assert.Contains(lantern, InventorySystem.instance.interactables);

        Assert.Empty(Host.Errors);
        Host.Reset();
        BuildLanternRoom(savedStep: 1);
        Assert.False(candleHolder.GetCurrentState());
        Assert.False(lantern.enabled);
        Assert.False(lantern.GetComponent<SpriteRenderer>().enabled);
    }
}
