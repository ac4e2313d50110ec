/*
 * Opens the envelope flap once, when a button interactable completes, and hands over to the next
 * stage. The flap turns 180° in about a second and the first interactable is disabled. Then two
 * camera nodes are activated, the camera moves to the new node, and the second interactable is
 * enabled and hooked into InteractableCompleted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnveloppePuzzle : PuzzleBase
{
    [SerializeField] private Transform enveloppeTop;
    [SerializeField] private CameraNode newNode;
    [SerializeField] private CameraNode boxNode;
    bool isOpened;
    
    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (interactable is ButtonInteractable && !isOpened)
        {
            StartCoroutine(OpenLetter());
        }
    }

    IEnumerator OpenLetter()
    {
        // Set at the start so presses during the animation can't start a second opening.
        isOpened = true;
        float rot = 0;
        while(rot < 180)
        {
            rot += (Time.deltaTime * 180);
            yield return null;
            enveloppeTop.transform.localEulerAngles = new Vector3(0,0, rot);
        }
        interactables[0].enabled = false;

        // Snaps to exactly 180° because the last loop step can overshoot, for example 179 + 3 =
        // 182.
        enveloppeTop.transform.localEulerAngles = new Vector3(0,0, 180);
        
        yield return new WaitForSeconds(0.2f);

        newNode.gameObject.SetActive(true);
        boxNode.gameObject.SetActive(true);
        CameraManager3D.instance.SetCameraNode(newNode);

        interactables[1].enabled = true;
        interactables[1].onInteractableComplete += InteractableCompleted;
    }

}
