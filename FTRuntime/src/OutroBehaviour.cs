/*
 * Runs the closing sequence: a fade and blur-in, a chain of story pages the player steps through
 * with button handlers, a growing tree with popping flowers, scrolling credits, and finally a
 * background load of the scene at build index 1 through the ChapterLoader scene. Each page is a
 * CanvasGroup in content, and each handler completes the running mySequence, fades the outgoing
 * group out, starts the next group's IntroContent fade-in and moves interactable and
 * blocksRaycasts across. A shared delay coroutine works as an input lock: most handlers return at
 * once while it is set and start a new one when they act. GameTokenManager id 0 selects a bee, any
 * other id a butterfly, and that choice also picks the end text, hint sprites, flower tints and
 * the final animal move. Credits scroll in LateUpdate once isScrollingCredits is set, and autosave
 * folders for every scene after index 0 are deleted both at start and after the tree forms.
 */
using DG.Tweening;
using FTRuntime;
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OutroBehaviour : MonoBehaviour
{
    /// <summary>
    /// Pages by index: 0 shown by Progress, 1 by NotReadyYet, 2 by Ready, OtherReady and GoToLoop,
    /// 3 by LoopClosed, 4 by TimeDoesntExist, 5 by SamePerson, 7 by Hands, and 6 holds the credits,
    /// so at least eight entries are required.
    /// </summary>
    [SerializeField] List<CanvasGroup> content;
    /// <summary>
    /// Serves both as the page fade-out duration and as the interval appended after it, and is
    /// passed to FadeInContent together with twice its value.
    /// </summary>
    [SerializeField] float fadeDelay = 0.4f;
    [SerializeField] Image rose;
    [SerializeField] Image oldRose;
    [SerializeField] Image bigRose;
    [SerializeField] Image albert;
    [SerializeField] Image fadeIMG;
    TreeManager treeManager;
    /// <summary>
    /// Starts at the same 4 that the intro blur loop lerps down from, so the first frame matches
    /// the loop's start.
    /// </summary>
    float curBlurAmount = 4f;

    public bool skipIntroEffect;
    /// <summary>
    /// Non-null while a DelayAction is running; page handlers return early in that state, so a
    /// click during a transition cannot skip a page.
    /// </summary>
    Coroutine delay;
    /// <summary>
    /// The page fade currently in flight; handlers complete it before replacing it, so the previous
    /// fade ends at its final alpha instead of being left part-way.
    /// </summary>
    Sequence mySequence;
    /// <summary>
    /// Keeps the idle bee and butterfly loops running; Tree clears it, and each loop stops only
    /// after its current wait ends.
    /// </summary>
    bool animalMoving = true;

    [SerializeField] LocalizedString hintPast, hintFuture;
    [SerializeField] Localize hintText;
    [SerializeField] TMP_Text needMoreHelpText;
    [SerializeField] Button needMoreHelpButton;
    [SerializeField] CanvasGroup extraHelp;
    [SerializeField] GameObject hintImagePast, hintImageFuture;

    [SerializeField] Animator treeAnimator;
    [SerializeField] Sprite hintPeekholeButterfly, hintSliderButterfly;
    [SerializeField] Image peekholeHintRenderer, sliderHintRenderer;
    [SerializeField] Sprite CodeEndButterfly;

    [SerializeField] Sprite roseOldHand, roseYoungHand;
    [SerializeField] SwfClipController tree;
    [SerializeField] List<Image> flowers;
    [SerializeField] List<Sprite> flowerSprites;
    [SerializeField] Image flowerBunch;
    [SerializeField] Image flowerBunch2;

    [SerializeField] RectTransform creditsHolder;
    [SerializeField] Image backgroundImage;
    [SerializeField] GameObject Butterfly, Bee;
    [SerializeField] AudioClip creditMusic;
    [SerializeField] AudioSource musicSource;

    [SerializeField] Sprite firstButterfly;

    /// <summary>
    /// Set at the end of FormTree; Credits does nothing until then.
    /// </summary>
    bool ready = false;
    /// <summary>
    /// Makes the end-of-credits block in LateUpdate run only once.
    /// </summary>
    bool showingLastPage = false;
    [SerializeField] CanvasGroup lastPage;

    [SerializeField] SimpleAudioEvent treeEvent;

    [SerializeField] TMP_Text beeButterflyEndText;
    [SerializeField] LocalizedString butterflyEndText, beeEndText, endText2FutureBee, endText2FutureButterfly;

    [SerializeField] AudioMixer master;

    [SerializeField] GameObject reviewButton;
    [SerializeField] LocalizedString leaveAReview, tellWhatYouThink;
    [SerializeField] Image harvey;
    /// <summary>
    /// Screen-size factor from Start: it slows the credit scroll and raises its end point on larger
    /// screens.
    /// </summary>
    float creditSpeed;


    /// <summary>
    /// Guards LoadMain so only the first call starts the load.
    /// </summary>
    bool isLoading;

    AsyncOperation levelLoading;
    /// <summary>
    /// Set by Load once the fade to black finishes; LoadLevelAsync holds scene activation until
    /// then.
    /// </summary>
    bool readyToProgress = false;

    /// <summary>
    /// Set by ButterflySlower or LastBeeMove; LateUpdate scrolls the credits only while it is true.
    /// </summary>
    bool isScrollingCredits = false;
    bool isHolding = false;



    /// <summary>
    /// Input-lock timer: once it finishes it clears delay, which re-enables the page handlers.
    /// </summary>
    IEnumerator DelayAction(float delayDuration = 2f)
    {
        yield return new WaitForSeconds(delayDuration);

        // Clearing the field here is what unlocks input; StopCoroutine elsewhere skips this line,
        // so those callers null the field themselves.
        delay = null;
    }

    IEnumerator Start()
    {
        // Applies the starting blur before the first yield so the scene opens blurred.
        RuntimeBeautify.TPWbeautifySettings.blurIntensity.overrideState = true;
        RuntimeBeautify.TPWbeautifySettings.blurIntensity.Override(curBlurAmount);
        // Unity reports Screen.dpi as 0 when it cannot tell, so clamping to 80–250 avoids dividing
        // by zero and limits extreme values.
        float dpi = Mathf.Clamp(Screen.dpi, 80, 250);

        float widthInInches = Screen.width / dpi;
        float heightInInches = Screen.height / dpi;

        float phoneDiagonal = Mathf.Sqrt(Mathf.Pow(widthInInches, 2) + Mathf.Pow(heightInInches, 2));
        // Example: 1080×2340 at 400 dpi clamps to 250 dpi, giving 4.32 by 9.36 inches, a diagonal
        // of about 10.31, and creditSpeed ≈ 1 + 3.81/30 ≈ 1.127. Diagonals under 6.5 inches clamp
        // to 1, and the upper bound works out to about 2.125.
        creditSpeed = Mathf.Clamp(1f + (phoneDiagonal - 6.5f) / (30f), 1f, 500f / 235.294158f);
        // Handheld devices get the leaveAReview term on the review button's first child, all
        // others tellWhatYouThink.
        if (SystemInfo.deviceType == DeviceType.Handheld)
            reviewButton.transform.GetChild(0).GetComponent<Localize>().Term = leaveAReview.mTerm;
        else
            reviewButton.transform.GetChild(0).GetComponent<Localize>().Term = tellWhatYouThink.mTerm;

        // Records a finished playthrough before anything else runs.
        if (Serializer.instance != null)
            Serializer.instance.ChangeSetting("CompletedPlaythrough", "true");

        //reset save files
        for (int i = 1; i < UnityEngine.SceneManagement.SceneManager.sceneCountInBuildSettings; i++)
        {
            // For each build scene after index 0, takes the scene file name without extension (for
            // example ".../Level1.unity" gives "Level1") and recursively deletes
            // SaveFiles/<name>/AutoSave if it exists.
            if (System.IO.Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + Path.GetFileNameWithoutExtension(UnityEngine.SceneManagement.SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave"))
                System.IO.Directory.Delete(Application.persistentDataPath + "/Serialization/SaveFiles/" + Path.GetFileNameWithoutExtension(UnityEngine.SceneManagement.SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave", true);
        }

        // Sets the mixer's exposed MasterVolume parameter to 0.
        master.SetFloat("MasterVolume", 0f);

        // Locks input for 10 seconds to cover the intro fade and blur.
        delay = StartCoroutine(DelayAction(10f));


        // Id 0 takes the bee path with butterflyEndText, or endText2FutureButterfly when IsPast is
        // "1". Otherwise the butterfly path swaps in the butterfly hint sprites and uses
        // beeEndText, or endText2FutureBee when IsPast is "1".
        if (GameTokenManager.instance.id == 0)
        {
            Bee.SetActive(true);
            StartCoroutine(MoveBee());
            StartCoroutine(BounceBee());
            beeButterflyEndText.GetComponent<Localize>().Term = butterflyEndText.mTerm;
            if (Serializer.instance.GetSetting("IsPast") != null && Serializer.instance.GetSetting("IsPast").ToString() == "1")
                beeButterflyEndText.GetComponent<Localize>().Term = endText2FutureButterfly.mTerm;
        }
        else
        {
            Butterfly.SetActive(true);
            StartCoroutine(MoveButterfly());
            peekholeHintRenderer.sprite = hintPeekholeButterfly;
            sliderHintRenderer.sprite = hintSliderButterfly;
            hintImageFuture.GetComponent<Image>().sprite = CodeEndButterfly;
            beeButterflyEndText.GetComponent<Localize>().Term = beeEndText.mTerm;
            if (Serializer.instance.GetSetting("IsPast") != null && Serializer.instance.GetSetting("IsPast").ToString() == "1")
                beeButterflyEndText.GetComponent<Localize>().Term = endText2FutureBee.mTerm;
        }

        // Looked up once here; Ready, OtherReady, LoopClosed, TimeDoesntExist, SamePerson and
        // LakeYouMe all call MoveTrees on it.
        treeManager = FindObjectOfType<TreeManager>();

        // With skipIntroEffect set there is no fade, blur or wait, and the page appears at once.
        if (!skipIntroEffect)
        {
            fadeIMG.enabled = true;
            float timer = 0f;
            // The timer gains half a frame's deltaTime each step, so the black overlay clears over
            // about 2 seconds; waiting Time.deltaTime seconds is roughly one frame.
            while (timer < 1)
            {
                timer += Time.deltaTime * 0.5f;
                fadeIMG.color = new Color(0f, 0f, 0f, Mathf.Lerp(1f, 0f, timer));
                yield return new WaitForSeconds(Time.deltaTime);
            }

            // Eases blur from 4 to 0 over about 2 seconds, reapplying the override each step.
            float blurTimer = 0f;
            float startBlurAmount = 4f;
            while (blurTimer < 1)
            {
                blurTimer += Time.deltaTime * 0.5f;
                curBlurAmount = Mathf.Lerp(startBlurAmount, 0f, blurTimer);
                RuntimeBeautify.TPWbeautifySettings.blurIntensity.overrideState = true;
                RuntimeBeautify.TPWbeautifySettings.blurIntensity.Override(curBlurAmount);
                yield return new WaitForSeconds(Time.deltaTime);
            }
            // Hands blur control back once it has reached zero.
            RuntimeBeautify.TPWbeautifySettings.blurIntensity.overrideState = false;

            yield return new WaitForSeconds(3f);
        }

        // The full intro takes about 7 seconds, so the 10-second lock is normally still running
        // here; stopping it lets the first page accept input as soon as it shows.
        if (delay != null)
        {
            StopCoroutine(delay);
            delay = null;
        }
        Progress();
    }

    IEnumerator MoveButterfly()
    {
        // Tweens act on the first child only, so the parent's position stays free for the later
        // animator and DOAnchorPosY moves.
        float startScale = Butterfly.transform.GetChild(0).transform.localScale.x;
        Vector3 startPos = Vector3.zero;

        while (animalMoving)
        {
            // The int overload excludes its upper bound, so each drift lasts a whole 6 to 11
            // seconds.
            float moveTime = UnityEngine.Random.Range(6, 12);
            Butterfly.transform.GetChild(0).DORotate(new Vector3(UnityEngine.Random.Range(-30f, 30f), 0f, 0f), moveTime);
            Butterfly.transform.GetChild(0).DOScale(startScale * UnityEngine.Random.Range(0.7f, 1.3f), moveTime);
            Butterfly.transform.GetChild(0).DOLocalMove(startPos + new Vector3(UnityEngine.Random.Range(-50f, 50f), UnityEngine.Random.Range(-50f, 50f), 0f), moveTime);
            // Waiting the full tween time lets each drift finish before the next random target is
            // chosen.
            yield return new WaitForSeconds(moveTime);
        }

        yield return null;
    }

    IEnumerator BounceBee()
    {
        while (animalMoving)
        {
            // Bobs the bee sprite 0.3 units up and down, one full bob per second.
            Bee.transform.GetChild(0).transform.DOLocalMoveY(0.3f, 0.5f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(0.5f);
            Bee.transform.GetChild(0).transform.DOLocalMoveY(-0.3f, 0.5f).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(0.5f);
        }
    }

    IEnumerator MoveBee()
    {
        while (animalMoving)
        {
            // Scale 40 with positive x faces the bee right for the crossing to x = 1500; the
            // return leg flips x to -40 to face left.
            Bee.transform.localScale = Vector3.one * 40f;
            float y = UnityEngine.Random.Range(-50f, 50f);
            // Each leg takes 10–11 seconds with a random height within ±50.
            float moveTime = UnityEngine.Random.Range(10f, 11f);
            Bee.transform.DOLocalMove(new Vector3(1500f, y, 0), moveTime).SetEase(Ease.InOutCubic);
            yield return new WaitForSeconds(moveTime);
            Bee.transform.localScale = new Vector3(-40f, 40f, 40f);
            y = UnityEngine.Random.Range(-50f, 50f);
            moveTime = UnityEngine.Random.Range(10f, 11f);
            Bee.transform.DOLocalMove(new Vector3(-1500f, y, 0), moveTime).SetEase(Ease.InOutCubic);
            yield return new WaitForSeconds(moveTime);
        }

        yield return null;
    }

    /// <summary>
    /// Shows page 0 without setting delay or mySequence, so the first page can be answered as soon
    /// as it appears.
    /// </summary>
    public void Progress()
    {
        DOTween.Sequence().Append(content[0].DOFade(1f, fadeDelay));
        content[0].GetComponent<IntroContent>().FadeInContent(fadeDelay * 2, fadeDelay);
    }

    /// <summary>
    /// Goes back from page 1 to page 0. Unlike the other page handlers it neither checks nor sets
    /// delay.
    /// </summary>
    public void ReturnToStart()
    {
        mySequence = DOTween.Sequence();
        mySequence.Append(content[1].DOFade(0f, fadeDelay));
        content[0].GetComponent<IntroContent>().FadeInContent(fadeDelay * 2, fadeDelay);
        mySequence.AppendInterval(fadeDelay);
        content[1].interactable = false;
        content[0].interactable = true;
        content[1].blocksRaycasts = false;
        content[0].blocksRaycasts = true;
    }

    /// <summary>
    /// Page 0 to page 2.
    /// </summary>
    public void Ready()
    {
        if (delay != null)
            return;

        treeManager.MoveTrees();

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[0].DOFade(0f, fadeDelay));
        content[2].GetComponent<IntroContent>().FadeInContent(fadeDelay * 2, fadeDelay);
        content[0].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        content[0].interactable = false;
        content[2].interactable = true;
        content[0].blocksRaycasts = false;
        content[2].blocksRaycasts = true;
        // The background alpha steps through 0.98, 0.96, 0.92, 0.86 and 0.83 as later pages are
        // reached.
        backgroundImage.DOFade(0.98f, 0.2f);
        // Default 2-second lock.
        delay = StartCoroutine(DelayAction());
    }

    /// <summary>
    /// Page 1 to page 2, also hiding extraHelp in case it was open.
    /// </summary>
    public void OtherReady()
    {
        if (delay != null)
            return;

        treeManager.MoveTrees();

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        extraHelp.DOFade(0f, fadeDelay);
        extraHelp.interactable = false;
        extraHelp.blocksRaycasts = false;

        mySequence = DOTween.Sequence();
        mySequence.Append(content[1].DOFade(0f, fadeDelay));
        content[2].GetComponent<IntroContent>().FadeInContent(fadeDelay * 2, fadeDelay);
        content[1].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        content[1].interactable = false;
        content[2].interactable = true;
        content[1].blocksRaycasts = false;
        content[2].blocksRaycasts = true;
        delay = StartCoroutine(DelayAction());
    }

    /// <summary>
    /// Page 0 to page 1, choosing the hint term from IsPast. int.Parse here expects the setting to
    /// hold an integer string.
    /// </summary>
    public void NotReadyYet()
    {
        if (delay != null)
            return;

        hintText.Term = hintPast.mTerm;
        if (Serializer.instance.GetSetting("IsPast") != null && int.Parse(Serializer.instance.GetSetting("IsPast").ToString()) == 1)
            hintText.Term = hintFuture.mTerm;

        // Starts the delayed reveal of the extra-help prompt.
        StartCoroutine(EnableExtraHelpButton());

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        extraHelp.DOFade(0f, fadeDelay);
        extraHelp.interactable = false;
        extraHelp.blocksRaycasts = false;

        mySequence = DOTween.Sequence();
        mySequence.Append(content[0].DOFade(0f, fadeDelay));
        content[1].GetComponent<IntroContent>().FadeInContent(fadeDelay * 2, fadeDelay);
        content[0].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        content[0].interactable = false;
        content[1].interactable = true;
        content[0].blocksRaycasts = false;
        content[1].blocksRaycasts = true;
        delay = StartCoroutine(DelayAction());
    }

    /// <summary>
    /// After 5 seconds fades the prompt text to 0.7 over 1 second, then enables the button once the
    /// fade ends.
    /// </summary>
    IEnumerator EnableExtraHelpButton()
    {
        yield return new WaitForSeconds(5f);
        needMoreHelpText.DOFade(0.7f, 1f);
        yield return new WaitForSeconds(1f);
        needMoreHelpButton.interactable = true;
    }

    /// <summary>
    /// Page 1 to the extraHelp group, which GoToLoop or OtherReady then leave.
    /// </summary>
    public void OpenExtraHelp()
    {
        if (delay != null)
            return;

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[1].DOFade(0f, fadeDelay));
        content[1].GetComponent<IntroContent>().DisableButtonsInContent();
        extraHelp.GetComponent<IntroContent>().FadeInContent(fadeDelay * 2, fadeDelay);
        mySequence.AppendInterval(fadeDelay);
        content[1].interactable = false;
        extraHelp.interactable = true;
        content[1].blocksRaycasts = false;
        extraHelp.blocksRaycasts = true;

        // IsPast 1 shows the future hint image and any other value the past one; with no setting
        // stored, neither is shown.
        if (Serializer.instance.GetSetting("IsPast") != null)
        {
            if (int.Parse(Serializer.instance.GetSetting("IsPast").ToString()) == 1)
                hintImageFuture.gameObject.SetActive(true);
            else
                hintImagePast.gameObject.SetActive(true);
        }


        delay = StartCoroutine(DelayAction());
    }

    /// <summary>
    /// extraHelp to page 2.
    /// </summary>
    public void GoToLoop()
    {
        if (delay != null)
            return;

        backgroundImage.DOFade(0.96f, 0.2f);

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(extraHelp.DOFade(0f, fadeDelay));
        content[2].GetComponent<IntroContent>().FadeInContent(fadeDelay * 2, fadeDelay);
        extraHelp.GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        extraHelp.interactable = false;
        content[2].interactable = true;
        extraHelp.blocksRaycasts = false;
        content[2].blocksRaycasts = true;
        delay = StartCoroutine(DelayAction());
    }

    /// <summary>
    /// Page 2 to page 3.
    /// </summary>
    public void LoopClosed()
    {
        if (delay != null)
            return;

        treeManager.MoveTrees();

        backgroundImage.DOFade(0.92f, 0.2f);

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[2].DOFade(0f, fadeDelay));
        content[3].GetComponent<IntroContent>().FadeInContent(fadeDelay * 2, fadeDelay);
        content[2].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        content[2].interactable = false;
        content[3].interactable = true;
        content[2].blocksRaycasts = false;
        content[3].blocksRaycasts = true;
        delay = StartCoroutine(DelayAction());
    }

    /// <summary>
    /// Page 3 to page 4, bringing in both rose images.
    /// </summary>
    public void TimeDoesntExist()
    {
        if (delay != null)
            return;

        backgroundImage.DOFade(0.86f, 0.2f);

        treeManager.MoveTrees();

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[3].DOFade(0f, fadeDelay));
        content[4].GetComponent<IntroContent>().FadeInContent(fadeDelay * 2, fadeDelay);
        content[3].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        content[3].interactable = false;
        content[4].interactable = true;
        content[3].blocksRaycasts = false;
        content[4].blocksRaycasts = true;

        // Kills any rose tweens still running so the new fades and moves start from the current
        // state.
        rose.DOKill();
        oldRose.DOKill();
        rose.DOFade(1f, 3f);
        oldRose.DOFade(1f, 3f);
        rose.rectTransform.DOAnchorPos(new Vector2(-25, -380), 3f);
        oldRose.rectTransform.DOAnchorPos(new Vector2(25, -385), 3f);

        delay = StartCoroutine(DelayAction());
    }

    /// <summary>
    /// Page 4 to page 5, scaling the roses to 1 and spreading them apart over 3 seconds.
    /// </summary>
    public void SamePerson()
    {
        if (delay != null)
            return;

        treeManager.MoveTrees();

        backgroundImage.DOFade(0.83f, 0.2f);

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[4].DOFade(0f, fadeDelay));
        content[5].GetComponent<IntroContent>().FadeInContent(fadeDelay * 2, fadeDelay);
        content[4].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        content[4].interactable = false;
        content[5].interactable = true;
        content[4].blocksRaycasts = false;
        content[5].blocksRaycasts = true;

        rose.rectTransform.DOScale(1f, 3f);
        oldRose.rectTransform.DOScale(1f, 3f);
        rose.rectTransform.DOAnchorPos(new Vector2(-124.4f, -320), 3f);
        oldRose.rectTransform.DOAnchorPos(new Vector2(119f, -341), 3f);

        delay = StartCoroutine(DelayAction());
    }

    /// <summary>
    /// Page 5 to page 7; index 6 is kept for the credits.
    /// </summary>
    public void Hands()
    {
        if (delay != null)
            return;

        // Moves the butterfly up and off the page area over 3 seconds.
        Butterfly.GetComponent<RectTransform>().DOAnchorPosY(800f, 3f);

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[5].DOFade(0f, fadeDelay));
        content[7].GetComponent<IntroContent>().FadeInContent(fadeDelay * 2, fadeDelay);
        content[5].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        content[5].interactable = false;
        content[5].blocksRaycasts = false;
        content[7].interactable = true;
        content[7].blocksRaycasts = true;

        // Snaps the SamePerson rose tweens to their ends before the images are hidden.
        rose.rectTransform.DOComplete();
        oldRose.rectTransform.DOComplete();

        rose.enabled = false;
        oldRose.enabled = false;

        // Shows the tree image; its animator is enabled later in FormTree.
        treeAnimator.GetComponent<Image>().enabled = true;
        delay = StartCoroutine(DelayAction());
    }

    /// <summary>
    /// Fades page 7 out and calls Tree after 0.5 seconds. It does not set delay itself, so Tree's
    /// own check is what blocks a second start.
    /// </summary>
    public void Blossom()
    {
        if (delay != null)
            return;

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[7].DOFade(0f, fadeDelay));
        content[7].interactable = false;
        content[7].blocksRaycasts = false;
        StartCoroutine(StartFormTree());
    }

    IEnumerator StartFormTree()
    {
        yield return new WaitForSeconds(0.5f);
        Tree();
    }

    public void Tree()
    {
        if (delay != null)
            return;

        // Stops the idle animal loops before the final animal moves begin.
        animalMoving = false;
        StartCoroutine(FormTree());
        delay = StartCoroutine(DelayAction());
    }

    /// <summary>
    /// Calls Credits after 2 seconds; Credits returns early unless FormTree has already set ready.
    /// </summary>
    IEnumerator DelayCredits()
    {
        yield return new WaitForSeconds(2f);
        Credits();
    }

    /// <summary>
    /// Plays the tree animation, pops the flowers, then runs the final animal move that starts the
    /// credits.
    /// </summary>
    IEnumerator FormTree()
    {
        treeAnimator.enabled = true;
        treeEvent.Play(treeAnimator.GetComponent<AudioSource>(), 0f);

        // Runs alongside the tree animation, so the music change overlaps the growth.
        StartCoroutine(DelayCreditRoll());
        // Waits until layer 0's current state reaches normalizedTime 1, which is one full play of
        // the clip.
        while (treeAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
        {
            yield return null;
        }

        // Pops one random remaining flower about every 0.03 seconds plus frame time until the list
        // is empty; for example, 120 flowers take at least 3.6 seconds.
        while (flowers.Count > 0)
        {
            Image flower = flowers[UnityEngine.Random.Range(0, flowers.Count - 1)];
            flower.sprite = flowerSprites[UnityEngine.Random.Range(0, flowerSprites.Count)];

            if (GameTokenManager.instance.id == 0)
            {
                // Bee tint: a grey from 0.9 to 1.0; flowers brighter than 0.95 move to the last
                // sibling so they draw on top.
                float changeCol = UnityEngine.Random.Range(0f, 0.1f);
                flower.color = new Color(1f - changeCol, 1f - changeCol, 1f - changeCol, 1f);
                if (flower.color.r > 0.95f)
                    flower.transform.SetAsLastSibling();

                // Fires once, on the iteration that begins with 90 flowers left, and only if the
                // list started with at least 90.
                if (flowers.Count == 90)
                {
                    MoodEnhancer2D.instance.LerpSceneColor(Color.white, 7f);
                    MoodEnhancer2D.instance.LerpVignette(new Color(0.1f, 0.1f, 0.1f), 7f);
                }
            }
            else
            {
                float changeCol = UnityEngine.Random.Range(0f, 0.15f);
                // Butterfly tint: a pink base raised by up to 0.15 on each channel.
                flower.color = new Color(1f + changeCol, 0.67f + changeCol, 0.78f + changeCol, 1f);
                if (flower.color.r > 0.85f)
                    flower.transform.SetAsLastSibling();

                if (flowers.Count == 90)
                {
                    MoodEnhancer2D.instance.LerpSceneColor(new Color(0.6f, 0.44f, 0.53f), 7f);
                    MoodEnhancer2D.instance.LerpVignette(new Color(1f, 0.8f, 0.95f, 0.2f), 7f);
                }
            }

            // Keeps the authored scale, collapses the flower to zero and grows it back over
            // 0.9–1.3 seconds while turning it by up to 360 degrees.
            float scale = flower.transform.localScale.x;
            flower.transform.localScale = Vector2.zero;
            flower.transform.DOScale(scale, UnityEngine.Random.Range(0.9f, 1.3f));
            float angle = flower.transform.eulerAngles.z;
            flower.transform.DORotate(new Vector3(0f, 0f, UnityEngine.Random.Range(angle, angle + 360)), UnityEngine.Random.Range(0.9f, 1.3f));

            // The serialized list is consumed as flowers pop, so the loop runs only once per scene
            // load.
            flowers.Remove(flower);

            yield return new WaitForSeconds(0.03f);
        }

        yield return new WaitForSeconds(1.5f);

        // The butterfly path tints both bunches pink with alpha 0 before they fade in.
        if (GameTokenManager.instance.id != 0)
        {
            flowerBunch.color = new Color(0.68f, 0.43f, 0.53f, 0f);
            flowerBunch2.color = new Color(0.68f, 0.43f, 0.53f, 0f);
        }

        flowerBunch.DOFade(1f, 2f);
        flowerBunch2.DOFade(1f, 2f);

        // An extra image fades to half alpha only when every achievement is complete.
        if (AchievementManager.instance.AllAchievementsComplete())
        {
            harvey.DOFade(0.5f, 2f);
        }

        // Lets Credits run from this point.
        ready = true;

        if (GameTokenManager.instance.id == 0)
        {
            StartCoroutine(LastBeeMove());
        }
        else
        {
            // Resets the butterfly's child and hands control to the parent's Animator, disabling
            // the child's.
            Butterfly.transform.GetChild(0).GetComponent<UnityEngine.Animator>().speed = 0.7f;
            Butterfly.transform.GetChild(0).localPosition = new Vector3(0f, 0f, 12f);
            Butterfly.transform.GetChild(0).localEulerAngles = Vector3.zero;

            Butterfly.GetComponent<Animator>().enabled = true;
            Butterfly.transform.GetChild(0).GetComponent<Animator>().enabled = false;


            Butterfly.transform.GetChild(0).localPosition = Vector3.zero;
            Butterfly.transform.GetChild(0).localEulerAngles = Vector3.zero;

            StartCoroutine(ButterflySlower());

            // Tilts the butterfly 8 degrees over 5 seconds and sends it to the first sibling so it
            // draws behind the rest.
            Butterfly.transform.DOLocalRotate(new Vector3(0f, 0f, 8f), 5f);
            Butterfly.transform.SetAsFirstSibling();
        }
        // Relocks input after the tree forms.
        delay = StartCoroutine(DelayAction());

        //reset save files
        for (int i = 1; i < UnityEngine.SceneManagement.SceneManager.sceneCountInBuildSettings; i++)
        {
            // Repeats the autosave deletion from Start, with the same path rule.
            if (System.IO.Directory.Exists(Application.persistentDataPath + "/Serialization/SaveFiles/" + Path.GetFileNameWithoutExtension(UnityEngine.SceneManagement.SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave"))
                System.IO.Directory.Delete(Application.persistentDataPath + "/Serialization/SaveFiles/" + Path.GetFileNameWithoutExtension(UnityEngine.SceneManagement.SceneUtility.GetScenePathByBuildIndex(i)) + "/AutoSave", true);
        }
    }

    /// <summary>
    /// After 8 seconds freezes the butterfly's animation, starts the credit scroll, fades the scene
    /// colour and vignette back over 1.5 seconds and fades the credits page in.
    /// </summary>
    IEnumerator ButterflySlower()
    {
        yield return new WaitForSeconds(8f);

        Butterfly.transform.GetChild(0).GetComponent<UnityEngine.Animator>().speed = 0f;
        Debug.Log("1");

        isScrollingCredits = true;

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        MoodEnhancer2D.instance.DisableColor(1.5f);
        MoodEnhancer2D.instance.DisableVignette(1.5f);
        mySequence = DOTween.Sequence();
        mySequence.Append(content[6].DOFade(1f, 1f));
        content[6].interactable = true;
        content[6].blocksRaycasts = true;
    }

    /// <summary>
    /// Bee finale: snaps the bee to x = 1500 facing left, sends it to the first sibling, flies it
    /// near the centre over 6–7 seconds with its buzz raised, then silences it and starts the
    /// credits the same way as the butterfly path, with a 3-second colour fade.
    /// </summary>
    IEnumerator LastBeeMove()
    {
        Bee.transform.SetAsLastSibling();
        Bee.transform.GetChild(0).GetComponent<AudioSource>().DOFade(0.7f, 0.2f);
        Bee.transform.DOLocalMove(new Vector3(1500f, 0), 0.1f).SetEase(Ease.InOutCubic);
        Bee.transform.localScale = new Vector3(-40f, 40f, 40f);
        float moveTime = UnityEngine.Random.Range(6f, 7f);
        Bee.transform.SetAsFirstSibling();
        Bee.transform.DOLocalMove(new Vector3(46f, -1.555962f), moveTime).SetEase(Ease.InOutCubic);
        yield return new WaitForSeconds(moveTime);
        Bee.transform.GetChild(0).GetComponent<AudioSource>().DOFade(0f, 0.2f);

        isScrollingCredits = true;

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        MoodEnhancer2D.instance.DisableColor(3.0f);
        MoodEnhancer2D.instance.DisableVignette(3.0f);
        mySequence = DOTween.Sequence();
        mySequence.Append(content[6].DOFade(1f, 1f));
        content[6].interactable = true;
        content[6].blocksRaycasts = true;
    }

    /// <summary>
    /// Fades the credits page in over 3 seconds and swaps the music, but only once ready is set.
    /// </summary>
    void Credits()
    {
        if (!ready)
            return;

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[6].DOFade(1f, 3f));
        content[6].interactable = true;
        content[6].blocksRaycasts = true;
        StartCoroutine(DelayCreditRoll());
    }

    /// <summary>
    /// Fades the current music out over 1 second, switches to creditMusic after 4 seconds and fades
    /// it up to 0.5.
    /// </summary>
    IEnumerator DelayCreditRoll()
    {
        musicSource.DOFade(0, 1f);
        yield return new WaitForSeconds(4f);
        musicSource.clip = creditMusic;
        musicSource.Play();
        musicSource.DOFade(0.5f, 1f);
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Uses a longer 3.5-second lock, darkens the image and its two nested child images to 0.4
    /// grey, and fades the credits page out.
    /// </summary>
    public void LakeYouMe()
    {
        if (delay != null)
            return;

        delay = StartCoroutine(DelayAction(3.5f));

        albert.transform.GetChild(0).GetChild(0).GetComponent<Image>().DOColor(new Color(0.4f, 0.4f, 0.4f), 3f);
        albert.transform.GetChild(0).GetComponent<Image>().DOColor(new Color(0.4f, 0.4f, 0.4f), 3f);
        albert.rectTransform.DOScale(1f, 3f);
        albert.rectTransform.DOAnchorPosY(-200, 3f);


        treeManager.MoveTrees();

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[6].DOFade(0f, fadeDelay));
        content[6].interactable = false;
        content[6].blocksRaycasts = false;
    }

    /// <summary>
    /// Starts the hand-off to the next scene once; MainMenu's Fade runs at the same time.
    /// </summary>
    public void LoadMain()
    {
        if (isLoading)
            return;
        FindObjectOfType<MainMenu>().Fade(0, 0.5f);
        isLoading = true;
        StartCoroutine(DelayLoad());
    }

    /// <summary>
    /// After 0.5 seconds begins the background load and fades fadeIMG to opaque; Load runs when
    /// that fade completes and allows activation.
    /// </summary>
    IEnumerator DelayLoad()
    {
        yield return new WaitForSeconds(0.5f);

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        StartCoroutine(LoadLevelAsync(1));
        mySequence = DOTween.Sequence();
        mySequence.Append(fadeIMG.DOFade(1f, fadeDelay));
        content[6].interactable = false;
        content[6].blocksRaycasts = false;
        mySequence.onComplete += Load;
    }

    void Load()
    {
        Debug.Log("1");

        readyToProgress = true;
    }

    private IEnumerator LoadLevelAsync(int index)
    {
        string beforeLetters = UnityEngine.SceneManagement.SceneUtility.GetScenePathByBuildIndex(index);
        // Removes the six-character ".unity" and the folder part: "Assets/Scenes/MainMenu.unity"
        // gives "Assets/Scenes/MainMenu", then "MainMenu". The slash index is the same in both
        // strings because the slash comes before the extension.
        string levelName = beforeLetters.Substring(0, beforeLetters.Length - 6).Substring(beforeLetters.LastIndexOf('/') + 1);
        ChapterLoadHelper.instance.levelToLoad = levelName;

        // The ChapterLoader scene is loaded, and it reads levelToLoad to decide what to load next.
        levelLoading = SceneManager.LoadSceneAsync("ChapterLoader");

        // With activation held back, Unity stops reported progress at 0.9, which the next loop
        // waits for.
        levelLoading.allowSceneActivation = false;

        while (levelLoading.progress < 0.9f)
        {
            yield return null;
        }

        FindObjectOfType<SettingBaseMenu>().FadeOutSettingBtn();

        // Activation happens only after loading reaches 0.9, 2 more seconds pass and the fade to
        // black has finished.
        yield return new WaitForSeconds(2f);

        while (!readyToProgress)
        {
            yield return null;
        }

        if (readyToProgress)
            levelLoading.allowSceneActivation = true;
    }

    /// <summary>
    /// Scrolls the credits upward once started and, at the end point, awards an achievement and
    /// shows the last page once.
    /// </summary>
    private void LateUpdate()
    {
        if (isScrollingCredits)
        {
            // Speed is 100 units per second, or 300 while any click input is present, both divided
            // by creditSpeed. With creditSpeed 1 the 3050 end point is reached in about 30.5
            // seconds, or about 10 while held.
            float movementSpeed = 100f / creditSpeed;
            if (InputProcessor.instance.GetClickInputs().Count > 0)
            {
                movementSpeed = 300f / creditSpeed;
            }
            // The end point grows with the square root of creditSpeed; at 1.127 it is about 3238.
            if (creditsHolder.anchoredPosition.y < 3050f * Mathf.Sqrt(creditSpeed))
            {
                creditsHolder.anchoredPosition = new Vector2(creditsHolder.anchoredPosition.x, creditsHolder.anchoredPosition.y + movementSpeed * Time.deltaTime);
            }
            else
            {
                if (!showingLastPage)
                {

                    if (Serializer.instance != null)
                        if (Serializer.instance.GetSetting("IsPast") != null)
                        {
                            // IsPast "1" awards Level23DAchievement3, and any other stored value
                            // Level22DAchievement3; if no value is stored, neither is awarded.
                            if (Serializer.instance.GetSetting("IsPast").ToString() == "1")
                            {
                                if (AchievementManager.instance != null)
                                    AchievementManager.instance.Level23DAchievement3();
                            }
                            else
                            {
                                if (AchievementManager.instance != null)
                                    AchievementManager.instance.Level22DAchievement3();
                            }
                        }



                    showingLastPage = true;
                    lastPage.DOFade(1f, 0.5f);
                    lastPage.interactable = true;
                    lastPage.blocksRaycasts = true;
                    StartCoroutine(ShowReview());
                }
            }
        }
    }

    /// <summary>
    /// After 10 seconds on the last page, starts LoadGoogleReview on Android only.
    /// </summary>
    IEnumerator ShowReview()
    {
        yield return new WaitForSeconds(10f);
        if (Application.platform == RuntimePlatform.Android)
            StartCoroutine(LoadGoogleReview());
    }

    IEnumerator LoadGoogleReview()
    {
        yield return null;
    }
}
