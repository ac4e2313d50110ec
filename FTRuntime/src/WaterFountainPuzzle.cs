/*
 * Fountain puzzle: completing the water valve shows the water, enables its PlaceInteractable and
 * starts a looping faucet sound on the first child's AudioSource, and completing that placement
 * calls PickUp on the glass. The water jitters for as long as this component runs. When the camera
 * moves to any other view, a closing sound plays if the loop is running, the water is hidden and
 * disabled, and the valve is reset so the sequence can repeat.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterFountainPuzzle : PuzzleBase
{
    [SerializeField] private GameObject water;
    [SerializeField] private PickUpInteractable waterGlass;
    [SerializeField] private SimpleAudioEvent faucet;
    [SerializeField] private Camera2DView myView;
    [SerializeField] private SimpleAudioEvent faucetClose;

    protected override void Start()
    {
        base.Start();
        // Never ends; it only stops if the coroutine is stopped or the component is disabled or
        // destroyed.
        StartCoroutine(MoveWater());
        CameraManager2D.instance.onViewChanged += CheckWaterView;
    }

    private IEnumerator MoveWater()
    {
        Vector3 startPos = water.transform.localPosition;

        while (true)
        {
            // Offsets x and y by up to 0.01 units from the start position every 0.03 to 0.05 s.
            water.transform.localPosition = startPos + (Vector3)Random.insideUnitCircle * 0.01f;
            yield return new WaitForSeconds(Random.Range(0.03f, 0.05f));
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (interactable is WaterValveInteractable)
        {
            water.SetActive(true);
            
            water.GetComponent<PlaceInteractable>().enabled = true;
            // The matching unsubscribe happens in CheckWaterView when the view changes away.
            water.GetComponent<PlaceInteractable>().onInteractableComplete += InteractableCompleted;
            // Loop is set before Play because CheckWaterView uses loop together with isPlaying to
            // tell that the faucet is running.
            transform.GetChild(0).GetComponent<AudioSource>().loop = true;
            faucet.Play(transform.GetChild(0).GetComponent<AudioSource>());
        }

        if (interactable is PlaceInteractable)
        {
            waterGlass.PickUp();
        }
    }

    private void CheckWaterView(Camera2DView view)
    {
        if (view != myView)
        {
            if (transform.GetChild(0).GetComponent<AudioSource>().isPlaying && transform.GetChild(0).GetComponent<AudioSource>().loop)
            {
                // Clearing loop makes the closing sound play once and stops this branch from
                // running again on the next view change.
                transform.GetChild(0).GetComponent<AudioSource>().loop = false;
                faucetClose.Play(transform.GetChild(0).GetComponent<AudioSource>());
            }
            // Undoes the valve completion's setup, then resets the valve's rotation and finished
            // flag so it can be turned again.
            water.SetActive(false);
            water.GetComponent<PlaceInteractable>().onInteractableComplete -= InteractableCompleted;
            water.GetComponent<PlaceInteractable>().enabled = false;
            ((WaterValveInteractable)interactables[0]).rotation = 0f;
            ((WaterValveInteractable)interactables[0]).SetIsFinished(false);
        }
    }
}
