// Job: the 3D chess family: after a restored opening the player drags the king along the variant's
// path, five moves, which ejects the floppy (a wrong square sends it back); the crank opens the door.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Chess tests. Each scene is built through Host.Build, private fields are injected with Set, and
/// the king is moved by pointer drags in screen space.
/// </summary>
public class ChessTest : EngineTest
{
    ChessPuzzle chess;
    FloppyPuzzle floppies;
    Transform king, blueFloppy;
    List<BoxCollider> tiles;

    /// <summary>
    /// Tiles are numbered row by row, six to a row. BeePath steps +7 from tile 0 (column 0, row 0)
    /// to 35 (column 5, row 5), one diagonal. ButterflyPath steps +5 from 5 (column 5, row 0) to 30
    /// (column 0, row 5), the other diagonal.
    /// </summary>
    static readonly int[] BeePath = { 0, 7, 14, 21, 28, 35 }, ButterflyPath = { 5, 10, 15, 20, 25, 30 };

    /// <summary>
    /// A tiny 0.1 box at y 20, well away from the board and the items the drags and clicks aim at.
    /// </summary>
    static MeshRenderer Mesh(string name, Transform parent = null) => Rooms.Box(name, new Vector3(0, 20, 0), 0.1f, parent).GetComponent<MeshRenderer>();

