// Job: 2D house puzzles, 2D chess: with both pieces placed (a saved step restored), dragging the
// black piece through the variant's moves opens the hatch and gives the coin; a wrong move sends
// the piece back to its start. A solved board is restored on the variant's own last square.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class HouseChessTest : EngineTest
{
    /// <summary>
    /// Turns a flat list of x, y pairs into board squares with z at 0, so Squares(1, 1, 2, 3) gives
    /// (1, 1) and (2, 3); a trailing odd value is dropped because the length is halved with integer
    /// division.
    /// </summary>
    static List<Vector3> Squares(params int[] xy) =>
        Enumerable.Range(0, xy.Length / 2).Select(i => new Vector3(xy[2 * i], xy[2 * i + 1])).ToList();

    // The world centre of a board square (the board is 6 by 6 units, squares -3..-1 and 1..3).
    static Vector3 Centre(Vector3 square) =>
        new Vector3(square.x - 0.5f * Mathf.Sign(square.x), square.y - 0.5f * Mathf.Sign(square.y), 0);

    // The variants start on different squares and move differently.
    static readonly List<Vector3> black = Squares(1, 1, 2, 3, -1, 2, -3, -1, 2, -2);
    /// <summary>
    /// Each list holds the start square first and then four moves, so moves[4] is the last square:
    /// (2, -2), centred at (1.5, -1.5), for tokenId 0 and (-2, 2), centred at (-1.5, 1.5), for
    /// tokenId 1, which lets the restore test tell the variants apart.
    /// </summary>
    static readonly List<Vector3> blackAlt = Squares(-1, -1, -2, -3, 1, -2, 3, 2, -2, 2);
    /// <summary>
    /// BuildChessRoom's build callback fills these, so a test must build the room before it reads
    /// them.
    /// </summary>
    AlbertChessPuzzle puzzle;
    AlbertChessInteractable piece;
    PickUpInteractable coin;

    void BuildChessRoom(int tokenId)
    {
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("Token").AddComponent<GameTokenManager>().id = tokenId;
            var managers = new GameObject("Managers");
            managers.AddComponent<InteractablesManager>().interactables = new List<InteractableBase>();
            managers.AddComponent<InventorySystem>();
            var chess = new GameObject("Chess").transform;
            var board = new GameObject("Board", typeof(BoxCollider)) { layer = 12 };
            board.GetComponent<BoxCollider>().size = new Vector3(6, 6, 0.1f);
            board.transform.SetParent(chess, false);
            var white = new GameObject("White", typeof(AudioSource));
            white.transform.SetParent(chess, false);
            var blackGo = Rooms.Box("Black", Vector3.zero, 0.5f, chess);
            blackGo.AddComponent<SpriteRenderer>();
            new GameObject("BlackFront", typeof(SpriteRenderer)).transform.SetParent(blackGo.transform, false);
            piece = blackGo.AddComponent<AlbertChessInteractable>();
            piece.currentChessBoard = board.GetComponent<BoxCollider>();
            Set(piece, "whitePiece", white.transform);
            Set(piece, "blackPositions", black);
            Set(piece, "blackPositionsAlt", blackAlt);
            Set(piece, "whitePositions", Squares(-3, 3, -2, 2, -3, 1, 3, -3, -1, -3, 1, 3));
            Set(piece, "whitePositionsAlt", Squares(-3, 3, 2, 2, -3, -1, 3, 3, 1, -3, -1, 3));
            Set(piece, "move", Rooms.Sound());
            Set(piece, "moveStartEnd", Rooms.Sound());
            // The black piece starts inactive, and the tests only find it on its start square
            // after Initialize has run from a restored step.
            blackGo.SetActive(false);
            var coinThingy = new GameObject("CoinThingy");
            coinThingy.transform.position = new Vector3(0, 4, 0);
            coin = Rooms.Box("Coin", new Vector3(0, 4, 0), 0.5f, coinThingy.transform).AddComponent<PickUpInteractable>();
            coinThingy.SetActive(false);
            puzzle = new GameObject("ChessPuzzle", typeof(AudioSource)).AddComponent<AlbertChessPuzzle>();
            puzzle.interactables = new List<InteractableBase>
            {
                Rooms.Box("WhitePlace", new Vector3(-5, 0, 0)).AddComponent<PlaceInteractable>(),
                Rooms.Box("BlackPlace", new Vector3(5, 0, 0)).AddComponent<PlaceInteractable>(),
            };
            foreach (PlaceInteractable p in puzzle.interactables) p.RenderersToEnable = new List<Renderer>();
            Set(puzzle, "blackPiece", blackGo);
            Set(puzzle, "whitePiece", white);
            Set(puzzle, "coinThingy", coinThingy);
            Set(puzzle, "hatchOpen", Rooms.Sound());
        });
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void TheVariantsMovesOpenTheHatch(int tokenId)
    {
        BuildChessRoom(tokenId);
        Host.Frame();
        puzzle.CurrentPuzzleStep = 3;
        puzzle.Initialize();
        Host.Run(2f);

        List<Vector3> moves = tokenId == 0 ? black : blackAlt;
        // xUnit rounds both values to one decimal before comparing them, and the two seconds run
        // above give the piece time to reach its square.
        Assert.Equal(Centre(moves[0]).x, piece.transform.position.x, 1);
        Assert.Equal(Centre(moves[0]).y, piece.transform.position.y, 1);
        // Square 1 is the right first move, but square 4 skips moves 2 and 3, so the asserts
        // expect the piece back on the start square rather than on square 1.
        DragTo(piece, Centre(moves[1]));
        DragTo(piece, Centre(moves[4]));
        Assert.Equal(Centre(moves[0]).x, piece.transform.position.x, 1);
        Assert.Equal(Centre(moves[0]).y, piece.transform.position.y, 1);

        // Replaying squares 1 to 4 in order reaches step 4. The coin sits under CoinThingy, which
        // is inactive at build, so the 3.5 seconds pass before the coin is clicked.
        foreach (Vector3 square in moves.Skip(1)) DragTo(piece, Centre(square));
        Assert.Equal(4, puzzle.CurrentPuzzleStep);
        Host.Run(3.5f);
        Rooms.Click(coin.transform.position);
        Host.Run(0.5f);
        Assert.Equal(5, puzzle.CurrentPuzzleStep);
        Assert.Contains(coin, InventorySystem.instance.interactables);
    }

    [Fact]
    public void TheSecondVariantsSolvedBoardIsRestoredOnItsOwnLastSquare()
    {
        BuildChessRoom(1);
        Host.Frame();
        puzzle.CurrentPuzzleStep = 4;
        puzzle.Initialize();
        Host.Run(2f);
        Assert.Equal(Centre(blackAlt[4]).x, piece.transform.position.x, 1);
        Assert.Equal(Centre(blackAlt[4]).y, piece.transform.position.y, 1);
    }

    /// <summary>
    /// Presses at the piece's screen point and lets one frame pass before moving the pointer to the
    /// target, then holds half a second and releases. The closing two seconds matter because the
    /// next drag starts from the piece's current position, which must have settled first.
    /// </summary>
    static void DragTo(Component piece, Vector3 world)
    {
        Vector3 a = Camera.main.WorldToScreenPoint(piece.transform.position);
        Vector3 b = Camera.main.WorldToScreenPoint(world);
        Host.Pointer(a.x, a.y);
        Host.Press();
        Host.Frame();
        Host.Pointer(b.x, b.y);
        Host.Run(0.5f);
        Host.Release();
        Host.Frame();
        Host.Run(2f);
    }
}
