/*
 * Runs the screwdriver puzzle: the screwdriver is placed at screw spots, each spot is unscrewed
 * with a rotate interactable, and after the fourth rotation completes, the chess board opens.
 * InteractableCompleted advances CurrentPuzzleStep and moves the camera as the place and rotate
 * interactables finish. OpenDoor plays the timed opening sequence. Initialize replays the first
 * CurrentPuzzleStep load methods so that saved progress restores the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScrewdriverPuzzle : PuzzleBase
{

    [SerializeField] InteractableBase screwDriver;
    [SerializeField] List<GameObject> screws;
    [SerializeField]  GameObject chessBoardDoor;
    [SerializeField] List<CameraNode> nodes;
    int RotateCount = 0;
    [SerializeField] Transform holder;
    [SerializeField] Animator chessAnimator;
    [SerializeField] Transform chessBoard;
    [SerializeField] CameraNode centre;
    AudioSource myAudio;
    [SerializeField] AudioEvent metalDrop;
    [SerializeField] AudioEvent openChess;
    [SerializeField] AudioEvent dropScrew;
    [SerializeField] MeshRenderer onLight;

    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        // List order defines the steps: Initialize calls the first CurrentPuzzleStep entries, so
        // step 2 runs LoadStep1 and LoadStep2. The list is filled before base.Start runs.
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
        base.Start();
    }
    public override void Initialize()
    {
        base.Initialize();
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i]();
        }
    }

    void LoadStep1()
    {

        // LoadStep1 only runs when the step is at least 1, so this gives back the screwdriver only
        // at step 1.
        if (CurrentPuzzleStep < 2)
        {
            InventorySystem.instance.AddInteractable((PickUpInteractable)screwDriver, -1, false);
        }
    }

    void LoadStep2()
    {

    }
    void LoadStep3()
    {
        // Restores the opened state without the sequence. The chess animator runs at speed 100,
        // and the loop runs inside one frame, leaving the board at about 22 degrees, the same tilt
        // that OpenDoor ends on.
        cameraNodes[1].gameObject.SetActive(true);
        Destroy(cameraNodes[0].GetComponent<BoxCollider>());
        chessAnimator.enabled = true;
        chessAnimator.speed = 100;
        float timer = 0;
        while (timer < 2.2f)
        {
            timer += Time.deltaTime;
            chessBoard.localEulerAngles = Vector3.right * timer * 10;
        }
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // Place interactables are expected from list index 4 on, each mapped to screws and nodes
        // by its index minus 4: index 6 uses screws[2] and nodes[2]. The step ends at 1.
        if (interactable is PlaceInteractable)
        {
            interactable.enabled = false;
            interactable.transform.GetComponent<Collider>().enabled = true;
            CurrentPuzzleStep += (int)(Mathf.Pow(10, interactables.IndexOf(interactable) - 4));
            screws[interactables.IndexOf(interactable) - 4].transform.SetParent(interactable.transform);
            // Hooks the spot's rotate component to this handler, so finishing it comes back
            // through the ChessRotateInteractable branch.
            interactable.GetComponent<ChessRotateInteractable>().onInteractableComplete += InteractableCompleted;
            CameraManager3D.instance.SetCameraNode(nodes[interactables.IndexOf(interactable) - 4], true, false, false);
            CurrentPuzzleStep = 1;
        }
        if (interactable is ChessRotateInteractable)
        {
            CurrentPuzzleStep += (int)(Mathf.Pow(10, interactables.IndexOf(interactable)));
            // The first completed rotation switches the KnobPuzzle music back to normal.
            if(RotateCount == 0)FindObjectOfType<KnobPuzzle>().SetNormalMusic();
            RotateCount++;
            // Child 1 is the screw. Its Animator is taken before the screw is moved under the
            // puzzle, then enabled together with the drop sound.
            var screw = interactable.transform.GetChild(1).GetComponent<Animator>();
            interactable.transform.GetChild(1).SetParent(transform);
            screw.enabled = true;
            dropScrew.Play(screw.GetComponent<AudioSource>(), 0f);
            // Fewer than four rotations give the screwdriver back and return the step to 2 for the
            // next spot.
            if (RotateCount == 4)
            {
                CameraManager3D.instance.SetCameraNode(centre, false, false, false);
                if (InteractionManager.instance != null)
                {
                    InteractionManager.instance.ResetAction();
                }
                FinishPuzzle();
            }
            else
            {
                CameraManager3D.instance.SetCameraNode(centre, false, false, false);
                InventorySystem.instance.AddInteractable((PickUpInteractable)screwDriver, -1, false);
                CurrentPuzzleStep = 2;
            }

            interactable.GetComponent<MeshRenderer>().enabled = false;

            interactable.transform.GetChild(0).gameObject.SetActive(false);
            CameraManager3D.instance.SetCameraNode(centre, false, false, false);
        }
        if (interactable is ButtonInteractable)
        {
            FinishPuzzle();
        }
    }

    /// <summary>
    /// The step becomes 3 at once while OpenDoor keeps running, so a reload restores the puzzle
    /// through LoadStep3.
    /// </summary>
    private void FinishPuzzle()
    {
        StartCoroutine(OpenDoor());
        CurrentPuzzleStep = 3;
    }

    /// <summary>
    /// A sequence of about 5.7 seconds. It reparents the screws to holder keeping their local
    /// poses, enables the chess animator, drops metal with a shake, tilts the board at 10 degrees
    /// per second for 2.2 seconds, sets onLight's emission and then tells ChessPuzzle it is done.
    /// Each camera move happens between switching to Interacting and back to ZoomLocked. openChess
    /// uses the second AudioSource on this object.
    /// </summary>
    IEnumerator OpenDoor()
    {
        FindObjectOfType<ChessPuzzle>().Opening();
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked,true);
        openChess.Play(GetComponents<AudioSource>()[1], 0f);
        screws[0].transform.SetParent(holder, false);
        screws[1].transform.SetParent(holder, false);
        screws[2].transform.SetParent(holder, false);
        screws[3].transform.SetParent(holder, false);
        yield return new WaitForSeconds(.1f);
        cameraNodes[1].gameObject.SetActive(true);
        Destroy(cameraNodes[0].GetComponent<BoxCollider>());
        chessAnimator.enabled = true;
        yield return new WaitForSeconds(1f);
        metalDrop.Play(myAudio, 0f);
        CameraShake.instance.AddTrauma(1f, true);
        yield return new WaitForSeconds(.7f);
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, true);
        CameraManager3D.instance.SetCameraNode(centre, false, false, false);
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked, true);
        yield return new WaitForSeconds(.5f);
        float timer = 0;
        CameraShake.instance.TraumaOverTime(.5f, .2f, 3f);
        while (timer < 2.2f)
        {

            timer += Time.deltaTime;
            chessBoard.localEulerAngles = Vector3.right * timer * 10;
            yield return null;

        }
        yield return new WaitForSeconds(.1f);
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, true);
        CameraManager3D.instance.SetCameraNode(cameraNodes[1], false, false, false);
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked, true);
        yield return new WaitForSeconds(1f);
        onLight.material.EnableKeyword("_EMISSION");
        onLight.material.SetColor("_EmissionColor", Color.white * 0);
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, true);
        yield return new WaitForSeconds(.1f);
        FindObjectOfType<ChessPuzzle>().DoneOpening();
    }

}
