// Job: 2D house puzzles, altar and book: the book picked up and dragged from the inventory onto
// its stand on the altar opens the book's pages and tells the flesh altar the book is placed;
// dragging across the open book turns its pages forward and back.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class HouseAltarBookTest : EngineTest
{
    /// <summary>
    /// Inventory slots from Rooms.Inventory; slots[0] is the slot the picked-up book is dragged
    /// from.
    /// </summary>
    List<UIInteractable> slots;

    [Fact]
    public void TheBookPlacedOnTheAltarOpensItsPages()
    {
        BookInitPuzzle bookInit = null;
        AltarPuzzleFlesh flesh = null;
        PickUpInteractable book = null;
        PlaceInteractable stand = null;
        SpriteRenderer bookOnStand = null;
        GameObject pages = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            slots = Rooms.Inventory(2);
            var bookGo = Rooms.Box("Book", new Vector3(-2, 0, 0));
            bookGo.AddComponent<SpriteRenderer>();
            book = bookGo.AddComponent<PickUpInteractable>();
            // The name "Book" matches ObjectName on both stands, which is what lets a stand accept
            // this item.
            book.Name = "Book";
            book.RenderersToDisable = new List<Renderer>();
            Set(book, "demoMode", true);
            bookOnStand = new GameObject("BookOnStand").AddComponent<SpriteRenderer>();
            // The book-on-stand renderer starts hidden and is shared by both stands; placing the
            // book is expected to show it.
            bookOnStand.enabled = false;
            // Builds a disabled stand at height 1 that wants "Book" and shows bookOnStand when the
            // book is placed.
            PlaceInteractable Place(string name, float x)
            {
                var p = Rooms.Box(name, new Vector3(x, 1, 0)).AddComponent<PlaceInteractable>();
                p.ObjectName = "Book";
                p.InteractablesToEnable = new List<InteractableBase>();
                p.RenderersToEnable = new List<Renderer> { bookOnStand };
                p.enabled = false;
                return p;
            }
            stand = Place("Stand", 2);
            pages = new GameObject("Pages");
            pages.SetActive(false);
            bookInit = new GameObject("BookInit").AddComponent<BookInitPuzzle>();
            // The book, the main stand and a second, smaller stand make up the init puzzle.
            // Picking the book up, step 1, is expected to enable the main stand.
            bookInit.interactables = new List<InteractableBase> { book, stand, Place("StandSmall", 3) };
            // The inactive Pages object is the only parent listed, and placing the book must
            // activate it.
            Set(bookInit, "parents", new List<GameObject> { pages });
            flesh = new GameObject("AltarFlesh").AddComponent<AltarPuzzleFlesh>();
            // The flesh altar has no interactables of its own; its step is expected to go from 0
            // to 1 when the book is placed.
            flesh.interactables = new List<InteractableBase>();
        });
        Host.Frame();

        // Picking the book up makes its stand take it.
        Assert.False(stand.enabled);
        Rooms.Click(book.transform.position);
        Host.Run(0.5f);
        Assert.Equal(1, bookInit.CurrentPuzzleStep);
        Assert.True(stand.enabled);

        // Dragging from the first slot, which holds the book, onto the stand places it. Step 2
        // then follows, pages open, the stand switches off and the book leaves the inventory.
        Rooms.DragFromSlot(slots[0], stand.transform.position);
        Host.Run(0.5f);
        Assert.Equal(2, bookInit.CurrentPuzzleStep);
        Assert.Equal(1, flesh.CurrentPuzzleStep);
        Assert.True(pages.activeSelf);
        Assert.True(bookOnStand.enabled);
        Assert.False(stand.enabled);
        Assert.DoesNotContain(book, InventorySystem.instance.interactables);
    }

    [Fact]
    public void DraggingAcrossTheBookTurnsItsPages()
    {
        List<GameObject> pages = null;
        Host.Build(() =>
        {
            Rooms.Camera3D();
            new GameObject("Interactables").AddComponent<InteractablesManager>().interactables = new List<InteractableBase>();
            var bookGo = Rooms.Box("Book", Vector3.zero);
            // The collider is stretched to 20 by 12 and kept thin, so the book covers the area
            // where Turn presses and drags.
            bookGo.GetComponent<BoxCollider>().size = new Vector3(20, 12, 0.1f);
            // Three pages are built, each with a Front holding a text MeshRenderer and a Back
            // holding a picture SpriteRenderer. Only page 0 starts active.
            pages = Enumerable.Range(0, 3).Select(i =>
            {
                var page = new GameObject("Page" + i);
                var front = new GameObject("Front");
                front.transform.SetParent(page.transform, false);
                new GameObject("Text", typeof(MeshRenderer)).transform.SetParent(front.transform, false);
                var back = new GameObject("Back");
                back.transform.SetParent(page.transform, false);
                new GameObject("Picture", typeof(SpriteRenderer)).transform.SetParent(back.transform, false);
                page.SetActive(i == 0);
                return page;
            }).ToList();
            var book = bookGo.AddComponent<Book2DInteractable>();
            Set(book, "myInteractAudio", Rooms.Sound());
            Set(book, "clip", new GameObject("Turn").AddComponent<Animator>());
            Set(book, "pages", pages);
            Set(book, "scaleMask", new GameObject("ScaleMask").transform);
            // Empty objects fill the mask and page fields, and plain SpriteRenderers fill both
            // book renderer fields.
            foreach (string f in new[] { "mask", "leftPage", "rightPage" }) Set(book, f, new GameObject(f));
            foreach (string f in new[] { "bookRenderer", "bookRendererMedium" })
                Set(book, f, new GameObject(f).AddComponent<SpriteRenderer>());
        });
        Host.Frame();

        // A leftward sweep from three quarters of the width turns forward: page 0 hides and page 1
        // shows.
        Turn(0.75f, -1);
        Assert.False(pages[0].activeSelf);
        Assert.True(pages[1].activeSelf);

        // A rightward sweep from a quarter of the width turns back to page 0.
        Turn(0.25f, 1);
        Assert.True(pages[0].activeSelf);
        Assert.False(pages[1].activeSelf);
    }

    // Presses at a fraction of the screen's width and sweeps half the screen in direction dir.
    static void Turn(float at, int dir)
    {
        // The press is made on the vertical centre of the screen.
        float x = Screen.width * at, y = Screen.height / 2f;
        Host.Pointer(x, y);
        Host.Press();
        Host.Frame();
        // Ten steps of 5% of the width move the pointer 50% in total. For example, a press at 0.75
        // with dir -1 ends at 0.25.
        for (int i = 1; i <= 10; i++)
        {
            Host.Pointer(x + dir * i * Screen.width * 0.05f, y);
            Host.Frame();
        }
        Host.Release();
        // The pointer is released at the far end of the sweep, and the extra second lets the page
        // turn finish.
        Host.Run(1f);
    }
}
