/*
 * Runs the closing sequence. Placing the cube swaps Albert's body and sprites and enables a hold
 * button. Holding that button, or being inside, for 5 seconds sets done and starts FinishLevel,
 * which fades in the end sound and the portal, moves the camera to a fixed close-up and then
 * activates the preloaded "Transition" scene. Click releases that follow hold events alternate
 * between two voiced lines, and the odd-numbered ones also start the scene preload.
 * CurrentPuzzleStep holds a single restore step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
public class AlbertEnd2DPuzzle : PuzzleBase
{
    private bool cubePlaced;

    [SerializeField]
    private ButtonHoldInteractable cubeHold;
    [SerializeField]
    private GameObject oldBody;
    [SerializeField]
    private GameObject newBody;

    [SerializeField]
    private Camera2DView finalView;

    /// <summary>
    /// Seconds spent holding or inside. It goes back to 0 when the hold is released, and Update
    /// ends the level once it reaches 5.
    /// </summary>
    float timer;

    bool holding;

    bool inside;
    bool done;

    AsyncOperation loadLevel;
    bool isLoadingTransition = false;

    [SerializeField]
    private AnimationCurve cameraEndCurve;

    [SerializeField]
    private SpriteRenderer CSTransitionPortal;
    [SerializeField]
    private SpriteRenderer albertHands;

    [SerializeField]
    private AudioClip endSound;

    [SerializeField]
    private TMP_Text text;
    Coroutine textRoutine;

    [SerializeField]
    private I2.Loc.LocalizedString endText;
    [SerializeField]
    private I2.Loc.LocalizedString sameTimeText;

    [SerializeField]
    private GameObject AlbertWithoutCube;
    [SerializeField]
    private GameObject AlbertWithCube;


    [SerializeField]
    private GameObject drosteFirst;

    [SerializeField]
    private SpriteRenderer closeUpAlbert;

    private int count;

    [SerializeField]
    private AudioClip VoiceOver1;
    [SerializeField]
    private AudioClip VoiceOver2;
    /// <summary>
    /// Restores the cube-placed state without the puppeteer drop animation or the mask puzzle's
    /// text setup that InteractableCompleted adds.
    /// </summary>
    private void LoadStep1()
    {
        AlbertWithoutCube.SetActive(false);
        AlbertWithCube.SetActive(true);
        AlbertWithCube.transform.parent.GetComponent<SpriteRenderer>().enabled = false;
        cubePlaced = true;
        oldBody.SetActive(false);
        newBody.SetActive(true);
        cubeHold.enabled = true;
        cubeHold.onInteractableComplete += CubeHeld;
        interactables[0].enabled = false;
    }

    protected override void Awake()
    {
        base.Awake();
    }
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

        // The list is built after base.Start, so Initialize has to run after Start to find
        // LoadStep1.
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (interactable is PlaceInteractable)
        {
            CurrentPuzzleStep = 1;
            AlbertWithoutCube.SetActive(false);
            AlbertWithCube.SetActive(true);
            AlbertWithCube.transform.parent.GetComponent<SpriteRenderer>().enabled = false;
            Debug.Log("ADWAWD");
            cubePlaced = true;
            oldBody.SetActive(false);
            newBody.SetActive(true);
            cubeHold.enabled = true;
            cubeHold.onInteractableComplete += CubeHeld;
            // Tells the mask puzzle to prepare its final texts, and only on a live placement,
            // never on restore.
            FindObjectOfType<AlbertMaskPuzzle>().PrepareLastTexts();
            Transform lastPuppeteer = newBody.transform.GetChild(0);
            Vector3 endPos = lastPuppeteer.localPosition;
            // Moves the first child of the new body one unit up, then bounces it back to its
            // original local position over 0.6 seconds.
            lastPuppeteer.localPosition = lastPuppeteer.localPosition + Vector3.up;
            lastPuppeteer.DOLocalMove(endPos, .6f).SetEase(Ease.OutBounce);
        }
    }

    public void SwitchView()
    {
        // Sets UISpaceText.ViewOverride after the camera switch, and the delayed coroutine shows
        // the end text if no other text is showing by then.
        CameraManager2D.instance.SetCameraNode(finalView, E_ViewDirection.Forward, true);
        UISpaceText.instance.ViewOverride = true;
        StartCoroutine(SlightDelay());
    }

    IEnumerator SlightDelay()
    {
        yield return new WaitForSeconds(.3f);
        if (UISpaceText.instance.textShowing == null)
        {
            UISpaceText.instance.ShowText(endText.ToString(), false);
        }
    }

    void PlayText(Vector2 screenPoint, float duration, float distance)
    {
        InputProcessor.instance.onClickRelease -= PlayText;
        // No text plays while inside or after done. Odd counts preload the transition and play the
        // end line, even counts play the same-time line; for example the first click gives count 1
        // (end line) and the second gives count 2.
        if (inside) return;
        if (UISpaceText.instance.textShowing == null && !done)
        {
            count++;
            if (count % 2 == 0)
            {
                UISpaceText.instance.ShowText(sameTimeText.ToString(), false);
                GetComponent<AudioSource>().PlayOneShot(VoiceOver2);
            }
            if (count % 2 == 1)
            {
                LoadTransition();
                UISpaceText.instance.ShowText(endText.ToString(), false);
                GetComponent<AudioSource>().PlayOneShot(VoiceOver1);
            }

        }
    }

    private void CubeHeld(bool isFinished, InteractableBase interactable)
    {
        // Subscribes again on every hold event, and PlayText removes itself after one click
        // release.
        InputProcessor.instance.onClickRelease += PlayText;
        holding = isFinished;
        if (!isFinished)
        {
            timer = 0;
            return;
        }
        if (!done)
        {
            // Starts the end sound on the second AudioSource at volume 0, so Update can fade it in
            // if the hold reaches 5 seconds.
            GetComponents<AudioSource>()[1].volume = 0;
            GetComponents<AudioSource>()[1].PlayOneShot(endSound);
        }
    }

    private void Update()
    {

        if (holding || inside)
        {
            timer += Time.deltaTime;
        }

        // The done flag makes this fire only once. At 60 frames per second about 300 held frames
        // reach the 5 second mark.
        if (timer >= 5 && !done)
        {
            GetComponents<AudioSource>()[1].DOFade(1f, 2f);
            done = true;
            holding = false;
            StartCoroutine(FinishLevel());
        }
    }

    /// <summary>
    /// Reveals the string one character every 0.05 seconds, so a 20 character line takes about one
    /// second.
    /// </summary>
    IEnumerator ShowText(string textString)
    {
        int currentCount = 0;
        while (currentCount < textString.Length)
        {
            text.text = textString.Substring(0, ++currentCount);

            yield return new WaitForSeconds(.05f);
        }

        text.text = textString;

        textRoutine = null;
    }

    public void LoadTransition()
    {
        // Guards against starting a second async load, because PlayText and FinishLevel both call
        // this.
        if (isLoadingTransition == true) return;
        StartCoroutine(LoadTransitionLevel());
    }


    private IEnumerator LoadTransitionLevel()
    {
        isLoadingTransition = true;
        Application.backgroundLoadingPriority = ThreadPriority.Low;
        loadLevel = SceneManager.LoadSceneAsync("Transition");
        // Holds activation so the scene loads in the background until FinishLevel sets this to
        // true.
        loadLevel.allowSceneActivation = false;
        yield return null;
    }


    private IEnumerator FinishLevel()
    {
        StartCoroutine(FadeInPortalIMG());
        // The portal fade runs alongside the camera move, while the level continues only after the
        // camera move ends.
        yield return StartCoroutine(LerpCamToEnd());
        FindObjectOfType<SettingBaseMenu>().FadeOutSettingBtn();
        LoadTransition();

        // While activation is held, Unity's async load progress stops at 0.9, so this loop waits
        // for loading to finish before allowing the switch.
        while (loadLevel.progress < .9f)
        {
            yield return null;
        }

        // Allow the scene to activate
        loadLevel.allowSceneActivation = true;
    }

    private IEnumerator LerpCamToEnd()
    {
        // Disables the camera manager so it does not fight the manual move toward the fixed end
        // position.
        CameraManager2D.instance.enabled = false;
        Vector3 cameraEndPos = new Vector3(10.024f, -101.14f, 2.97f);
        Transform cam = Camera.main.transform;
        Vector3 startPos = cam.position;

        FindObjectOfType<InventoryVisualiser>().FadeInventory(0, 2);
        FindObjectOfType<SettingBaseMenu>().FadeOutSettingBtn();
        float lerpTimer = 0f;
        while (lerpTimer < 1f)
        {
            // Adds a quarter of the frame time each loop, so the move takes roughly four seconds
            // or longer. The curve shapes the easing, and the close-up appears once 60 percent of
            // that time has passed.
            lerpTimer += Time.deltaTime * .25f;
            cam.position = Vector3.Lerp(startPos, cameraEndPos, cameraEndCurve.Evaluate(lerpTimer));
            if (lerpTimer > .6f) closeUpAlbert.enabled = true;
            yield return new WaitForSeconds(Time.deltaTime);
        }
        cam.position = cameraEndPos;
        drosteFirst.SetActive(true);
        // Keeps the first Droste object alive across the scene change.
        DontDestroyOnLoad(drosteFirst);

    }

    private IEnumerator FadeInPortalIMG()
    {
        yield return new WaitForSeconds(4.5f);
        float lerpTimer = 0f;
        // Creates an empty object named loopOffset that stays alive across the scene load.
        DontDestroyOnLoad(new GameObject() { name = "loopOffset" });
        while (lerpTimer < 1f)
        {
            // The portal alpha rises to 1 over about 1.4 seconds. Albert's hands only start fading
            // past 0.85, where the alpha jumps from 1 to about 0.15 (1 - 0.85) and then falls
            // toward 0.
            lerpTimer += Time.deltaTime * .7f;
            CSTransitionPortal.color = new Color(1, 1, 1, Mathf.Lerp(0, 1, lerpTimer));
            if (lerpTimer > .85f)
            {
                albertHands.color = new Color(1, 1, 1, Mathf.Lerp(1, 0, lerpTimer));
            }
            yield return new WaitForSeconds(Time.deltaTime);
        }
    }

}
