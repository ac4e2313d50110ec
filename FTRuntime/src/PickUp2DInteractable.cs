using System.Collections;
using UnityEngine;
using DG.Tweening;

public class PickUp2DInteractable : PickUpInteractable
{
    [SerializeField]
    private float YValue = 1.5f;
    [SerializeField]
    private float duration = 0.25f;
    [SerializeField]
    private bool animated;
    bool isBeingPickedUp = false;

    protected override void Start()
    {
        base.Start();
    }
    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
    }

    public override void PickUp()
    {
        if (isBeingPickedUp)
            return;

        isBeingPickedUp = true;

        // Play any custom pickup sounds.
        if (myInteractAudio != null)
            myInteractAudio.Play(GetComponent<AudioSource>());

        // Tell any interested parties the interactable is complete.
        CompleteInteractable(true, this);

        // Hide the graphics if this has any.
        foreach (var item in RenderersToDisable)
            item.enabled = false;

        if (animated)
        {
            StartCoroutine(MoveItem());
        }
        else
        {
            InventorySystem.instance.AddInteractable(this);//Add to inventory
            InteractablesManager.instance.RemoveInteractable(this);//Remove from your current level tracking
            gameObject.SetActive(false);//This game object is no longer needed.
        }
    }
    IEnumerator MoveItem()
    {
        if(YValue == 0)
        {
            YValue = 0.5f;
        }
        //Move up in Y axis
        transform.DOLocalMoveY(transform.localPosition.y + YValue, duration).SetEase(Ease.OutCirc);
        
        yield return new WaitForSeconds(duration+0.1f);

        InventorySystem.instance.AddInteractable(this);//Add to inventory

        InteractablesManager.instance.RemoveInteractable(this);//Remove from your current level tracking

        gameObject.SetActive(false);//This game object is no longer needed.

    }


    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
    }
    // This is called once an event has completed. This provides the option of updating variables within the inheriting classes.
    public override void CompleteInteractable(bool isFinished, InteractableBase interactable)
    {
        base.CompleteInteractable(isFinished, interactable);
    }
}
