/*
 * Animates a tooth the player taps. A tap completes the interactable as unfinished. Activate
 * raises the tooth briefly along a curve and can then start an endless left-right wiggle with
 * sounds. StopBounce cancels the wiggle, levels the tooth, and can slide it back to where it
 * started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class AlbertToothInteractable : InteractableBase
{
    [SerializeField]
    private AnimationCurve bounceCurve;

    [SerializeField]
    private AnimationCurve retreatCurve;

    Coroutine bounce;

    /// <summary>
    /// The local position captured in Start. Every retreat offset is measured from it, and
    /// StopBounce returns the tooth to it.
    /// </summary>
    Vector3 startPosition;

    //Audio
    [SerializeField]
    AudioEvent wiggle;

    [SerializeField]
    AudioEvent wiggleLeft;

    [SerializeField]
    AudioEvent wiggleRight;

    [SerializeField]
    AudioEvent resetEvent;

    AudioSource myAudio;

    /// <summary>
    /// Set by StopBounce so that a retreat still running when it is called does not start a wiggle
    /// afterwards.
    /// </summary>
    bool stoppingBounce;

    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();

        startPosition = transform.localPosition;

        base.Start();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        CompleteInteractable(false, this);
    }

    protected override void Update()
    {
        base.Update();
    }

    /// <summary>
    /// The reset sound only plays if a wiggle was actually running. The flag and the zero rotation
    /// are applied every time.
    /// </summary>
    public void StopBounce(bool alsoRetreat)
    {
        if (bounce != null)
        {
            resetEvent.Play(myAudio, 0);

            StopCoroutine(bounce);
            bounce = null;
        }

        stoppingBounce = true;

        transform.localEulerAngles = Vector3.zero;

        if (alsoRetreat)
        {
            transform.DOLocalMove(startPosition, 0.3f).SetEase(Ease.OutBounce);
        }
    }

    public void Activate(bool withBounce)
    {
        StartCoroutine(RetreatTooth(withBounce));
    }

    IEnumerator RetreatTooth(bool shouldBounce)
    {
        // Clears any earlier stop request so this activation is allowed to bounce.
        stoppingBounce = false;

        if(shouldBounce)
        {
            yield return new WaitForSeconds(0.2f);
        }

        float timer = 0f;

        wiggle.Play(myAudio, 0);

        while (timer < 0.15f)
        {
            // Lifts the tooth by up to 0.15 units over 0.15 s, following retreatCurve. For
            // example, a curve value of 0.5 halfway through gives a 0.075 offset.
            transform.localPosition = startPosition + new Vector3(0f, retreatCurve.Evaluate(timer / 0.15f) * 0.15f, 0f); 

            yield return null;

            timer += Time.deltaTime;
        }

        // The bounce == null check keeps a second wiggle loop from starting if one is already
        // running.
        if(shouldBounce && !stoppingBounce && bounce == null)
        {
            bounce = StartCoroutine(BounceTooth());
        }
    }

    IEnumerator BounceTooth()
    {     
        float timer = 0f;

        wiggleLeft.Play(myAudio, 0);

        bool wiggledRight = false;

        while (timer < 1f)
        {
            // Tilts the tooth by up to 15 degrees in each direction over a one-second cycle,
            // shaped by bounceCurve.
            transform.localEulerAngles = new Vector3(0f, 0f, bounceCurve.Evaluate(timer) * 15f);

            if(timer > 0.5f && !wiggledRight)
            {
                wiggledRight = true;
                wiggleRight.Play(myAudio, 0);
            }

            yield return null;

            timer += Time.deltaTime;
        }

        // Starts a fresh cycle and stores it in bounce, so StopBounce always stops the newest one.
        bounce = StartCoroutine(BounceTooth());
    }
}
