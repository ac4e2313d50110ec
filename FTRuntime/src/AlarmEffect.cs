/*
 * Runs a blinking alarm: while the puzzle is below step 1, Start launches a looping fade of the
 * Image and the lamp glow, plays the alarm sound and darkens the vignette. StopBlink and
 * RestopAlarm end the loop, silence the AudioSource, hide the lamp, clear the vignette and record
 * step 1. RestartAlarm turns the blinking back on. Initialize restores a saved state by replaying
 * steps from puzzleStepMethods, which Start fills.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class AlarmEffect : PuzzleBase
{
    Image alarm;
    bool alarmOn = true;
    bool alarmShouldStart = true;
    [SerializeField] SpriteRenderer lamp;
    [SerializeField] SpriteRenderer lampRadiance;
    [SerializeField] SimpleAudioEvent alarmSound;
    public override void Initialize()
    {
        base.Initialize();
        // Replays each completed step in order; at CurrentPuzzleStep 1 this runs LoadStep1, which
        // leaves the same state StopBlink does and clears alarmShouldStart so Start skips the
        // blink.
        for (int i = 0; i < CurrentPuzzleStep; i++)
        {
            puzzleStepMethods[i].Invoke();
        }
    }
    void LoadStep1()
    {
        lamp.enabled = false;
        alarmOn = false;
        MoodEnhancer2D.instance.DisableVignette();
        alarmShouldStart = false;
        GetComponent<AudioSource>().Stop();
    }
    protected override void Start()
    {
        puzzleStepMethods = new List<Action>();
        puzzleStepMethods.Add(LoadStep1);


        alarm = GetComponent<Image>();
        // Both conditions must hold, so a restored step 1 or a prior LoadStep1 keeps the alarm
        // silent.
        if (CurrentPuzzleStep < 1 && alarmShouldStart)
        {
            StartCoroutine(BlinkEffect());
            MoodEnhancer2D.instance.LerpVignette(new Color(0, 0, 0, 0.3f));
        }
    }
    IEnumerator BlinkEffect()
    {
        alarmSound.Play(GetComponent<AudioSource>());
        GetComponent<AudioSource>().volume = 0.15f;
        // Each pass lasts one second, fading in over 0.5 s and out over 0.5 s. alarmOn is checked
        // only between passes, so a stop lets the current pass finish.
        while (alarmOn)
        {
           
            alarm.DOFade(0.25f, 0.5f).SetEase(Ease.Linear);
            lampRadiance.DOFade(1, 0.5f).SetEase(Ease.Linear);

            yield return new WaitForSeconds(0.5f);

            alarm.DOFade(0, 0.5f).SetEase(Ease.Linear);
            lampRadiance.DOFade(0, 0.5f).SetEase(Ease.Linear);
            
            yield return new WaitForSeconds(0.5f);
        }
    }
    public void StopBlink()
    {
        GetComponent<AudioSource>().Stop();
        CurrentPuzzleStep = 1;
        lamp.enabled = false;
        alarmOn = false;
        MoodEnhancer2D.instance.DisableVignette();
    }
    public void RestartAlarm()
    {
        // Set before the coroutine starts, because BlinkEffect exits at once when alarmOn is
        // false.
        alarmOn = true;
        alarm = GetComponent<Image>();
        alarm.enabled = true;
        StartCoroutine(BlinkEffect());
        MoodEnhancer2D.instance.LerpVignette(new Color(0, 0, 0, 0.3f));
    }
    public void RestopAlarm()
    {
        GetComponent<AudioSource>().Stop();
        CurrentPuzzleStep = 1;
        lamp.enabled = false;
        alarmOn = false;
        MoodEnhancer2D.instance.DisableVignette();
    }
}
