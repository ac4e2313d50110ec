/*
 * Runs the final golden cube step. Placing the cube, or calling SetFinalPosition, enables the hold
 * button, starts a glow on the cube and records the shake origin. InteractableCompleted turns the
 * button's press and release into the holding flag and a zeroed timer. Update drives the rest from
 * that timer: at 5 s the rumble swells and the button locks, shaking runs until 10 s, and at 8 s a
 * tween ends in FinishLevel. Ready starts a light flicker that placing the cube switches off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class GoldenCubePuzzle : PuzzleBase
{

    /// <summary>
    /// Seconds since the hold began; once inside is set, it keeps counting after the button is
    /// released.
    /// </summary>
    float timer;
    bool holding;
    /// <summary>
    /// Set when the hold passes 5 s; after that a release no longer resets the timer or plays the
    /// interrupt sound.
    /// </summary>
    bool inside;
    
    
    Transform parent;
    /// <summary>
    /// Shake origin captured at placement; Update jitters the transform around it after 5 s.
    /// </summary>
    Vector3 parentStartPos;


    [SerializeField]
    GameObject endScreen;
    [SerializeField]
    SpriteRenderer lightRenderer, lightRendererSmall;
    [SerializeField]
    Sprite notLitUpSprite, litupSprite;

    [SerializeField]
    SimpleAudioEvent intenseRumble;

    [SerializeField]
    SimpleAudioEvent envelop;
    [SerializeField]
    SimpleAudioEvent interrupt;

    [SerializeField]
    AudioClip VictorMusic;
    [SerializeField]
    Camera2DView myView;
    [SerializeField]
    ChangeCameraView2D scroll;

    bool done;
    bool playingEnvelop;


    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
        base.InteractableCompleted(isFinished, interactable);
        
        if (interactable is PlaceInteractable) {
            //disable scrolling
            myView.backView = null;
            CameraManager2D.instance.CheckCameraView();
            scroll.enabled = false;
            lightRenderer.enabled = false;
            lightRendererSmall.enabled = false;
            interactables[1].enabled = true;
            interactables[1].onInteractableComplete += InteractableCompleted;
            
            parentStartPos = transform.localPosition;

            FindObjectOfType<AlbertPartPuzzle>().LastCubePlaced();
            StartCoroutine(FlashAlpha());

            
            // Drops the placed cube one unit and bounces it back to its spot over 0.6 s.
            var localPos = interactable.transform.localPosition;
            interactable.transform.localPosition -= Vector3.up;
            interactable.transform.DOLocalMove(localPos, 0.6f).SetEase(Ease.OutBounce);
        }

        // Starting a hold plays the rumble at volume 0; Update fades it up at 5 s.
        if (interactable is ButtonHoldInteractable && isFinished) {
            intenseRumble.Play(GetComponent<AudioSource>());GetComponent<AudioSource>().volume = 0;
            timer = 0;
            holding = true;
            interactable.GetComponent<SpriteRenderer>().sprite = litupSprite;
            
        }
        else if (interactable is ButtonHoldInteractable && !isFinished) {
            // A release before 5 s cancels the attempt; after that, only holding is cleared.
            if (!inside) {
                GetComponent<AudioSource>().Stop();
                timer = 0;
                interrupt.Play(GetComponent<AudioSource>());GetComponent<AudioSource>().volume = 0.3f;
                interactable.GetComponent<SpriteRenderer>().sprite = notLitUpSprite;
            }
            holding = false;
        }

    }
        


    /// <summary>
    /// Pulses the cube's alpha around 0.7 forever: for example rand2 0.07 fades it up to 0.77 over
    /// 0.8–1.8 s, then a new draw of 0.06 fades it down to 0.64 over 0.5–0.8 s.
    /// </summary>
    IEnumerator FlashAlpha()
    {
        SpriteRenderer sprite = interactables[0].GetComponent<SpriteRenderer>();
        while (true) {
            float rand = UnityEngine.Random.Range(0.8f, 1.8f);
            float rand2 = UnityEngine.Random.Range(0.05f, 0.1f);
            sprite.DOFade(0.7f + rand2, rand).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(rand);
            rand = UnityEngine.Random.Range(0.5f, 0.8f);
            rand2 = UnityEngine.Random.Range(0.05f, 0.1f);
            sprite.DOFade(0.7f - rand2, rand).SetEase(Ease.InOutSine);
            yield return new WaitForSeconds(rand);
        }
    }

    /// <summary>
    /// Enters the cube-placed state without the bounce or the AlbertPartPuzzle call.
    /// </summary>
    public void SetFinalPosition() {
        lightRenderer.enabled = false;
        lightRendererSmall.enabled = false;
        interactables[1].enabled = true;
        interactables[1].onInteractableComplete += InteractableCompleted;

        parentStartPos = transform.localPosition;
        StartCoroutine(FlashAlpha());

        interactables[0].enabled = false;
        interactables[0].GetComponent<SpriteRenderer>().enabled = true;
        foreach (SpriteRenderer render in ((PlaceInteractable)interactables[0]).RenderersToEnable) {
            render.enabled = true;
        }


        //disable scrolling
        myView.backView = null;
        CameraManager2D.instance.CheckCameraView();
        scroll.enabled = false;
    }    
    
    
    void Update()
    {
        if (holding || inside) {
            timer += Time.deltaTime;
        }

        if (timer > 5 && timer < 10 && !inside) {
            GetComponent<AudioSource>().DOFade(1, 0.5f);
            inside = true;
            interactables[1].enabled = false;
        }


        // Jitters the transform up to 0.01 units around parentStartPos from 5 s until done is set
        // at 10 s.
        if (timer > 5 && !done) {
            transform.localPosition = parentStartPos + (Vector3)UnityEngine.Random.insideUnitCircle * 0.01f;
        }

        // Runs once at 8 s; FinishLevel waits for the tween, and envelop plays on the second
        // AudioSource beside the rumble.
        if (timer >= 8 && !playingEnvelop) {
            playingEnvelop = true;
            interactables[1].transform.parent.DOLocalMoveY(0.338f, 0.5f).SetEase(Ease.OutBounce).OnComplete(FinishLevel);
            envelop.Play(GetComponents<AudioSource>()[1]);
        }
        
        // Stops the shake; the timer still runs because inside stays true.
        if (timer >= 10 && !done) {
            done = true;
            holding = false;
            
        }
    }

    public void Ready() {
        lightRenderer.enabled = true;
        lightRendererSmall.enabled = true;

        StartCoroutine(FlickerLight());
    }
    
    /// <summary>
    /// Loops while lightRenderer is enabled, so disabling it at placement ends the flicker at the
    /// next check.
    /// </summary>
    IEnumerator FlickerLight() {
        while (lightRenderer.enabled) {
            lightRenderer.DOColor(new Color(1,1,1,0), 0.5f);
            lightRendererSmall.DOColor(new Color(1,1,1,0), 0.5f);
            yield return new WaitForSeconds(0.5f);

            lightRenderer.DOColor(new Color(1,1,1,1), 0.5f);
            lightRendererSmall.DOColor(new Color(1,1,1,1), 0.5f);
            yield return new WaitForSeconds(0.5f);
        }
    }
    
    void FinishLevel() {
        StartCoroutine(FindObjectOfType<MusicManager>().ChangeLevelMusic(VictorMusic));
        FindObjectOfType<Transition2D3DIn>().StartTransition();
    }
}
