/*
 * Runs a branching intro made of UI panels. The player picks a past or future time and a bee or
 * butterfly, then a matching chapter is loaded. Each public handler fades the current entry of
 * content out and the next one in with DOTween, toggling interactable and blocksRaycasts so that
 * only the incoming panel takes input. It also swaps localized terms according to hasChosenPast
 * and hasChosenBee. The mySequence field holds the latest panel transition and is completed before
 * a new one is built, and delay acts as a one-second lock that several handlers check. LoadLevel
 * starts an async scene load and a timed fade in parallel, and whichever of the two finishes last
 * activates the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;
using UnityEngine.SceneManagement;

public class IntroBehaviour : MonoBehaviour
{
    [SerializeField]
    CanvasGroup logoGroup;
    [SerializeField]
    CanvasGroup CubeGroup;
    [SerializeField]
    float fadeDelay;
    [SerializeField]
    RectTransform cube;
    /// <summary>
    /// Panels indexed directly by step: 0 shown by Activate, 1 with the roses, 2 after a time pick,
    /// 3 the can-hear step, 4 the animal pick, 5 after an animal pick, 6 the ready step, 7 after
    /// LastCheck, 8 shown by LoadLevel. The list therefore needs at least nine entries.
    /// </summary>
    [SerializeField]
    List<CanvasGroup> content;
    [SerializeField]
    Button PastButton;
    [SerializeField]
    Button FutureButton;
    [SerializeField]
    Localize timeChosenText;
    [SerializeField]
    Localize canHearText;
    [SerializeField]
    Localize chooseAnimalText;
    [SerializeField]
    Button ButterflyButton;
    [SerializeField]
    Button BeeButton;
    [SerializeField]
    Localize sureAnimalText;
    [SerializeField]
    Localize readyText;
    [SerializeField]
    Localize notReadyText;
    /// <summary>
    /// CantHear and DontTrust are side panels that CantHearTrust shows in place of content[3];
    /// NotReady replaces content[6] through NotReadyAtEnd.
    /// </summary>
    [SerializeField]
    CanvasGroup CantHear;
    [SerializeField]
    CanvasGroup DontTrust;
    [SerializeField]
    CanvasGroup NotReady;
    [SerializeField]
    AudioSource myAudio;
    [SerializeField]
    AudioClip forestTheme;
    [SerializeField]
    CanvasGroup intro;

    /// <summary>
    /// Only each string's mTerm is read, copied into a Localize.Term. For 3, 4, 5 and 7, A goes
    /// with the past pick and B with the future. 6A to 6D cover past bee, future bee, past
    /// butterfly and future butterfly. NotReadyAtEnd uses 7BChoice for past and 7AChoice for
    /// future.
    /// </summary>
    [SerializeField] LocalizedString introduction3A;
    [SerializeField] LocalizedString introduction3B;
    [SerializeField] LocalizedString introduction4A;
    [SerializeField] LocalizedString introduction4B;
    [SerializeField] LocalizedString introduction5A;
    [SerializeField] LocalizedString introduction5B;
    [SerializeField] LocalizedString introduction6A;
    [SerializeField] LocalizedString introduction6B;
    [SerializeField] LocalizedString introduction6C;
    [SerializeField] LocalizedString introduction6D;
    [SerializeField] LocalizedString introduction7A;
    [SerializeField] LocalizedString introduction7B;
    [SerializeField] LocalizedString introduction7AChoice;
    [SerializeField] LocalizedString introduction7BChoice;

    /// <summary>
    /// Progress acts only while this is 0, and nothing in this class changes it.
    /// </summary>
    int currentIndex = 0;

    /// <summary>
    /// Defaults to false, so until ChosePast runs, the future text and scene are picked. Going back
    /// through NotOtherTime or AnimalCheckFailed leaves the old value until the next pick
    /// overwrites it.
    /// </summary>
    bool hasChosenPast;
    bool hasChosenBee;
    /// <summary>
    /// Together with readyToProgress, this forms the handshake between LoadLevelAsync and
    /// LoadAfterFade.
    /// </summary>
    bool readyToLoad;
    bool readyToProgress;
    AsyncOperation levelLoading;

    TreeManager treeManager;

    /// <summary>
    /// Handle of the running WaitDelay coroutine. While it is non-null, ProgressCanHear, LastCheck
    /// and LoadLevel return at once, giving a one-second pause after the step that set it.
    /// </summary>
    Coroutine delay;


    /// <summary>
    /// Both handlers go on the same settings event, so opening settings fades out the logo and this
    /// whole canvas, and closing fades both back. If no SettingBaseMenu exists in the scene,
    /// neither is subscribed.
    /// </summary>
    void Start()
    {
        treeManager = GameObject.FindObjectOfType<TreeManager>();
        if (FindObjectOfType<SettingBaseMenu>() != null)
        {
            FindObjectOfType<SettingBaseMenu>().onSettingsOpened += Opened;
        }
        if (FindObjectOfType<SettingBaseMenu>() != null)
        {
            FindObjectOfType<SettingBaseMenu>().onSettingsOpened += OpenedDuringGameplay;
        }
    }

    void Opened(bool opened)
    {
        if (opened)
        {
            FadeLogo(0, false);
        }
        else
        {
            FadeLogo(1, false);
        }
    }

    void OpenedDuringGameplay(bool opened)
    {
        if (opened)
        {
            FadeCanvas(0, false);
        }
        else
        {
            FadeCanvas(1, false);
        }
    }

    /// <summary>
    /// Compares exactly with 0. Only alpha 0 fades out (0.2 s, OutCirc) and blocks input; any other
    /// value fades in over 0.3 s. The input flags change immediately rather than when the tween
    /// ends, so a canvas that is fading in is clickable at once.
    /// </summary>
    public void FadeCanvas(float alpha, bool turnOffAutoFade = false)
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
    /// Passing true unsubscribes Opened, so later settings toggles stop moving the logo while this
    /// canvas still follows them. Alpha handling matches FadeCanvas.
    /// </summary>
    public void FadeLogo(float alpha, bool turnOffAutoFade = false)
    {
        if (turnOffAutoFade == true)
        {
            if (FindObjectOfType<SettingBaseMenu>() != null)
            {
                FindObjectOfType<SettingBaseMenu>().onSettingsOpened -= Opened;
            }
        }

        if (alpha == 0)
        {
            logoGroup.DOFade(alpha, 0.2f).SetEase(Ease.OutCirc);
            logoGroup.interactable = false;
            logoGroup.blocksRaycasts = false;
        }
        else
        {
            logoGroup.DOFade(alpha, 0.3f).SetEase(Ease.InCirc);
            logoGroup.interactable = true;
            logoGroup.blocksRaycasts = true;
        }
    }

    /// <summary>
    /// Saves the current volume, fades to silence over 0.2 s and waits that long so the fade
    /// finishes. It then swaps in forestTheme and fades back up to the saved volume.
    /// </summary>
    IEnumerator ChangeTrack()
    {
        startVolume = myAudio.volume;
        myAudio.DOFade(0, 0.2f);

        yield return new WaitForSeconds(0.2f);


        myAudio.clip = forestTheme;
        myAudio.DOFade(startVolume, 0.2f);
        myAudio.Play();
    }

    /// <summary>
    /// Hides the logo instantly instead of tweening it, and hands input to the intro group.
    /// </summary>
    public void DeactivateLogo()
    {
        logoGroup.alpha = 0;
        logoGroup.interactable = false;
        logoGroup.blocksRaycasts = false;
        intro.interactable = true;
        intro.blocksRaycasts = true;
    }


    float startVolume;
    /// <summary>
    /// Starts the music swap in parallel, then fades in the cube group and content[0] over
    /// fadeDelay. Only after that wait does the cube grow from 0.3 scale and full transparency to
    /// full size and opacity over 2 × fadeDelay. With fadeDelay 0.5, the cube is done at 1.5 s.
    /// </summary>
    public IEnumerator Activate()
    {
        StartCoroutine(ChangeTrack());

        cube.localScale = Vector3.one * 0.3f;

        cube.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        content[0].interactable = true;
        content[0].blocksRaycasts = true;
        content[0].GetComponent<IntroContent>().FadeInContent(fadeDelay);
        CubeGroup.DOFade(1, fadeDelay);
        yield return new WaitForSeconds(fadeDelay);


        cube.DOScale(1, fadeDelay * 2);
        cube.GetComponent<Image>().DOFade(1, fadeDelay * 2);
    }


    public void Progress()
    {
        if (currentIndex == 0)
        {
            // This sequence is a local that shadows the mySequence field, so later steps cannot
            // complete it early. content[0] fades over fadeDelay, then the cube over 2 ×
            // fadeDelay, then a fadeDelay pause. FadeRoses therefore fires 4 × fadeDelay after the
            // call, which is 2 s at 0.5.
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(content[0].DOFade(0, fadeDelay));
            mySequence.Append(cube.GetComponent<Image>().DOFade(0, fadeDelay * 2));
            content[1].GetComponent<IntroContent>().FadeInContent(fadeDelay, fadeDelay * 2);
            content[0].GetComponent<IntroContent>().DisableButtonsInContent();
            mySequence.AppendInterval(fadeDelay);
            // Appended tweens are only scheduled. These flag changes and the IntroContent calls
            // above take effect now, not when the sequence ends.
            content[0].interactable = false;
            content[0].blocksRaycasts = false;

            mySequence.onComplete += FadeRoses;
            treeManager.MoveTrees();
        }
    }

    void FadeRoses()
    {
        StartCoroutine(FadeRosesIEnumerator());
    }

    /// <summary>
    /// The past rose turns black and grows and moves over 5 × fadeDelay, and the future rose starts
    /// fadeDelay later. Both buttons and their ButtonImageBehaviour are enabled at 7 × fadeDelay,
    /// after the moves end at 5× and 6×. This runs on first entry and again from NotOtherTime,
    /// whose target positions are absolute, so the roses return to the same spots.
    /// </summary>
    IEnumerator FadeRosesIEnumerator()
    {
        PastButton.DOKill();
        PastButton.GetComponent<Image>().DOColor(Color.black, fadeDelay);
        PastButton.GetComponent<RectTransform>().DOScale(1, fadeDelay * 5);
        PastButton.GetComponent<RectTransform>().DOLocalMove(new Vector3(-113.29f, -230, 0), fadeDelay * 5);
        PastButton.GetComponent<Image>().DOFade(1, fadeDelay * 5);
        yield return new WaitForSeconds(fadeDelay);
        FutureButton.DOKill();
        FutureButton.GetComponent<Image>().DOColor(Color.black, fadeDelay);
        FutureButton.GetComponent<RectTransform>().DOScale(1, fadeDelay * 5);
        FutureButton.GetComponent<RectTransform>().DOLocalMove(new Vector3(125.29f, -230, 0), fadeDelay * 5);
        FutureButton.GetComponent<Image>().DOFade(1, fadeDelay * 5);
        yield return new WaitForSeconds(fadeDelay * 6);
        FutureButton.enabled = true;
        PastButton.enabled = true;
        PastButton.GetComponent<ButtonImageBehaviour>().enabled = true;
        FutureButton.GetComponent<ButtonImageBehaviour>().enabled = true;
    }

    /// <summary>
    /// Completing any active sequence first jumps the previous transition to its end, so it does
    /// not keep running alongside the new one. The chosen rose turns white and slides to x 0 over 8
    /// × fadeDelay while the other fades. Both buttons are disabled so that a second pick cannot
    /// start another transition.
    /// </summary>
    public void ChosePast()
    {
        hasChosenPast = true;       
        timeChosenText.Term = introduction3A.mTerm;

        if (mySequence!=null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[1].DOFade(0, fadeDelay));
        content[2].GetComponent<IntroContent>().FadeInContent(fadeDelay, fadeDelay);
        content[1].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        content[1].interactable = false;
        content[2].interactable = true;
        content[1].blocksRaycasts = false;
        content[2].blocksRaycasts = true;

        PastButton.GetComponent<Image>().DOColor(Color.white, fadeDelay);
        FutureButton.GetComponent<Image>().DOFade(0, fadeDelay);
        PastButton.GetComponent<RectTransform>().DOLocalMoveX(0, fadeDelay * 8);

        PastButton.enabled = false;
        FutureButton.enabled = false;
    }

    /// <summary>
    /// Mirror of ChosePast for the future rose, except that the unchosen rose fades over 2 ×
    /// fadeDelay instead of fadeDelay.
    /// </summary>
    public void ChoseFuture()
    {
        hasChosenPast = false;
        timeChosenText.Term = introduction3B.mTerm;

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[1].DOFade(0, fadeDelay));
        content[2].GetComponent<IntroContent>().FadeInContent(fadeDelay, fadeDelay);
        content[1].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        content[1].interactable = false;
        content[2].interactable = true;
        content[1].blocksRaycasts = false;
        content[2].blocksRaycasts = true;

        FutureButton.GetComponent<Image>().DOColor(Color.white, fadeDelay);
        PastButton.GetComponent<Image>().DOFade(0, fadeDelay * 2);
        FutureButton.GetComponent<RectTransform>().DOLocalMoveX(0, fadeDelay * 8);

        PastButton.enabled = false;
        FutureButton.enabled = false;
    }


    Sequence mySequence;
    /// <summary>
    /// Moves from content[2] to content[3] and picks the can-hear text from the time choice.
    /// </summary>
    public void ProgressTime()
    {
        treeManager.MoveTrees();

        if (hasChosenPast)
        {
            canHearText.Term = introduction4A.mTerm;
        }
        else
        {
            canHearText.Term = introduction4B.mTerm;
        }

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[2].DOFade(0, fadeDelay));
        content[3].GetComponent<IntroContent>().FadeInContent(fadeDelay, fadeDelay);
        content[2].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        content[2].interactable = false;
        content[3].interactable = true;
        content[2].blocksRaycasts = false;
        content[3].blocksRaycasts = true;

        if (hasChosenPast)
        {
            canHearText.Term = introduction4A.mTerm;
        }
        else
        {
            canHearText.Term = introduction4B.mTerm;
        }

        // This fade is appended after the panel swap and the pause, so the chosen rose starts
        // fading at 2 × fadeDelay and is gone at 7 × fadeDelay.
        if (hasChosenPast)
        {
            mySequence.Append(PastButton.GetComponent<Image>().DOFade(0, fadeDelay * 5));
        }
        else
        {
            mySequence.Append(FutureButton.GetComponent<Image>().DOFade(0, fadeDelay * 5));
        }
    }

    /// <summary>
    /// Reached from content[3] or from the CantHear and DontTrust panels, and it fades and disables
    /// both panels whichever one was shown. The delay check blocks it for one second after
    /// CantHearTrust.
    /// </summary>
    public void ProgressCanHear()
    {
        if (delay != null)
            return;

        treeManager.MoveTrees();

        if (hasChosenPast)
        {
            chooseAnimalText.Term = introduction5A.mTerm;
        }
        else
        {
            chooseAnimalText.Term = introduction5B.mTerm;
        }

        CantHear.DOFade(0, fadeDelay);
        DontTrust.DOFade(0, fadeDelay);

        DontTrust.interactable = false;
        DontTrust.blocksRaycasts = false;

        CantHear.interactable = false;
        CantHear.blocksRaycasts = false;

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[3].DOFade(0, fadeDelay));
        content[4].GetComponent<IntroContent>().FadeInContent(fadeDelay, fadeDelay);
        content[3].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        content[3].interactable = false;
        content[4].interactable = true;
        content[3].blocksRaycasts = false;
        content[4].blocksRaycasts = true;
        // The animals start moving only once the panel swap has finished, and their buttons stay
        // disabled until MoveAnimalsIEnumerator turns them back on.
        mySequence.onComplete += MoveAnimals;
        BeeButton.enabled = false;
        ButterflyButton.enabled = false;
    }

    void MoveAnimals()
    {
        StartCoroutine(MoveAnimalsIEnumerator());
    }

    /// <summary>
    /// The bee heads to (-120, -160) over 8 × fadeDelay, and the butterfly starts 2 × fadeDelay
    /// later toward (120, -210). The buttons become usable at 6 × fadeDelay, before the moves end
    /// at 8× and 10×. At 0.5 that is usable at 3 s, bee in place at 4 s and butterfly at 5 s. The
    /// absolute targets also bring back an animal pushed off-screen by a previous pick.
    /// </summary>
    IEnumerator MoveAnimalsIEnumerator()
    {
        BeeButton.GetComponent<Image>().DOColor(Color.black, fadeDelay);
        BeeButton.GetComponent<RectTransform>().DOLocalMove(new Vector3(-120, -160, 0), fadeDelay * 8);

        yield return new WaitForSeconds(fadeDelay*2);


        ButterflyButton.GetComponent<Image>().DOColor(Color.black, fadeDelay);
        ButterflyButton.GetComponent<RectTransform>().DOLocalMove(new Vector3(120, -210, 0), fadeDelay * 8);

        yield return new WaitForSeconds(fadeDelay * 4);

        BeeButton.enabled = true;
        ButterflyButton.enabled = true;
        ButterflyButton.interactable = true;
        BeeButton.interactable = true;
        BeeButton.GetComponent<ButtonImageBehaviour>().enabled = true;
        ButterflyButton.GetComponent<ButtonImageBehaviour>().enabled = true;
    }

    /// <summary>
    /// The bee centres at x 0 in 4 × fadeDelay while the butterfly leaves to x 1000, and its button
    /// input stops so it cannot be picked twice.
    /// </summary>
    public void ChoseBee()
    {
        hasChosenBee = true;

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();

        mySequence.Append(content[4].DOFade(0, fadeDelay));
        content[5].GetComponent<IntroContent>().FadeInContent(fadeDelay, fadeDelay);
        content[4].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        content[4].interactable = false;
        content[5].interactable = true;
        content[4].blocksRaycasts = false;
        content[5].blocksRaycasts = true;

        BeeButton.interactable = false;

        BeeButton.GetComponent<Image>().DOColor(Color.white, fadeDelay);
        BeeButton.GetComponent<RectTransform>().DOLocalMoveX(0, fadeDelay * 4);
        ButterflyButton.GetComponent<RectTransform>().DOLocalMoveX(1000, fadeDelay * 8);


        if (hasChosenPast)
        {
            sureAnimalText.Term = introduction6A.mTerm;
        }
        else
        {
            sureAnimalText.Term = introduction6B.mTerm;
        }
    }

    /// <summary>
    /// Mirror of ChoseBee: the butterfly centres, the bee exits to x -1000, and the text is 6C for
    /// past and 6D for future.
    /// </summary>
    public void ChoseButterfly()
    {
        ButterflyButton.interactable = false;

        ButterflyButton.GetComponent<Image>().DOColor(Color.white, fadeDelay);
        ButterflyButton.GetComponent<RectTransform>().DOLocalMoveX(0, fadeDelay * 4);
        BeeButton.GetComponent<RectTransform>().DOLocalMoveX(-1000, fadeDelay * 8);

        hasChosenBee = false;

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();

        mySequence.Append(content[4].DOFade(0, fadeDelay));
        content[5].GetComponent<IntroContent>().FadeInContent(fadeDelay, fadeDelay);
        content[4].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        content[4].interactable = false;
        content[5].interactable = true;
        content[4].blocksRaycasts = false;
        content[5].blocksRaycasts = true;

        if (hasChosenPast)
        {
            sureAnimalText.Term = introduction6C.mTerm;
        }
        else
        {
            sureAnimalText.Term = introduction6D.mTerm;
        }
    }

    /// <summary>
    /// Drops both animals to y -600 over 8 × fadeDelay and moves content[5] to content[6]. The lock
    /// started below keeps LastCheck and LoadLevel from running for one second.
    /// </summary>
    public void AnimalCheckDone()
    {
        treeManager.MoveTrees();

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();

        ButterflyButton.GetComponent<RectTransform>().DOLocalMoveY(-600, fadeDelay * 8);
        BeeButton.GetComponent<RectTransform>().DOLocalMoveY(-600, fadeDelay * 8);

        mySequence.Append(content[5].DOFade(0, fadeDelay));
        content[6].GetComponent<IntroContent>().FadeInContent(fadeDelay, fadeDelay);
        mySequence.AppendInterval(fadeDelay);
        content[5].interactable = false;
        content[6].interactable = true;
        content[5].blocksRaycasts = false;
        content[6].blocksRaycasts = true;

        if (hasChosenPast)
        {
            readyText.Term = introduction7A.mTerm;
        }
        else
        {
            readyText.Term = introduction7B.mTerm;
        }

        // Only one lock runs at a time. If one is already active, this step shares its remaining
        // time instead of extending it.
        if (delay == null)
        {
            delay = StartCoroutine(WaitDelay(1f));
        }
    }

    /// <summary>
    /// Reached from content[6] or the NotReady panel, and it fades and disables NotReady either
    /// way. Restarting the lock stops a quick second tap from reaching LoadLevel.
    /// </summary>
    public void LastCheck()
    {
        if (delay != null)
            return;

        treeManager.MoveTrees();

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        NotReady.DOFade(0, fadeDelay);

        mySequence.Append(content[6].DOFade(0, fadeDelay));
        content[7].GetComponent<IntroContent>().FadeInContent(fadeDelay, fadeDelay * 2);
        content[6].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);
        content[6].interactable = false;
        NotReady.interactable = false;
        content[7].interactable = true;
        content[6].blocksRaycasts = false;
        NotReady.interactable = false;
        content[7].blocksRaycasts = true;
        NotReady.blocksRaycasts = false;

        if (delay == null)
        {
            delay = StartCoroutine(WaitDelay(1f));
        }
    }

    /// <summary>
    /// Stores the time pick as setting IsPast (1 for past, 0 for future) and starts the async load
    /// of the matching level. content[8] fades in and LoadAfterFade runs in parallel.
    /// </summary>
    public void LoadLevel()
    {
        if (delay != null)
            return;

        // Turning off content[7] input at once stops its buttons from responding while the load
        // runs.
        content[7].interactable = false;
        Debug.Log("1");

        if (hasChosenPast)
        {
            Serializer.instance.ChangeSetting("IsPast", 1);
        }
        else
        {
            Serializer.instance.ChangeSetting("IsPast", 0);
        }

        if (hasChosenPast)
        {
            StartCoroutine(LoadLevelAsync("2DTest"));
        }
        else
        {
            StartCoroutine(LoadLevelAsync("2b-CubeEscape"));
        }

        content[8].GetComponent<IntroContent>().FadeInContent(fadeDelay);
        content[7].GetComponent<IntroContent>().DisableButtonsInContent();

        StartCoroutine(LoadAfterFade());


    }

    /// <summary>
    /// Uses scaled game time. Clearing delay afterwards releases the lock for the guarded handlers.
    /// </summary>
    IEnumerator WaitDelay(float waitDelay)
    {
        yield return new WaitForSeconds(waitDelay);
        delay = null;
    }

    /// <summary>
    /// Waits 2 × fadeDelay for the loading panel, then sets token 0 for the bee or 1 for the
    /// butterfly. If the load has already reached its hold point, it activates the scene now;
    /// otherwise readyToProgress makes LoadLevelAsync activate it on arrival. Either order ends in
    /// one activation, with the token already set.
    /// </summary>
    IEnumerator LoadAfterFade()
    {
        FindObjectOfType<SettingBaseMenu>().FadeOutSettingBtn();
        yield return new WaitForSeconds(fadeDelay * 2);

        if (hasChosenBee)
        {
            GameTokenManager.instance.SetTokenID(0);
        }
        else
        {
            GameTokenManager.instance.SetTokenID(1);
        }

        if (readyToLoad)
        {
            levelLoading.allowSceneActivation = true;
        }
        else
        {
            readyToProgress = true;
        }
    }

    /// <summary>
    /// Goes back from content[2] to the rose choice. It stops the rose tweens, disables both
    /// buttons and replays the rose entrance, which re-enables them after 7 × fadeDelay.
    /// </summary>
    public void NotOtherTime()
    {
        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[2].DOFade(0, fadeDelay));
        content[2].GetComponent<IntroContent>().DisableButtonsInContent();
        content[1].GetComponent<IntroContent>().FadeInContent(fadeDelay, fadeDelay);
        mySequence.AppendInterval(fadeDelay);

        PastButton.DOKill();
        FutureButton.DOKill();
        PastButton.enabled = false;
        FutureButton.enabled = false;
        content[2].interactable = false;
        content[2].blocksRaycasts = false;
        content[1].interactable = true;
        content[1].blocksRaycasts = true;
        StartCoroutine(FadeRosesIEnumerator());
    }

    /// <summary>
    /// Returns from content[5] to content[4]. Unlike ProgressCanHear, it calls MoveAnimals
    /// immediately rather than on completion, so the animals head back while the panels are still
    /// crossfading.
    /// </summary>
    public void AnimalCheckFailed()
    {
        if (mySequence != null && mySequence.active)
            mySequence.Complete();


        mySequence = DOTween.Sequence();

        mySequence.Append(content[5].DOFade(0, fadeDelay));
        content[5].GetComponent<IntroContent>().DisableButtonsInContent();
        content[4].GetComponent<IntroContent>().FadeInContent(fadeDelay, fadeDelay);
        mySequence.AppendInterval(fadeDelay);
        content[5].interactable = false;
        content[5].blocksRaycasts = false;
        content[4].interactable = true;
        content[4].blocksRaycasts = true;

        BeeButton.enabled = false;
        ButterflyButton.enabled = false;
        MoveAnimals();
    }

    /// <summary>
    /// content[3] loses input first in both branches. A future pick shows DontTrust and a past pick
    /// shows CantHear. Each branch starts the lock, so ProgressCanHear waits a second.
    /// </summary>
    public void CantHearTrust()
    {
        content[3].blocksRaycasts = false;
        content[3].interactable = false;
        if (!hasChosenPast)
        {
            if (mySequence != null && mySequence.active)
                mySequence.Complete();

            mySequence = DOTween.Sequence();

            mySequence.Append(content[3].DOFade(0, fadeDelay));
            DontTrust.GetComponent<IntroContent>().FadeInContent(fadeDelay, fadeDelay);
            content[3].GetComponent<IntroContent>().DisableButtonsInContent();
            mySequence.AppendInterval(fadeDelay);
            DontTrust.interactable = true;
            DontTrust.blocksRaycasts = true;
            if (delay == null)
            {
                delay = StartCoroutine(WaitDelay(1f));
            }
            return;
        }

        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();

        mySequence.Append(content[3].DOFade(0, fadeDelay));
        CantHear.GetComponent<IntroContent>().FadeInContent(fadeDelay, fadeDelay);
        mySequence.AppendInterval(fadeDelay);
        CantHear.interactable = true;
        CantHear.blocksRaycasts = true;
        if (delay == null)
        {
            delay = StartCoroutine(WaitDelay(1f));
        }
    }


    /// <summary>
    /// Swaps content[6] for the NotReady panel and starts the lock, so LastCheck cannot follow for
    /// one second.
    /// </summary>
    public void NotReadyAtEnd()
    {
        if (mySequence != null && mySequence.active)
            mySequence.Complete();

        mySequence = DOTween.Sequence();
        mySequence.Append(content[6].DOFade(0, fadeDelay));
        NotReady.GetComponent<IntroContent>().FadeInContent(fadeDelay, fadeDelay);
        content[6].GetComponent<IntroContent>().DisableButtonsInContent();
        mySequence.AppendInterval(fadeDelay);

        if (hasChosenPast)
        {
            notReadyText.Term = introduction7BChoice.mTerm;
        }
        else
        {
            notReadyText.Term = introduction7AChoice.mTerm;
        }

        content[6].interactable = false;
        NotReady.interactable = true;
        content[6].blocksRaycasts = false;
        NotReady.blocksRaycasts = true;

        if (delay == null)
        {
            delay = StartCoroutine(WaitDelay(1f));
        }
    }

    /// <summary>
    /// Loads the ChapterLoader scene, tells ChapterLoadHelper which level it should load next, and
    /// holds activation back. With allowSceneActivation false, Unity stops progress at 0.9, so the
    /// loop polls each frame until progress passes 0.89 and then sets readyToLoad. If LoadAfterFade
    /// has already finished, readyToProgress is set and activation happens here.
    /// </summary>
    IEnumerator LoadLevelAsync(string name)
    {
        levelLoading = SceneManager.LoadSceneAsync("ChapterLoader");
        ChapterLoadHelper.instance.levelToLoad = name;
        levelLoading.allowSceneActivation = false;

        FindObjectOfType<SettingBaseMenu>().FadeOutSettingBtn();

        while (levelLoading.progress < 0.89f)
        {
            yield return null;
        }
        readyToLoad = true;

        if (readyToProgress)
        {
            levelLoading.allowSceneActivation = true;
        }
    }
}
