/*
 * Runs a timed cutscene as a coroutine. It locks player input, can swing the camera to the base
 * node, moves to cutSceneNode and fires onCutsceneEvent. It then restores an interaction mode and
 * resets the rotation of the node the player was on. Callers must start StartCutscene with
 * StartCoroutine and assign cutSceneNode first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class CutsceneManager : MonoBehaviour
{
  public static CutsceneManager instance;
  public delegate void CutsceneEvent();
  public CutsceneEvent onCutsceneEvent;
  public CameraNode cutSceneNode;
  CameraNode lastNode;
  void Awake()
  {
    instance = this;
  }

  public IEnumerator StartCutscene(float initialWait = 0.4f, float waitForBaseNode = 1f, float waitForNextNode = 1.5f, float waitForEvent = 0.7f, bool twoStepped = false, bool toBase = true, bool zoomedLocked = false)
  {
    if (zoomedLocked)
    {
      InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked);
    }
    else
    {
      InteractionManager.instance.SetInteractionMode(E_InteractionMode.Cutscene);

    }
    //Start waiting cutscene time
    yield return new WaitForSeconds(initialWait);

    // A zero or negative waitForBaseNode skips the base move entirely.
    if (waitForBaseNode > 0)
    {
      CameraManager3D.instance.MoveToBaseNode();
      yield return new WaitForSeconds(waitForBaseNode);
    }

    //Save and move players node
    lastNode = CameraManager3D.instance.currentNode;
    CameraManager3D.instance.SetCameraNode(cutSceneNode, true, twoStepped);

    //Wait for camera to go to cutsceneNode and waits for extra cutscene time
    yield return new WaitForSeconds(waitForNextNode);

    //Invoke cutsceneEvent
    onCutsceneEvent?.Invoke();

    //Wait for cutscene event to end
    yield return new WaitForSeconds(waitForEvent);
    // The mode is first chosen from the camera's node before any return move. It is chosen again
    // below, after toBase may have changed that node, and that second choice runs even when
    // zoomedLocked is set.
    if (InteractionManager.instance.GetInteractionMode() != E_InteractionMode.ZoomLocked && !zoomedLocked)
    {
      if (CameraManager3D.instance.currentNode.IsBaseNode)
      {
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.NotInteracting);
        lastNode.ResetRotation();
      }
      else
      {
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting);

      }
    }
    //Return to players node
    lastNode.ResetRotation();

    if (toBase)
    {
      CameraManager3D.instance.MoveToBaseNode();
    }

    if (CameraManager3D.instance.currentNode.IsBaseNode)
    {
      InteractionManager.instance.SetInteractionMode(E_InteractionMode.NotInteracting);
      lastNode.ResetRotation();
    }
    else
    {
      InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting);

    }

  }




}
