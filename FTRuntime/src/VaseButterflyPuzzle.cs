/*
 * Reacts to completed interactables only after Activate has been called: early completions bounce
 * the rose, and the completion that arrives once count is 2 releases either a butterfly or a bee,
 * chosen by GameTokenManager.instance.id, with its sound and a scripted fly-off. Bounces are
 * spaced by the bounceRose handle, which RoseBounce clears after one second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class VaseButterflyPuzzle : PuzzleBase
{
    private bool activated;
    private Coroutine bounceRose;
    private int count;
    [SerializeField] private Animator myAnim;
    [SerializeField] private Animator beeAnim;
    [SerializeField] private SimpleAudioEvent beeSound;
    [SerializeField] private SimpleAudioEvent butterflySound;
    public bool wasActivated;

    protected override void Start()
    {
        base.Start();
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (activated == false)
            return;

        // Since activated is true here, this reduces to count < 2; a completion arriving while a
        // bounce is still running is dropped without counting.
        if (bounceRose == null && (count < 2 || activated == false))
        {
            bounceRose = StartCoroutine(RoseBounce(interactable.transform));
            if (count < 2)
                count++;
        }
        else if(count == 2 && activated == true)
        {
            // An id of 1 picks the butterfly and hides the bee; any other id picks the bee and
            // hides the butterfly.
            if (GameTokenManager.instance.id == 1)
            {
                myAnim.enabled = true;
                StartCoroutine(DelayInteractable(myAnim.transform));
                // Play is called without a fade, so it sets the volume directly and the division
                // below scales that randomly chosen level.
                butterflySound.Play(myAnim.GetComponent<AudioSource>());
                //Turn down volume since it is so loud
                myAnim.GetComponent<AudioSource>().volume = myAnim.GetComponent<AudioSource>().volume / 5f;
                beeAnim.gameObject.SetActive(false);
            }
            else
            {
                myAnim.gameObject.SetActive(false);
                //Turn down volume since it is so loud
                beeSound.Play(beeAnim.GetComponent<AudioSource>());
                beeAnim.GetComponent<AudioSource>().volume = beeAnim.GetComponent<AudioSource>().volume / 3f;
                beeAnim.enabled = true;
                StartCoroutine(DelayInteractable(beeAnim.transform));
            }
            count++;
        }
    }

    private IEnumerator DelayInteractable(Transform butterfly)
    {
        // Turns true when the fly-off begins and is never reset here.
        wasActivated = true;

        //Hop on rose
        butterfly.transform.DOBlendableLocalMoveBy(-Vector3.up * 0.5f, 1f).SetEase(Ease.OutSine);

        yield return new WaitForSeconds(0.2f);

        //Fly Off
        butterfly.transform.DOBlendableLocalMoveBy(Vector3.right * 5f - Vector3.up, 3f).SetEase(Ease.InSine);

        // Four +0.15 jiggles and three -0.15 resets alternate every 0.4 s, so the net movement is
        // (0, -0.5) + (5, -1) + (0, 0.15) = (5, -1.35).
        yield return new WaitForSeconds(0.4f);
        //Jiggle
        butterfly.transform.DOBlendableLocalMoveBy(Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);

        yield return new WaitForSeconds(0.4f);
        //Reset
        butterfly.transform.DOBlendableLocalMoveBy(-Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);

        yield return new WaitForSeconds(0.4f);
        //Jiggle
        butterfly.transform.DOBlendableLocalMoveBy(Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);

        yield return new WaitForSeconds(0.4f);
        //Reset
        butterfly.transform.DOBlendableLocalMoveBy(-Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);

        yield return new WaitForSeconds(0.4f);
        //Jiggle
        butterfly.transform.DOBlendableLocalMoveBy(Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);

        yield return new WaitForSeconds(0.4f);
        //Reset
        butterfly.transform.DOBlendableLocalMoveBy(-Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);

        yield return new WaitForSeconds(0.4f);
        //Jiggle
        butterfly.transform.DOBlendableLocalMoveBy(Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);
    }

    private IEnumerator RoseBounce(Transform rose)
    {
        Vector3 pos = rose.localPosition;
        // Jump tween back to the same local position with jump power -0.05 over 0.7 s.
        rose.DOLocalJump(pos, -0.05f, 0, 0.7f, false);
        // Waiting 1 s, longer than the 0.7 s tween, keeps the handle set so completions in that
        // window are ignored.
        yield return new WaitForSeconds(1f);
        bounceRose = null;
    }

    public void Activate()
    {
        // Until this is called, InteractableCompleted does nothing beyond the base handling.
        activated = true;
    }
}
