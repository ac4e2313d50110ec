/*
 * Cracks a glass in stages by lowering the material's _Cutoff value, then swaps to the broken
 * object. Each completed interactable, when no stage is animating, either plays a tap and starts
 * BreakGlass to lower the value by 0.15, or, once the value is at or below 0.15, plays the break
 * sound, shows glassBroken and activates the end puzzle. From the starting 0.55, with ordinary
 * frame times, the fourth completion breaks it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GlassPuzzle : PuzzleBase
{
    private bool isBreaking;
    private float currentValue = .55f;
    [SerializeField]
    private Material glassMaterial;
    [SerializeField]
    private GameObject glassBroken;
    [SerializeField]
    private GameObject glassBreaking;
    [SerializeField]
    private EmergencyEndPuzzle puzzle;
    [SerializeField]
    private SimpleAudioEvent glassTap;
    [SerializeField]
    private SimpleAudioEvent glassBreak;
    private AudioSource myAudio;
    private bool activated;
    private float originalCutoff;

    public void Activate()
    {
        if (!activated)
        {
            activated = true;
            puzzle.Activate();
        }
    }

    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();
        originalCutoff = glassMaterial.GetFloat("_Cutoff");
        base.Start();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Restores the cutoff read in Start, so the material is left with the value it had before
        // the puzzle changed it.
        glassMaterial.SetFloat("_Cutoff", originalCutoff);
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
        if (isBreaking == false)
        {
            if (currentValue <= .15f)
            {
                glassBreak.Play(myAudio, 0);
                isBreaking = true;
                glassMaterial.SetFloat("_Cutoff", .6f);
                glassBreaking.SetActive(false);
                glassBroken.SetActive(true);
                puzzle.Activate();
                return;
            }
            else
            {
                glassTap.Play(myAudio, 0);
                isBreaking = true;
                StartCoroutine(BreakGlass());
            }
        }
    }

    private IEnumerator BreakGlass()
    {
        yield return null;
        float currentCutoff = currentValue;
        float goalValue = currentCutoff - .15f;
        while (currentValue > goalValue)
        {
            glassMaterial.SetFloat("_Cutoff", currentValue);
            currentValue -= 1 * Time.deltaTime;
            yield return null;
        }
        // Clearing the flag lets the next completion start another stage. Completions arriving
        // during the animation are ignored.
        isBreaking = false;
    }
}
