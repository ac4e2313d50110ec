/*
 * Drives a scene where three voiced lines lead to a golden cube being formed and then picked up,
 * with the progress stored in CurrentPuzzleStep. Start plays the ambient sound, registers the
 * three restore steps and starts a looping wobble on every finger. Each time the base interactable
 * completes, the next click release plays one voice line; once all three have been heard, the next
 * completion runs DelayStop, which stops the wobble and lightning and enables the cube pickup.
 * Picking the cube up moves the step to 3, and Initialize replays the steps already reached to
 * restore the scene.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class AlbertCubePuzzle : PuzzleBase
{
    [SerializeField]
    private TMP_Text text;

    [SerializeField]
    private FTRuntime.SwfClipController controller;
    [SerializeField]
    private FTRuntime.SwfClipController controllerLightning;

    /// <summary>
    /// Counts the voice lines that have been started; PlayText raises it past 3 to 4, which
    /// InteractableCompleted reads as all lines heard.
    /// </summary>
    int count;
    Coroutine textRoutine;

    [SerializeField]
    private GameObject oldPreta;
    [SerializeField]
    private GameObject newPreta;

    [SerializeField]
    private GoldenCubePuzzle puzzle;

    [SerializeField]
    private GameObject thunderSmall;
    [SerializeField]
    private GameObject cubeSmall;

    [SerializeField]
    private I2.Loc.LocalizedString energyText;
    [SerializeField]
    private I2.Loc.LocalizedString memoryText;
    [SerializeField]
    private I2.Loc.LocalizedString goldenCubeText;

    [SerializeField]
    private SimpleAudioEvent PretaGeneral;
    [SerializeField]
    private SimpleAudioEvent goldenCubeForms;

    [SerializeField]
    private AudioClip voiceOver1;
    [SerializeField]
    private AudioClip voiceOver2;
    [SerializeField]
    private AudioClip voiceOver3;

    [SerializeField]
    private GameObject scroll;
    [SerializeField]
    private GameObject scrollSmall;

    /// <summary>
    /// Replays each stored step below CurrentPuzzleStep in order. For example, step 3 runs
    /// LoadStep1, LoadStep2 and LoadStep3, so the list must already be filled by Start.
    /// </summary>
    public override void Initialize()
    {
        base.Initialize();
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }

    private void LoadStep1()
    {
        oldPreta.SetActive(true);
    }

    /// <summary>
    /// Restores the state that DelayStop reaches live: fingers reset, lightning off, cube pickup
    /// enabled and subscribed, and the golden cube puzzle readied.
    /// </summary>
    private void LoadStep2()
    {
        for (int i = 0; i < fingers.Count; i++)
        {
            fingers[i].DOLocalRotate(Vector3.zero, .3f, RotateMode.Fast);
        }
        lightinningActive = false;

        controller.GetComponent<PickUpInteractable>().enabled = true;
        controller.GetComponent<PickUpInteractable>().onInteractableComplete += CubePickedUp;
        controllerLightning.gameObject.SetActive(false);

        puzzle.Ready();

        controller.Play(false);

        interactables[0].enabled = false;
    }

    private void LoadStep3()
    {
        // The cube was already picked up, so its pickup and mesh stay hidden.
        controller.GetComponent<PickUpInteractable>().enabled = false;
        controller.GetComponent<MeshRenderer>().enabled = false;
        oldPreta.SetActive(false);
        newPreta.SetActive(true);
    }

    protected override void Start()
    {
        // Starts the ambient Preta sound on the first interactable's own AudioSource, the same
        // source DelayStop later switches away from looping.
        PretaGeneral.Play(interactables[0].GetComponent<AudioSource>(), 0);
        // The list order is the restore order: index i is run when CurrentPuzzleStep is greater
        // than i.
        puzzleStepMethods = new List<System.Action>();
        puzzleStepMethods.Add(LoadStep1);
        puzzleStepMethods.Add(LoadStep2);
        puzzleStepMethods.Add(LoadStep3);

        base.Start();
        for (int i = 0; i < fingers.Count; i++)
        {
            StartCoroutine(MoveFinger(fingers[i]));
        }
    }

    /// <summary>
    /// Fires when the cube pickup completes and marks the puzzle at its last step.
    /// </summary>
    private void CubePickedUp(bool selected, InteractableBase cube)
    {
        CurrentPuzzleStep = 3;
        oldPreta.SetActive(false);
        newPreta.SetActive(true);

        scroll.SetActive(false);
        scrollSmall.SetActive(false);
    }

    string string1 = "We have to use this energy from 1984...";
    string string2 = "To create a memory from the future...";
    string string3 = "The golden cube.";

    void StopVoiceOver(Camera2DView view)
    {
        // Unsubscribes itself, so a voice line is cut off only by the first view change after it
        // starts.
        CameraManager2D.instance.onViewChanged -= StopVoiceOver;
        GetComponent<AudioSource>().Stop();
    }

    void PlayText(Vector2 screenPoint, float duration, float distance)
    {
        // The handler removes itself, so each completion of the interactable allows one click
        // release to play one line.
        InputProcessor.instance.onClickRelease -= PlayText;
        if (UISpaceText.instance.textShowing == null)
        {
            count++;
            CameraManager2D.instance.onViewChanged += StopVoiceOver;
            // Count 1, 2 and 3 each pick one line. At 3 the count is raised again to 4 so that the
            // next InteractableCompleted takes its finishing branch.
            if (count == 1)
            {
                GetComponent<AudioSource>().PlayOneShot(voiceOver1);
                UISpaceText.instance.ShowText(energyText.ToString(), false);
            }
            if (count == 2)
            {
                GetComponent<AudioSource>().PlayOneShot(voiceOver2);
                UISpaceText.instance.ShowText(memoryText.ToString(), false);
            }
            if (count == 3)
            {

                GetComponent<AudioSource>().PlayOneShot(voiceOver3);
                UISpaceText.instance.ShowText(goldenCubeText.ToString(), false);
                count++;
                return;
            }
        }
        else
            UISpaceText.instance.ShowText("", false);

    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        // After the third line (count 4) the next completion forms the cube instead of queuing
        // another line.
        if (count == 4)
        {
            CurrentPuzzleStep = 2;
            StartCoroutine(DelayStop());
            controller.Play(false);
            interactable.enabled = false;
            return;
        }
        // Queues PlayText for the next click release; PlayText unsubscribes itself.
        InputProcessor.instance.onClickRelease += PlayText;
    }

    public void Activate()
    {
        oldPreta.SetActive(true);
        CurrentPuzzleStep = 1;
    }
    bool lightinningActive = true;
    [SerializeField]
    private List<Transform> fingers = new List<Transform>();
    private void Update()
    {
        // Restarts the lightning clip whenever it ends. Half the time the x scale is negative,
        // which mirrors it; for example 0.3 gives a scale between -1.2 and -0.8, while 0.7 gives
        // one between 0.8 and 1.2.
        if (lightinningActive && controllerLightning.isPlaying == false)
        {
            if (Random.Range(0f, 1f) < 0.5f)
                controllerLightning.transform.localScale = new Vector3(Random.Range(-1.2f, -0.8f), 1, 1);
            else
                controllerLightning.transform.localScale = new Vector3(Random.Range(0.8f, 1.2f), 1, 1);
            controllerLightning.Play(true);
        }
    }

    private IEnumerator DelayStop()
    {
        // Waits one frame before switching the first interactable's AudioSource from its loop to
        // the cube forming sound.
        yield return null;
        interactables[0].GetComponent<AudioSource>().loop = false;
        goldenCubeForms.Play(interactables[0].GetComponent<AudioSource>());
        cubeSmall.SetActive(true);
        thunderSmall.SetActive(false);
        yield return new WaitForSeconds(1.5f);
        // Ends the MoveFinger loops, which otherwise restart forever, before the fingers are
        // tweened back to zero.
        StopAllCoroutines();
        for (int i = 0; i < fingers.Count; i++)
        {
            fingers[i].DOLocalRotate(Vector3.zero, .3f, RotateMode.Fast);
        }
        lightinningActive = false;

        controller.GetComponent<PickUpInteractable>().enabled = true;
        controller.GetComponent<PickUpInteractable>().onInteractableComplete += CubePickedUp;
        controllerLightning.gameObject.SetActive(false);

        puzzle.Ready();
    }

    private IEnumerator MoveFinger(Transform finger)
    {
        // Rotates the finger to a random z angle within ±10 degrees over 0.2 to 0.5 seconds, waits
        // the same time, then starts a fresh coroutine for the next move.
        float time = Random.Range(.2f, .5f);
        finger.DOLocalRotate(new Vector3(0, 0, Random.Range(-10f, 10f)), time).SetEase(Ease.OutCirc);
        yield return new WaitForSeconds(time);
        StartCoroutine(MoveFinger(finger));
    }
}
