// Job: 3D room puzzles, fan and fuses: a battery picked up and dragged from the inventory onto
// the fan opens its door and sparks; the fuse panel restores its saved step.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FanFuseTest : EngineTest
{
    List<UIInteractable> slots;

    // Presses an inventory slot, drags it over a world point and lets go there.
    [Fact]
    public void ABatteryDroppedOnTheFanOpensItsDoorAndASavedFuseStepIsRestored()
    {
        FanPuzzle fan = null; PlaceInteractable socket = null, wrongSocket = null; BatterySparks sparks = null;
        PickUpInteractable battery = null; Transform door = null, hatch = null; FusePuzzle fuses = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            slots = Rooms.Inventory(2);
            battery = Rooms.Box("Battery", new Vector3(-2, 0, 0)).AddComponent<PickUpInteractable>();
            battery.Name = "Battery";
            Set(battery, "demoMode", true);
            PlaceInteractable Socket(string name, string wants, float x)
            {
                var s = Rooms.Box(name, new Vector3(x, 0, 0)).AddComponent<PlaceInteractable>();
                s.ObjectName = wants;
                s.InteractablesToEnable = new List<InteractableBase>();
                s.RenderersToEnable = new List<Renderer>();
                return s;
            }
            socket = Socket("FanSocket", "Battery", 1);
            wrongSocket = Socket("Lock", "Key", 2.5f);
            door = new GameObject("FanDoor").transform;
            door.localPosition = new Vector3(0, 0.5f, 0);
            fan = new GameObject("Fan").AddComponent<FanPuzzle>();
            fan.interactables = new List<InteractableBase> { socket };
            Set(fan, "fanDoor", door);
            sparks = new GameObject("Sparks", typeof(Animator), typeof(SpriteRenderer)).AddComponent<BatterySparks>();
            Set(sparks, "battery", socket);

            // The fuse panel of the same room, loaded from a save with fuses 1 and 3 in (step 5).
            hatch = new GameObject("Hatch").transform;
            var fuseSockets = Enumerable.Range(0, 3).Select(i => Socket("Fuse" + i, "Fuse", 4 + i)).ToList();
            fuses = new GameObject("Fuses", typeof(AudioSource)).AddComponent<FusePuzzle>();
            fuses.interactables = fuseSockets.Cast<InteractableBase>().ToList();
            Set(fuses, "lastDoor", hatch);
            Set(fuses, "curve", AnimationCurve.Linear(0, 0, 1, 1));
            Set(fuses, "sparks", fuseSockets.Select(f =>
            {
                var b = new GameObject("Spark", typeof(Animator), typeof(SpriteRenderer)).AddComponent<BatterySparks>();
                Set(b, "battery", f);
                Set(b, "isFuse", true);
                return b;
            }).ToList());
        });
        Host.Frame();

        Rooms.Click(battery.transform.position);
        Host.Run(0.5f);
        Assert.Same(battery, slots[0].myInteractable);

        Rooms.DragFromSlot(slots[0], wrongSocket.transform.position);
        Host.Frame();
        Assert.False(wrongSocket.GetIsFinished());
        Assert.Contains(battery, InventorySystem.instance.interactables);

        Rooms.DragFromSlot(slots[0], socket.transform.position);
        Host.Frame();
        Host.Run(1f);
        Assert.True(socket.GetIsFinished());
        Assert.DoesNotContain(battery, InventorySystem.instance.interactables);
        Assert.True(door.localPosition.y <= 0);
        Assert.True(sparks.GetComponent<SpriteRenderer>().enabled);

        fuses.CurrentPuzzleStep = 5;
        fuses.Initialize();
        Assert.Equal(new[] { false, true, false }, fuses.interactables.Select(f => f.enabled));
        Assert.True(fuses.interactables[2].GetComponent<MeshRenderer>().enabled);
        Assert.Equal(0f, hatch.localEulerAngles.x);
    }
}
