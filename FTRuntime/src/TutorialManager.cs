/*
 * Shows one tutorial hint at a time, typing its localized text letter by letter over a background
 * that fades in first. Hints register through AddTutorialObject, which appends to three
 * index-aligned lists, and are later shown or dismissed by identifier. Dismissed identifiers are
 * kept here and passed to SettingsHolder so they are not shown again. Focus changes swap the
 * running text between the hint and a focus message. On a 3D camera, the hint canvas also fades
 * with base-node selection.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;

/*
 * Functionality: Allows for the display of hints created by the Tutorial Objects
 */

public class TutorialManager : MonoBehaviour
{
    public static TutorialManager instance;

    // Hint is the text displayed on the screen when the tutorial manager is active:
    [SerializeField] TMP_Text screenText;
    [SerializeField] Image textBackground;

    // focusText is the text shown when out of focus:
    [SerializeField] LocalizedString focusText;
    [SerializeField] LocalizedString focusTextPC;

    [SerializeField] Image backgroundImage;
    [SerializeField] TMP_Text tutorialText;
    Coroutine typing;
    bool textActive;
    /// <summary>
    /// True only once the text background has fully faded in. ShowTextSlowly waits on it, and
    /// FadeTutorial resets it.
    /// </summary>
    bool backgroundActive;
    LocalizedString currentText;
    public bool disableTrail = false;

    // Adding the tutorial object keeps track of all of the Tutorial Objects:
    [SerializeField] List<KeyValuePair<TutorialObject, LocalizedString>> tutorialObjects = new List<KeyValuePair<TutorialObject, LocalizedString>>();

    // Needed to track the identifier while active or inactive:
    [SerializeField] List<KeyValuePair<string, KeyValuePair<TutorialObject, LocalizedString>>> tutorialObjectIdentifiers = new List<KeyValuePair<string, KeyValuePair<TutorialObject, LocalizedString>>>();

    // Decides how fast a tutorial will play out:
    [SerializeField] float lettersPerSecond = 10f;

    [SerializeField] bool debug;

    /// <summary>
    /// Identifiers the player has dismissed. ActivateHint ignores any identifier listed here.
    /// </summary>
    List<string> deactivatedIdentifiers = new List<string>();
    /// <summary>
    /// Holds each hint's running ShowHint coroutine at the same index as tutorialObjectIdentifiers,
    /// so DeactivateHint can stop it.
    /// </summary>
    List<Coroutine> activatedRoutines = new List<Coroutine>();
    bool inFocus = true;
    bool turnedOff = false;
    bool tutorialZoomedOut = true;
    public bool activated = true;

    public void Activate()
    {
        activated = true;
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (SystemInfo.deviceType == DeviceType.Desktop && focusTextPC != null)
        {
            focusText = focusTextPC;
        }

        textBackground.canvasRenderer.SetAlpha(0f);

        if (CameraManager.instance is CameraManager3D)
        {
            CameraManager.instance.baseNode.onNodeSelected += BaseNodeSelected;
        }
    }

    [SerializeField] CanvasGroup TutorialCanvas;
    private void BaseNodeSelected(bool selected, CameraNode baseNode)
    {
        tutorialZoomedOut = selected;

        // Any running canvas fade is killed first, so the fade in and the fade out below never run
        // against each other.
        TutorialCanvas.DOKill();

        if (tutorialZoomedOut)
        {
            // The fade in waits one second, then takes 0.3 s, and only then turns the trail back
            // on.
            TutorialCanvas.DOFade(1f, .3f).SetEase(Ease.InCirc).SetDelay(1f)
                 .OnComplete(() => TurnOnTrail());
            backgroundImage.DOFade(1, .3f);
            tutorialText.DOFade(1, .3f);
        }
        else
        {
            backgroundImage.DOFade(0, .3f);
            tutorialText.DOFade(0, .3f);
            TutorialCanvas.DOFade(0f, 0.3f).SetEase(Ease.InCirc);
            TutorialCanvas.GetComponent<Animator>().enabled = false;
            disableTrail = true;
        }
    }

    private void TurnOnTrail()
    {
        disableTrail = false;
    }

    public void ActivateHint(string identifier, float delay)
    {
        // Dismissed hints stay dismissed. An unknown identifier starts no routine below.
        if (deactivatedIdentifiers.Contains(identifier))
        {
            return;
        }

        if (turnedOff)
        {
            return;
        }

        TutorialCanvas.gameObject.SetActive(true);

        // If the Identifier exists yet within the IdentifierObjects, find it and run it
        int index = tutorialObjectIdentifiers.FindIndex(pair => pair.Key == identifier);
        if (index != -1)
        {
            activatedRoutines[index] = StartCoroutine(ShowHint(index, delay));
        }
    }

    public void DeactivateHint(string identifier)
    {
        int index = tutorialObjectIdentifiers.FindIndex(pair => pair.Key == identifier);

        if (index != -1 && index <= activatedRoutines.Count - 1 && activatedRoutines[index] != null)
        {
            TutorialCanvas.gameObject.SetActive(false);
            StopCoroutine(activatedRoutines[index]);
            tutorialObjects[index].Key.Deactivate();

            textActive = screenText.text != "";

            if (textActive)
            {
                StartCoroutine(FadeTutorial());
            }

            // SettingsHolder receives the identifier and this list keeps it too. RemoveIdentifier
            // undoes both.
            if (SettingsHolder.instance != null)
            {
                SettingsHolder.instance.AddTutorialIdentifer(identifier);
            }

            deactivatedIdentifiers.Add(identifier);
        }
    }

