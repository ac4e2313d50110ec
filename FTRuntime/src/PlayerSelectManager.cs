/*
 * Runs a scripted, click-through introduction. Each step types a localised line letter by letter,
 * may move the camera, and rewires the continue, yes and no buttons to the next step, with a bee
 * or butterfly choice near the end. All handlers share one gate, canContinue, which TypeText
 * closes when it starts and reopens only once the text is shown and its buttons are up. Start
 * types string 0, and PlayerSelected begins a background load of build index 2 with activation
 * held back. EndSequence starts Turnoff, which finally lets that scene activate.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Depends on FadeImage, CameraManager, CameraManager3D, GameTokenManager and InteractionManager
/// being present, each reached through its static instance field with no null check.
/// </summary>
public class PlayerSelectManager : MonoBehaviour
{

    
    /// <summary>
    /// Read only by TypeText when it is given empty text; this class never changes it, so that path
    /// always types localisedStrings[0].
    /// </summary>
    private int currentObjectIndex = 0;
    [SerializeField]
    private SpriteRenderer roseReveal;
    [SerializeField]
    private SpriteRenderer bee;
    [SerializeField]
    private SpriteRenderer butterfly;
    [SerializeField]
    private TMP_Text infoText;
    
    
    private bool completed;

    private float timeSinceChange = 0f;
    
    /// <summary>
    /// Click gate checked by every step handler except EndSequence, so input during a fade or
    /// typing does nothing.
    /// </summary>
    private bool canContinue = false;


    /// <summary>
    /// Steps index it directly from 0 to 14, so it needs at least 15 entries or the step reaching
    /// past the end throws ArgumentOutOfRangeException.
    /// </summary>
    [SerializeField]
    private List<LocalizedString> localisedStrings = new List<LocalizedString>();

    /// <summary>
    /// Indices 1 through 5 are used, so at least six entries are required even though entry 0 is
    /// never read.
    /// </summary>
    [SerializeField] private List<CameraNode> cameraPositions = new List<CameraNode>();


    [SerializeField] private Image playerSelectImage;
    [SerializeField] private List<TMP_Text> playerTexts = new List<TMP_Text>();
    [SerializeField] private Button playerSelectButton;

    [SerializeField] private Button yesButton;
    [SerializeField] private Button noButton;
    
    [SerializeField] private Button beeButton;
    [SerializeField] private Button butterflyButton;

    [SerializeField] private List<GameObject> thingsToDisable;
    
    [SerializeField] private CameraNode ComputerNode;

    /// <summary>
    /// Where set, it equals the localisedStrings index that step types; ItemSelect types index 9
    /// without setting it.
    /// </summary>
    private int currentProgress = 0;

    
    [SerializeField] private bool playerSelectActive;


    /// <summary>
    /// Set by LoadLevelAsync; Turnoff dereferences it, so the load must already have been started,
    /// which SwitchFromPlayerSelectView does long before EndSequence.
    /// </summary>
    private AsyncOperation levelLoading;

    private bool readyToLoad = false;

    private bool readyToProgress = false;

    /// <summary>
    /// 1/25 gives one character per 0.04 s; at 60 frames per second (about 0.0167 s a frame) that
    /// is roughly every third frame, never more than one per frame.
    /// </summary>
    private float lettersPerSecond = 25f;


    [SerializeField]
    private TMP_Text startText;
    
    [SerializeField]
    private Button continueButton;

    /// <summary>
    /// Crumble frames ordered from intact to fully crumbled; a full pass lasts about one second
    /// whatever the count, since each frame holds for 1/Count seconds.
    /// </summary>
    [SerializeField]
    private List<Sprite> butterflySprites = new List<Sprite>();
    [SerializeField]
    private List<Sprite> beeSprites = new List<Sprite>();

    [SerializeField]
    private SpriteRenderer rose;

    /// <summary>
    /// Unity runs an IEnumerator Start as a coroutine. Typing string 0 with overrideNo shows no
    /// button, so canContinue turning true is the only thing that lets PlayerSelected go on.
    /// </summary>
    IEnumerator Start()
    {
        yield return new WaitForSeconds(.5f);
        FadeImage.instance.GetComponent<Image>().CrossFadeAlpha(0, 1, true);
        timeSinceChange = Time.timeSinceLevelLoad;
        canContinue = false;
        StartCoroutine(TypeText(infoText, "", false, true));

    }


    /// <summary>
    /// After 2 s it starts the cover fade, and 1 s later lets the preloaded scene activate;
    /// levelLoading must be non-null by then.
    /// </summary>
    IEnumerator Turnoff()
    {
        yield return new WaitForSeconds(2f);
        FadeImage.instance.Fade(2f,1,true);
        yield return new WaitForSeconds(1f);
        levelLoading.allowSceneActivation = true;
        Debug.Log("Loading");
    }
    
    /// <summary>
    /// Linear ramp from 10 toward 0 over 5 s: at timer 2.5 the intensity is 5. The yield comes
    /// before timer advances, so the first frame sets exactly 10.
    /// </summary>
    IEnumerator TurnOffLight(Light spotLight)
    {
        var timer = 0f;
        while (timer < 5f)
        {
            spotLight.intensity = 10 - (timer*2);
            yield return null;
            timer += Time.deltaTime;
        }
    }

    /// <summary>
    /// Fades a sprite from 0 toward floater over timer2 seconds with its colour forced to white;
    /// with floater 1 and timer2 2, alpha is 0.5 after one second. Nothing is set after the loop,
    /// so the final alpha is the last frame's value, just under floater.
    /// </summary>
    IEnumerator FadeAlpha(SpriteRenderer sprite, float floater= 1, float timer2 = 1)
    {
        var timer = 0f;
        while (timer < 1*timer2)
        {

            sprite.color = new Color(1f, 1f, 1f, timer * floater / timer2);
            timer += Time.deltaTime;
            yield return null;
        }
    }
    
    /// <summary>
    /// Alpha goes from 1 toward 0 over one second, also without an exact final assignment.
    /// </summary>
    IEnumerator FadeAlphaReverseSprite(SpriteRenderer sprite)
    {
        var timer = 0f;
        while (timer < 1)
        {
            sprite.color = new Color(1f, 1f, 1f, 1-timer);
            timer += Time.deltaTime;
            yield return null;
        }
    }
    
    /// <summary>
    /// 0.2 s fade-out to white; unlike the sprite fades it sets exactly alpha 0 after the loop, so
    /// a long last frame cannot leave it faintly visible.
    /// </summary>
    IEnumerator ReverseFadeAlpha(TMP_Text text)
    {
        var timer = 0f;
        while (timer < 0.2f)
        {
            text.color = new Color(1f, 1f, 1f, 1-(timer/0.2f));
            timer += Time.deltaTime;
            yield return null;
        }

        text.color = new Color(1f, 1f, 1f, 0);
    }
    
    /// <summary>
    /// 0.2 s fade-in counterpart, ending at exactly alpha 1.
    /// </summary>
    IEnumerator FadeAlpha(TMP_Text text)
    {
        var timer = 0f;
        while (timer < 0.2f)
        {
            text.color = new Color(1f, 1f, 1f, (timer/0.2f));
            timer += Time.deltaTime;
            yield return null;
        }

        text.color = new Color(1f, 1f, 1f, 1f);
    }

    /// <summary>
    /// Step handlers start this and carry on at once, so their code after the call runs before any
    /// typing. It ends by showing nothing (overrideNo), yes and no (yesNo) or continue, and only
    /// then reopens canContinue.
    /// </summary>
    IEnumerator TypeText(TMP_Text screenText, string text = "", bool yesNo = false, bool overrideNo = false)
    {
        // StartCoroutine runs this body up to its first yield right away, so the gate is already
        // closed when the caller's StartCoroutine returns.
        canContinue = false;
        
        if (text == "")
        {
            // LocalizedString converts implicitly to its translated text here.
            text = localisedStrings[currentObjectIndex];
        }

        
        // Always fades infoText rather than screenText; every call in this class passes infoText,
        // so the two coincide.
        yield return StartCoroutine(ReverseFadeAlpha(infoText));

        // Entries may hold a literal backslash followed by n; that two-character sequence becomes
        // a real line break.
        screenText.text = text.Replace("\\n", "\n");
        // Rebuilds now so textInfo.characterCount describes the new text, not what was shown last
        // frame.
        screenText.ForceMeshUpdate();
        var fontSize = screenText.fontSize;
        var characterCount = screenText.textInfo.characterCount;
        
        var visibleCount = 0;

        var currentExpression = "";
        var timer = 0f;


        // Walked alongside the reveal: currentExpression.Length always equals visibleCount, so it
        // indexes the next character.
        var parseText = text.Replace("\\n", "\n");
        
        // Hides every character before the fade-in so the whole text never flashes on screen.
        screenText.maxVisibleCharacters = 0;
        yield return new WaitForSeconds(.5f);
        
        yield return StartCoroutine(FadeAlpha(infoText));
        
        while (visibleCount < characterCount)
        {
            // Fires at most once per frame; surplus time stays in timer instead of being
            // discarded.
            if (timer > 1/lettersPerSecond)
            {
                timer -= 1 / lettersPerSecond;
                if (!parseText.Substring(currentExpression.Length, 1).Contains("%") &&
                    !parseText.Substring(currentExpression.Length, 1).Contains("@"))
                {
                    visibleCount += 1;
                    currentExpression += parseText.Substring(currentExpression.Length, 1);

                    screenText.maxVisibleCharacters = visibleCount;
                }
                else
                {
                    visibleCount += 1;
                    currentExpression += parseText.Substring(currentExpression.Length, 1);
                    screenText.maxVisibleCharacters = visibleCount;
                    // Adding back the interval just subtracted keeps timer over the threshold, so
                    // a '%' or '@' costs no reveal interval and the next character follows on the
                    // next frame.
                    timer += 1 / lettersPerSecond;
                }
            }


            timer += Time.deltaTime;
                
            yield return null;
        }

        screenText.maxVisibleCharacters = characterCount; // How many characters should TextMeshPro display?

        // Used where the next input is not one of this routine's buttons: the opening screen and
        // the item choice.
        if (overrideNo)
        {
            canContinue = true;
            yield break;
        }

        yield return new WaitForSeconds(.3f);
        
        
        // The yes label starts its fade 0.3 s before the no label, and canContinue opens only
        // after both, so a yes click in that gap is ignored.
        if (yesNo)
        {
            yesButton.gameObject.SetActive(true);
            // Alpha goes through the CanvasRenderer, which CrossFadeAlpha then animates to 1 over
            // 0.7 s in scaled time.
            yesButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            yesButton.GetComponentInChildren<TMP_Text>().CrossFadeAlpha(1f,.7f,false);
            yield return new WaitForSeconds(.3f);
            noButton.gameObject.SetActive(true);
            noButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            noButton.GetComponentInChildren<TMP_Text>().CrossFadeAlpha(1f,.7f,false);
            canContinue = true;

        }
        else
        {
            Debug.Log("3b");
            continueButton.gameObject.SetActive(true);
            continueButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            continueButton.GetComponentInChildren<TMP_Text>().CrossFadeAlpha(1f,.7f,false);
            canContinue = true;
        }
        
        
    }

    /// <summary>
    /// Leaves the opening screen, but only once the opening text has finished typing.
    /// </summary>
    public void PlayerSelected(bool futurePlayer)
    {
        if (canContinue)
        {
            StartCoroutine(SwitchFromPlayerSelectView());
        }
    }

    /// <summary>
    /// The screen is covered before the UI is hidden and the camera moved, and the level load
    /// begins here so it streams in while the rest of the sequence plays.
    /// </summary>
    IEnumerator SwitchFromPlayerSelectView()
    {
        playerSelectButton.gameObject.SetActive(false);
        FadeImage.instance.Fade(1,.5f, true);
        yield return new WaitForSeconds(.5f);
        // Build index 2 loads with activation held back; only Turnoff lets it activate.
        StartCoroutine(LoadLevelAsync(2));
        startText.gameObject.SetActive(false);
        playerSelectImage.gameObject.SetActive(false);
        foreach (var text in playerTexts)
        {
            text.gameObject.SetActive(false);
        }
        playerSelectButton.gameObject.SetActive(false);
        currentProgress = 1;
        infoText.text = "";
        CameraManager.instance.SetCameraNode(cameraPositions[1], false, false, false);
        yield return new WaitForSeconds(3f);
        FadeImage.instance.GetComponent<Image>().CrossFadeAlpha(0, .5f, true);
        yield return new WaitForSeconds(.5f);
        canContinue = false;

        StartCoroutine(TypeText(infoText, localisedStrings[1], false, false));
        Debug.Log("2");
        // The continue button appears only when this text finishes, so this listener cannot fire
        // earlier.
        continueButton.onClick.AddListener(delegate() { LoadRoseImage(Vector2.zero); });
    }

    /// <summary>
    /// Pattern shared by the steps below: stop and hide the continue label, replace the listeners
    /// so one click reaches exactly one handler, then type the next string. RemoveAllListeners
    /// clears only runtime listeners, not ones set in the inspector.
    /// </summary>
    private void LoadRoseImage(Vector2 position)
    {
        if (canContinue)
        {
            // TMP_Text is a UI Graphic whose CrossFadeAlpha runs as a coroutine on that component,
            // so this halts a fade still in progress before the alpha is forced to 0.
            continueButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            continueButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            continueButton.onClick.RemoveAllListeners();
            continueButton.onClick.AddListener(delegate() { ProgressTrust(Vector2.zero); });
            
            // Fades roseReveal in over one second while the text types.
            StartCoroutine(FadeAlpha(roseReveal));

            currentProgress = 2;
            StartCoroutine(TypeText(infoText, localisedStrings[2],false, false));
        }
    }
    
    /// <summary>
    /// Same shape as LoadRoseImage for string 3, again chaining continue to ProgressTrust.
    /// </summary>
    private void ProgressRose(Vector2 position)
    {
        if (canContinue)
        {
            continueButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            continueButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            continueButton.onClick.RemoveAllListeners();
            continueButton.onClick.AddListener(delegate() { ProgressTrust(Vector2.zero); });
            currentProgress = 3;
            StartCoroutine(TypeText(infoText, localisedStrings[3],false, false));
        }
    }
    
    /// <summary>
    /// Types string 4 with yes and no, moves to camera node 2, and sends both answers to
    /// ProgressTrust.
    /// </summary>
    private void ProgressHear(Vector2 position)
    {
        if (canContinue)
        {
            continueButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            continueButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            continueButton.onClick.RemoveAllListeners();
            
            
            currentProgress = 4;
            StartCoroutine(TypeText(infoText, localisedStrings[4],true, false));
            
            CameraManager.instance.SetCameraNode(cameraPositions[2], false, false, false);
            yesButton.onClick.RemoveAllListeners();
            noButton.onClick.RemoveAllListeners();
            
            yesButton.onClick.AddListener(delegate() { ProgressTrust(Vector2.zero); });
            noButton.onClick.AddListener(delegate() { ProgressTrust(Vector2.zero); });
        }

    }
    
    /// <summary>
    /// Hides the yes and no buttons, types string 5 and sends continue to ProgressTrust.
    /// </summary>
    private void ProgressMakeSureHear(Vector2 position)
    {
        if (canContinue)
        {
            continueButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            continueButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            continueButton.onClick.RemoveAllListeners();
            
            yesButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            noButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            yesButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            noButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            yesButton.gameObject.SetActive(false);
            noButton.gameObject.SetActive(false);
            
            continueButton.onClick.RemoveAllListeners();
            continueButton.onClick.AddListener(delegate() { ProgressTrust(Vector2.zero); });
            currentProgress = 5;
            StartCoroutine(TypeText(infoText, localisedStrings[5],false, false));
        }
      
    }
    /// <summary>
    /// Reached from the rose step, when yes and no have not been active yet. Without the true
    /// argument, GetComponentInChildren searches only active objects and would return null for an
    /// inactive button.
    /// </summary>
    private void ProgressTrust(Vector2 position)
    {
        if (canContinue)
        {
            continueButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            continueButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            
            yesButton.GetComponentInChildren<TMP_Text>(true).StopAllCoroutines();
            noButton.GetComponentInChildren<TMP_Text>(true).StopAllCoroutines();
            yesButton.GetComponentInChildren<TMP_Text>(true).canvasRenderer.SetAlpha(0.0f);
            noButton.GetComponentInChildren<TMP_Text>(true).canvasRenderer.SetAlpha(0.0f);
            
            continueButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            continueButton.onClick.RemoveAllListeners();
            
            
            CameraManager.instance.SetCameraNode(cameraPositions[3], false, false, false);
            currentProgress = 6;
            StartCoroutine(TypeText(infoText, localisedStrings[6],true, false));

            // Active before typing ends, but their labels sit at alpha 0 and canContinue is false,
            // so they stay invisible and inert until TypeText fades the labels in.
            yesButton.gameObject.SetActive(true);
            noButton.gameObject.SetActive(true);
        
        
            yesButton.onClick.RemoveAllListeners();
            noButton.onClick.RemoveAllListeners();
            
            
            // Yes and no lead to the same next step.
            yesButton.onClick.AddListener(delegate() { MakeSureTrust(); });
            noButton.onClick.AddListener(delegate() { MakeSureTrust(); });
        }
    }

    /// <summary>
    /// Called from yes or no, so those buttons are active and the plain GetComponentInChildren
    /// finds their labels.
    /// </summary>
    private void MakeSureTrust()
    {
        if (canContinue)
        {
            yesButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            noButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            yesButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            noButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            yesButton.gameObject.SetActive(false);
            noButton.gameObject.SetActive(false);
            
            currentProgress = 7;
            StartCoroutine(TypeText(infoText, localisedStrings[7],false, false));
            
            
            continueButton.onClick.RemoveAllListeners();
            continueButton.onClick.AddListener(delegate() { SelectItem(); });
        }
    }

    /// <summary>
    /// Item choice, reached from MakeSureTrust and again after a no following a choice. A forward
    /// crumble leaves its sprite null; playing the frames in reverse restores it, ending on frame
    /// 0.
    /// </summary>
    private void SelectItem()
    {
        if (canContinue)
        {
            if (butterfly.sprite == null)
            {
                StartCoroutine(CrumbleButterfly(true));
            }

            if (bee.sprite == null)
            {
                StartCoroutine(CrumbleBee(true));
            }
            
            
            // Stopping by string matches ItemSelect starting BlinkItems by string; Unity stops a
            // coroutine by name only when it was started that way.
            StopCoroutine("BlinkItems");
            // Resets both items to 0.5 alpha, the low point of the blink.
            bee.color = new Color(1,1,1,.5f);
            butterfly.color = new Color(1,1,1,.5f);
            continueButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            continueButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            continueButton.onClick.RemoveAllListeners();
            yesButton.GetComponentInChildren<TMP_Text>(true).StopAllCoroutines();
            noButton.GetComponentInChildren<TMP_Text>(true).StopAllCoroutines();
            yesButton.GetComponentInChildren<TMP_Text>(true).canvasRenderer.SetAlpha(0.0f);
            noButton.GetComponentInChildren<TMP_Text>(true).canvasRenderer.SetAlpha(0.0f);
            yesButton.gameObject.SetActive(false);
            noButton.gameObject.SetActive(false);
            currentProgress = 8;
            // overrideNo keeps all three dialog buttons hidden, so the bee and butterfly buttons
            // are the only way on, and they wait for canContinue.
            StartCoroutine(TypeText(infoText, localisedStrings[8],false, true));

            
            
            butterflyButton.gameObject.SetActive(true);
            beeButton.gameObject.SetActive(true);
        
        
        
        
        
            
            CameraManager.instance.SetCameraNode(cameraPositions[4], false, false, false);


        }
    }


    /// <summary>
    /// Index 0 crumbles the butterfly and shows string 9 with "butterfly" changed to "bee"; index 1
    /// crumbles the bee and shows string 9 unchanged. Any other index starts neither.
    /// </summary>
    public void ItemSelect(int itemIndex)
    {
        if (canContinue)
        {
            // Called at once, before the player confirms; a no followed by another pick calls it
            // again with the new index.
            GameTokenManager.instance.SetTokenID(itemIndex);
            yesButton.GetComponentInChildren<TMP_Text>(true).StopAllCoroutines();
            noButton.GetComponentInChildren<TMP_Text>(true).StopAllCoroutines();
            yesButton.GetComponentInChildren<TMP_Text>(true).canvasRenderer.SetAlpha(0.0f);
            noButton.GetComponentInChildren<TMP_Text>(true).canvasRenderer.SetAlpha(0.0f);
        
            continueButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            continueButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            continueButton.onClick.RemoveAllListeners();
        
        
            StartCoroutine("BlinkItems");

            if (itemIndex == 0)
            {
           
                StartCoroutine(CrumbleButterfly(false));
                // string.Replace is ordinal and case-sensitive, so only lowercase "butterfly"
                // changes; translated text without that word shows unchanged.
                StartCoroutine(TypeText(infoText, localisedStrings[9].ToString().Replace("butterfly","bee"),true, false));
            }
            else if (itemIndex == 1)
            {
                StartCoroutine(CrumbleBee(false));
                StartCoroutine(TypeText(infoText, localisedStrings[9].ToString(),true, false));
            
            }
        
        
            // As in ProgressTrust, these are active early but inert until typing completes.
            yesButton.gameObject.SetActive(true);
            noButton.gameObject.SetActive(true);
        
            beeButton.gameObject.SetActive(false);
            butterflyButton.gameObject.SetActive(false);
        
        
            yesButton.onClick.RemoveAllListeners();
            noButton.onClick.RemoveAllListeners();
            
            yesButton.onClick.AddListener(delegate() { ProgressReadyHelp(Vector2.zero); });
            // No returns to SelectItem, which restores the crumbled sprite and asks again.
            noButton.onClick.AddListener(delegate() { SelectItem();});
        }
    }

    /// <summary>
    /// Runs until stopped by name in SelectItem. PingPong(timer, 1) rises from 0 to 1 and back
    /// every two seconds, so alpha sweeps 0.5 to 1; at timer 0.5 or 1.5 it is 0.75.
    /// </summary>
    IEnumerator BlinkItems()
    {
        yield return new WaitForSeconds(1);
        var blinkAmount = 0.5f;
        var timer = 0f;
        while (true)
        {
            blinkAmount = 0.5f + Mathf.PingPong(timer,1) / 2;
            bee.color = new Color(1,1,1,blinkAmount);
            butterfly.color = new Color(1,1,1,blinkAmount);
            timer += Time.deltaTime;
            yield return null;
        }
        
    }

    /// <summary>
    /// Forward plays first to last frame, then clears the sprite so the item vanishes; reverse
    /// plays last to first and leaves frame 0. With an empty list, forward clears at once, reverse
    /// does nothing, and the division by Count is never reached.
    /// </summary>
    IEnumerator CrumbleButterfly(bool reverse = false)
    {
        if (reverse)
        {
            for (int i = 0; i < butterflySprites.Count; i++)
            {
                butterfly.sprite = butterflySprites[butterflySprites.Count-i-1];
                yield return new WaitForSeconds(1f/butterflySprites.Count);
            }
        } else
        {
            for (int i = 0; i < butterflySprites.Count; i++)
            {
                butterfly.sprite = butterflySprites[i];
                yield return new WaitForSeconds(1f/butterflySprites.Count);
            }

            butterfly.sprite = null;
        }
        
        
    }
    
    /// <summary>
    /// Same as CrumbleButterfly, driven by the bee frames.
    /// </summary>
    IEnumerator CrumbleBee(bool reverse = false)
    {
        if (reverse)
        {
            for (int i = 0; i < beeSprites.Count; i++)
            {
                bee.sprite = beeSprites[beeSprites.Count-i-1];
                yield return new WaitForSeconds(1f/beeSprites.Count);
            }
        } else
        {
            for (int i = 0; i < beeSprites.Count; i++)
            {
                bee.sprite = beeSprites[i];
                yield return new WaitForSeconds(1f/beeSprites.Count);
            }

            bee.sprite = null;
        }
    }

    /// <summary>
    /// Hides yes and no, types string 10 and sends continue to ProgressReadyHelp.
    /// </summary>
    private void ProgressDevice()
    {
        if (canContinue)
        {
            yesButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            noButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            yesButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            noButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
        
            continueButton.onClick.RemoveAllListeners();
            continueButton.onClick.AddListener(delegate() { ProgressReadyHelp(Vector2.zero); });
        
        
            yesButton.gameObject.SetActive(false);
            noButton.gameObject.SetActive(false);
        
            currentProgress = 10;
        
            StartCoroutine(TypeText(infoText, localisedStrings[10],false, false));
        }
    }

    /// <summary>
    /// Reached from yes after the choice, or from continue after WaitPersonMemory, when yes and no
    /// are inactive, which the true lookups allow for. Yes leads to StartScene; no leads to
    /// WaitPersonMemory and back here, so the question repeats until yes.
    /// </summary>
    private void ProgressReadyHelp(Vector2 position)
    {
        if (canContinue)
        {
            CameraManager.instance.SetCameraNode(cameraPositions[5], false, false, false);
            yesButton.GetComponentInChildren<TMP_Text>(true).StopAllCoroutines();
            noButton.GetComponentInChildren<TMP_Text>(true).StopAllCoroutines();
            yesButton.GetComponentInChildren<TMP_Text>(true).canvasRenderer.SetAlpha(0.0f);
            noButton.GetComponentInChildren<TMP_Text>(true).canvasRenderer.SetAlpha(0.0f);
            yesButton.gameObject.SetActive(false);
            noButton.gameObject.SetActive(false);
        
            continueButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            continueButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
        
        
            yesButton.onClick.RemoveAllListeners();
            noButton.onClick.RemoveAllListeners();
        
        
            yesButton.onClick.AddListener(delegate() { StartScene();});
            noButton.onClick.AddListener(delegate() { WaitPersonMemory(); });
        
            currentProgress = 11;
        
        
            StartCoroutine(TypeText(infoText, localisedStrings[11],true, false));
        }
    }
    
    /// <summary>
    /// Types string 12 with the same yes and no wiring as ProgressReadyHelp, without moving the
    /// camera.
    /// </summary>
    private void ProgressPlayerPastReady(Vector2 position)
    {
        if (canContinue)
        {
            continueButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            continueButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            continueButton.onClick.RemoveAllListeners();
            yesButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            noButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            yesButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            noButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            yesButton.gameObject.SetActive(false);
            noButton.gameObject.SetActive(false);
            currentProgress = 12;
            StartCoroutine(TypeText(infoText, localisedStrings[12],true, false));
        
            yesButton.onClick.RemoveAllListeners();
            noButton.onClick.RemoveAllListeners();
        
        
            yesButton.onClick.AddListener(delegate() { StartScene();});
            noButton.onClick.AddListener(delegate() { WaitPersonMemory(); });
        }
    }

    /// <summary>
    /// Detour for a no: types string 13 and sends continue back to ProgressReadyHelp.
    /// </summary>
    private void WaitPersonMemory()
    {
        if (canContinue)
        {
            yesButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            noButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            yesButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            noButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            yesButton.gameObject.SetActive(false);
            noButton.gameObject.SetActive(false);
            continueButton.onClick.RemoveAllListeners();
            continueButton.onClick.AddListener(delegate() { ProgressReadyHelp(Vector2.zero); });

            currentProgress = 13;
            StartCoroutine(TypeText(infoText, localisedStrings[13],false, false));
        }
    }

    /// <summary>
    /// Types string 14; continue then ends the sequence.
    /// </summary>
    private void StartScene()
    {
        if (canContinue)
        {
            continueButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            continueButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            yesButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            noButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
            yesButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            noButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
            yesButton.gameObject.SetActive(false);
            noButton.gameObject.SetActive(false);
        
            StartCoroutine(TypeText(infoText, localisedStrings[14],false, false));
            continueButton.onClick.RemoveAllListeners();
            continueButton.onClick.AddListener(delegate() { EndSequence(Vector2.zero); });
        
            currentProgress = 14;
        }
    }

    /// <summary>
    /// Has no canContinue check, but its continue button appears only after string 14 finishes
    /// typing. It fades the rose and text, hands control to the interaction and 3D camera managers,
    /// then starts Turnoff.
    /// </summary>
    private void EndSequence(Vector2 position)
    {
        StartCoroutine(FadeAlphaReverseSprite(rose));
        continueButton.GetComponentInChildren<TMP_Text>().StopAllCoroutines();
        continueButton.GetComponentInChildren<TMP_Text>().canvasRenderer.SetAlpha(0.0f);
        StartCoroutine(ReverseFadeAlpha(infoText));
        continueButton.onClick.RemoveAllListeners();
        
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, false);

        CameraManager3D.instance.CanZoomOut = true;
        
        CameraManager3D.instance.SetCameraNode(ComputerNode, false, false, false);
        StartCoroutine(Turnoff());
        completed = true;
        readyToProgress = true;
    }
    /// <summary>
    /// While allowSceneActivation is false, Unity holds the load near 90% and isDone stays false,
    /// so this loop waits until Turnoff allows activation; the lines after it run only from then
    /// on.
    /// </summary>
    IEnumerator LoadLevelAsync(int index)
    {
        levelLoading = SceneManager.LoadSceneAsync(index);
        levelLoading.allowSceneActivation = false;
        // Wait 'til we are done
        while (!levelLoading.isDone)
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
