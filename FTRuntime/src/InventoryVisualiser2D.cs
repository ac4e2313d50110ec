/*
 * Mirrors the inventory system's contents in a fixed set of UI slots. Add events fill the slot
 * asked for when it is empty, else the first empty slot, and record a pickup-to-slot pair. Remove
 * events look up that pair, clear and reset its slot, then drop it. Selecting stores the pointer
 * start and subscribes to click release, whose handler clears the selected flag and unsubscribes
 * again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InventoryVisualiser2D : InventoryVisualiser
{
	/// <summary>
	/// Links each held pickup to the slot showing it; removal searches this list, and its count is
	/// the reported item count.
	/// </summary>
	private List<KeyValuePair<PickUpInteractable, UIInteractable>> InteractableRendererPairs = new List<KeyValuePair<PickUpInteractable, UIInteractable>>();

	[SerializeField]
	private AnimationCurve animationCurve;

	[SerializeField]
	private float inventoryMoveDuration = 10.8f;

	private bool isShowing;

	private bool isSelected;

	private UIInteractable currentInteractable;

	private Vector3 initialPosition;

	private RectTransform interactableTransform;

	private float interactableScaleFactor;

	public bool IsShowing
	{
		get
		{
			return isShowing;
		}
		set
		{
			isShowing = value;
		}
	}

	private void Start()
	{
		// Subscriptions are made only if the inventory system instance already exists at Start.
		if (InventorySystem.instance)
		{
			InventorySystem.instance.OnInteractableAdded += OnInteractableAdded;
			InventorySystem.instance.OnInteractableRemoved += OnInteractableRemoved;
		}
		interactableScaleFactor = GetComponent<Canvas>().scaleFactor;
	}

	private void OnInteractableAdded(PickUpInteractable interactable, int index, bool description)
	{
		// An empty slot asked for by index (an item switched onto it) takes the item.
		if (index >= 0 && index < inventoryRenderers.Count && inventoryRenderers[index].myInteractable == null)
		{
			inventoryRenderers[index].SetInteractable(interactable);
			InteractableRendererPairs.Add(new KeyValuePair<PickUpInteractable, UIInteractable>(interactable, inventoryRenderers[index]));
			return;
		}
		// Otherwise slots are scanned in list order, so an item lands in the first slot whose
		// myInteractable is null; with every slot full, no pair is added and the count stays the same.
		foreach (UIInteractable inventoryRenderer in inventoryRenderers)
		{
			if (inventoryRenderer.myInteractable == null)
			{
				inventoryRenderer.SetInteractable(interactable);
				InteractableRendererPairs.Add(new KeyValuePair<PickUpInteractable, UIInteractable>(interactable, inventoryRenderer));
				break;
			}
		}
	}

	private void OnInteractableRemoved(PickUpInteractable interactable)
	{
		// Find returns the first pair whose key is this pickup.
		KeyValuePair<PickUpInteractable, UIInteractable> keyValuePair = InteractableRendererPairs.Find((KeyValuePair<PickUpInteractable, UIInteractable> pair) => pair.Key == interactable);
		keyValuePair.Value.RemoveInteractable();
		// Resets the slot's colour and, if anything is selected, zeroes the selected item's
		// anchored position.
		DeselectItemInInventory(keyValuePair.Value);
		InteractableRendererPairs.Remove(keyValuePair);
	}

	private IEnumerator moveInventory(Vector2 newPosition)
	{
		float timer = 0f;
		Vector2 startPosition = base.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition;
		// The curve is sampled at timer / duration, so with 10.8 s it is read at 0.5 after 5.4 s;
		// LerpUnclamped lets curve values outside 0–1 overshoot.
		while (timer < inventoryMoveDuration)
		{
			base.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = Vector2.LerpUnclamped(startPosition, newPosition, animationCurve.Evaluate(timer / inventoryMoveDuration));
			timer += Time.deltaTime;
			yield return null;
		}
		// The last loop frame stops short of the target, so this snaps to it.
		base.transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = newPosition;
	}

	public void SelectItemInInventory(UIInteractable interactable)
	{
		// Only slots that currently hold a paired item get their parent Image recoloured.
		if (InteractableRendererPairs.FindIndex((KeyValuePair<PickUpInteractable, UIInteractable> pair) => pair.Value == interactable) != -1)
		{
			interactable.transform.parent.GetComponent<UnityEngine.UI.Image>().color = Color.yellow;
		}
		interactableScaleFactor = GetComponent<Canvas>().scaleFactor;
		// OnStoppedDragging removes this handler on release.
		InputProcessor.instance.onClickRelease += OnStoppedDragging;
		currentInteractable = interactable;
		initialPosition = Input.mousePosition;
		interactableTransform = currentInteractable.GetComponent<RectTransform>();
		isSelected = true;
	}

	public void DeselectItemInInventory(UIInteractable interactable)
	{
		// A null argument only clears the selection state.
		if (interactable == null)
		{
			isSelected = false;
			currentInteractable = null;
			return;
		}
		interactable.transform.parent.GetComponent<UnityEngine.UI.Image>().color = new Color(1f, 1f, 1f, 1f);
		if (currentInteractable != null)
		{
			currentInteractable.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		}
		isSelected = false;
		currentInteractable = null;
	}

	private void OnStoppedDragging(Vector2 position, float duration, float distance)
	{
		// currentInteractable stays set until DeselectItemInInventory runs.
		isSelected = false;
		InputProcessor.instance.onClickRelease -= OnStoppedDragging;
	}

	public int GetItemCount()
	{
		return InteractableRendererPairs.Count;
	}
}