    /// <summary>
    /// Builds the whole board scene with the given variant. It then writes savedStep before calling
    /// Initialize, so a test can start from a restored opening (1) or a saved win (2).
    /// </summary>
    void BuildBoard(int variant, int savedStep = 1)
    {
        Host.Build(() =>
        {
            Rooms.Camera3D();
            var cameras = new GameObject("CameraManager").AddComponent<CameraManager3D>();
            CameraNode baseNode = Rooms.Node("BaseNode", new Vector3(0, 0, -10));
            cameras.baseNode = cameras.currentNode = baseNode;
            // The variant goes into GameTokenManager.id. The tests pair variant 0 with BeePath and
            // variant 1 with ButterflyPath.
            new GameObject("Token").AddComponent<GameTokenManager>().id = variant;
            Set(new GameObject("Servo", typeof(AudioSource)).AddComponent<ServoSound>(), "servoSound", Rooms.Sound());
            SimpleAudioEvent click = Rooms.Sound(0.1f);

            var mouse = new GameObject("Mouse").AddComponent<MouseAnimations>();
            new GameObject("MouseSound", typeof(AudioSource)).transform.SetParent(mouse.transform);
            Set(mouse, "peekholeZoomed", new GameObject("Peekhole").AddComponent<CameraNode>());
            Set(mouse, "switchNode", Rooms.Box("SwitchNode", new Vector3(0, 20, 0)).AddComponent<CameraNode>());
            Set(mouse, "mouseMovementAnimator", mouse.gameObject.AddComponent<Animator>());
            Set(mouse, "animalNoise", click);

            var terminal = new GameObject("Terminal", typeof(AudioSource), typeof(AudioSource), typeof(AudioSource), typeof(AudioSource)).AddComponent<ComputerPuzzle>();
            terminal.interactables = new List<InteractableBase>();
            Set(terminal, "cameraNodes", new List<CameraNode>());
            // The terminal gets 36 localised messages, all with the same key.
            terminal.localisedMessages = Enumerable.Range(0, 36).Select(i => (I2.Loc.LocalizedString)"Menu/Continue").ToList();
            Set(terminal, "computerNode", new GameObject("ComputerNode").AddComponent<CameraNode>());
            terminal.screenText = new GameObject("Screen").AddComponent<TMPro.TextMeshPro>();
            var row = new GameObject("Row").AddComponent<TMPro.TextMeshPro>();
            new GameObject("Icon", typeof(SpriteRenderer)).transform.SetParent(row.transform);
            Set(terminal, "step1001Texts", new List<TMPro.TMP_Text> { row });
            Set(terminal, "hintRenderer", new GameObject("Hint").AddComponent<SpriteRenderer>());
            // Ten empty coffin sprites fill the list that the terminal reads.
            Set(terminal, "coffinImages", new List<Sprite>(new Sprite[10]));

            floppies = new GameObject("Floppies", typeof(AudioSource)).AddComponent<FloppyPuzzle>();
            var slot = new GameObject("Slot").AddComponent<ButtonInteractable>();
            for (int i = 0; i < 3; i++) Mesh("SlotPart" + i, slot.transform);
            floppies.interactables = new List<InteractableBase> { slot };
            Set(floppies, "cameraNodes", new List<CameraNode>());
            Set(floppies, "firstFloppy", Mesh("FirstFloppy"));
            Set(floppies, "secondFloppy", Mesh("SecondFloppy"));
            Set(floppies, "floppy1", Mesh("Floppy1").gameObject);

            var board = new GameObject("Board").transform;
            tiles = Enumerable.Range(0, 36).Select(i =>
            {
                var t = Rooms.Box("Tile" + i, Vector3.zero, 0.9f, board);
                // Column i % 6 and row i / 6 are centred by subtracting 2.5. Tile 0 sits at (-2.5,
                // -2.5) and tile 35 at (2.5, 2.5). With one unit per tile, the 0.9 size leaves
                // gaps between tiles.
                t.transform.localPosition = new Vector3(i % 6 - 2.5f, i / 6 - 2.5f, 0);
                t.layer = 12;
                // Every tile is on layer 12 with a thin 0.02 collider.
                t.GetComponent<BoxCollider>().size = new Vector3(0.9f, 0.9f, 0.02f);
                return t.GetComponent<BoxCollider>();
            }).ToList();
            // The queen starts at x 3.5, off the six columns, until the puzzle places it.
            var queen = Rooms.Box("Queen", new Vector3(3.5f, 0, 0), 0.5f, board);
            queen.AddComponent<AudioSource>(); queen.AddComponent<AudioSource>();
            var kingObject = Rooms.Box("King", Vector3.zero, 0.5f, board);
            kingObject.AddComponent<AudioSource>(); kingObject.AddComponent<AudioSource>();
            var drag = kingObject.AddComponent<ChessDragInteractable>();
            foreach (string f in new[] { "move", "moveStartEnd", "lift" }) Set(drag, f, click);
            king = kingObject.transform;
            // The king starts on the first tile of the variant's path. The -0.045 z offset puts it
            // in front of the tile face.
            king.localPosition = tiles[variant == 0 ? BeePath[0] : ButterflyPath[0]].transform.localPosition + new Vector3(0, 0, -0.045f);

            var holder = new GameObject("FloppyHolder", typeof(AudioSource), typeof(Animator));
            // The holder's Animator starts disabled, so the win assertions can see it switch on.
            holder.GetComponent<Animator>().enabled = false;
            blueFloppy = Rooms.Box("BlueFloppy", new Vector3(4, 3, 0), 0.5f, holder.transform).transform;
            blueFloppy.gameObject.AddComponent<PickUpInteractable>();
            var reset = Rooms.Box("ResetButton", new Vector3(4, -3, 0)).AddComponent<ButtonInteractable>();

            chess = new GameObject("Chess", typeof(AudioSource)).AddComponent<ChessPuzzle>();
            chess.interactables = new List<InteractableBase> { reset };
            Set(chess, "cameraNodes", new List<CameraNode>());
            Set(chess, "King", king); Set(chess, "Queen", queen.transform);
            Set(chess, "tiles", tiles);
            Set(chess, "beeKingPositions", BeePath.Select(i => tiles[i]).ToList());
            Set(chess, "butKingPositions", ButterflyPath.Select(i => tiles[i]).ToList());
            // Bee queen tiles: i = 0 gives 4, then 6i + 5 gives 11, 17, 23 and 29. Butterfly queen
            // tiles (next line): i = 0 gives 0, i = 1 gives 7, then 12, 18 and 24.
            Set(chess, "beeQueenPositions", Enumerable.Range(0, 5).Select(i => tiles[6 * i + 5 - (i == 0 ? 1 : 0)]).ToList());
            Set(chess, "butQueenPositions", Enumerable.Range(0, 5).Select(i => tiles[6 * i + (i == 1 ? 1 : 0)]).ToList());
            // These four position lists stay empty.
            foreach (string f in new[] { "KingPositions1", "KingPositions2", "KingPositions3", "KingPositions4" }) Set(chess, f, new List<BoxCollider>());
            Set(chess, "curve", AnimationCurve.Linear(0, 0, 1, 1));
            Set(chess, "redLight", Mesh("RedLight"));
            Set(chess, "blueFloppy", blueFloppy);
            Set(chess, "watchNodeZoomedOut", Rooms.Node("WatchNode", new Vector3(0, 0, -8)));
            foreach (string f in new[] { "FloppyEject", "move", "moveStartEnd", "moveMech", "correct", "inCorrect" }) Set(chess, f, click);
        });
        Host.Frame();
        // The step is written before Initialize so Initialize restores from it rather than from a
        // fresh start.
        chess.CurrentPuzzleStep = savedStep; // the board was opened before the save
        chess.Initialize();
    }

