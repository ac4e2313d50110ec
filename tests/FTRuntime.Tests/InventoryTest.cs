// Job: inventory - pick up, select, place: items picked up in a room fill the inventory slots, a
// tap on a slot selects it and shows its description, and a drag onto a matching spot places it.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InventoryTest : EngineTest
{
    List<UIInteractable> slots;
    TextMeshProUGUI description;

    // The HUD as a room holds it: inventory slots and a description line on a screen canvas.
    void Inventory()
    {
        slots = Rooms.Inventory(3);
        var inventory = slots[0].GetComponentInParent<InventorySystem>();
        description = new GameObject("Description").AddComponent<TextMeshProUGUI>();
        description.transform.SetParent(inventory.transform, false);
        description.raycastTarget = false;
        Set(inventory, "descriptionText", description);
    }

    static PickUpInteractable Item(string name, float x, string term)
    {
        var item = Rooms.Box(name, new Vector3(x, -1, 0)).AddComponent<PickUpInteractable>();
        item.Name = name;
        Set(item, "demoMode", true);
        Set(item, "localisedDescription", (I2.Loc.LocalizedString)term);
        return item;
    }

    static PlaceInteractable Spot(string name, string wants, float x, Renderer shows)
    {
        var spot = Rooms.Box(name, new Vector3(x, 1, 0)).AddComponent<PlaceInteractable>();
        spot.ObjectName = wants;
        spot.InteractablesToEnable = new List<InteractableBase>();
        spot.RenderersToEnable = new List<Renderer> { shows };
        return spot;
    }

    // Presses at a screen point, drags to another and lets go there.
    static void Drag(Vector2 from, Vector2 to)
    {
        Host.Pointer(from.x, from.y);
        Host.Press();
        Host.Frame();
        Host.Pointer(to.x, to.y);
        Host.Run(0.3f);
        Host.Release();
        Host.Frame();
    }

    [Fact]
    public void PickedUpItemsArePlacedOnlyOnTheSpotThatWantsThem()
    {
        PickUpInteractable key = null, gem = null;
        PlaceInteractable keyhole = null, pedestal = null;
        MeshRenderer keyInLock = null;
        PuzzleBase door = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            Inventory();
            key = Item("Key", -1, "Tutorial/Focus");
            gem = Item("Gem", 1, null);
            keyInLock = new GameObject("KeyInLock").AddComponent<MeshRenderer>();
            keyInLock.enabled = false;
            keyhole = Spot("Keyhole", "Key", -2, keyInLock);
            pedestal = Spot("Pedestal", "Crown", 2, new GameObject("Crown").AddComponent<MeshRenderer>());
            door = new GameObject("Door").AddComponent<PuzzleBase>();
            door.interactables = new List<InteractableBase> { keyhole };
        });
        Host.Frame();
        bool opened = false;
        door.onPuzzleComplete += (done, p) => opened = done;

        Rooms.Click(key.transform.position);
        Rooms.Click(gem.transform.position);
        Host.Run(0.5f);
        Assert.Equal(new[] { key, gem, null }, slots.Select(s => s.myInteractable));
        Assert.False(key.GetComponent<MeshRenderer>().enabled);

        // A tap on the key's slot selects it and shows its description.
        Host.Click(slots[0].transform.position.x, slots[0].transform.position.y);
        Assert.Same(slots[0], SelectionManager.instance.SelectedElement);
        Assert.Equal("Look closer.", description.text);

        Drag(slots[0].transform.position, Camera.main.WorldToScreenPoint(keyhole.transform.position));
        Host.Run(0.5f);
        Assert.DoesNotContain(key, InventorySystem.instance.interactables);
        Assert.Null(slots[0].myInteractable);
        Assert.True(keyInLock.enabled);
        Assert.True(opened);

        // The gem dropped on a spot that wants a crown stays in the inventory, unselected.
        Drag(slots[1].transform.position, Camera.main.WorldToScreenPoint(pedestal.transform.position));
        Assert.False(pedestal.GetIsFinished());
        Assert.Same(gem, slots[1].myInteractable);
        Assert.Null(SelectionManager.instance.SelectedElement);

        // Dragged onto an empty slot, the gem moves to that slot.
        Drag(slots[1].transform.position, slots[2].transform.position);
        Assert.Equal(new[] { null, null, gem }, slots.Select(s => s.myInteractable));

        // The gem has no description term: its slot shows its name.
        Host.Click(slots[2].transform.position.x, slots[2].transform.position.y);
        Assert.Equal("Gem", description.text);
    }
}
