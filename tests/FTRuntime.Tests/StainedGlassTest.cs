// Job: the stained glass family: with the statues restored turned, the player drags the gems from
// the inventory into the doors; a wrong gem can be taken back, each right one moves the corrupted
// soul on a table, and three right gems light the statues.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Builds the stained glass room entirely in code, then drives it only through clicks and inventory
/// drags. It checks each door's isPlaced, the soul's move flags, the telescope and the statues.
/// </summary>
public class StainedGlassTest : EngineTest
{
    StainedGlassPuzzle glass;
    List<GemPuzzle> doors = new List<GemPuzzle>();
    List<PickUpInteractable> gems;
    List<UIInteractable> slots;
    /// <summary>
    /// Kept from BuildRoom only so the asserts can read the soul's EndMove flags and whether the
    /// puzzle has switched the telescope on.
    /// </summary>
    Animator soulMove, telescope;
    List<MeshRenderer> statues;

    static readonly string[] Colours = { "White", "Red", "Orange" };

    void Inventory()
    {
        slots = Rooms.Inventory(3);
        // The inventory found above the first slot gets a text object for its descriptionText
        // field.
        Set(slots[0].GetComponentInParent<InventorySystem>(), "descriptionText", new GameObject("Description").AddComponent<TMPro.TextMeshProUGUI>());
    }

    void BuildRoom()
    {
        Host.Build(() =>
        {
            Rooms.Camera3D();
            Inventory();
            var cameras = new GameObject("CameraManager").AddComponent<CameraManager3D>();
            cameras.baseNode = cameras.currentNode = new GameObject("BaseNode").AddComponent<CameraNode>();
            new GameObject("ViewPoint").transform.SetParent(cameras.baseNode.transform, false);
            cameras.CameraMovement = cameras.RotationAcceleratonCurve = AnimationCurve.Linear(0, 0, 1, 1);
            new GameObject("Settings").AddComponent<SettingsHolder>().interactables = new List<InteractableBase>();
            var searchLight = new GameObject("SearchLight", typeof(AudioSource)).AddComponent<SearchLightPuzzle>();
            searchLight.enabled = false; // only its telescope is used here
            Set(searchLight, "telescopeAnimator", telescope = new GameObject("Telescope").AddComponent<Animator>());
            telescope.enabled = false;

            var soul = new GameObject("Soul", typeof(AudioSource)).AddComponent<CorruptedSoulAnims>();
            Set(soul, "soulRenderer", Rooms.Box("SoulBody", new Vector3(0, 20, 0)).GetComponent<MeshRenderer>());
            // The move Animator sits on the soul's own object and is kept as soulMove for the
            // EndMove2 and EndMove3 checks.
            Set(soul, "CSMoveAnimator", soulMove = soul.gameObject.AddComponent<Animator>());
            Set(soul, "CSAnimator", new GameObject("SoulAnim").AddComponent<Animator>());
            Set(soul, "CSRoom", new GameObject("SoulRoom").AddComponent<SpriteRenderer>());
            Set(soul, "footsteps", Rooms.Sound(0.1f));

            gems = Colours.Select((c, i) =>
            {
                // The gems sit in a row at x = -1, 0, 1 on y = -3. Their Name (next line) is what
                // a socket's ObjectName is matched against.
                var gem = Rooms.Box(c + "Gem", new Vector3(i - 1, -3, 0)).AddComponent<PickUpInteractable>();
                gem.Name = c;
                Set(gem, "demoMode", true);
                return gem;
            }).ToList();
            var insert = ScriptableObject.CreateInstance<SimpleAudioEvent>();
            // One insert event with three clips is shared by all three doors.
            insert.clips = Enumerable.Range(0, 3).Select(i => Host.MakeAudioClip("insert" + i, 0.2f)).ToArray();
            for (int d = 0; d < 3; d++)
            {
                // Doors stand at x = -3, 0, 3 (3 * d - 3), e.g. door 2 at x = 3.
                var door = Rooms.Box("Door" + d, new Vector3(3 * d - 3, 2, 1), 2f).AddComponent<GemPuzzle>();
                door.index = d;
                var sockets = Colours.Select(c =>
                {
                    var s = Rooms.Box(c + "Socket" + d, door.transform.position + new Vector3(0, 0, -1.2f), 0.6f).AddComponent<PlaceInteractable>();
                    s.ObjectName = c;
                    s.InteractablesToEnable = new List<InteractableBase>();
                    s.RenderersToEnable = new List<Renderer>();
                    s.gameObject.AddComponent<HighlightGem>();
                    return (InteractableBase)s;
                }).ToList();
                var takeBack = Rooms.Box("TakeBack" + d, door.transform.position + new Vector3(0, -1.2f, -1.2f), 0.4f).AddComponent<ButtonInteractable>();
                // The take-back button starts disabled and is appended after the three sockets, so
                // it is interactables[3], the index the test clicks.
                takeBack.enabled = false;
                door.interactables = sockets.Append(takeBack).ToList();
                Set(door, "cameraNodes", new List<CameraNode>());
                // Every door is given all three gems, not just its own.
                Set(door, "whiteGem", gems[0]); Set(door, "redGem", gems[1]); Set(door, "orangeGem", gems[2]);
                Set(door, "insert", insert);
                Set(door, "allPuzzles", doors);
                doors.Add(door);
            }
            statues = Enumerable.Range(0, 3).Select(i => Rooms.Box("Statue" + i, new Vector3(i, 20, 0)).GetComponent<MeshRenderer>()).ToList();
            glass = new GameObject("StainedGlass", typeof(AudioSource), typeof(AudioSource)).AddComponent<StainedGlassPuzzle>();
            new GameObject("Windows", typeof(Animator)).transform.SetParent(glass.transform);
            // Only the right socket of each door is listed: door d's socket at index d, giving
            // White, Red and Orange in door order.
            glass.interactables = doors.Select(d => d.interactables[d.index]).ToList();
            Set(glass, "cameraNodes", new List<CameraNode>());
            Set(glass, "doors", doors.Select(d => d.transform).ToList());
            Set(glass, "statues", statues.Select(s => s.transform).ToList());
            var back = new GameObject("BackArrow", typeof(Image));
            back.AddComponent<CameraZoomArrow>().enabled = false;
            Set(glass, "backArrow", back);
            foreach (string f in new[] { "myNode", "zoomedOutNode" })
            {
                var node = new GameObject(f).AddComponent<CameraNode>();
                new GameObject("ViewPoint").transform.SetParent(node.transform, false);
                Set(glass, f, node);
            }
            foreach (string f in new[] { "turnStatues", "turnStatuesCutscene" }) Set(glass, f, Rooms.Sound(0.1f));
        });
        Host.Frame();
        // Step 1 plus Initialize restores the state in which the statues are already turned. It
        // runs one frame after the build, once the components exist.
        glass.CurrentPuzzleStep = 1;
        glass.Initialize();
        Host.Run(2f);
    }