    /// <summary>
    /// Converts the king and the target tile to screen points and presses on the king. One frame
    /// passes so the grab registers; the pointer then moves to the tile over 0.5 s. After release,
    /// 3 s pass so the move, or the return to the start, can finish.
    /// </summary>
    void DragKingTo(int tile)
    {
        Vector3 from = Camera.main.WorldToScreenPoint(king.position), to = Camera.main.WorldToScreenPoint(tiles[tile].transform.position);
        Host.Pointer(from.x, from.y);
        Host.Press();
        Host.Frame();
        Host.Pointer(to.x, to.y);
        Host.Run(0.5f);
        Host.Release();
        Host.Run(3f);
    }

    /// <summary>
    /// Vector2.Distance compares only x and y, so the king's z offset over a tile does not count
    /// against the 0.1 tolerance.
    /// </summary>
    float KingFrom(int tile) => Vector2.Distance(king.position, tiles[tile].transform.position);

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void TheKingAlongTheVariantsPathEjectsTheFloppy(int variant)
    {
        BuildBoard(variant);
        // other is the other variant's path. Its third tile (15 for the bee, 14 for the butterfly)
        // is never on the player's own path.
        int[] path = variant == 0 ? BeePath : ButterflyPath, other = variant == 0 ? ButterflyPath : BeePath;

        DragKingTo(path[1]);
        DragKingTo(other[2]); // off the path: the king goes back to the start
        // Fifteen seconds let the king travel back to the start before the checks.
        Host.Run(15f);
        Assert.True(KingFrom(path[0]) < 0.1f);
        // The private move counter is back to 0 after the wrong square.
        Assert.Equal(0, Get<int>(chess, "currentStep"));

        // path[1] to path[5] are the five moves. The floppy must stay unpickable before every one
        // of them, so only the last move ejects it.
        foreach (int tile in path.Skip(1))
        {
            Assert.False(blueFloppy.GetComponent<PickUpInteractable>().enabled);
            DragKingTo(tile);
            Assert.True(KingFrom(tile) < 0.1f);
        }
        Host.Run(1f);
        // A win moves the chess puzzle to step 2 and the floppy puzzle to step 3.
        Assert.Equal(2, chess.CurrentPuzzleStep);
        Assert.True(blueFloppy.GetComponent<PickUpInteractable>().enabled);
        Assert.True(blueFloppy.parent.GetComponent<Animator>().enabled);
        Assert.Equal(3, floppies.CurrentPuzzleStep);
    }

    [Fact]
    public void ASavedWinRestoresTheEjectedFloppy()
    {
        // Saved step 2 with no moves at all should give the same ejected-floppy state as a played
        // win.
        BuildBoard(0, 2);
        Host.Run(1f);
        Assert.True(blueFloppy.GetComponent<PickUpInteractable>().enabled);
        Assert.True(blueFloppy.parent.GetComponent<Animator>().enabled);
    }

    [Fact]
    public void TwoFullTurnsOfTheCrankOpenTheChessDoor()
    {
        ChessRotateBackInteractable crank = null;
        Animator door = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            crank = Rooms.Box("Crank", Vector3.zero, 2f).AddComponent<ChessRotateBackInteractable>();
            // The crank turns about the z axis; the grabber's child Claw is part of the setup.
            Set(crank, "rotationAxis", Vector3.forward);
            var grabber = new GameObject("Grabber").transform;
            new GameObject("Claw").transform.SetParent(grabber);
            Set(crank, "grabber", grabber);
            var puzzle = new GameObject("ChessDoor", typeof(Animator)).AddComponent<ChessDoorPuzzle>();
            door = puzzle.GetComponent<Animator>();
            // The door Animator starts disabled; enabling it is the sign the door opens.
            door.enabled = false;
            puzzle.interactables = new List<InteractableBase> { crank };
            Set(puzzle, "cameraNodes", new List<CameraNode>());
        });
        Host.Frame();
        Vector3 centre = Camera.main.WorldToScreenPoint(crank.transform.position);
        // Drags the pointer around the crank's screen centre at an 80-pixel radius through
        // `degrees`. It then releases and waits 2 s for any spin-back.
        void Turn(float degrees)
        {
            Rooms.Turn(centre, 80, degrees, 5);
            Host.Release();
            Host.Run(2f);
        }

        Turn(540); // let go too soon: the crank spins back
        // After the early release, the crank's private angle has returned to exactly 0.
        Assert.Equal(0f, Get<float>(crank, "currentAngle"));
        Assert.False(door.enabled);
        // 760 degrees is more than the two full turns (720 degrees) named in the test.
        Turn(760);
        Assert.True(crank.GetIsFinished());
        Assert.True(door.enabled);
    }
}
