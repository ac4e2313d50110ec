// Job: 3D room puzzles, gears and voodoo: the hanging doll, punched enough times while zoomed in,
// falls, moves the view to the floor and frees the hook; picking the hook up arms the needle, and a
// doll restored as fallen hands the needle to the puzzle once. The gear compartments, restored with
// two gears taken, give up the third once it is opened.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class GearVoodooTest : EngineTest
{
    /// <summary>
    /// Builds a camera node with a child named "Pivot". When collider is true, the node sits on a
    /// unit box from Rooms.Box so a click can hit it and move the view there; otherwise it sits on
    /// a bare GameObject that no click can reach.
    /// </summary>
    static CameraNode Node(string name, Vector3 position, bool collider)
    {
        var node = (collider ? Rooms.Box(name, position, 1f) : new GameObject(name)).AddComponent<CameraNode>();
        node.transform.position = position;
        new GameObject("Pivot").transform.SetParent(node.transform, false);
        return node;
    }

    /// <summary>
    /// These fields are filled inside Host.Build so that each test can reach the doll, the puzzle,
    /// both camera nodes, the hook, the needle and the camera rig once the room is built.
    /// </summary>
    VoodooImpulse doll; VoodooDollPuzzle1 puzzle; CameraNode hangNode, floorNode;
    PickUpInteractable hook; PlaceInteractable needle; CameraManager3D rig;

    void BuildVoodooRoom()
    {
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("Interactables").AddComponent<InteractablesManager>().interactables = new List<InteractableBase>();
            new GameObject("Inventory").AddComponent<InventorySystem>();
            CameraNode baseNode = Node("Base", new Vector3(0, 0, -5), false);
            hangNode = Node("HangNode", new Vector3(2, 0, 0), true);
            floorNode = Node("FloorNode", new Vector3(0, -3, 0), false);
            // The floor node starts inactive; the first test later asserts that it is active once
            // the doll has fallen.
            floorNode.gameObject.SetActive(false);
            rig = Rooms.Cameras3D(baseNode);

            var rope = new GameObject("RopeJoint").transform;
            doll = new GameObject("Doll", typeof(SphereCollider), typeof(AudioSource)).AddComponent<VoodooImpulse>();
            doll.transform.position = new Vector3(-1, 0, 0);
            // The rope is created as the only child of RopeJoint so that rope.GetChild(0) can find
            // it below; this line must come before that call.
            new GameObject("Rope").transform.SetParent(rope, false);
            hook = Rooms.Box("Hook", new Vector3(-2, -1, 0)).AddComponent<PickUpInteractable>();
            needle = Rooms.Box("Needle", new Vector3(1, -1, 0)).AddComponent<PlaceInteractable>();
            var pin = Rooms.Box("Pin", new Vector3(1, 1, 0)).AddComponent<ButtonInteractable>();
            SimpleAudioEvent sound = Rooms.Sound();
            Set(doll, "anim", new GameObject("DollRig", typeof(Animator)).GetComponent<Animator>());
            Set(doll, "rope", rope.GetChild(0));
            Set(doll, "voodooDollNodeHang", hangNode.gameObject);
            Set(doll, "voodooDollNode", floorNode.gameObject);
            Set(doll, "hook", hook);
            Set(doll, "needle", needle);
            Set(doll, "myInteractAudio", sound);
            // One sound asset fills both the interact and the fall audio fields.
            Set(doll, "voodooFall", sound);

            puzzle = new GameObject("VoodooDoll").AddComponent<VoodooDollPuzzle1>();
            // The puzzle's interactables are the needle and a pin button; only the needle's
            // subscription and collider are checked.
            puzzle.interactables = new List<InteractableBase> { needle, pin };
            Set(puzzle, "VoodooDollHanging", new GameObject("Hanging", typeof(Animator)));
            Set(puzzle, "voodooNode", hangNode.gameObject);
            Set(puzzle, "voodooFallenNode", floorNode);
            Set(puzzle, "telescopeNode", new GameObject("TelescopeNode"));
            Set(puzzle, "hook", hook.gameObject);
            Set(puzzle, "impulse", doll);
        });
    }

    /// <summary>
    /// The view starts at the overview node, and the first five punches are thrown from there. The
    /// view then moves to the hanging node for five more punches. The fall must raise the step to
    /// 2, move the view to the now-active floor node and leave the needle's collider off. Picking
    /// up the hook then raises the step to 3 and turns that collider on.
    /// </summary>
    [Fact]
    public void PunchingTheZoomedDollFiveTimesDropsItAndThePickedHookArmsTheNeedle()
    {
        BuildVoodooRoom();
        Host.Run(2f);

        // Punches from the overview do not count.
        for (int i = 0; i < 5; i++) { Rooms.Click(doll.transform.position); Host.Run(1.6f); }
        // After five overview punches, step 0 and an enabled doll collider show that none of them
        // counted.
        Assert.Equal(0, puzzle.CurrentPuzzleStep);
        Assert.True(doll.GetComponent<SphereCollider>().enabled);

        // Clicking the hanging node's box moves the rig there; 3.5 s leaves time for the camera
        // move before currentNode is checked.
        Rooms.Click(hangNode.transform.position);
        Host.Run(3.5f);
        Assert.Same(hangNode, rig.currentNode);
        for (int i = 0; i < 5; i++) { Rooms.Click(doll.transform.position); Host.Run(1.6f); }
        // The extra second gives the fall time to play out before the step and camera node are
        // checked.
        Host.Run(1f);
        Assert.Equal(2, puzzle.CurrentPuzzleStep);
        Assert.Same(floorNode, rig.currentNode);
        Assert.True(floorNode.gameObject.activeSelf);
        Assert.False(needle.GetComponent<Collider>().enabled);

        Rooms.Click(hook.transform.position);
        Host.Run(0.5f);
        Assert.Equal(3, puzzle.CurrentPuzzleStep);
        Assert.Contains(hook, InventorySystem.instance.interactables);
        Assert.True(needle.GetComponent<Collider>().enabled);
    }

    // Restored before or after the hook is taken, the needle is armed for the puzzle once.
    [Theory]
    [InlineData(2)]
    [InlineData(3)]
    public void ADollRestoredAsFallenSubscribesThePuzzleToTheNeedleOnce(int step)
    {
        BuildVoodooRoom();
        // The needle starts disabled, as the room would be before the puzzle reaches it.
        needle.enabled = false;
        // Three small boxes are parented under the hook, giving it child pieces like a modelled
        // hook.
        for (int i = 0; i < 3; i++) Rooms.Box("HookPart" + i, hook.transform.position, 0.1f, hook.transform);
        // One frame passes before the saved step is written and Initialize is called.
        Host.Frame();
        puzzle.CurrentPuzzleStep = step;
        puzzle.Initialize();
        Host.Run(1.5f);
        // The check counts only the delegates whose target is the puzzle, so other subscribers do
        // not matter; it fails if the puzzle subscribed zero times or twice.
        Assert.Single(needle.onInteractableComplete.GetInvocationList(), d => d.Target == puzzle);
        // The needle's collider is expected on only at step 3, when the hook has been taken; at
        // step 2 it stays off.
        Assert.Equal(step == 3, needle.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void TheRestoredGearCompartmentsGiveUpTheLastGearOnceOpened()
    {
        // Three compartments are built, each with a gear box inside it and a smaller "Teeth" box
        // under that gear. The gears' PickUpInteractables, in compartment order, become the
        // puzzle's interactables.
        GearPickUpPuzzle gears = null; var compartments = new List<AnimationInteractable>(); var pickups = new List<InteractableBase>();
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("Interactables").AddComponent<InteractablesManager>().interactables = new List<InteractableBase>();
            new GameObject("Inventory").AddComponent<InventorySystem>();
            for (int i = 0; i < 3; i++)
            {
                var box = Rooms.Box("Compartment" + i, new Vector3(i * 2 - 2, 0, 0));
                box.AddComponent<Animator>();
                var compartment = box.AddComponent<AnimationInteractable>();
                Set(compartment, "myNode", Rooms.Box("GearNode" + i, new Vector3(i * 2 - 2, 3, 0)).AddComponent<CameraNode>());
                var gear = Rooms.Box("Gear" + i, box.transform.position, 0.3f, box.transform);
                Rooms.Box("Teeth", gear.transform.position, 0.1f, gear.transform);
                compartments.Add(compartment);
                pickups.Add(gear.AddComponent<PickUpInteractable>());
            }
            gears = new GameObject("GearPickUp").AddComponent<GearPickUpPuzzle>();
            gears.interactables = pickups;
            Set(gears, "animations", compartments);
        });
        Host.Frame();
        // Step 5 is the saved state with two gears already taken. The next asserts expect gear 0
        // to be disabled and gear 1's renderer to be hidden.
        gears.CurrentPuzzleStep = 5;
        gears.Initialize();
        Host.Run(2f);
        Assert.False(pickups[0].enabled);
        Assert.False(pickups[1].GetComponent<MeshRenderer>().enabled);

        Vector3 last = pickups[2].transform.position;
        // The first click on the last gear's spot puts nothing in the inventory. It only leaves
        // that gear enabled, which is read here as the compartment opening.
        Rooms.Click(last);
        Host.Run(0.5f);
        Assert.Empty(InventorySystem.instance.interactables);
        Assert.True(pickups[2].enabled);

        // A second click on the same point picks the gear up and raises the step from 5 to 8.
        Rooms.Click(last);
        Host.Run(0.5f);
        Assert.Equal(8, gears.CurrentPuzzleStep);
        Assert.Contains(pickups[2], InventorySystem.instance.interactables);
    }
}
