/*
 * Runs a screwed-on gear panel in three saved steps. Completing a PlaceInteractable removes that
 * component, routes its bolt's completion here, attaches the matching screw and moves the 3D
 * camera there. Completing a bolt returns the camera to the panel and detaches and animates its
 * screw. Before the fourth bolt it also hands the tool back; the fourth opens the door and
 * activates GearPanelPuzzle. Initialize replays the step methods up to CurrentPuzzleStep to
 * rebuild a saved state.
 */
using Newtonsoft.Json.Bson;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GearPanelDoorPuzzle : PuzzleBase
{
    [SerializeField]
    private List<GameObject> screws;
    int RotateCount;

    [SerializeField]
    PickUpInteractable tool;

    [SerializeField]
    TrackedReference door;

    [SerializeField]
    List<CameraNode> nodes;

    [SerializeField]
    CameraNode gearPanel;

    [SerializeField]
    SimpleAudioEvent removeScrew;
    [SerializeField]
    SimpleAudioEvent fallingDoor;

    protected override void Start()
    {
        base.Start();

        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);
    }

    public override void Initialize()
    {
        base.Initialize();

        // Step n replays LoadStep1 through LoadStepn: at step 3 all three run, at step 0 none.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }
    private void LoadStep1()
    {
        // The tool is restored only before step 2.
        if (CurrentPuzzleStep < 2)
        {
            InventorySystem.instance.AddInteractable(tool);
        }
    }
    private void LoadStep2()
    {

    }
    private void LoadStep3()
    {
        // Puts the scene in its solved state: gear puzzle active, door and screw animators on,
        // interactables disabled.
        if (FindObjectOfType<GearPanelPuzzle>() != null)
            FindObjectOfType<GearPanelPuzzle>().Activate();

        if (GetComponent<Animator>() != null)
        {
            GetComponent<Animator>().enabled = true;
        }
        foreach (InteractableBase interactable in this.interactables)
        {
            if (interactable != null)
                interactable.enabled = false;
        }
        foreach (GameObject screw in screws)
        {
            if (screw.GetComponent<Animator>() != null)
            {
                screw.GetComponent<Animator>().enabled = true;
            }
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (interactable is PlaceInteractable)
        {
            // Removing the place component leaves the bolt component on the same object, and that
            // bolt's completion comes back to this method.
            Destroy(interactable.GetComponent<PlaceInteractable>());
            // Place interactables sit four entries after the screws and camera nodes they pair
            // with: the one at index 5 uses screws[1] and nodes[1].
            screws[interactables.IndexOf(interactable) - 4].transform.SetParent(interactable.transform);
            interactable.GetComponent<BoltRotateInteractable>().onInteractableComplete += new InteractableBase.InteractableComplete(InteractableCompleted);
            CurrentPuzzleStep = 1;
            CameraManager3D.instance.SetCameraNode(nodes[interactables.IndexOf(interactable) - 4], true, false, false);
        }
        
        if (interactable is BoltRotateInteractable)
        {
            CameraManager.instance.SetCameraNode(gearPanel, false, false, false);
            InteractionManager.instance.ResetAction();
            // Exactly four bolt completions open the door; before that the tool goes back to the
            // inventory for the next screw.
            RotateCount++;
            if (RotateCount == 4)
            {
                FinishPuzzle();
            }
            else
            {
                InventorySystem.instance.AddInteractable(tool);
                CurrentPuzzleStep = 2;
            }
            interactable.transform.SetParent(transform);
            interactable.GetComponent<MeshRenderer>().enabled = false;
            interactable.transform.gameObject.SetActive(false);
            // Bolts are indexed directly: the bolt at index 2 frees screws[2].
            screws[interactables.IndexOf(interactable)].transform.SetParent(transform);
            screws[interactables.IndexOf(interactable)].GetComponent<Animator>().enabled = true;
            // RotateCount picks the clip, so the first removal plays clips[0] and the fourth
            // clips[3]; DelaySound plays it one frame later.
            StartCoroutine(DelaySound(screws[interactables.IndexOf(interactable)].GetComponent<AudioSource>(), removeScrew.clips[RotateCount - 1]));
        }
    }

    IEnumerator DelaySound(AudioSource source, AudioClip clip)
    {
        yield return null;
        source.PlayOneShot(clip);
    }

    private void FinishPuzzle()
    {
        StartCoroutine(OpenDoor());
        CurrentPuzzleStep = 3;
    }

    /// <summary>
    /// Staggered: creak and door animation after 0.5 seconds, then the fall sound and a 0.4 camera
    /// shake 0.35 seconds later.
    /// </summary>
    IEnumerator OpenDoor()
    {
        yield return new WaitForSeconds(0.5f);
        WoodCreakSound.instance.StartWoodSound();
        GetComponent<Animator>().enabled = true;
        FindObjectOfType<GearPanelPuzzle>().Activate();
        yield return new WaitForSeconds(0.35f);
        fallingDoor.Play(GetComponent<AudioSource>());
        CameraShake.instance.AddTrauma(0.4f, false);
    }
}
