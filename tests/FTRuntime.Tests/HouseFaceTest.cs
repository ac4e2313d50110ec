// Job: 2D house puzzles, the face: with Albert's mouth open (a saved step restored), pressing
// the teeth in the variant's order gives the tooth; a wrong tooth starts the order over.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class HouseFaceTest : EngineTest
{
    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void TheTeethInTheVariantsOrderGiveTheTooth(int tokenId)
    {
        List<AlbertToothInteractable> teeth = null;
        PickUp2DInteractable tooth = null;
        AlbertMouthPuzzle puzzle = null;
        GameObject openMouth = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("Token").AddComponent<GameTokenManager>().id = tokenId;
            var managers = new GameObject("Managers");
            managers.AddComponent<InteractablesManager>().interactables = new List<InteractableBase>();
            managers.AddComponent<InventorySystem>();
            new GameObject("ClosedMouth");
            openMouth = new GameObject("OpenMouth");
            openMouth.SetActive(false);
            teeth = Enumerable.Range(0, 20).Select(i =>
            {
                // Twenty teeth in two rows of ten under the inactive OpenMouth; tooth i sits at x
                // = i % 10 - 4.5, so tooth 17 is at (2.5, -1).
                var t = Rooms.Box("Tooth" + i, new Vector3(i % 10 - 4.5f, i < 10 ? 1 : -1, 0), 0.5f, openMouth.transform).AddComponent<AlbertToothInteractable>();
                foreach (string s in new[] { "wiggle", "wiggleLeft", "wiggleRight", "resetEvent" }) Set(t, s, Rooms.Sound());
                Set(t, "bounceCurve", AnimationCurve.Linear(0, 0, 1, 1));
                Set(t, "retreatCurve", AnimationCurve.Linear(0, 0, 1, 1));
                return t;
            }).ToList();
            var place = Rooms.Box("ToothPlace", new Vector3(0, 3, 0)).AddComponent<PlaceInteractable>();
            place.RenderersToEnable = new List<Renderer>();
            tooth = Rooms.Box("LooseTooth", new Vector3(3, 3, 0)).AddComponent<PickUp2DInteractable>();
            tooth.RenderersToDisable = new List<Renderer>();
            puzzle = new GameObject("Mouth", typeof(AudioSource)).AddComponent<AlbertMouthPuzzle>();
            // The place is appended after the twenty teeth, at index 20.
            puzzle.interactables = teeth.Cast<InteractableBase>().Append(place).ToList();
            // These orders must match the order arrays the test presses below: 2, 5, 11, 17, 8 for
            // tokenId 0 and 14, 9, 12, 7, 19 for tokenId 1.
            Set(puzzle, "actionTeeth", new[] { 2, 5, 11, 17, 8 }.Select(i => teeth[i]).ToList());
            Set(puzzle, "hintTeeth", new[] { 0, 1, 3, 4, 6 }.Select(i => teeth[i]).ToList());
            Set(puzzle, "actionTeethAlt", new[] { 14, 9, 12, 7, 19 }.Select(i => teeth[i]).ToList());
            Set(puzzle, "hintTeethAlt", new[] { 10, 13, 15, 16, 18 }.Select(i => teeth[i]).ToList());
            Set(puzzle, "tooth", tooth);
            // GameObject.Find only returns active objects, so ClosedMouth has to stay active at
            // build for this lookup to work.
            Set(puzzle, "closedMouth", GameObject.Find("ClosedMouth"));
            Set(puzzle, "openMouth", openMouth);
            Set(puzzle, "mouth", new GameObject("MouthSprite", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
            Set(puzzle, "openMouthEvent", Rooms.Sound());
            Set(puzzle, "toothPickup", Rooms.Sound());
        });
        Host.Frame();
        // Restoring step 1 opens the mouth, and that activates the teeth under it, which the
        // presses below need.
        puzzle.CurrentPuzzleStep = 1;
        puzzle.Initialize();
        Host.Frame();
        Assert.True(openMouth.activeSelf);

        int[] order = tokenId == 0 ? new[] { 2, 5, 11, 17, 8 } : new[] { 14, 9, 12, 7, 19 };
        // A wrong tooth in the middle starts over; the order pressed afresh then finishes it.
        foreach (int i in order.Take(3).Append(order[4])) Press(teeth[i]);
        // The wrong press is the fifth tooth of the order itself, pressed out of place in fourth
        // position rather than a hint tooth, and it leaves the step at 1.
        Assert.Equal(1, puzzle.CurrentPuzzleStep);
        foreach (int i in order) Press(teeth[i]);
        Host.Run(1f);
        Assert.Equal(2, puzzle.CurrentPuzzleStep);
        Assert.False(teeth[order[4]].gameObject.activeSelf);
        Assert.Contains(tooth, InventorySystem.instance.interactables);
    }

    /// <summary>
    /// Each press waits 0.4 seconds before the next tooth is clicked.
    /// </summary>
    static void Press(Component c)
    {
        Rooms.Click(c.transform.position);
        Host.Run(0.4f);
    }
}
