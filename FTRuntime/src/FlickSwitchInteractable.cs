/*
 * Implements a switch that toggles between two local rotations and eases toward the chosen one
 * every frame. Interact flips CurrentState and raises completion with true, at once or after 0.2 s
 * in demo mode. SetState changes the state from code without raising completion. With onlyOnce
 * set, either call locks further interaction.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlickSwitchInteractable : InteractableBase
{
    [SerializeField] private bool onlyOnce = true;
    [SerializeField] private Vector3 offRotation = new Vector3(0, 0, 0);
    [SerializeField] private Vector3 onRotation = new Vector3(30, 0, 0);
    private Vector3 targetRotation;
    private Vector3 currentRotation;
    public bool CurrentState;
    [SerializeField] private bool demoMode;

    protected override void Start()
    {
        base.Start();
        targetRotation = offRotation;
        if (demoMode)
        {
            // Demo mode flicks the switch on by itself at start.
            Interact(Vector2.zero);
        }
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        // base.Interact runs first on every call, even while the switch is locked.
        if (!canBeInteractedWith)
            return;

        if (onlyOnce)
        {
            canBeInteractedWith = false;
        }
        CurrentState = !CurrentState;
        if(CurrentState)
        {
            targetRotation = onRotation;
        }
        else
        {
            targetRotation = offRotation;
        }
        if(myInteractAudio != null)
        {
            myInteractAudio.Play(GetComponent<AudioSource>(), 0f);
        }
        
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
        // Each frame closes min(30·deltaTime, 1) of the remaining gap: half of it at 60 fps, and
        // the whole gap at 30 fps or slower. currentRotation starts at zero, so at start the
        // switch eases from (0,0,0) to offRotation.
        currentRotation += (targetRotation - currentRotation)*Mathf.Min(30 * Time.deltaTime, 1);
        transform.localEulerAngles = currentRotation;
    }

    public void CanBeInteractedWith(bool value)
    {
        canBeInteractedWith = value;
    }

    IEnumerator SlightDelay()
    {
        yield return new WaitForSeconds(0.2f);
        CompleteInteractable(true, this);
    }

    public void SetState(bool state, bool playSound = true)
    {
        // The sound plays only on a real change and when playSound is true; the state and target
        // are set either way.
        if (CurrentState != state)
        {
            if (myInteractAudio != null & playSound)
            {
                myInteractAudio.Play(GetComponent<AudioSource>(), 0f);
            }
        }
        CurrentState = state;
        if (CurrentState)
        {
            targetRotation = onRotation;
        }
        else
        {
            targetRotation = offRotation;
        }
        if (onlyOnce)
        {
            canBeInteractedWith = false;
        }
    }

}
