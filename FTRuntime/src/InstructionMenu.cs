/*
 * Runs a five-page instruction walkthrough on a menu panel, along with the menu's continue and
 * new-game buttons. Activate fades the panel in and starts NewLoading, a long coroutine that
 * animates device, logo, cloud and dot illustrations in phases. Each phase loops while its flag
 * (canProgress, switching, communicating, turning, discord) holds, and NextSequence clears the
 * current flag when next is pressed, so the page and the animation advance together.
 * ResetIntroduction stops everything, snaps the visuals back and restarts NewLoading at a given
 * step; Back and the loop back to page one both go through it. On the last page the panel fades
 * out and hands off to the intro, while continue loads an autosaved level through a held async
 * scene load.
 */
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System.Collections.Generic;
using System.Collections;
using I2.Loc;
using TMPro;
using UnityEngine.UI;
using System.IO;

public class InstructionMenu : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// Duration of the page, dot and panel crossfades and of the fade before a saved level loads. A
    /// page change in NextSequence takes twice this, because its two fades are appended one after
    /// the other.
    /// </summary>
    [SerializeField] private float fadeDelay = 0.4f;

    /// <summary>
    /// Pages in order. The code indexes entries 0 to 4 directly and expects each page to carry an
    /// InstructionFlow whose talkText is revealed one character at a time.
    /// </summary>
    [SerializeField] private List<CanvasGroup> canvasContents = new List<CanvasGroup>();
    [SerializeField] private CanvasGroup background = null;
    /// <summary>
    /// Progress dots, one per page. They are indexed by page number, including index 4, so at least
    /// five are needed.
    /// </summary>
    [SerializeField] private List<Image> dotImages = new List<Image>();

    [SerializeField] private GameObject continueButton;
    [SerializeField] private GameObject playButton;

    /// <summary>
    /// When this is assigned, finishing the last page hands off through LoadForest. When it is
    /// null, the walkthrough loops back to page one instead.
    /// </summary>
    [SerializeField] private IntroBehaviour intro = null;

    [SerializeField] private LocalizedString newGameLocalized = null;
    [SerializeField] private CanvasGroup fadeImg = null;

    /// <summary>
    /// Build index of the scene whose AutoSave folder CheckSaveData found. A value of -1 means no
    /// save, and the continue button then stays hidden.
    /// </summary>
    private int autoSaveLevelIndex = -1;

    /// <summary>
    /// Zero-based page being shown, from 0 to 4. The step label displays this value plus one.
    /// </summary>
    private int currentIndex = 0;

    [SerializeField] private AudioClip forestTrack = null;

    /// <summary>
    /// s drives the page crossfades and the closing fade in LoadForest.
    /// </summary>
    private Sequence s;
    private Sequence sDots;

    /// <summary>
    /// The opening fade built by ActivateSequence. SelectNext completes it early if it is still
    /// running.
    /// </summary>
    private Sequence start;

    [SerializeField] private RectTransform device1;
    [SerializeField] private RectTransform device2;

    [SerializeField] private RectTransform loading1;
    [SerializeField] private RectTransform loading2;

    [SerializeField] private RectTransform logo1;
    [SerializeField] private RectTransform logo2;

    /// <summary>
    /// Phase flags polled by NewLoading. Each illustration loop runs while its flag is true, and
    /// NextSequence clears the flags in order as pages advance. canProgressIntro blocks SelectNext
    /// while NewLoading rebuilds a page after a reset.
    /// </summary>
    private bool canProgress = false;
    private bool canProgressIntro = true;
    private bool switching = false;
    private bool communicating = false;
    private bool discord = false;
    private bool turning = false;

    /// <summary>
    /// Screen sprites for the two devices, with matching turned versions. device1 only ever shows
    /// entry 0 of either list, while device2 cycles through the list. Both lists therefore need the
    /// same length, and at least four entries for SetPlayerDevice.
    /// </summary>
    [SerializeField] private List<Sprite> deviceSprites = new List<Sprite>();
    [SerializeField] private List<Sprite> deviceSpritesTurned = new List<Sprite>();
    /// <summary>
    /// Sprite index device2 reached during the switching phase. It carries into the turning phase
    /// so that device2's turned sprite matches.
    /// </summary>
    private int deviceIndex = 0;

    [SerializeField] private RectTransform cloud1;
    [SerializeField] private RectTransform cloud2;
    [SerializeField] private RectTransform cloud3;
    [SerializeField] private RectTransform cloud4;

    [SerializeField] private RectTransform innerCloud1;
    [SerializeField] private RectTransform innerCloud2;

    [SerializeField] private Transform dotParent = null;

    [SerializeField] private Button backButton = null;
    [SerializeField] private Button nextButton = null;

    [SerializeField] private TMP_Text stepText = null;

    /// <summary>
    /// Handles that ResetIntroduction uses to stop the dot loop and the running NewLoading.
    /// </summary>
    private Coroutine movingDots;
    private Coroutine introSequence;

    /// <summary>
    /// The held ChapterLoader load. readyToProgress is set once the covering fade finishes.
    /// </summary>
    private AsyncOperation async;
    private bool readyToProgress;

    /// <summary>
    /// When set, the panel hides while the settings menu is open. In build index 1, Activate also
    /// calls ChangeLevelMusic with a null clip.
    /// </summary>
    [SerializeField]
    private bool nonMenuInstructions = false;

    [SerializeField] private BeeButterflyMainMenu beeButterflyAnim;
    #endregion

    #region Unity Functions

    /// <summary>
    /// Clears a stored AutoLoad flag and shows continue if an autosave exists. On desktop it
    /// reorders the device sprites, and once a playthrough is completed it unlocks the forward
    /// button.
    /// </summary>
    private void Start()
    {
        // AutoLoad is rewritten only when it already exists, so this line never creates the
        // setting.
        if(Serializer.instance.GetSetting("AutoLoad") != null)
        {
            Serializer.instance.ChangeSetting("AutoLoad", "false");
        }
        CheckSaveData();
        // The sprite reordering depends on screen size and is applied only when Unity reports a
        // desktop device.
        if (SystemInfo.deviceType == DeviceType.Desktop)
        {
            SetPlayerDevice();
        }
        // forwardBtn is optional. The mere presence of the CompletedPlaythrough setting unlocks
        // it, whatever its value.
        if(Serializer.instance.GetSetting("CompletedPlaythrough") != null && forwardBtn != null)
        {
            forwardBtn.interactable = true;
            forwardBtn.GetComponent<Graphic>().DOFade(0.5f, 0.5f);
            forwardBtn.GetComponent<ButtonImageBehaviour>().enabled = true;
        }
    }

    /// <summary>
    /// Moves one of entries 2 and 3 to the front, where it becomes device1's screen, and keeps
    /// entries 0 and 1 after it. Screens of 6.5 inches or more give the order 2, 3, 0, 1; smaller
    /// screens give 3, 2, 0, 1. Both lists get the same order, so each turned sprite stays paired
    /// with its upright one.
    /// </summary>
    private void SetPlayerDevice()
    {
        List<Sprite> newDeviceSprites = new List<Sprite>();
        List<Sprite> newDeviceSpritesTurned = new List<Sprite>();
        if (IsDeviceTablet())
        {
            newDeviceSprites.Add(deviceSprites[2]);
            newDeviceSprites.Add(deviceSprites[3]);
            newDeviceSprites.Add(deviceSprites[0]);
            newDeviceSprites.Add(deviceSprites[1]);
            deviceSprites = newDeviceSprites;

            newDeviceSpritesTurned.Add(deviceSpritesTurned[2]);
            newDeviceSpritesTurned.Add(deviceSpritesTurned[3]);
            newDeviceSpritesTurned.Add(deviceSpritesTurned[0]);
            newDeviceSpritesTurned.Add(deviceSpritesTurned[1]);
            deviceSpritesTurned = newDeviceSpritesTurned;
            // Returning here keeps the smaller-screen order below from being applied on top.
            return;
        }

        newDeviceSprites.Add(deviceSprites[3]);
        newDeviceSprites.Add(deviceSprites[2]);
        newDeviceSprites.Add(deviceSprites[0]);
        newDeviceSprites.Add(deviceSprites[1]);
        deviceSprites = newDeviceSprites;

        newDeviceSpritesTurned.Add(deviceSpritesTurned[3]);
        newDeviceSpritesTurned.Add(deviceSpritesTurned[2]);
        newDeviceSpritesTurned.Add(deviceSpritesTurned[0]);
        newDeviceSpritesTurned.Add(deviceSpritesTurned[1]);
        deviceSpritesTurned = newDeviceSpritesTurned;
    }

    /// <summary>
    /// Handler for the settings menu's open event, subscribed in Activate and removed in
    /// LoadForest. It hides the panel and its input while settings are open and restores them
    /// afterwards.
    /// </summary>
    private void Opened(bool opened)
    {
        if (opened)
        {
            FadeLogo(0f);
        }
        else
        {
            FadeLogo(1f);
        }

    }

    /// <summary>
    /// An alpha of exactly 0 fades the panel out over 0.2s and turns its input off. Any other alpha
    /// fades to that value over 0.3s and turns input back on. The input flags change at once,
    /// before the fade ends.
    /// </summary>
    public void FadeLogo(float alpha, bool turnOffAutoFade = false)
    {
        if (alpha == 0)
        {
            GetComponent<CanvasGroup>().DOFade(alpha, 0.2f).SetEase(Ease.OutCirc);
            GetComponent<CanvasGroup>().interactable = false;
            GetComponent<CanvasGroup>().blocksRaycasts = false;
        }

        else
        {
            GetComponent<CanvasGroup>().DOFade(alpha, 0.3f).SetEase(Ease.InCirc);
            GetComponent<CanvasGroup>().interactable = true;
            GetComponent<CanvasGroup>().blocksRaycasts = true;
        }
    }

    /// <summary>
    /// Plays the illustration from a one-based step. With loadingAgain set, it fades page step out
    /// and page step-1 in, then skips phases already passed: switching runs only below step 3 and
    /// the outer clouds only below step 4, while turning and discord always run. Without
    /// loadingAgain it starts fresh from the first phase. The coroutine ends only after discord is
    /// cleared or it is stopped.
    /// </summary>
    private IEnumerator NewLoading(bool loadingAgain = false, int step = 1, bool back = false)
    {
        // Blocks SelectNext while a page is being rebuilt. It returns to true once the rebuild
        // finishes.
        canProgressIntro = !loadingAgain;
        deviceIndex = 0;
        if (loadingAgain)
        {
            // Example: Back from page index 3 passes step 3, so currentIndex becomes 2, page 2
            // fades in and page 3 fades out.
            currentIndex = step - 1;

            // The text is left intact only when going back to the first step. In every other case
            // it starts hidden before being revealed or restored.
            if (step != 1 || !back)
            {
                canvasContents[step - 1].GetComponent<InstructionFlow>().talkText.maxVisibleCharacters = 0;
            }

            nextButton.DOKill();
            backButton.DOKill();
            stepText.DOKill();
            FadeButton(nextButton, false);
            FadeButton(backButton, false);
            stepText.DOFade(0, 0.2f);

            //fade in talk
            yield return new WaitForSeconds(0.5f);
            // step must be a valid index into canvasContents, so with five pages it can be 1 to 4.
            canvasContents[step].DOFade(0, fadeDelay);
            canvasContents[step - 1].DOFade(1, fadeDelay);

            canvasContents[step].blocksRaycasts = false;
            canvasContents[step - 1].blocksRaycasts = true;


            // Later pages keep their text disabled until RevealText or the back branch enables it
            // again. Page 0 keeps its text component enabled.
            if (step != 1)
            {
                canvasContents[step - 1].GetComponent<InstructionFlow>().talkText.enabled = false;
            }

            // The next button sits at x 0 on the first step, where back is hidden, and at x 70 on
            // later steps.
            if (step == 1)
            {
                nextButton.transform.localPosition = new Vector3(0, nextButton.transform.localPosition.y, nextButton.transform.localPosition.z);
            }
            else
            {
                nextButton.transform.localPosition = new Vector3(70, nextButton.transform.localPosition.y, nextButton.transform.localPosition.z);
            }
            stepText.text = step + "/5";
            stepText.DOFade(1, 0.2f);

            //Initial loading icon coroutine
            if (loadingAgain)
            {
                // Step 1 replays the full device and loader animation. Steps 2 and 3 snap both
                // devices in and pop the logos in at once. Step 4 shows the devices and hides the
                // loaders without showing the logos.
                if (step == 1)
                {
                    //Just scale in the first one
                    yield return new WaitForSeconds(0.2f);

                    device1.DOScale(1, 0.7f).SetEase(Ease.OutBounce);
                    device1.GetComponent<Image>().sprite = deviceSprites[0];

                    //Fill the images and switch to them after
                    loading1.transform.GetChild(0).GetComponent<Image>().DOFillAmount(1, 2.8f).SetEase(Ease.OutSine).OnComplete(delegate { SwitchIcon(1); });
                    // Each loader's child image fills over its own time, 2.8s and 3.7s, and
                    // SwitchIcon then swaps that loader for its logo, so the two logos appear at
                    // different moments.
                    loading2.transform.GetChild(0).GetComponent<Image>().DOFillAmount(1, 3.7f).SetEase(Ease.OutSine).OnComplete(delegate { SwitchIcon(2); });

                    yield return new WaitForSeconds(0.5f);
                    device2.DOScale(1, 0.7f).SetEase(Ease.OutBounce);
                }
                else if (step < 4)
                {
                    //if on step 3ish, force the icons to be swapped to finished devices
                    device1.DOScale(1, 0.1f).SetEase(Ease.OutBounce);
                    device1.GetComponent<Image>().sprite = deviceSprites[0];
                    device2.DOScale(1, 0.1f).SetEase(Ease.OutBounce);
                    loading1.gameObject.SetActive(false);
                    loading2.gameObject.SetActive(false);

                    logo1.gameObject.SetActive(true);
                    logo1.localScale = Vector3.zero;
                    logo1.DOScale(0.8f, 0.7f).SetEase(Ease.OutElastic).easeOvershootOrAmplitude = 0.5f;

                    logo2.gameObject.SetActive(true);
                    logo2.localScale = Vector3.zero;
                    logo2.DOScale(0.8f, 0.7f).SetEase(Ease.OutElastic).easeOvershootOrAmplitude = 0.5f;
                }
                else
                {
                    //force icons to be swapped if step is passed 3
                    //This is just for going back
                    device1.DOScale(1, 0.7f).SetEase(Ease.OutBounce);
                    device1.GetComponent<Image>().sprite = deviceSprites[0];
                    device2.DOScale(1, 0.7f).SetEase(Ease.OutBounce);

                    loading1.gameObject.SetActive(false);
                    loading2.gameObject.SetActive(false);
                }

                // Going back shows the whole text at once. Moving forward types it out, and the
                // buttons return only after the typing finishes.
                if (back)
                {
                    //Turn on text again
                    canvasContents[step - 1].GetComponent<InstructionFlow>().talkText.enabled = true;
                    canvasContents[step - 1].GetComponent<InstructionFlow>().talkText.maxVisibleCharacters = canvasContents[step - 1].GetComponent<InstructionFlow>().talkText.text.Length;
                }
                else
                {
                    //reveal text for flow if not going back
                    yield return RevealText(canvasContents[step - 1].GetComponent<InstructionFlow>());
                }


            }

            Debug.Log("1");

            // Back is offered only after the first step.
            if (step != 1)
            {
                FadeButton(backButton, true, 0.7f);
            }

            FadeButton(nextButton, true, 0.7f);

            // Steps 1 and 2 set canProgress so that the switching-phase wait below passes at once.
            // From step 3 on, that phase is skipped.
            if (step < 3)
            {
                canProgress = true;
            }

        }
        canProgressIntro = true;
        // A fresh run scales device1 in and starts both loaders, the same as the step 1 rebuild
        // above.
        if (!loadingAgain)
        {
            yield return new WaitForSeconds(0.2f);

            device1.DOScale(1, 0.7f).SetEase(Ease.OutBounce);
            device1.GetComponent<Image>().sprite = deviceSprites[0];

            //Fill the images and switch to them after
            loading1.transform.GetChild(0).GetComponent<Image>().DOFillAmount(1, 2.8f).SetEase(Ease.OutSine).OnComplete(delegate { SwitchIcon(1); });
            loading2.transform.GetChild(0).GetComponent<Image>().DOFillAmount(1, 3.7f).SetEase(Ease.OutSine).OnComplete(delegate { SwitchIcon(2); });

            yield return new WaitForSeconds(0.5f);

            device2.DOScale(1, 0.7f).SetEase(Ease.OutBounce);
        }

        //wait for player to hit continue
        if (step < 3)
        {
            // Waits for NextSequence on page 0 to set canProgress. On a fresh run, device2's
            // screen does not start cycling until then.
            while (!canProgress)
            {
                yield return null;
            }

            // Clearing canProgress consumes the signal. switching then keeps the loop below
            // running until NextSequence on page 1 clears it.
            canProgress = false;
            switching = true;
            yield return new WaitForSeconds(0.1f);

            //spawn and switch screen pictures
            while (switching)
            {
                yield return new WaitForSeconds(1.2f);
                device2.DOKill();

                // Steps through the sprites and wraps around. With four sprites the index runs 1,
                // 2, 3, 0, 1, changing every 1.2 seconds.
                deviceIndex++;
                deviceIndex %= deviceSprites.Count;

                device2.GetComponent<Image>().sprite = deviceSprites[deviceIndex];
                device2.localScale = Vector3.one * 0.8f;
                device2.DOScale(1, 0.5f).SetEase(Ease.OutElastic);
            }
        }

        // spawn clouds
        if (step < 4)
        {
            // communicating is cleared by NextSequence on page 2.
            communicating = true;
            yield return new WaitForSeconds(0.8f);
        }

        if (step < 4)
        {
            // Every step rechecks the flag, so once it is cleared the loop exits within one 0.75s
            // wait instead of finishing the eight-step cycle.
            while (communicating)
            {
                if (communicating)
                {
                    cloud1.DOScale(1, 0.5f).SetEase(Ease.OutBack);
                    yield return new WaitForSeconds(0.75f);
                }

                if (communicating)
                {
                    cloud2.DOScale(new Vector3(-1, 1, 1), 0.5f).SetEase(Ease.OutBack);
                    yield return new WaitForSeconds(0.75f);
                }

                if (communicating)
                {
                    cloud1.DOScale(0, 0.5f).SetEase(Ease.InBack);
                    yield return new WaitForSeconds(0.75f);
                }

                if (communicating)
                {
                    cloud2.DOScale(0, 0.5f).SetEase(Ease.InBack);
                    yield return new WaitForSeconds(0.75f);
                }

                if (communicating)
                {
                    cloud3.DOScale(1, 0.5f).SetEase(Ease.OutBack);
                    yield return new WaitForSeconds(0.75f);
                }

                if (communicating)
                {
                    cloud4.DOScale(new Vector3(-1, 1, 1), 0.5f).SetEase(Ease.OutBack);
                    yield return new WaitForSeconds(0.75f);
                }

                if (communicating)
                {
                    cloud3.DOScale(0, 0.5f).SetEase(Ease.InBack);
                    yield return new WaitForSeconds(0.75f);
                }

                if (communicating)
                {
                    cloud4.DOScale(0, 0.5f).SetEase(Ease.InBack);
                    yield return new WaitForSeconds(0.75f);
                }
            }
        }
        // Stops any pending cloud tweens and shrinks all four clouds, whichever point of the cycle
        // was reached.
        cloud1.DOKill();
        cloud2.DOKill();
        cloud3.DOKill();
        cloud4.DOKill();

        cloud1.DOScale(0, 0.5f).SetEase(Ease.InBack);
        cloud2.DOScale(0, 0.5f).SetEase(Ease.InBack);
        cloud3.DOScale(0, 0.5f).SetEase(Ease.InBack);
        cloud4.DOScale(0, 0.5f).SetEase(Ease.InBack);

        //flip devices
        turning = true;
        // turning stays true until NextSequence on page 3. The logos fade out as the devices start
        // flipping.
        logo1.GetComponent<Image>().DOFade(0, 0.5f);
        logo2.GetComponent<Image>().DOFade(0, 0.5f);
        // A fresh run waits 1.75s here and a rebuilt page waits 0.75s.
        if (!loadingAgain)
        {
            yield return new WaitForSeconds(1.75f);
        }
        else
        {
            yield return new WaitForSeconds(0.75f);

        }
        // Each pass shows device2's turned screen and mirrors device1 with a negative x scale. It
        // then flickers device1 between its upright and turned sprites, 0.1s apart.
        while (turning)
        {
            device2.GetComponent<Image>().sprite = deviceSpritesTurned[deviceIndex];
            device1.GetComponent<Image>().sprite = deviceSpritesTurned[0];
            device1.localScale = new Vector3(-1, 1, 1);
            yield return new WaitForSeconds(3);

            device1.GetComponent<Image>().sprite = deviceSprites[0];
            yield return new WaitForSeconds(0.1f);

            device1.GetComponent<Image>().sprite = deviceSpritesTurned[0];
            device1.localScale = new Vector3(1, 1, 1);
            yield return new WaitForSeconds(0.1f);

            device1.GetComponent<Image>().sprite = deviceSprites[0];

            // device1 flips again only while turning is still true, so the loop exits with device1
            // on its upright sprite and at scale 1.
            if (turning)
            {
                yield return new WaitForSeconds(0.1f);
                device1.GetComponent<Image>().sprite = deviceSpritesTurned[0];
                device1.localScale = new Vector3(-1, 1, 1);
            }
        }
        // Restores both devices to upright screens, with device2 keeping the sprite reached in the
        // switching phase.
        yield return new WaitForSeconds(0.35f);
        device1.GetComponent<Image>().sprite = deviceSprites[0];
        device2.GetComponent<Image>().sprite = deviceSprites[deviceIndex];



        // spawn clouds
        discord = true;
        // discord stays true until NextSequence on the last page. The dots are started once here
        // and then restart themselves through TurnOffDot.
        logo1.GetComponent<Image>().DOFade(0, 0.5f);
        logo2.GetComponent<Image>().DOFade(0, 0.5f);
        yield return new WaitForSeconds(0.45f);

        //spawn Dots
        movingDots = StartCoroutine(moveDots());

        // Same pattern as the outer clouds, using the two inner clouds and a four-step cycle.
        while (discord)
        {
            if (discord)
            {
                innerCloud1.DOScale(1, 0.5f).SetEase(Ease.OutBack);
                yield return new WaitForSeconds(0.75f);
            }

            if (discord)
            {
                innerCloud2.DOScale(new Vector3(-1, 1, 1), 0.5f).SetEase(Ease.OutBack);
                yield return new WaitForSeconds(0.75f);
            }

            if (discord)
            {
                innerCloud1.DOScale(0, 0.5f).SetEase(Ease.InBack);
                yield return new WaitForSeconds(0.75f);
            }

            if (discord)
            {
                innerCloud2.DOScale(0, 0.5f).SetEase(Ease.InBack);
                yield return new WaitForSeconds(0.75f);
            }
        }
    }

    /// <summary>
    /// Sends each dot under dotParent, 0.25s apart, to x 70 (or -70 when reverse) over 1s, fading
    /// it in as it starts. TurnOffDot runs as each dot arrives.
    /// </summary>
    private IEnumerator moveDots(bool reverse = false)
    {
        if (!reverse)
        {
            for (int i = 0; i < dotParent.childCount; i++)
            {
                yield return new WaitForSeconds(0.25f);

                dotParent.GetChild(i).GetComponent<Image>().enabled = true;
                dotParent.GetChild(i).GetComponent<Image>().DOFade(1, 0.1f);
                // The Transform is stored in a variable declared inside the loop so that each
                // callback turns off its own dot. A lambda capturing i would see its final value.
                Transform child = dotParent.GetChild(i);
                dotParent.GetChild(i).DOLocalMoveX(70, 1).SetEase(Ease.Linear).OnComplete(delegate { TurnOffDot(child); });
            }
        }
        else
        {
            for (int i = 0; i < dotParent.childCount; i++)
            {
                yield return new WaitForSeconds(0.25f);

                dotParent.GetChild(i).GetComponent<Image>().enabled = true;
                dotParent.GetChild(i).GetComponent<Image>().DOFade(1, 0.1f);
                Transform child = dotParent.GetChild(i);
                dotParent.GetChild(i).DOLocalMoveX(-70, 1).SetEase(Ease.Linear).OnComplete(delegate { TurnOffDot(child); });
            }
        }
    }

    /// <summary>
    /// Waits two seconds after the last dot arrives, then starts the next pass. Its handle replaces
    /// movingDots, so ResetIntroduction can stop whichever link of the chain is current.
    /// </summary>
    private IEnumerator DelayReactivate(bool reverse = false)
    {
        yield return new WaitForSeconds(2);

        movingDots = StartCoroutine(moveDots(reverse));
    }

    /// <summary>
    /// Fades the dot out. When it is the last child, the sign of its anchored x picks the next
    /// direction: a dot ending at positive x starts a reverse pass, and one ending at negative x
    /// starts a forward pass.
    /// </summary>
    private void TurnOffDot(Transform dot)
    {
        dot.GetComponent<Image>().DOFade(0, 0.1f);
        if (dot == dotParent.GetChild(dotParent.childCount - 1))
        {
            if (dot.GetComponent<RectTransform>().anchoredPosition.x > 0)
            {
                movingDots = StartCoroutine(DelayReactivate(true));
            }
            else
            {
                movingDots = StartCoroutine(DelayReactivate());
            }
        }
    }

    /// <summary>
    /// Called when a loader's fill completes. A value of 1 swaps loading1 for logo1; any other
    /// value swaps loading2 for logo2. Each logo grows from zero to 0.8 scale.
    /// </summary>
    private void SwitchIcon(int index)
    {
        if (index == 1)
        {
            loading1.gameObject.SetActive(false);
            logo1.gameObject.SetActive(true);
            logo1.localScale = Vector3.zero;
            logo1.DOScale(0.8f, 0.7f).SetEase(Ease.OutElastic).easeOvershootOrAmplitude = 0.5f;
        }
        else
        {
            loading2.gameObject.SetActive(false);
            logo2.gameObject.SetActive(true);
            logo2.localScale = Vector3.zero;
            logo2.DOScale(0.8f, 0.7f).SetEase(Ease.OutElastic).easeOvershootOrAmplitude = 0.5f;
        }
    }

    /// <summary>
    /// Looks for an AutoSave folder named after the scene at each listed build index, under
    /// persistentDataPath/Serialization/SaveFiles. Index 0 is never checked. Later matches
    /// overwrite earlier ones, so the highest listed index with a folder wins; for example, folders
    /// for 3 and 6 give 6.
    /// </summary>
    private void CheckSaveData()
    {
        for(int i = 1; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            int index = i;
            if (i == 2 || i == 3 || i == 5 || i == 6 || i == 8)
            {
                if(Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave"))
                {
                    autoSaveLevelIndex = index;
                }
            }
        }

        // When a save exists, continue is shown, play is relabelled with the localized new-game
        // text, and the two buttons trade positions. startPosNewGame keeps play's original spot
        // for RemoveContinue.
        if(autoSaveLevelIndex != -1 && continueButton != null && playButton != null)
        {
            previousSave = true;
            continueButton.SetActive(true);
            playButton.GetComponentInChildren<TMP_Text>().text = newGameLocalized.ToString();

            startPosNewGame = playButton.GetComponent<RectTransform>().anchoredPosition;
            playButton.GetComponent<RectTransform>().anchoredPosition = continueButton.GetComponent<RectTransform>().anchoredPosition;
            continueButton.GetComponent<RectTransform>().anchoredPosition = startPosNewGame;
        }
    }

    /// <summary>
    /// Locks both menu buttons so the load cannot start twice, then loads the saved level.
    /// ChapterLoadHelper is told to load save data for every saved index except 8.
    /// </summary>
    public void LoadAutoSave()
    {
        playButton.GetComponent<Button>().interactable = false;
        continueButton.GetComponent<Button>().interactable = false;

        if(autoSaveLevelIndex != 8)
        {
            ChapterLoadHelper.instance.loadSaveData = true;
        }
        StartCoroutine(LoadLevel(autoSaveLevelIndex));
    }

    /// <summary>
    /// Loads the ChapterLoader scene with activation held and passes the saved scene's name through
    /// ChapterLoadHelper while fadeImg fades in. While activation is held, Unity keeps isDone
    /// false, so the wait loop lasts until LoadAfterFade releases it.
    /// </summary>
    private IEnumerator LoadLevel(int levelToLoadIndex)
    {
        // The fade starts before async is assigned. Its completion callback cannot run until at
        // least fadeDelay later, and by then async is set.
        fadeImg.DOFade(1f, fadeDelay).OnComplete(LoadAfterFade);

        FindObjectOfType<SettingBaseMenu>().FadeOutSettingBtn();

        async = SceneManager.LoadSceneAsync("ChapterLoader");
        string nameInEditor = Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(levelToLoadIndex));
        ChapterLoadHelper.instance.levelToLoad = nameInEditor;
        async.allowSceneActivation = false;

        while(!async.isDone)
        {
            yield return null;
        } 

        if (readyToProgress)
        {
            async.allowSceneActivation = true;
        } 
    }

    /// <summary>
    /// Completion of the fade in LoadLevel. Releasing activation lets the held load finish and the
    /// scene switch.
    /// </summary>
    private void LoadAfterFade()
    {
        readyToProgress = true;
        async.allowSceneActivation = true;
    }

    /// <summary>
    /// previousSave is set by CheckSaveData when an autosave exists. startPosNewGame is the play
    /// button's position before the swap.
    /// </summary>
    bool previousSave = false;
    Vector2 startPosNewGame;
    [SerializeField] private Button forwardBtn;

    /// <summary>
    /// When a save exists, this hides the intro logo and shows the progress-lost popup instead of
    /// starting. Otherwise it starts the walkthrough straight away.
    /// </summary>
    public void StartNewGame()
    {
        if (previousSave)
        {
            if (FindObjectOfType<IntroBehaviour>() != null)
            {
                FindObjectOfType<IntroBehaviour>().FadeLogo(0);
            }
            FindObjectOfType<SettingBaseMenu>().ShowNewGameProgressLostPopup();
        }
        else{
            Activate(true);
        }
    }

    /// <summary>
    /// Returns play to its original position and hides continue. It relies on CheckSaveData having
    /// stored startPosNewGame.
    /// </summary>
    public void RemoveContinue()
    {
        playButton.GetComponent<RectTransform>().anchoredPosition = startPosNewGame;
        continueButton.SetActive(false);
    }

    /// <summary>
    /// Starts the walkthrough: NewLoading begins, the menu buttons lock, Reset runs, and
    /// ActivateSequence fades the panel and first page in. Reset calls ResetIntroduction 0.1s
    /// later, which stops this NewLoading run and starts a new one at step 1.
    /// </summary>
    public void Activate(bool startedNewGame = false)
    {
        if(beeButterflyAnim != null)
        {
            beeButterflyAnim.StopBeeButterflyAnim();
        }
        introSequence = StartCoroutine(NewLoading());
        if (playButton != null)
        {
            playButton.GetComponent<Button>().interactable = false;
        }

        if (continueButton != null)
        {
            continueButton.GetComponent<Button>().interactable = false;
        }
        StartCoroutine(Reset());

        if (SceneManager.GetActiveScene().buildIndex == 1 && nonMenuInstructions)
        {
            StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(null, 0.5f, false, true, 0));
        }

        currentIndex = 0;
        stepText.DOFade(0, 0);
        // StartCoroutine runs ActivateSequence up to its first yield, so start is already built
        // when the last line subscribes to it.
        StartCoroutine(ActivateSequence());
        if (FindObjectOfType<IntroBehaviour>() != null)
        {
            FindObjectOfType<IntroBehaviour>().FadeLogo(0f, startedNewGame);
        }

        if (nonMenuInstructions && FindObjectOfType<SettingBaseMenu>() != null)
        {
            FindObjectOfType<SettingBaseMenu>().onSettingsOpened += Opened;
        }
        stepText.text = "1/5";
        start.onComplete += RemoveLogo;
    }

    /// <summary>
    /// Background, panel and first page fade in one after another, with the first dot joining the
    /// page fade. With a fadeDelay of 0.4 the page is fully in after 1.2s. Only then does the step
    /// label appear and the text type out, and next fades in last.
    /// </summary>
    private IEnumerator ActivateSequence()
    {
        canvasContents[currentIndex].GetComponent<InstructionFlow>().talkText.maxVisibleCharacters = 0;

        start = DOTween.Sequence();

        start.Append(background.DOFade(1, fadeDelay));
        start.Append(GetComponent<CanvasGroup>().DOFade(1, fadeDelay));
        start.Append(canvasContents[currentIndex].DOFade(1, fadeDelay));
        start.Join(dotImages[currentIndex].DOFade(0.8f, fadeDelay));

        yield return start.WaitForCompletion();

        stepText.DOFade(1, 0.2f);
        yield return RevealText(canvasContents[currentIndex].GetComponent<InstructionFlow>());

        FadeButton(nextButton, true, 0.7f);
    }

    /// <summary>
    /// Fades every page out over 0.1s with its input off, then after that same 0.1s hands over to
    /// ResetIntroduction.
    /// </summary>
    private IEnumerator Reset()
    {
        foreach (CanvasGroup cg in canvasContents)
        {
            cg.DOFade(0, 0.1f);
            cg.interactable = false;
            cg.blocksRaycasts = false;
        }

        stepText.text = "1/5";

        backButton.GetComponentInChildren<TMP_Text>().DOFade(0, 0.5f);
        nextButton.GetComponentInChildren<TMP_Text>().DOFade(0, 0.5f);

        yield return new WaitForSeconds(0.1f);

        ResetIntroduction();
    }

    /// <summary>
    /// Stops the page crossfade, hides every page immediately and rebuilds one page earlier through
    /// ResetIntroduction with reset set. From page index 3, the walkthrough returns to page 2 with
    /// its text shown in full.
    /// </summary>
    public void Back()
    {
        s.Kill();
        foreach (CanvasGroup cg in canvasContents)
        {
            cg.DOKill();
            cg.alpha = 0;
            cg.interactable = false;
            cg.blocksRaycasts = false;
        }

        FadeButton(backButton, false);
        FadeButton(nextButton, false);
        stepText.DOFade(0, 0.5f);
        ResetIntroduction(true);
    }

    /// <summary>
    /// Acts only when intro is assigned, and then calls DeactivateLogo on the IntroBehaviour the
    /// scene search finds.
    /// </summary>
    private void RemoveLogo()
    {
        if(intro != null)
            FindObjectOfType<IntroBehaviour>().DeactivateLogo();
    }

    /// <summary>
    /// Advances one page. It finishes any running crossfade, fades the current page out and the
    /// next one in, then clears the phase flag that NewLoading is looping on for the page being
    /// left.
    /// </summary>
    private IEnumerator NextSequence()
    {
        if (canvasContents.Count > currentIndex)
        {
            canvasContents[currentIndex].GetComponent<InstructionFlow>().talkText.enabled = false;
            // Completing an unfinished crossfade snaps its pages to their end alpha before the new
            // one starts.
            if (s != null && s.active)
            {
                s.Complete();
            }

            if (canvasContents.Count > currentIndex + 1)
            {
                s = DOTween.Sequence();

                s.Append(canvasContents[currentIndex].DOFade(0, fadeDelay));
                s.Append(canvasContents[currentIndex + 1].DOFade(1, fadeDelay));

                // Input moves to the new page only after one fade's duration.
                yield return new WaitForSeconds(fadeDelay);

                canvasContents[currentIndex].blocksRaycasts = false;
                canvasContents[currentIndex + 1].blocksRaycasts = true;
            }

            // Index 0 sets canProgress instead of clearing a flag, because NewLoading's first wait
            // is for canProgress to become true.
            if (currentIndex == 0)
            {

                canProgress = true;
                currentIndex = 1;
            }
            else if (currentIndex == 1)
            {

                switching = false;
                currentIndex = 2;
            }
            else if (currentIndex == 2)
            {

                communicating = false;
                currentIndex = 3;
            }
            else if (currentIndex == 3)
            {

                turning = false;
                currentIndex = 4;
            }
            else if (currentIndex == 4)
            {

                // On the last page, an assigned intro closes the panel through LoadForest. Without
                // one, the walkthrough resets and restarts at page one.
                discord = false;
                if (intro != null)
                {
                    LoadForest();
                }
                else
                {
                    sDots = DOTween.Sequence();

                    sDots.Append(dotImages[currentIndex].DOFade(0.2f, fadeDelay));
                    canvasContents[currentIndex].blocksRaycasts = false;
                    canvasContents[currentIndex].DOFade(0, fadeDelay);
                    // Setting reset, startOver and fromMenu together makes ResetIntroduction
                    // rebuild step 1 and type its text out.
                    ResetIntroduction(true, true, true);
                    stepText.text = "1/5";
                    yield break;
                }

            }

            // Shows the new one-based page; for example, currentIndex 2 shows 3/5.
            stepText.text = (currentIndex + 1) + "/5";

            stepText.DOFade(1, 0.2f);
            yield return RevealText(canvasContents[currentIndex].GetComponent<InstructionFlow>());
            // From the second page on, next moves to x 70 now that back is offered.
            if (currentIndex == 1)
            {
                nextButton.transform.localPosition = new Vector3(70, nextButton.transform.localPosition.y, nextButton.transform.localPosition.z);
            }

            FadeButton(backButton, true, 0.7f);
            FadeButton(nextButton, true, 0.7f);
        }
    }

    /// <summary>
    /// Types the text out at one character every 0.025s, about 40 per second, so 200 characters
    /// take roughly 5 seconds. It counts against the parsed text, which leaves out rich-text tags.
    /// The one-frame wait after enabling gives the component a frame before its length is read.
    /// </summary>
    private IEnumerator RevealText(InstructionFlow flow)
    {
        int currentCount = 0;
        flow.talkText.maxVisibleCharacters = 0;
        flow.talkText.enabled = true;
        yield return null;
        while (currentCount < flow.talkText.GetParsedText().Length)
        {
            flow.talkText.maxVisibleCharacters = ++currentCount;
            yield return new WaitForSeconds(0.025f);
        }

    }

    /// <summary>
    /// Handler for the next button, ignored while canProgressIntro is false. The NextSequence
    /// handle is kept so that ResetIntroduction can stop it.
    /// </summary>
    public void SelectNext()
    {
        if (!canProgressIntro)
        {
            return;
        }
        if (start != null && start.active)
        {
            start.Complete();
        }
        FadeButton(backButton, false);
        FadeButton(nextButton, false);
        stepText.DOFade(0, 0.2f);
        viewingNext = StartCoroutine(NextSequence());
    }

    /// <summary>
    /// Turns a button's input, raycast target and ButtonTextBehaviour on or off together, and fades
    /// its label to fadeValue over 0.5s. The default of 0 hides the label. The label is left alone
    /// while the pointer is over the button.
    /// </summary>
    private void FadeButton(Button btnToFade, bool btnEnable, float fadeValue = 0)
    {
        btnToFade.interactable = btnEnable;
        btnToFade.GetComponent<Image>().raycastTarget = btnEnable;
        btnToFade.GetComponent<ButtonTextBehaviour>().enabled = btnEnable;
        if (!btnToFade.GetComponent<ButtonTextBehaviour>().pointerOnObj)
        {
            btnToFade.GetComponentInChildren<TMP_Text>().DOFade(fadeValue, 0.5f);
        }
    }


    public void FadeInstructions()
    {

    }


    Coroutine viewingNext;

    /// <summary>
    /// Stops the running coroutines, returns every illustration element to its starting state,
    /// rewinds to page 0 and restarts NewLoading. reset becomes loadingAgain. The step passed is
    /// the page index that was showing, forced to 1 when it was 0 or when startOver or fromMenu is
    /// set. fromMenu types the text; otherwise the rebuild is treated as going back.
    /// </summary>
    public void ResetIntroduction(bool reset = false, bool startOver = false, bool fromMenu = false)
    {
        if (introSequence != null)
        {
            StopCoroutine(introSequence);
        }
        if (viewingNext != null)
        {
            StopCoroutine(viewingNext);
        }

        backButton.DOKill();
        nextButton.DOKill();
        FadeButton(backButton, false);
        FadeButton(nextButton, false);

        // Captured before currentIndex is zeroed. It decides which page NewLoading rebuilds.
        int lastStep = currentIndex;

        currentIndex = 0;

        if (movingDots != null)
        {
            StopCoroutine(movingDots);
        }

        if (introSequence != null)
        {
            StopCoroutine(introSequence);
        }

        canProgress = false;
        switching = false;
        communicating = false;
        turning = false;
        discord = false;

        // Dots are hidden and slid back to x -70, the starting point of a forward pass.
        for (int i = 0; i < dotParent.childCount; i++)
        {
            dotParent.GetChild(i).DOKill();
            dotParent.GetChild(i).GetComponent<Image>().enabled = false;
            dotParent.GetChild(i).GetComponent<Image>().DOFade(0, 0.1f);
            dotParent.GetChild(i).DOLocalMoveX(-70, 0.1f).SetEase(Ease.Linear);
        }

        DOTween.Kill(loading1.transform.GetChild(0).GetComponent<Image>());
        DOTween.Kill(loading2.transform.GetChild(0).GetComponent<Image>());
        device2.GetComponent<Image>().sprite = deviceSprites[0];
        device1.DOKill();
        device2.DOKill();

        device1.transform.localScale = Vector3.zero;
        device2.transform.localScale = Vector3.zero;

        innerCloud1.DOKill();
        innerCloud2.DOKill();
        innerCloud1.transform.localScale = Vector3.zero;
        innerCloud2.transform.localScale = Vector3.zero;

        cloud1.DOKill();
        cloud1.transform.localScale = Vector3.zero;
        cloud2.DOKill();
        cloud2.transform.localScale = Vector3.zero;
        cloud3.DOKill();
        cloud3.transform.localScale = Vector3.zero;
        cloud4.DOKill();
        cloud4.transform.localScale = Vector3.zero;

        logo1.DOKill();
        logo2.DOKill();
        logo1.gameObject.SetActive(false);
        logo2.gameObject.SetActive(false);

        loading1.DOKill();
        loading2.DOKill();
        loading1.gameObject.SetActive(true);
        loading2.gameObject.SetActive(true);
        loading1.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;
        loading2.transform.GetChild(0).GetComponent<Image>().fillAmount = 0;

        // Assumes at least five pages. Fades are killed on all five pages, and pages 1 to 4 fade
        // out.
        canvasContents[0].DOKill();
        canvasContents[1].DOKill();
        canvasContents[2].DOKill();
        canvasContents[3].DOKill();
        canvasContents[4].DOKill();

        canvasContents[1].DOFade(0, fadeDelay);
        canvasContents[2].DOFade(0, fadeDelay);
        canvasContents[3].DOFade(0, fadeDelay);
        canvasContents[4].DOFade(0, fadeDelay);

        // Page 0 fades back in, after a one-second delay, only when leaving page 0 or 1. Its input
        // turns on at once.
        if (lastStep < 2)
        {
            Sequence gotoMenu = DOTween.Sequence();
            gotoMenu.AppendInterval(1);
            gotoMenu.Append(canvasContents[0].DOFade(1, fadeDelay));
            canvasContents[0].interactable = true;
            canvasContents[0].blocksRaycasts = true;
        }

        // Brightens dot 0 and dims dot 4. The other dots keep whatever alpha they had.
        Sequence dots = DOTween.Sequence();

        dots.Append(dotImages[currentIndex].DOFade(0.8f, fadeDelay));
        dots.Append(dotImages[0].DOFade(1, fadeDelay));
        dots.Append(dotImages[4].DOFade(0.2f, fadeDelay));

        // The logos become opaque again after the turning phase faded them. They stay inactive
        // until SwitchIcon or a step 2 or 3 rebuild enables them.
        logo1.GetComponent<Image>().DOFade(1, 0.1f);
        logo2.GetComponent<Image>().DOFade(1, 0.1f);

        currentIndex = 0;
        canvasContents[currentIndex].GetComponent<InstructionFlow>().talkText.enabled = true;

        // Example: Back from page index 2 gives lastStep 2 and NewLoading(true, 2, true), which
        // shows page 1. From page 0 the value becomes 1, and page 0 is rebuilt.
        if (lastStep == 0 || startOver || fromMenu)
        {
            lastStep = 1;
        }

        if (fromMenu)
        {
            introSequence = StartCoroutine(NewLoading(reset, lastStep));
        }
        else
        {
            introSequence = StartCoroutine(NewLoading(reset, lastStep, true));
        }



    }

    /// <summary>
    /// Closes the walkthrough after the last page. It drops the settings subscription, hides every
    /// page at once and switches the music to forestTrack. It then fades the last dot, the page and
    /// the whole panel in turn before calling LoadCube.
    /// </summary>
    public void LoadForest()
    {
        if (nonMenuInstructions && FindObjectOfType<SettingBaseMenu>() != null)
            FindObjectOfType<SettingBaseMenu>().onSettingsOpened -= Opened;

        foreach (CanvasGroup g in canvasContents)
        {
            g.alpha = 0;
            g.interactable = false;
            g.blocksRaycasts = false;
        }


        s = DOTween.Sequence();

        StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(forestTrack, 0.5f, true, true, 0));
        s.Append(dotImages[currentIndex].DOFade(0.2f, fadeDelay));
        s.Append(canvasContents[currentIndex].DOFade(0, fadeDelay));

        // The background stops ignoring CanvasGroups above it, so it takes their alpha and fades
        // along with them.
        background.ignoreParentGroups = false;

        s.Append(GetComponent<CanvasGroup>().DOFade(0, fadeDelay));
        s.onComplete += LoadCube;
    }

    /// <summary>
    /// Ends the closing fade by forcing the panel hidden and non-interactive, then starts the
    /// intro's Activate coroutine when an intro is assigned.
    /// </summary>
    private void LoadCube()
    {
        GetComponent<CanvasGroup>().alpha = 0;
        GetComponent<CanvasGroup>().interactable = false;
        GetComponent<CanvasGroup>().blocksRaycasts = false;

        if (intro != null)
        {
            StartCoroutine(FindObjectOfType<IntroBehaviour>().Activate());
        }
    }

    /// <summary>
    /// Estimates the screen diagonal in inches from pixels divided by dpi, and 6.5 inches or more
    /// counts as a tablet. Example: 1920 by 1080 at 96 dpi is 20 by 11.25 inches, a diagonal of
    /// about 22.9, so the result is true. A reported dpi of 0 makes the divisions infinite, and the
    /// result is true.
    /// </summary>
    public bool IsDeviceTablet()
    {
        float screenWidth = Screen.width / Screen.dpi;
        float screenHeight = Screen.height / Screen.dpi;

        float diagInches = Mathf.Sqrt(Mathf.Pow(screenWidth, 2) + Mathf.Pow(screenHeight, 2));

        if (diagInches >= 6.5)
            return true;

        return false;
    }
    #endregion
}
