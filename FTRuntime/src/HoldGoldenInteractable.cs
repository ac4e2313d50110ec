/*
 * Tells short presses apart from a long hold. Interact starts the interact sound at zero volume
 * and, unless already shaking, hooks PlayText to the next click release. A release before five
 * seconds shows the next of four voiced lines, and StopInteraction fades the sound out and stops
 * it. Holding past five seconds instead shakes the camera, clears the text, fades the sound in and
 * runs StartLoop. StartLoop locks interaction, flashes black, starts the cube transition and keeps
 * the sound-effect object alive across scene loads.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

public class HoldGoldenInteractable : InteractableBase
{
    private bool started;
    /// <summary>
    /// Infinity keeps the hold test in Update false until the first press sets a real time.
    /// </summary>
    private float timeOnClick = float.PositiveInfinity;
    [SerializeField]
    private CameraNode endPuzzle;
    [SerializeField]
    private GameObject inventory;
    private bool holding;
    private bool shaking;
    private AudioSource myAudio;
    [SerializeField]
    private LocalizedString text1;
    [SerializeField]
    private LocalizedString text2;
    [SerializeField]
    private LocalizedString text3;
    [SerializeField]
    private LocalizedString text4;
    [SerializeField]
    private GameObject drosteSoundEffect;
    [SerializeField]
    private SimpleAudioEvent suffer;
    [SerializeField]
    SpriteRenderer codeRenderer;
    [SerializeField]
    private Sprite butterflySprite;
    [SerializeField] AudioClip voiceOver1;
    [SerializeField] AudioClip voiceOver2;
    [SerializeField] AudioClip voiceOver3;
    [SerializeField] AudioClip voiceOver4;
    
    int count;
    int idVersion;

    protected override void Start()
    {
        base.Start();
        myAudio = GetComponent<AudioSource>();

        if(GameTokenManager.instance != null)
        {
            idVersion = GameTokenManager.instance.id;
        }

        // idVersion stays 0 when there is no GameTokenManager, which keeps the default sprite.
        if(idVersion == 1)
        {
            codeRenderer.sprite = butterflySprite;
        }

        
    }

    private void PlayText(Vector2 screenPoint, float duration, float distance)
    {
        if(started)
        {
            return;
        }

        // The handler removes itself, so each press shows at most one line.
        InputProcessor.instance.onClickRelease -= PlayText;

        if (UISpaceText.instance.textShowing == null)
        {
            count++;
            // count runs 1 to 4 and is reset after the fourth, so the fifth press starts again at
            // text1. A press while a line is showing only clears it and does not advance count.
            if(count == 1)
            {
                // The voice lines play on the object's third AudioSource, so it needs at least
                // three.
                GetComponents<AudioSource>()[2].PlayOneShot(voiceOver1);
                UISpaceText.instance.ShowText(text1.ToString());
            }
            if (count == 2)
            {
                GetComponents<AudioSource>()[2].PlayOneShot(voiceOver2);
                UISpaceText.instance.ShowText(text2.ToString());
            }
            if (count == 3)
            {
                GetComponents<AudioSource>()[2].PlayOneShot(voiceOver3);
                UISpaceText.instance.ShowText(text3.ToString());
            }
            if (count == 4)
            {
                GetComponents<AudioSource>()[2].PlayOneShot(voiceOver4);
                UISpaceText.instance.ShowText(text4.ToString());
                count = 0;
            }
        }
        else
        {
            UISpaceText.instance.ShowText("");
        }
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        if (canBeInteractedWith == false)
        {
            return;
        }
        timeOnClick = Time.timeSinceLevelLoad;

        holding = true;

        myInteractAudio.Play(myAudio, 0);
        // The sound runs silently during the hold and is only faded up once the five seconds pass.
        myAudio.volume = 0;

        if(shaking == false)
        {
            InputProcessor.instance.onClickRelease += PlayText;
        }
    }

    protected override void Update()
    {
        base.Update();

        // Both blocks share one condition. The second sets started, so they run together on a
        // single frame.
        if (Time.timeSinceLevelLoad - timeOnClick > 5  && started == false && holding)
        {
            shaking = true;
            CameraShake.instance.TraumaOverTime(.3f, .1f, 5);
        }
        if (Time.timeSinceLevelLoad - timeOnClick > 5 && started == false && holding)
        {
            UISpaceText.instance.ShowText("");
            started = true;
            StartCoroutine(StartLoop());
            InputProcessor.instance.onClickRelease -= PlayText;
            myAudio.DOFade(1, .2f);
        }
    }

    protected override void StopInteraction(Vector2 position)
    {
        base.StopInteraction(position);
        if (!started)
        {
            holding = false;
            shaking = false;
        }

        // After the sequence has started, releasing no longer resets the hold or fades the sound.
        if(!started)
        {
            myAudio.DOFade(0, 1).onComplete += TurnOffAudio;
        }
    }

    void TurnOffAudio()
    {
        myAudio.Stop();
    }

    private void OnEnable()
    {
        suffer.Play(GetComponents<AudioSource>()[1], 2f);
    }

    private IEnumerator StartLoop()
    {
        started = true;
        yield return new WaitForSeconds(.2f);
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting);
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked);
        FadeImage.instance.FlashBlack();
        FindObjectOfType<DissolveCube>().StartTransition();
        yield return new WaitForSeconds(2.4f);
        drosteSoundEffect.SetActive(true);
        DontDestroyOnLoad(drosteSoundEffect);
    }
}
