// Job: 3D room puzzles, rails and masks: turning the handle frees the maze's pawns; a pawn cannot
// slide onto a node another pawn holds, and all four at their ends open the doors and the pickup; that
// end starts the second stage, whose placement spots take both pawns.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact builds the maze through Host.Build and then plays it with pointer drags, as seen from
/// above.
/// </summary>
public class MaskRailTest : EngineTest
{
    // Presses on a world point, moves the pointer through the given screen points, a frame each, and lets go.
    static void Drag(Vector3 from, Func<Vector3, int, Vector3> screenPoint)
    {
        Vector3 start = Camera.main.WorldToScreenPoint(from);
        Host.Pointer(start.x, start.y);
        Host.Press();
        // Moves the pointer over 26 frames, i = 0 to 25. With Right, the last point is 500 pixels
        // right of the start.
        for (int i = 0; i <= 25; i++)
        {
            Vector3 p = screenPoint(start, i);
            Host.Pointer(p.x, p.y);
            Host.Frame();
        }
        Host.Release();
        // One second after release lets a pawn snap to a node.
        Host.Run(1f);
    }

    /// <summary>
    /// Moves 20 pixels right per frame.
    /// </summary>
    static Vector3 Right(Vector3 start, int frame) => start + new Vector3(20 * frame, 0, 0);

    MazeMovementPuzzle maze; RotateInteractable handle; GameObject pickup;
    Transform leftDoor; readonly Dictionary<string, RailSlideInteractable> pawns = new Dictionary<string, RailSlideInteractable>();
    /// <summary>
    /// The rail settings type is a non-public nested type, so it is found by name and later built
    /// with Activator using nonPublic.
    /// </summary>
    static readonly Type settingsType = typeof(MazeMovementPuzzle).GetNestedType("RailSlideInteractableSettings", System.Reflection.BindingFlags.NonPublic);

