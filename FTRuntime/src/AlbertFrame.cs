/*
 * Breaks a picture frame on a one-time trigger. Activate marks step 1 and arms the frame, and the
 * first camera change to its view afterwards enables the Animator after a short delay. Completing
 * the interactable marks step 2. When the scene loads, Initialize replays the step methods; the
 * restored animation plays without the crack sound and the finished frame's visuals are hidden.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AlbertFrame : PuzzleBase
{
    [SerializeField]
    private Camera2DView myView;

    private bool isDone;
    private bool isActivated;

    [SerializeField]
    private AudioEvent crackPicture;
    /// <summary>
    /// Set only when the scene is restored, so PlayDestroySound stays silent for the replayed
    /// animation.
    /// </summary>
    private bool playingFromSceneLoad;

    public override void Initialize()
    {
        base.Initialize();
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    protected override void Start()
    {
        base.Start();
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        // Listens for every view change; ViewChanged filters for this frame's view.
        CameraManager2D.instance.onViewChanged += ViewChanged;
    }

    private void LoadStep1()
    {
        playingFromSceneLoad = true;
        GetComponent<Animator>().enabled = true;
    }

    private void LoadStep2()
    {
        Debug.Log("TEst");
        interactables[0].enabled = false;
        interactables[0].GetComponent<SpriteRenderer>().enabled = false;
        interactables[0].GetComponent<SpriteRenderer>().enabled = false;
        interactables[0].transform.GetChild(0).gameObject.SetActive(false);
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        Debug.Log("Test1");
        CurrentPuzzleStep = 2;
    }

    private void ViewChanged(Camera2DView newView)
    {
        // isDone is set at once in PlayAnimation, so later view changes to this view do not start
        // the animation again.
        if (!isDone && isActivated && newView == myView)
        {
            StartCoroutine(PlayAnimation());
        }
    }

    public void PlayDestroySound()
    {
        if (!playingFromSceneLoad)
            crackPicture.Play(GetComponent<AudioSource>());
    }

    public void Activate()
    {
        CurrentPuzzleStep = 1;
        isActivated = true;
    }

    private IEnumerator PlayAnimation()
    {
        isDone = true;
        // Enables the Animator 0.3 seconds after arriving at the view. The 0.7 second wait after
        // it does nothing further.
        yield return new WaitForSeconds(.3f);
        GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(0.7f);
    }
}
