/*
 * Shows an inventory slot's item in a UI Image. SetInteractable displays the item's pickup sprite
 * at full opacity, and RemoveInteractable clears it to transparent and marks the slot as not
 * finished. When saved, the MyInteractable property stores the item's Id; when loaded, it finds
 * the PickUpInteractable with that Id in the scene and gives it to InventorySystem.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Image))]
public class UIInteractable : InteractableBase
{
	private Image MyImage;

	[JSONParse]
	public string MyInteractable
	{
		get => myInteractable ? myInteractable.Id : "";
		set
		{
			var list = FindObjectsOfType<PickUpInteractable>().ToList();
			var interactable = list.FirstOrDefault(item => item.Id == value);
			
			if (interactable)
			{
				InventorySystem.instance.AddInteractable(interactable, -1, false);
			}
		}
	}

	public PickUpInteractable myInteractable;

	public override void Initialize()
	{
		base.Initialize();
	}

	protected override void Awake()
	{
        base.Awake();
    }

	protected override void Start()
    {
        base.Start();

        if (MyImage == null)
        {
            // Prefers an Image on the first child for the item picture.
            if (transform.childCount > 0)
            {
                MyImage = transform.GetChild(0).GetComponent<Image>();
            }
            else
            {
                MyImage = GetComponent<Image>();
            }
        }
    }

	protected override void Interact(Vector2 position)
    {
		base.Interact(position);
    }

	public void SetInteractable(PickUpInteractable interactable)
	{
		myInteractable = interactable;
		// MyImage is assigned in Start, so this must not run before Start.
		MyImage.sprite = interactable.PickUpSprite;
		Color c = Color.white;
		MyImage.color = c;
	}

	public void RemoveInteractable()
	{
		myInteractable = null;
		MyImage.sprite = null;
		Color c = Color.white;
		c.a = 0;
		MyImage.color = c;
		CompleteInteractable(false, this);
	}
}