    // The maze seen from above: four pawns on rails, the handle that frees them, the doors and the pickup behind them.
    void BuildMaze(Action more = null)
    {
        Host.Build(() =>
        {
            Camera cam = Rooms.Camera3D();
            // The camera looks straight down from y = 10, so screen x follows world x.
            cam.transform.position = new Vector3(0, 10, 0);
            cam.transform.rotation = Quaternion.Euler(90, 0, 0);
            var board = Rooms.Box("Board", Vector3.zero);
            // The board is a thin 20 by 20 collider on layer 8. The pawns' ray mask 1 << 8 hits
            // only that layer.
            board.GetComponent<BoxCollider>().size = new Vector3(20, 0.1f, 20);
            board.layer = 8;
            var settings = ScriptableObject.CreateInstance<MazePuzzleNodeSettings>();
            Set(settings, "_snapDistanceMargin", 0.3f);
            RailNode Node(float x, float z) { var n = new GameObject("Node").AddComponent<RailNode>(); n.transform.position = new Vector3(x, 0, z); Set(n, "_nodeSettings", settings); return n; }
            // Links each node only to its neighbours in the row. For a, x, bEnd, node x is linked
            // to both a and bEnd.
            void Link(params RailNode[] row) { for (int i = 0; i < row.Length; i++) row[i].connectedNodes = row.Where((n, j) => Math.Abs(i - j) == 1).ToArray(); }

            // The top row at z = 2 is a (-2), x (0) and bEnd (2). Below it, c and cEnd are at z =
            // 0, and d and dEnd are at z = -2.
            RailNode a = Node(-2, 2), x = Node(0, 2), bEnd = Node(2, 2), c = Node(-2, 0), cEnd = Node(0, 0), d = Node(-2, -2), dEnd = Node(0, -2);
            Link(a, x, bEnd); Link(c, cEnd); Link(d, dEnd);
            var rails = Array.CreateInstance(settingsType, 4);
            // A's end node x is B's start node, so A can only reach x after B has left it.
            var starts = new[] { ("A", a, x), ("B", x, bEnd), ("C", c, cEnd), ("D", d, dEnd) };
            for (int i = 0; i < 4; i++)
            {
                var pawn = Rooms.Box("Pawn" + starts[i].Item1, starts[i].Item2.transform.position).AddComponent<RailSlideInteractable>();
                // The pawns are dragged along the board's layer alone.
                pawn.RayCastLayerMask = 1 << 8;
                pawn.SnapSpeed = 5;
                pawns[starts[i].Item1] = pawn;
                // Each rail entry pairs a pawn with its start and end nodes.
                object rail = Activator.CreateInstance(settingsType, true);
                Set(rail, "_interactable", pawn); Set(rail, "_startNode", starts[i].Item2); Set(rail, "_endNode", starts[i].Item3);
                rails.SetValue(rail, i);
            }
            handle = Rooms.Box("Handle", new Vector3(3, 0, -3), 1f).AddComponent<RotateInteractable>();
            Set(handle, "rotationAxis", Vector3.up);
            Set(handle, "targetRotation", new Vector3(0, 90, 0));
            Set(handle, "maximumRotation", new Vector3(0, 90, 0));
            maze = new GameObject("Maze", typeof(Animator)).AddComponent<MazeMovementPuzzle>();
            // The handle comes first, followed by the four pawns.
            maze.interactables = new List<InteractableBase> { handle }.Concat(pawns.Values).ToList();
            Set(maze, "_interactableSettings", rails);
            Set(maze, "animator", maze.GetComponent<Animator>());
            leftDoor = new GameObject("LeftDoor").transform;
            Set(maze, "leftdoor", leftDoor);
            Set(maze, "rightDoor", new GameObject("RightDoor").transform);
            Set(maze, "platform", new GameObject("Platform").transform);
            Set(maze, "pikcup", pickup = new GameObject("Pickup"));
            // The pickup starts hidden. In the second fact the pieces are its children, so they
            // are inactive until it is shown.
            pickup.SetActive(false);
            // Extra objects for the second fact are built in the same Build call.
            more?.Invoke();
        });
        Host.Frame();
    }

    void TurnTheHandle()
    {
        // Starts 0.4 units right of the handle and moves round it in the XZ plane, 4 degrees per
        // frame. Over frames 0 to 25 that sweeps 100 degrees, past the 90-degree target.
        Drag(handle.transform.position + new Vector3(0.4f, 0, 0), (start, i) => Camera.main.WorldToScreenPoint(
            handle.transform.position + 0.4f * new Vector3(Mathf.Cos(i * 4 * Mathf.Deg2Rad), 0, Mathf.Sin(i * 4 * Mathf.Deg2Rad))));
    }

    [Fact]
    public void APawnWaitsForAHeldNodeAndAllFourAtTheirEndsOpenTheMaze()
    {
        BuildMaze();

        // The pawns stay put until the handle is turned a quarter.
        Drag(pawns["A"].transform.position, Right);
        // A pawn dragged before the handle is turned is expected to stay at x = -2.
        Assert.Equal(-2f, pawns["A"].transform.position.x, 2);
        TurnTheHandle();
        Assert.True(handle.GetIsFinished());

        // A cannot move onto the node B stands on; once B has moved on, it can.
        Drag(pawns["A"].transform.position, Right);
        Assert.Equal(-2f, pawns["A"].transform.position.x, 2);
        // B moves first to free node x, then A, then C. The pickup stays hidden until D also
        // reaches its end.
        foreach (string p in new[] { "B", "A", "C" }) Drag(pawns[p].transform.position, Right);
        Assert.False(pickup.activeSelf);
        Drag(pawns["D"].transform.position, Right);
        Host.Run(2f);
        // The values pair with A, B, C and D: A ends on x at 0, B on bEnd at 2, and C and D at 0.
        Assert.Equal(new[] { 0f, 2f, 0f, 0f }, pawns.Values.Select(p => (float)Math.Round(p.transform.position.x, 2)));
        Assert.True(pickup.activeSelf);
        // The left door is expected to have moved forward past z = 0.02.
        Assert.True(leftDoor.localPosition.z > 0.02f);
    }

