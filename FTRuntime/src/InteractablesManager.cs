/*
 * Keeps a single scene-wide list of interactables that other scripts add to and remove from. The
 * first instance to wake becomes the static instance, and any later copy destroys its own
 * GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractablesManager : MonoBehaviour
{
    public static InteractablesManager instance;
    
    public List<InteractableBase> interactables;
    void Awake()
    {
        //Create the singleton instance
        if (!instance)
        {
            instance = this;
        }
        else // If there is an instance and it's not this one, destroy this one
        {
            if (instance != this)
                Destroy(gameObject);
        }
    }

    public void AddInteractable(InteractableBase interactable)
    {
        interactables.Add(interactable);
    }
    
    public void RemoveInteractable(InteractableBase interactable)
    {
        interactables.Remove(interactable);
    }
}