    IEnumerator ShowHint(int index, float delay)
    {
        // A hint waits until Activate has been called, then waits its own delay before its object
        // is activated.
        while (!activated)
            yield return null;

        yield return new WaitForSeconds(delay);
        tutorialObjects[index].Key.Activate();

        textActive = screenText.text != "";

        // While out of focus, a hint whose own text is empty or a single space is skipped entirely
        // instead of showing the focus message.
        if (!inFocus)
        {
            if (tutorialObjects[index].Value == "" || tutorialObjects[index].Value == " ")
            {
                yield break; // No focus text added - don't run this method
            }
        }

        if (typing != null)
        {
            StopCoroutine(typing);
        }

        if (inFocus)
        { 
            typing = StartCoroutine(ShowTextSlowly(tutorialObjects[index].Value));
        }
        else
        {
            typing = StartCoroutine(ShowTextSlowly(focusText));
        }

        // When zoomed in, the hint still types out, but the canvas stays fully transparent and the
        // trail stays off until the camera zooms out.
        if (tutorialZoomedOut)
        {
            TutorialCanvas.DOFade(1f, .5f);
            disableTrail = false;
        }
        else
        {
            disableTrail = true;
            TutorialCanvas.alpha = 0;
        }
    }

    public void AddTutorialObject(string identifier, LocalizedString text, TutorialObject tutorialObject)
    {
        // The same pair goes into both lists and a null slot into activatedRoutines, which keeps
        // all three lists at the same index.
        KeyValuePair<TutorialObject, LocalizedString> pair = new KeyValuePair<TutorialObject, LocalizedString>(tutorialObject, text);
        tutorialObjectIdentifiers.Add(new KeyValuePair<string, KeyValuePair<TutorialObject, LocalizedString>>(identifier, pair));

        tutorialObjects.Add(pair);
        activatedRoutines.Add(null);
    }

    public void RemoveIdentifier(string identifier)
    {
        if (SettingsHolder.instance != null)
        {
            SettingsHolder.instance.RemoveTutorialIdentifer(identifier);
        }

        if (deactivatedIdentifiers.Contains(identifier))
        {
            deactivatedIdentifiers.Remove(identifier);
        }
    }

    IEnumerator FadeTutorial()
    {
        // The text fades over 0.2 s, then the background over another 0.2 s. Clearing both flags
        // afterwards makes the next reveal fade the background in again.
        screenText.CrossFadeAlpha(0, 0.2f, true);
        yield return new WaitForSeconds(0.2f);
        textBackground.CrossFadeAlpha(0, 0.2f, true);
        yield return new WaitForSeconds(0.2f);
        textActive = false;
        backgroundActive = false;
    }

    IEnumerator FadeInBackground()
    {
        textBackground.CrossFadeAlpha(1, 0.2f, true);
        yield return new WaitForSeconds(0.2f);
        backgroundActive = true;
    }

    public void InFocus(LocalizedString text)
    {
        if (turnedOff)
        {
            return;
        }

        // Only a change from out of focus does anything. An empty text just flips the flag and
        // leaves the focus message on screen.
        if (!inFocus)
        {
            inFocus = true;
            currentText = text;
            if (currentText != "")
            {
                // This ends every routine on this component, including pending ShowHint delays and
                // fades, before the new text is typed.
                StopAllCoroutines();
                typing = StartCoroutine(ShowTextSlowly(currentText));
            }
        }
    }

    public void OutOfFocus()
    {
        if (turnedOff)
        {
            return;
        }

        if (inFocus)
        {
            inFocus = false;
            StopAllCoroutines();
            typing = StartCoroutine(ShowTextSlowly(focusText));
        }
    }

    bool isRevealing;
    IEnumerator ShowTextSlowly(LocalizedString localisedText)
    {
        isRevealing = true;

        if (!backgroundActive)
        {
            StartCoroutine(FadeInBackground());
        }

        while (!backgroundActive)
        {
            yield return null;
        }

        screenText.canvasRenderer.SetAlpha(1f);
        screenText.GetComponent<Localize>().Term = localisedText.mTerm;
        // Forcing the mesh update refreshes textInfo.characterCount for the new term before the
        // loop reads it.
        screenText.ForceMeshUpdate(false, false);
        screenText.enableAutoSizing = false;

        int visibleCount = 0;
        screenText.maxVisibleCharacters = 0;

        // The timer collects frame time and reveals one more character each time it passes
        // 1/lettersPerSecond, keeping the remainder. At 10 letters per second, a 30-character line
        // takes about 3 s. At most one character appears per frame, so low frame rates slow the
        // reveal.
        float timer = 0f;
        while (visibleCount < screenText.textInfo.characterCount)
        {
            if (timer > 1f / lettersPerSecond)
            {
                timer -= 1f / lettersPerSecond;
                screenText.maxVisibleCharacters = ++visibleCount;
            }
            timer += Time.deltaTime;
            yield return null;
        }
        screenText.maxVisibleCharacters = screenText.textInfo.characterCount;

        isRevealing = false;
    }

    public void SetDeactivatedIdentifiers(List<string> indentifiers)
    {
        if (indentifiers != null)
        {
            // The given list is used directly rather than copied, and null keeps the current list.
            deactivatedIdentifiers = indentifiers;
        }        
    }

    public void LocalizeUpdate()
    {
        // During a reveal, the loop itself ends by showing every character, so nothing more is
        // needed here.
        if (isRevealing == false)
        {
            StartCoroutine(DelayUpdate());
        }
    }

    IEnumerator DelayUpdate()
    {
        // The code waits one frame before reading characterCount, so the relocalized text has a
        // frame to be laid out, and then shows all of it.
        yield return null;

        screenText.maxVisibleCharacters = screenText.textInfo.characterCount;
    }
}
