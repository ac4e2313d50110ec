/*
 * Opens a chimney when three of its rotating parts report they are correct. Each part's scroll
 * event goes to InteractableCompleted, which counts the correct parts after the base handling. At
 * a count of three, the puzzle is marked finished and a coroutine swings the chimney top open,
 * then turns on a particle effect.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class ChimneyPuzzle : PuzzleBase
{
    [SerializeField] private Transform chimneyTop;
    [SerializeField] private AnimationCurve curve;

    [SerializeField] private GameObject particleEffect;

    protected override void Start()
    {
        base.Start();

        // The foreach casts each entry, so every interactable must be a ChimneyRotateInteractable.
        foreach (ChimneyRotateInteractable item in interactables)
        {
            item.onInteractableScrolled += InteractableCompleted;
        }
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        
        if(!IsFinished)
        {
            // The count must be exactly three, not all interactables.
            if (interactables.Count(i => ((ChimneyRotateInteractable)i).isCorrect) == 3)
            {
                FinishPuzzle();
            }
            
        }
    }

    private void FinishPuzzle()
    {
        IsFinished = true;
        
        StartCoroutine(OpenChimney());
    }

    private IEnumerator OpenChimney()
    {
        float timer = 0;

        while (timer < 1)
        {
            // Over one second the top keeps Y at -35 degrees while Z follows 90 times the curve,
            // and it is then set to the curve's value at 1.
            chimneyTop.localEulerAngles = Vector3.down * 35 + new Vector3(0, 0, 90) * curve.Evaluate(timer);
            
            timer += Time.deltaTime;

            yield return null;
        }
        chimneyTop.localEulerAngles = Vector3.down * 35 + new Vector3(0, 0, 90) * curve.Evaluate(1);
        
        particleEffect.SetActive(true);
    }
}
