/*
 * Reveals a figure in the scene on the first accepted interaction. That interaction turns off
 * further interaction and starts the visual change at once: the figure fades in and the
 * surrounding sprites darken over about two seconds. After a two-second wait it re-enables camera
 * zoom-out, restores the interacting mode and shows a zoom arrow. Complete is public and can run
 * the visuals without the guard or the delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


public class FlickerInteractable : InteractableBase
{
    SpriteRenderer mySpriteRenderer;
    [SerializeField] private SpriteRenderer albert;
    [SerializeField] private SpriteRenderer fadeOut;
    [SerializeField] private SpriteRenderer albertBackground;
    [SerializeField] private SpriteRenderer rose;
    [SerializeField] private SpriteRenderer backgroundLab;
    [SerializeField] private SpriteRenderer leftTank;
    [SerializeField] private SpriteRenderer rightTank;
    [SerializeField] private SpriteRenderer blueTankVisualFront;
    [SerializeField] private SpriteRenderer blueTankVisualBack;
    protected override void Start()
    {
        base.Start();
        mySpriteRenderer = GetComponent<SpriteRenderer>();
    }

    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        // base.Interact always runs first, so a repeat interaction still gets the base behaviour
        // but nothing below this check.
        if (!canBeInteractedWith) return;

        canBeInteractedWith = false;
        // Cancels any coroutines already running on this component before the delayed restore is
        // started.
        StopAllCoroutines();

        StartCoroutine(DelayInteraction());
        // Runs immediately, so the tweens play during the two-second wait rather than after it.
        Complete();
    }

    private IEnumerator DelayInteraction()
    {
        yield return new WaitForSeconds(2);
        CameraManager3D.instance.CanZoomOut = true;
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, changeCaseMode: true);
        FindObjectOfType<CameraZoomArrow>().ActivateArrow();
    }

    public void Complete()
    {
        FindObjectOfType<PeekholeUnlockPuzzle>().PlaySoulSound();
        albert.DOFade(1, 2);
        // Requires a first child with a SpriteRenderer, which fades in together with the figure.
        albert.transform.GetChild(0).GetComponent<SpriteRenderer>().DOFade(1, 2);
        rose.DOColor(new Color(0.25f ,0.25f, 0.25f, 1), 2);
        // The backdrop fades in over 0.5 s while the other tweens take 2 s.
        albertBackground.DOFade(1, .5f);
        backgroundLab.DOColor(new Color(0.35f, 0.35f, 0.35f,1),2);
        leftTank.DOColor(new Color(0.05f, 0.05f, 0.05f,1),2);
        rightTank.DOColor(new Color(0.05f, 0.05f, 0.05f, 1), 2);
    }

}
