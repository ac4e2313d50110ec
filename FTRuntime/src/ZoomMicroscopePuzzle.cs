/*
 * Switches microscope zoom levels with an IndexSliderInteractable. When an interaction starts, the
 * current level grows while its sprites fade out, and then it is deactivated. On release, the
 * level at the slider's index shrinks into place while fading in, and the slider stays locked
 * until that finishes. The isHiding, hiding and showing fields order these steps: a show waits for
 * a running hide, and a new show waits for the earlier one. When a ButtonInteractable completes,
 * the view fades and returns to the base camera node.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class ZoomMicroscopePuzzle : PuzzleBase
{
    [SerializeField] private List<GameObject> levelParents;
    int currentIndex;
    Coroutine hiding;
    Coroutine showing;
    bool isHiding;

    [SerializeField] private CameraNode zoomedNode;

    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // isHiding becomes true as soon as HideLevel starts, so only one hide begins per
        // interaction.
        if (interactable is IndexSliderInteractable && ((IndexSliderInteractable)interactable).isInteracting && !isHiding)
        {
            hiding = StartCoroutine(HideLevel(levelParents[currentIndex]));
        }
        // On release, the new index is always recorded, but a level is shown only if a hide was
        // started first.
        if (interactable is IndexSliderInteractable && !((IndexSliderInteractable)interactable).isInteracting)
        {
            int prevIndex = currentIndex;
            currentIndex = ((IndexSliderInteractable)interactable).CurrentIndex;

            if(isHiding)
            {
                isHiding = false;
                // The slider is locked here, and ShowLevel unlocks it once the fade-in ends.
                interactable.canBeInteractedWith = false;
                // If a show coroutine was started earlier, the new one is started through
                // waitShowing, which waits for the earlier one first.
                if (showing == null)
                {
                    showing = StartCoroutine(ShowLevel(levelParents[currentIndex], interactable));
                }
                else
                {
                    StartCoroutine(waitShowing(currentIndex, interactable));
                }
            }


        } 
        if (interactable is ButtonInteractable)
        {
            StartCoroutine(ZoomOut());
        }
    }

    /// <summary>
    /// Fades to black over 0.2 s, and while the screen is covered enables the main camera's Volume,
    /// allows zooming out, and moves back to the base node. It then fades in over 0.2 s.
    /// </summary>
    IEnumerator ZoomOut()
    {
        FadeImage.instance.Fade(1, .2f);
        yield return new WaitForSeconds(.2f);
        Camera.main.GetComponent<Volume>().enabled = true;
        CameraManager3D.instance.CanZoomOut = true;
        CameraManager3D.instance.SetCameraNode(zoomedNode);
        CameraManager3D.instance.MoveToBaseNode(false);
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, false);
        FadeImage.instance.Fade(0, .2f);
        yield return new WaitForSeconds(.2f);
    }

    /// <summary>
    /// timer falls from 1 to 0 at 5 per second, taking about 0.2 s. Lerp from 2 to 1 by timer grows
    /// the scale from 1 to 2 while alpha falls. For example, timer 0.5 gives scale 1.5 and alpha
    /// 0.5.
    /// </summary>
    IEnumerator HideLevel(GameObject parent)
    {
        isHiding = true;
        float timer = 1;
        parent.transform.localScale = Vector3.one;
        while (timer > 0)
        {
            parent.transform.localScale = Vector3.Lerp(new Vector3(2, 2, 2), Vector3.one, timer);

            foreach (SpriteRenderer sr in parent.GetComponentsInChildren<SpriteRenderer>())
            {
                sr.color = new Color(1, 1, 1, timer);
            }
            timer -= Time.deltaTime * 5; 
            yield return null; 
        }

        // The loop can exit before alpha reaches exactly 0, so full transparency is set
        // explicitly.
        foreach (SpriteRenderer sr in parent.GetComponentsInChildren<SpriteRenderer>())
        {
            sr.color = new Color(1, 1, 1, 0);
        }

        // Clearing hiding lets a later ShowLevel start without waiting.
        hiding = null;
        parent.SetActive(false);

    }

    /// <summary>
    /// Yielding a Coroutine resumes once it has ended, so a running hide finishes before this
    /// starts. The scale rises from 0.5 to 1 and alpha from 0 to 1 over about 0.2 s.
    /// </summary>
    IEnumerator ShowLevel(GameObject parent, InteractableBase interactable)
    {
        if (hiding != null)
        {
            yield return hiding;
        }
        levelParents[currentIndex].gameObject.SetActive(true);
        float timer = 0;
        parent.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        while (timer < 1)
        {
            parent.transform.localScale = Vector3.Lerp(new Vector3(0.5f, 0.5f, 0.5f), Vector3.one, timer);
            foreach (SpriteRenderer sr in parent.GetComponentsInChildren<SpriteRenderer>())
            {
                sr.color = new Color(1, 1, 1, timer);
            }
            timer += Time.deltaTime * 5;
            yield return null;
        }

        // Sets full opacity, because the loop can stop just short of 1.
        foreach (SpriteRenderer sr in parent.GetComponentsInChildren<SpriteRenderer>())
        {
            sr.color = new Color(1, 1, 1, 1);
        }

        isHiding = false;
        interactable.canBeInteractedWith = true;

    }

    /// <summary>
    /// Waits for the previous show to end, then starts the show for index and stores it in showing.
    /// </summary>
    IEnumerator waitShowing(int index, InteractableBase interactable)
    {
        yield return showing;
        showing = StartCoroutine(ShowLevel(levelParents[index], interactable));
    }
}
