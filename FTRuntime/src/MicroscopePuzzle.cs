/*
 * Runs the microscope sequence by reacting to each completed interactable, then enabling the next
 * one by its position in the inherited interactables list and subscribing this handler to it.
 * Completions are told apart by object name or by runtime type. The animator is switched on before
 * each animation and switched off again by AnimationDone or once the door animation passes 15
 * percent. Selecting the microscope's camera node fades into a closer node once per zoom, and
 * reaching the base node again allows another zoom.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MicroscopePuzzle : PuzzleBase
{
  [SerializeField] private Animator microscopeAnimator;
  [SerializeField] private Transform bloodDrop;
  [SerializeField] private GameObject node;
  [SerializeField] CameraNode microNode;
  bool opening = true;
  bool isZoomedIn = false;

  protected override void Start()
  {
    base.Start();
    bloodDrop.transform.localScale = Vector3.zero;
  }

  protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
  {
    base.InteractableCompleted(isFinished, interactable);
    // Name checks depend on scene object names, while the type checks below match any interactable
    // of that type, so more than one block can run for a single completion.
    if(interactable.name == "Valve1")
    {
      StartCoroutine(StartOpeningDoor());
    }
    if(interactable is BloodRotateInteractable)
    {
      // Each unlock also subscribes this handler, so the newly enabled interactable reports back
      // here when it completes.
      interactables[0].enabled = true;
      interactables[0].onInteractableComplete += InteractableCompleted;
    }
    if(interactable is ButtonInteractable)
    {
      microscopeAnimator.enabled = true;
      microscopeAnimator.Play("OpenMicroscope", 0, 0.15f);

      FindObjectOfType<PipeTimingPuzzle>().Activate();
    }

    //Steps after box open
    if (interactable is RotateDisplaceInteractable)
    {
      // Hands over from the step unlocked by AnimationDone to the next step in the list.
      interactables[1].enabled = false;
      interactables[2].enabled = true;
      interactables[2].onInteractableComplete += InteractableCompleted;
    }
    if(interactable is RotateInteractable) //bone interactable
    {
      bloodDrop.gameObject.SetActive(true);
      bloodDrop.localScale = Vector3.one * 2;
      interactables[4].enabled = true;
      interactables[4].onInteractableComplete += InteractableCompleted;
    }
    if(interactable.name == "BloodGlass")
    {
      microscopeAnimator.enabled = true;
      microscopeAnimator.Play("ActivateMicroscope", 0);
      node.SetActive(true);
      node.GetComponent<CameraNode>().onNodeSelected += MicroscropeSelected;
      CameraManager3D.instance.baseNode.onNodeSelected += BaseNodeSelected;
    }
  }

  public void AnimationDone()
  {
    // Turns the animator off and unlocks interactable 1, which the RotateDisplaceInteractable
    // branch later disables in favour of interactable 2.
    microscopeAnimator.enabled = false;
    interactables[1].enabled = true;
    interactables[1].onInteractableComplete += InteractableCompleted;
  }
  void MicroscropeSelected(bool selected, CameraNode node)
  {
    // isZoomedIn stops a repeated selection from starting a second fade; BaseNodeSelected clears
    // it.
    if(selected && !isZoomedIn)
    {
      StartCoroutine(DelayMove());
      isZoomedIn = true;
    }
  }

  void BaseNodeSelected(bool selected, CameraNode node)
  {
    if (selected && isZoomedIn)
    {
      isZoomedIn = false;
    }
  }
  IEnumerator DelayMove()
  {
    // Waits, fades to black over 0.2 s, switches to microNode while the screen is covered, then
    // fades back in.
    yield return new WaitForSeconds(0.5f);
    FadeImage.instance.Fade(1, 0.2f, true);
    yield return new WaitForSeconds(0.2f);
    CameraManager3D.instance.SetCameraNode(microNode, false, false, true);
    FadeImage.instance.Fade(0, 0.2f, true);
    Camera.main.GetComponent<UnityEngine.Rendering.Volume>().enabled = false;
    CameraManager3D.instance.CanZoomOut = false;
    InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, false);
  }

  IEnumerator StartOpeningDoor()
  {
    microscopeAnimator.enabled = true;
    interactables[6].enabled = true;
    interactables[6].onInteractableComplete += InteractableCompleted;


    // Lets the animation play to 15 percent of its length and then freezes it by disabling the
    // animator, the same point from which the ButtonInteractable branch plays OpenMicroscope.
    while (microscopeAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.15f)
    {
      yield return null;
    }

    microscopeAnimator.enabled = false;
  }
}
