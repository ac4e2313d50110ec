/*
 * Plays a closing sequence of localized lines with voice-over after an interactable completes.
 * Each completion arms one click-release handler, PlayText. Each release then advances a counter
 * that picks the next line shown through UISpaceText. Changing the camera view stops this object's
 * AudioSource.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;

public class CorruptedSoulEndPuzzle : PuzzleBase
{
    [SerializeField] TMP_Text text;


    [SerializeField] LocalizedString placeCubeString;
    [SerializeField] LocalizedString findMeString;
    [SerializeField] LocalizedString dotdotdotString;
    string string1 = "Place the cube in the device...";
    string string2 = "and find me in the future.";
    string string3 = "...";
    int count;
    Coroutine textRoutine;

    [SerializeField] SimpleAudioEvent PretaGeneral;
    [SerializeField] AudioClip voiceOver1, voiceOver2;
    protected override void Start()
    {
        base.Start();
        // Plays the general sound on the first interactable's own AudioSource, which is separate
        // from the voice-over source on this object.
        PretaGeneral.Play(interactables[0].GetComponent<AudioSource>());
    }
    void StopVoiceOver(Camera2DView view)
    {
        CameraManager2D.instance.onViewChanged -= StopVoiceOver;
        GetComponent<AudioSource>().Stop();
    }
    void PlayText(Vector2 screenPoint, float duration, float distance)
    {
        // Unsubscribes right away, so each completion handles exactly one click release.
        InputProcessor.instance.onClickRelease -= PlayText;
        // A release only advances to the next line when no text is showing; otherwise it replaces
        // the visible text without advancing.
        if (UISpaceText.instance.textShowing == null)
        {
            count++;
            // Arms a one-shot stop of the voice-over on the next camera view change.
            CameraManager2D.instance.onViewChanged += StopVoiceOver;
            if (count == 1)
            {
                GetComponent<AudioSource>().PlayOneShot(voiceOver1);
                UISpaceText.instance.ShowText(placeCubeString.ToString());
            }

            if (count == 2)
            {
                GetComponent<AudioSource>().PlayOneShot(voiceOver2);
                UISpaceText.instance.ShowText(findMeString.ToString());
            }

            // Counts above 3 show nothing new.
            if (count == 3)
            {
                UISpaceText.instance.ShowText(dotdotdotString.ToString());
            }
        }
        else
        {
            UISpaceText.instance.ShowText("");
        }
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        InputProcessor.instance.onClickRelease += PlayText;
    }
    IEnumerator ShowText(string textString)
    {
        int currentCount = 0;
        // Reveals one more character every 0.05s. For example, a five-character string takes
        // 0.25s.
        while (currentCount < textString.Length)
        {
            currentCount++;
            text.text = textString.Substring(0, currentCount);
            yield return new WaitForSeconds(0.05f);
        }
        text.text = textString;
        textRoutine = null;
    }
}
