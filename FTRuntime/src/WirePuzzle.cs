/*
 * Counts finished interactables. When the second one completes, it plays a zoom cutscene, lowers a
 * door and turns a set of lights green.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WirePuzzle : PuzzleBase
{
    [SerializeField] private CameraNode zoom;
    [SerializeField] private GameObject door;

    [SerializeField] private List<MeshRenderer> lightsFloppy1;
    int count;

    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (isFinished)
            count++;

        // The equality check fires the sequence only once, when the count first reaches 2.
        if (count == 2)
        {
            CutsceneManager.instance.cutSceneNode = zoom;
            StartCoroutine(CutsceneManager.instance.StartCutscene(.4f, 0f, 0f, 0f, false, false, false));
            StartCoroutine(moveDoor());
            foreach(MeshRenderer mesh in lightsFloppy1)
            {
                mesh.material.color = Color.green;
            }
        }
        
    }

    /// <summary>
    /// Waits 1.2 s, then lowers the door at 0.5 units per second until its local y reaches -0.174.
    /// </summary>
    IEnumerator moveDoor()
    {
        yield return new WaitForSeconds(1.2f);
        while (door.transform.localPosition.y > -0.174f)
        {
            door.transform.localPosition += (Vector3.down * Time.deltaTime) / 2;
            yield return null;
        }
    }
}
