/*
 * Loads build scene 5 in the background when clicked, plays an end animation and then lets the new
 * scene activate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadNextLevelInteractable : InteractableBase
{
    [SerializeField]
    private Animator endAnimation;

    private bool effectDone;



    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        // EndEffect sets canBeInteractedWith to false as soon as it starts, so later clicks stop
        // here.
        if (!canBeInteractedWith) return;

        StartCoroutine(EndEffect());
    }

    IEnumerator EndEffect()
    {
        canBeInteractedWith = false;

        AsyncOperation load = SceneManager.LoadSceneAsync(5);
        yield return null;

        // Activation is held back, and Unity's loader pauses at progress 0.9 while it is, so the
        // wait ends there; the scene switches one second after the animation starts.
        load.allowSceneActivation = false;
        while (load.progress < 0.9f && !effectDone) yield return null;

        endAnimation.enabled = true;
        yield return new WaitForSeconds(1);

        load.allowSceneActivation = true;
    }
}
