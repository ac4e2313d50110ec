/*
 * Acts as a drop target for inventory items. PlaceObject runs once: it marks itself finished,
 * removes or notifies the placed item and reports completion. It then reveals its own renderer and
 * the listed interactables and renderers. Optional steps disable its collider, copy the item's
 * sprite, play a bump driven by a curve, and move the camera to a zoomed node while clearing the
 * current interaction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlaceInteractable : InteractableBase
{
    public string ObjectName; //Name of the object it's looking for when an object is dragged onto it

    public List<InteractableBase> InteractablesToEnable;

    public List<Renderer> RenderersToEnable;

    [SerializeField]
    private bool TakeOverSprite;

    [SerializeField]
    protected bool DisableColliderOnPlace;

    [SerializeField]
    protected bool isAnimated;

    [SerializeField]
    private AnimationCurve placeCurve;
    [SerializeField]
    private Vector3 placeVector;
    [SerializeField]
    private float placeTimer;

    [SerializeField]
    private bool reuse;

    public bool KeepSelected;

    [SerializeField]
    private CameraNode zoomedNode;

    public Vector3 FacingVector;

    protected override void Awake()
    {
        base.Awake();

    }

    /// <summary>
    /// This override is empty, so clicking the object directly does nothing here and placement only
    /// goes through PlaceObject.
    /// </summary>
    protected override void Interact(Vector2 position)
    {
    }

    // This is called from the InventorySystem when we drag an item from the side onto this object
    public virtual void PlaceObject(InteractableBase interactable)
    {
        if(IsFinished) return; 

        if(!enabled)
        {
            return;
        }

        // The sound plays here only when placeTimer is zero. With a nonzero timer it is left to
        // AnimatePlacement, which plays it when isAnimated is set.
        if(myInteractAudio != null && GetComponent<AudioSource>() != null && placeTimer == 0)
            myInteractAudio.Play(GetComponent<AudioSource>(), 0);
        
        // Set before anything else, so a second drop returns at the first check.
        IsFinished = true;

        //If the object has a pickup script and isn't supposed to be reusable - remove it from the inventory.
        if(interactable is PickUpInteractable && !reuse)
        {
            // A reusable pickup stays in the inventory, while an InsidePickUpInteractable is told
            // it was placed.
            InventorySystem.instance.RemoveInteractable((PickUpInteractable)interactable);
        }
        else if(interactable is InsidePickUpInteractable)
        {
            ((InsidePickUpInteractable) interactable).PlacedObject();
        }

        CompleteInteractable(false, this);

        Renderer _myRenderer = GetComponent<Renderer>();
        if (_myRenderer)
        {
            if(!_myRenderer.enabled)
            {
                _myRenderer.enabled = true;
            }
            // This forces alpha to 1 and keeps the RGB, so a faded target becomes solid. Reading
            // .material gives this renderer its own material copy.
            if(_myRenderer)
                _myRenderer.material.color = new Color(_myRenderer.material.color.r, _myRenderer.material.color.g, _myRenderer.material.color.b, 1f);
        }
        
        if (InteractablesToEnable.Count > 0)
        {
            foreach (InteractableBase interactbase in InteractablesToEnable)
            {
                interactbase.enabled = true;
            }
        }
        if (RenderersToEnable.Count > 0)
        {
            foreach (Renderer render in RenderersToEnable)
            {
                render.enabled = true;
            }
        }
        

        if (DisableColliderOnPlace && GetComponent<Collider>())
        {
            GetComponent<Collider>().enabled = false;
        }

        if(TakeOverSprite && GetComponent<SpriteRenderer>())
        {
            // The cast needs the placed item to be a PickUpInteractable.
            GetComponent<SpriteRenderer>().sprite = ((PickUpInteractable)interactable).PickUpSprite;
        }

        if(isAnimated)
        {
            StartCoroutine(AnimatePlacement());
        }

        // The camera switches only when it is not already on zoomedNode.
        if(zoomedNode != null && CameraManager.instance.currentNode != zoomedNode)
        {
            CameraManager.instance.SetCameraNode(zoomedNode, true, false, false);
            if(InteractionManager.instance != null)
            {
                InteractionManager.instance.SetInteractable(null);
                InteractionManager.instance.ResetAction();
            }
        }
    }

    protected IEnumerator AnimatePlacement()
    {
        if(myInteractAudio != null && GetComponent<AudioSource>() != null)
            myInteractAudio.Play(GetComponent<AudioSource>(), 0);
        float timer = 0;
        Vector3 startPosition = transform.localPosition;
        while(timer < placeTimer)
        {
            // The offset is the curve value times placeVector. With placeTimer 0.5, at 0.25
            // seconds the curve is sampled at 0.5.
            transform.localPosition = startPosition + placeCurve.Evaluate(timer / placeTimer) * placeVector;
            yield return null;
            timer += Time.deltaTime;
        }

        // Snapping back to the start means the curve's last value leaves no offset behind.
        transform.localPosition = startPosition;
    }
}
