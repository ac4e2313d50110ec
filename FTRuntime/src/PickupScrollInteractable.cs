/*
 * Runs the inventory-item pickup sequence but never adds the object to InventorySystem. It starts
 * disabled unless demoMode is set, unregisters on interact, stops the parent Animator if allowed,
 * plays audio and shrinks over 0.2 seconds. It then only reports completion and hides and disables
 * itself, so the pickup is used up where it lies.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PickupScrollInteractable : InteractableBase
{
    public string Name; //Name of the object - will show this in inventory and so on

    [SerializeField]
    private Vector2 newDimensions = new Vector2(45, 45); //What the dimensions of the picked up object should be

    public Sprite PickUpSprite; //Sprite

    [SerializeField]
    private AnimationCurve pickUpCurve;

    [SerializeField]
    private bool demoMode; //Allows the pickup to be interacted with from the start
    
    [SerializeField]
    private bool deactivateAnimator = true; //Turning off the animator means that our rotation is reset back to 0 0 0

    [SerializeField]
    private LocalizedString localisedDescription;

    public List<Renderer> RenderersToDisable;

    protected override void Awake()
    {
        if (!demoMode)
        {
            enabled = false;
        }



        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        PickUp();
    }

    public virtual void PickUp()
    {
        // Removal happens first, so the object leaves the active registry before the shrink
        // starts.
        InteractablesManager.instance.RemoveInteractable(this);
        
        // GetComponentInParent checks this object first and then its ancestors.
        Animator _myAnimator = GetComponentInParent<Animator>();
        if(_myAnimator && deactivateAnimator)
        {
            _myAnimator.enabled = false;
        }
        StartCoroutine(MoveTowardsCamera());
        if(myInteractAudio != null)
            myInteractAudio.Play(GetComponent<AudioSource>(), 0);
    }

    IEnumerator MoveTowardsCamera()
    {
        // Turning the collider off before the tween stops the object being clicked again while it
        // shrinks.
        if (GetComponent<Collider>() != null)
            GetComponent<Collider>().enabled = false;
        transform.DOScale(0, 0.2f).SetEase(Ease.InOutBack);
        yield return new WaitForSeconds(0.2f);     
        CompleteInteractable(true, this);
        if(GetComponent<Renderer>())
            GetComponent<Renderer>().enabled = false;
        if(GetComponent<Renderer>())
            GetComponent<Collider>().enabled = false;

        if(RenderersToDisable != null && RenderersToDisable.Count > 0)
        {
            foreach(Renderer _my in RenderersToDisable)
            {
                _my.enabled = false; 
                Collider _collider = _my.GetComponent<Collider>();

                if(_collider)
                {
                    _collider.enabled = false;
                }
            }
        }

        // This disables the first InteractableBase on this GameObject, which is this component
        // when it is the only one.
        GetComponent<InteractableBase>().enabled = false;
    }

}
