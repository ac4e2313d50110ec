/*
 * Swaps a scene between two states by flipping the enabled or active flags of two sets of
 * renderers, colliders, objects and interactables. Interact performs the swap on player input,
 * reports the new state through CompleteInteractable and plays a sound. SwitchState performs the
 * same swap from code, without the report or the sound. Unless multipleToggle is set, the first
 * swap turns further interaction off.
 */
using System.Collections.Generic;
using UnityEngine;

public class ToggleActive : InteractableBase
{
    /// <summary>
    /// True while the initial-state lists are shown; GetCurrentState returns this value.
    /// </summary>
    bool isInitialState = true;

    [SerializeField] private bool multipleToggle;

    [SerializeField] List<SpriteRenderer> initialStateRenderers;
    [SerializeField] List<Collider> initialStateColliders;
    [SerializeField] List<GameObject> initialStateObjects;
    [SerializeField] List<InteractableBase> initialStateInteractables;

    [SerializeField] List<SpriteRenderer> newStateRenderers;
    [SerializeField] List<Collider> newStateColliders;
    [SerializeField] List<GameObject> newStateObjects;
    [SerializeField] List<InteractableBase> newStateInteractables;

    private AudioSource myAudio;

    protected override void Start()
    {
        base.Start(); 

        if (GetComponent<AudioSource>() != null)
        {
            myAudio = GetComponent<AudioSource>();
        }
    }

    protected override void Interact(Vector2 position)
    {
        // base.Interact runs before the guard, so it is reached even when toggling is no longer
        // allowed.
        base.Interact(position);

        if (!canBeInteractedWith)
        {
            return;
        }

        if (!multipleToggle)
        {
            canBeInteractedWith = false;
        }

        // Leaving the initial state (isInitialState true) turns every initial-state item off and
        // every new-state item on; the next toggle does the reverse.
        foreach (SpriteRenderer r in initialStateRenderers)
        {
            r.enabled = !isInitialState;
        }

        foreach (Collider c in initialStateColliders)
        {
            c.enabled = !isInitialState;
        }

        foreach (GameObject o in initialStateObjects)
        {
            o.SetActive(!isInitialState);
        }

        foreach (InteractableBase interactable in initialStateInteractables)
        {
            interactable.enabled = !isInitialState;
        }

        foreach (SpriteRenderer r in newStateRenderers)
        {
            r.enabled = isInitialState;
        }

        foreach (Collider c in newStateColliders)
        {
            c.enabled = isInitialState;
        }

        foreach (GameObject o in newStateObjects)
        {
            o.SetActive(isInitialState);
        }

        foreach (InteractableBase interactable in newStateInteractables)
        {
            interactable.enabled = isInitialState;
        }

        // Reports true when moving to the new state and false when returning, because the flag is
        // read before it flips.
        CompleteInteractable(!isInitialState, this);
        isInitialState = !isInitialState;

        // The sound plays only when an AudioSource is attached to this object.
        if (myAudio != null)
        {
            myInteractAudio.Play(myAudio, 0);
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
    }

    public bool GetCurrentState()
    {
        return isInitialState;
    }

    /// <summary>
    /// Performs the same swap as Interact for calls from other code. The one-shot rule still
    /// applies, but no completion event or sound is produced.
    /// </summary>
    public void SwitchState()
    {
        if (!canBeInteractedWith)
        {
            return;
        }

        if (!multipleToggle)
        {
            canBeInteractedWith = false;
        }

        foreach (SpriteRenderer r in initialStateRenderers)
        {
            r.enabled = !isInitialState;
        }

        foreach (Collider c in initialStateColliders)
        {
            c.enabled = !isInitialState;
        }

        foreach (GameObject o in initialStateObjects)
        {
            o.SetActive(!isInitialState);
        }

        foreach (InteractableBase interactable in initialStateInteractables)
        {
            interactable.enabled = !isInitialState;
        }

        foreach (SpriteRenderer r in newStateRenderers)
        {
            r.enabled = isInitialState;
        }

        foreach (Collider c in newStateColliders)
        {
            c.enabled = isInitialState;
        }

        foreach (GameObject o in newStateObjects)
        {
            o.SetActive(isInitialState);
        }

        foreach (InteractableBase interactable in newStateInteractables)
        {
            interactable.enabled = isInitialState;
        }

        isInitialState = !isInitialState;
    }
}
