/*
 * Runs a three-screen symbol puzzle. Activate shows the screens and hints with a static flicker
 * and subscribes to each interactable's completion event. Each completion steps that screen's
 * symbol index forward by one, wrapping after six, replays the flicker, then compares all three
 * indexes with the solution. A full match disables the interactables, swings the plate open and
 * enables the battery.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SymbolComputerPuzzle : PuzzleBase
{
    public static SymbolComputerPuzzle instance;
    [SerializeField] List<SpriteRenderer> paintingRenderers;
    [SerializeField] List<SpriteRenderer> hintRenderers;
    [SerializeField] List<Sprite> paintings;
    [SerializeField] Transform plate;
    [SerializeField] AnimationCurve curve;
    [SerializeField] PickUpInteractable battery;
    
    [SerializeField] List<Sprite> staticImages;

    /// <summary>
    /// Indexes into paintings, one per screen, in the same order as currentIndexes.
    /// </summary>
    private int[] solution = {2, 0, 5};
    private int[] currentIndexes = new int[3];

    private int possibleIndexes = 6;

    private Dictionary<SpriteRenderer, Coroutine> flickers = new Dictionary<SpriteRenderer, Coroutine>();

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // The interactable's position in interactables picks the screen, so interactables,
        // paintingRenderers and solution must share one order.
        int i = Mathf.RoundToInt(interactables.IndexOf(interactable));
        // Adding possibleIndexes keeps the sum non-negative before the modulo; index 5 gives
        // (5+6+1)%6 = 0.
        currentIndexes[i] = (currentIndexes[i] + possibleIndexes + 1) % possibleIndexes;
        // Stops only the flicker still running on this screen; other screens keep theirs.
        Coroutine running;
        if (flickers.TryGetValue(paintingRenderers[i], out running) && running != null)
            StopCoroutine(running);
        flickers[paintingRenderers[i]] = StartCoroutine(ShowStatic(paintings[currentIndexes[i]], paintingRenderers[i]));
        // Counts screens whose index matches the solution.
        int x = 0;
        for (int k = 0; k < solution.Length; k++)
        {
            Debug.Log("Solutiont: " + solution[k] + " Answer: " + currentIndexes[k]);
            if (currentIndexes[k] == solution[k])
                x++;
        }
        if (x == solution.Length)
            CompletePuzzle();
    }

    private void CompletePuzzle()
    {
        IsFinished = true;
        Debug.Log("Symbol computer puzzle complete");
        foreach(InteractableBase interactable in interactables)
        {
            interactable.enabled = false;
        }
        StartCoroutine(OpenDoor());
        battery.enabled = true;
    }

    private IEnumerator OpenDoor()
    {
        float timer = 0.0f;
        while (timer < 1.0f)
        {
            // Rotates about the negative x axis, scaled by the curve from 0 toward 135 degrees
            // over about one second.
            plate.localEulerAngles = Vector3.left * 135.0f * curve.Evaluate(timer);
            timer += Time.deltaTime;
            yield return null;
        }
        plate.localEulerAngles = Vector3.left * 135.0f * curve.Evaluate(1);
    }

    public void Activate()
    {
        foreach( SpriteRenderer renderer in paintingRenderers)
        {
            renderer.enabled = true;
            // The renderer's current sprite is passed in so it is restored after the flicker.
            StartCoroutine(ShowStatic(renderer.sprite, renderer));
        }
        foreach(SpriteRenderer renderer in hintRenderers)
        {
            renderer.enabled = true;
            StartCoroutine(ShowStatic(renderer.sprite, renderer));
        }
        foreach(InteractableBase interactable in interactables)
        {
            interactable.enabled = true;
            interactable.onInteractableComplete += InteractableCompleted;
        }
    }

    private IEnumerator ShowStatic(Sprite sprite, SpriteRenderer painting)
    {
        // Each static frame shows for 0.03 seconds, so four frames take about 0.12 seconds.
        for(int i = 0; i < staticImages.Count; i++)
        {
            painting.sprite = staticImages[i];
            yield return new WaitForSeconds(0.03f);
        }

        painting.sprite = sprite;
    }
}
