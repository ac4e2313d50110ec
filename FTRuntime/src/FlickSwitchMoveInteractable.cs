/*
 * Works like FlickSwitchInteractable but moves between two local positions. Interaction toggles
 * the state and raises completion with true, at once or after 0.2 s in demo mode, while Update
 * eases the object toward the chosen position. SetState sets the state without sound or completion
 * and locks the switch when onlyOnce is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlickSwitchMoveInteractable : InteractableBase
{
    [SerializeField] private bool onlyOnce = true;
    [SerializeField] private Vector3 offPosition = new Vector3(0, 0, 0);
    [SerializeField] private Vector3 onPosition = new Vector3(30, 0, 0);
    private Vector3 targetPosition;
    private Vector3 currentPosition;
    public bool CurrentState;
    [SerializeField] private bool demoMode;

    protected override void Start()
    {
        base.Start();
        targetPosition = offPosition;
        if (demoMode)
        {
            Interact(Vector2.zero);
        }
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        // base.Interact runs before this check, so it also sees presses on a locked switch.
        if (!canBeInteractedWith)
            return;

        if (onlyOnce)
        {
            canBeInteractedWith = false;
        }
        CurrentState = !CurrentState;
        if(CurrentState)
        {
            targetPosition = onPosition;
        }
        else
        {
            targetPosition = offPosition;
        }
        myInteractAudio.Play(GetComponent<AudioSource>(), 0f);
        if (demoMode)
        {
            StartCoroutine(SlightDelay());
        }
        else
        {
            CompleteInteractable(true, this);
        }
    }

    protected override void Update()
    {
        base.Update();
        // Same easing as the rotating switch: half the gap per frame at 60 fps and the whole gap
        // at 30 fps or slower. Starting from the local origin, the object first slides to
        // offPosition.
        currentPosition += (targetPosition - currentPosition)*Mathf.Min(30 * Time.deltaTime, 1);
        transform.localPosition = currentPosition;
    }

    IEnumerator SlightDelay()
    {
        yield return new WaitForSeconds(0.2f);
        CompleteInteractable(true, this);
    }

    public void SetState(bool state)
    {
        CurrentState = state;
        if (CurrentState)
        {
            targetPosition = onPosition;
        }
        else
        {
            targetPosition = offPosition;
        }
        if (onlyOnce)
        {
            canBeInteractedWith = false;
        }
    }

}
