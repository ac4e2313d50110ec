/*
 * Painting puzzle built on PuzzleBase: once two of its interactables report finished, it hides the
 * hanging painting, shows the dropped painting and the matches, and slides this object down.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class AlbertEyePuzzle : PuzzleBase
{
    [SerializeField]
    private GameObject hangingPainting;
    [SerializeField]
    private GameObject droppedPainting;
    [SerializeField]
    private GameObject matches;

    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        // Runs after the base completion check; with more than two eyes listed, it fires only
        // while exactly two are finished.
        if(interactables.Count(eye => eye.GetIsFinished()) == 2)
            FinishPuzzle();
    }

    private void FinishPuzzle()
    {
        StartCoroutine(DropPainting());
        hangingPainting.SetActive(false);
        droppedPainting.SetActive(true);
        matches.SetActive(true);
    }
    /// <summary>
    /// timer grows at five times frame time and stops at 2, so this object drops just under 2 units
    /// in about 0.4 seconds.
    /// </summary>
    private IEnumerator DropPainting()
    {
        float timer = 0;
        Vector3 startPosition = transform.position;
        while(timer < 2)
        {
            transform.position = startPosition - (Vector3.up * timer);
            yield return null;
            timer += Time.deltaTime * 5;
        }
    }
}