    void DragGem(int gem, int door)
    {
        // The gem's slot is looked up by what it holds rather than by index, because a gem taken
        // back may return to a different slot.
        Rooms.DragFromSlot(slots.First(s => s.myInteractable == gems[gem]), doors[door].interactables[0].transform.position);
        Host.Run(1.5f);
    }

    [Fact]
    public void ThreeRightGemsLightTheStatues()
    {
        BuildRoom();
        // Picking up in gem order fills the slots in that order, which the next assert checks.
        foreach (PickUpInteractable gem in gems) Rooms.Click(gem.transform.position);
        Host.Run(0.5f);
        Assert.Equal(gems, slots.Select(s => (PickUpInteractable)s.myInteractable));

        // A wrong gem still counts as placed on the door, but the soul does not move.
        DragGem(1, 0); // red in the white gem's door
        Assert.True(doors[0].isPlaced);
        Assert.False(soulMove.GetBool("EndMove2"));
        Rooms.Click(doors[0].interactables[3].transform.position); // taken back
        Host.Run(0.5f);
        Assert.False(doors[0].isPlaced);
        Assert.Contains(gems[1], slots.Select(s => s.myInteractable));

        DragGem(0, 0);
        Assert.True(soulMove.GetBool("EndMove2"));
        // The right gem can also be taken back and inserted again. EndMove2 is already set, so
        // only isPlaced is checked after the second insert.
        Rooms.Click(doors[0].interactables[3].transform.position); // the right gem taken back goes in again
        Host.Run(0.5f);
        DragGem(0, 0);
        Assert.True(doors[0].isPlaced);
        DragGem(1, 1);
        Assert.True(soulMove.GetBool("EndMove3"));
        Assert.False(telescope.enabled);
        // The third right gem needs the extra 3 s before the telescope is enabled and every
        // statue's emission is no longer black.
        DragGem(2, 2);
        Host.Run(3f);
        Assert.True(telescope.enabled);
        Assert.All(statues, s => Assert.NotEqual(Color.black, s.material.GetColor("_EmissionColor")));
    }
}