    [Fact]
    public void TheFirstStagesEndStartsTheSecondWhoseSpotsTakeBothPawns()
    {
        CameraNode secondNode = null; MazePlacementPuzzle placement = null; List<UIInteractable> slots = null;
        var spots = new List<RailPlaceInteractable>(); var pieces = new List<PickUpInteractable>();
        BuildMaze(() =>
        {
            // There are two inventory slots, one for each picked-up piece.
            slots = Rooms.Inventory(2);
            Rooms.Cameras3D(Rooms.Node("Base"));
            var second = new GameObject("SecondMaze", typeof(Animator)).AddComponent<MazeMovementPuzzle>();
            second.interactables = new List<InteractableBase>();
            // The second maze is given zero rails.
            Set(second, "_interactableSettings", Array.CreateInstance(settingsType, 0));
            placement = new GameObject("SecondPlacement").AddComponent<MazePlacementPuzzle>();
            placement.mazeMovementPuzzle = second;
            for (int i = 0; i < 2; i++)
            {
                // Each piece is parented to the pickup, so it becomes clickable only when the
                // first stage shows the pickup.
                var piece = Rooms.Box("MazePawn" + i, new Vector3(5, 0, 2 * i), 0.5f, pickup.transform).AddComponent<PickUpInteractable>();
                piece.Name = piece.name;
                Set(piece, "demoMode", true);
                pieces.Add(piece);
                var spot = Rooms.Box("Spot" + i, new Vector3(-5, 0, 2 * i)).AddComponent<RailPlaceInteractable>();
                // Each spot names one piece, so spot i takes piece i.
                spot.ObjectName = piece.name;
                spot.InteractablesToEnable = new List<InteractableBase>();
                spot.RenderersToEnable = new List<Renderer>();
                // The spots and their colliders start off. The test expects them enabled once both
                // pieces are picked up.
                spot.enabled = spot.GetComponent<Collider>().enabled = false;
                spots.Add(spot);
            }
            placement.interactables = spots.Cast<InteractableBase>().ToList();
            var start = new GameObject("MazeStart", typeof(Animator)).AddComponent<MazePuzzleInitializer>();
            Set(start, "handle", Rooms.Box("HandleSocket", new Vector3(8, 0, 8)).AddComponent<PlaceInteractable>());
            start.PuzzleAnimator = start.GetComponent<Animator>();
            start.WaiverAnimatorTriggerName = "Waiver";
            start.CameraSecondGlobalNode = Rooms.Node("SecondGlobal");
            start.CameraSecondNode = secondNode = Rooms.Node("Second");
            start.InitialMazeMovementPuzzle = maze;
            start.SecondStagePawnPlacementPuzzle = placement;
        });

        Host.Run(2f);
        TurnTheHandle();
        foreach (string p in new[] { "B", "A", "C", "D" }) Drag(pawns[p].transform.position, Right);
        // Waits up to 15 seconds for the camera to reach the second stage's node and stop moving.
        Assert.True(Host.RunUntil(() => CameraManager3D.instance.currentNode == secondNode && !CameraManager3D.instance.isTransitioning, 15f));
        foreach (PickUpInteractable piece in pieces) Rooms.Click(piece.transform.position);
        Host.Run(0.5f);
        Assert.True(spots.All(s => s.enabled));

        // Piece i is dragged from slot i to spot i, with half a second after each drag.
        for (int i = 0; i < 2; i++) { Rooms.DragFromSlot(slots[i], spots[i].transform.position); Host.Run(0.5f); }
        Assert.True(placement.GetIsFinished());
    }
}
