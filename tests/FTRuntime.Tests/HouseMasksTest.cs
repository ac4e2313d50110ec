// Job: 2D house puzzles, masks and cube ending: a press on Albert's breast pocket opens it
// (new sprite, the paper shows, the pocket's view change becomes usable) once only.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class HouseMasksTest : EngineTest
{
    [Fact]
    public void PressingThePocketOpensItOnce()
    {
        SpriteRenderer pocket = null, paper = null;
        ButtonInteractable button = null;
        Sprite open = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
        Host.Build(() =>
        {
            Rooms.Camera3D();
            button = Rooms.Box("PocketButton", Vector3.zero).AddComponent<ButtonInteractable>();
            var pocketGo = new GameObject("Pocket", typeof(SpriteRenderer));
            pocket = pocketGo.GetComponent<SpriteRenderer>();
            pocketGo.AddComponent<ChangeCameraView2D>().enabled = false;
            paper = new GameObject("Paper", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            paper.enabled = false;
            var puzzle = new GameObject("BreastPocket").AddComponent<BreastPocketPuzzle>();
            puzzle.interactables = new List<InteractableBase> { button };
            Set(puzzle, "pocket", pocket);
            Set(puzzle, "newSprite", open);
            Set(puzzle, "paper", paper);
        });
        Host.Frame();

        Rooms.Click(button.transform.position);
        Host.Run(0.5f);
        Assert.Same(open, pocket.sprite);
        Assert.True(paper.enabled);
        Assert.True(pocket.GetComponent<ChangeCameraView2D>().enabled);
        Assert.False(button.enabled);

        // The button is spent: pressing it again neither reopens nor throws.
        pocket.sprite = null;
        Rooms.Click(button.transform.position);
        Host.Run(0.5f);
        Assert.Null(pocket.sprite);
    }
}
