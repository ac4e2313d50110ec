/*
 * Turns a scene object into an inventory item. Interacting unregisters it from the manager,
 * optionally stops the parent Animator, plays audio and shrinks the object to nothing over 0.2
 * seconds. After the shrink it reports completion, hides its own renderers and colliders and the
 * listed ones, hands itself to InventorySystem and disables itself. GetDimensions supplies the
 * inventory size and GetLocalised the display text.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PickUpInteractable : InteractableBase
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
            // It stays disabled until it is enabled from elsewhere, for example through a
            // PlaceInteractable's InteractablesToEnable list.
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
        InteractablesManager.instance.RemoveInteractable(this);
        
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
        if (GetComponent<Collider>() != null)
            GetComponent<Collider>().enabled = false;
        transform.DOScale(0, 0.2f).SetEase(Ease.InOutBack);
        // Waiting the tween's 0.2 seconds lets the item vanish on screen before completion is
        // reported.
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
        InventorySystem.instance.AddInteractable(this, -1, false);

        GetComponent<InteractableBase>().enabled = false;
    }

    public Vector2 GetDimensions()
    {
        return newDimensions;
    }

    public string GetLocalised()
    {
        // Casting the LocalizedString to string gives the translated text. When that is null, the
        // plain Name is used instead.
        if((string)localisedDescription != null)
            return localisedDescription.ToString();
        else
            return Name;
    }

}
