/*
 * Shows dialogue assets one line at a time in a box that slides onto the screen. ShowMessage
 * slides the holder in, and RevealMessage then sizes the text box to the line, widens it along the
 * curve and types the line out. ProceedLine advances the index. After the last line it clears the
 * dialogue and schedules ProceedMessage five seconds later, which slides the box away. Input
 * through ProceedMessage can finish a line at once or start the next one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DialogueManager : MonoBehaviour
{
    public static DialogueManager instance;

    [SerializeField]
    private Image expressionImage;
    [SerializeField]
    private Image textAvailabeImage;
    [SerializeField]
    private Text messageText;
    [SerializeField]
    private RectTransform holderTransform;
    [SerializeField]
    private float lettersPerSecond;
    [SerializeField]
    private float waitAfterReveal;
    [SerializeField]
    private AnimationCurve textBoxAnimation;

    public bool TestDialogue;
    public DialogueObject testObject;
    private DialogueObject currentDialogue;
    private int lineIndex;

    [SerializeField]
    private float timeToExpand = 0.6f;

    public bool isRevealing;
    [SerializeField]

    private float timeToShowDialogue = 0.6f;

    /// <summary>
    /// True while the holder is off screen; the end of ShowDialogueHolder clears it and the end of
    /// HideDialogueHolder sets it.
    /// </summary>
    private bool hasBeenhidden = true;

    private Coroutine revealing;
    private Coroutine hidingDialogue;
    /// <summary>
    /// Pending five-second auto hide after a dialogue ends; ShowMessage cancels it so that a new
    /// dialogue keeps the box up.
    /// </summary>
    private Coroutine delayedProceed;

    private Vector2 initialSizeMessageParent;
    private Vector2 targetTextSize;

    private RectTransform messageParentTransform;
    private RectTransform messageTransform;

    /// <summary>
    /// Horizontal room the box needs beyond its text; it is the collapsed width and is added to the
    /// preferred text width.
    /// </summary>
    private float textXBoundary;

    public DialogueObject GetCurrentDialogue() { return currentDialogue; }
    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        holderTransform.anchoredPosition = new Vector3(400, -150);

        messageParentTransform = messageText.transform.parent.GetComponent<RectTransform>();
        messageTransform = messageText.GetComponent<RectTransform>();

        initialSizeMessageParent = messageParentTransform.sizeDelta;

        // Parent width minus the text rect's width, plus 1 percent: a 500 wide parent around a 440
        // wide text gives 60 × 1.01 = 60.6.
        textXBoundary = (initialSizeMessageParent.x - messageTransform.rect.xMax + messageTransform.rect.xMin) * 1.01f;
    }

    public void ShowMessage(DialogueObject message)
    {
        // A dialogue already running wins; the new one is dropped, not queued.
        if (currentDialogue)
            return;

        if (delayedProceed != null)
        {
            StopCoroutine(delayedProceed);
            delayedProceed = null;
        }

        currentDialogue = message;
        if (!hasBeenhidden)
        {
            currentDialogue = message;
            textAvailabeImage.gameObject.SetActive(true);
            lineIndex = 0;
            return;
        }
        messageText.text = "";
        lineIndex = 0;

        holderTransform.gameObject.SetActive(true);
        expressionImage.sprite = currentDialogue.Message[lineIndex].Expression;
        StartCoroutine(ShowDialogueHolder());
    }

    IEnumerator ShowDialogueHolder()
    {
        float timer = 0;
        Vector3 startPosition = new Vector3(400, -150);

        messageText.transform.parent.gameObject.SetActive(false);
        textAvailabeImage.gameObject.SetActive(true);

        while ((timer / timeToShowDialogue) < 1)
        {
            holderTransform.anchoredPosition = Vector2.LerpUnclamped(startPosition, new Vector2(400, -340), textBoxAnimation.Evaluate((timer / timeToShowDialogue)));

            timer += Time.deltaTime;
            yield return null;
        }
        hasBeenhidden = false;
        revealing = StartCoroutine(RevealMessage());
    }

    IEnumerator HideDialogueHolder()
    {
        float timer = 0;
        Vector3 startPosition = holderTransform.anchoredPosition;

        while ((timer / timeToShowDialogue) < 1)
        {
            holderTransform.anchoredPosition = Vector2.LerpUnclamped(startPosition, new Vector2(400, -150), textBoxAnimation.Evaluate((timer / timeToShowDialogue)));

            timer += Time.deltaTime;
            yield return null;
        }

        holderTransform.gameObject.SetActive(false);
        hidingDialogue = null;
        hasBeenhidden = true;

        // A dialogue started during the slide out brings the holder straight back in.
        if (currentDialogue)
            StartCoroutine(ShowDialogueHolder());
    }

    IEnumerator RevealMessage()
    {
        isRevealing = true;

        if (lineIndex == currentDialogue.Message.Count - 1)
        {
            textAvailabeImage.gameObject.SetActive(false);
        }


        messageText.transform.parent.gameObject.SetActive(true);
        messageText.transform.parent.GetComponent<RectTransform>().sizeDelta = initialSizeMessageParent;
        messageText.text = currentDialogue.Message[lineIndex].Line;
        messageText.resizeTextMaxSize = 32;

        // The full line is laid out once with scale factor 1 to find its best-fit font size. That
        // size becomes the cap, so the text keeps it while it is typed in from empty.
        messageText.cachedTextGenerator.Invalidate();
        Vector2 tempSize = messageText.GetComponent<RectTransform>().rect.size;
        TextGenerationSettings settings = messageText.GetGenerationSettings(tempSize);
        settings.scaleFactor = 1.0f;

        if (!messageText.cachedTextGenerator.Populate(currentDialogue.Message[lineIndex].Line, settings))
        {
            Debug.LogError("Failed to generate fit size");
            targetTextSize = new Vector2(300, 80);
        }
        else
        {
            messageText.resizeTextMaxSize = messageText.cachedTextGenerator.fontSizeUsedForBestFit;
            // Width is the preferred text width plus the margin, capped at the original parent
            // width; e.g. 200 + 60.6 = 260.6. Height is unchanged.
            targetTextSize = new Vector2(Mathf.Min(LayoutUtility.GetPreferredWidth(messageTransform)+ textXBoundary, initialSizeMessageParent.x), initialSizeMessageParent.y);
        }       
        
        messageText.text = "";

        messageParentTransform.sizeDelta = new Vector2(textXBoundary, initialSizeMessageParent.y);

        Vector2 startSize = new Vector2(textXBoundary, initialSizeMessageParent.y);
        float timer = 0;

        while ((timer/timeToExpand) < 1)
        {
            messageParentTransform.sizeDelta =  Vector2.LerpUnclamped(startSize, targetTextSize, textBoxAnimation.Evaluate((timer / timeToExpand)));

            timer += Time.deltaTime;
            yield return null;
        }

        messageParentTransform.sizeDelta = targetTextSize;
        timer = 0;

        string currentExpression = "";

        expressionImage.sprite = currentDialogue.Message[lineIndex].Expression;

        //reveal text
        while (currentExpression.Length < currentDialogue.Message[lineIndex].Line.Length)
        {
            // At most one letter is added per frame and leftover time carries over. At 20 letters
            // per second (0.05 s each), a 0.12 s frame adds one letter and leaves 0.07 s for the
            // next frame.
            if (timer > 1f / lettersPerSecond)
            {
                timer -= 1f / lettersPerSecond;
                currentExpression += currentDialogue.Message[lineIndex].Line.Substring(currentExpression.Length, 1);
                messageText.text = currentExpression;
            }
            timer += Time.deltaTime;
            yield return null;
        }

        yield return new WaitForSeconds(waitAfterReveal);
        ProceedLine();
    }

    void ProceedLine()
    {
        lineIndex++;

        // Past the last line the dialogue is cleared at once, so ShowMessage accepts a new one.
        // The box hides after five seconds unless input hides it first.
        if (lineIndex == currentDialogue.Message.Count)
        {
            currentDialogue = null;

            //hide menu
            delayedProceed = StartCoroutine(ProceedAfterDelay(5f));
            Debug.Log("Message done");
        }
        else
        {
            Debug.Log("LineCompleted");
        }
        isRevealing = false;
    }

    public void ProceedMessage()
    {
        if (!currentDialogue)
        {
            // With no dialogue left, input hides the box right away; the check keeps a second hide
            // from starting.
            if (hidingDialogue == null && !hasBeenhidden)
                hidingDialogue = StartCoroutine(HideDialogueHolder());
            return;
        }

        // Input while a line is typing stops the reveal, shows the whole line at its final box
        // size and advances the index.
        if (isRevealing) //force lineShow
        {
            StopCoroutine(revealing);
            messageText.text = currentDialogue.Message[lineIndex].Line;
            messageParentTransform.sizeDelta = targetTextSize;

            ProceedLine();
        }
        else if (!hasBeenhidden && hidingDialogue == null)
        {
            revealing = StartCoroutine(RevealMessage());
        }
    }

    IEnumerator ProceedAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);

        delayedProceed = null;
        ProceedMessage();
    }

}
