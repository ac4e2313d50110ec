/*
 * Runs a puzzle that reveals either a bee or a butterfly, chosen by the token id read in Start,
 * and flies that creature off screen once its button interaction completes. Activate makes the
 * choice, enables the creature's ButtonInteractable and subscribes InteractableCompleted. That
 * handler informs the base class, reports an achievement, then tweens the creature, plays its
 * sound and hides its small counterpart. Activate should run after Start so the id has been
 * copied.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ButterflyLanternPuzzle : PuzzleBase
{
 
    /// <summary>
    /// Stays 0 when GameTokenManager has no instance, in which case Activate shows the bee.
    /// </summary>
    private int idVersion;
    [SerializeField] GameObject bee;
    [SerializeField] GameObject butterfly;
    [SerializeField] GameObject beeSmall;
    [SerializeField] GameObject butterflySmall;
    [SerializeField] SimpleAudioEvent beeSound;
    [SerializeField] SimpleAudioEvent butterflySound;
   

    #region Unity Callbacks

    protected override void Awake() {
        base.Awake();

    }
    
    protected override void Start() {
        base.Start();

        if(GameTokenManager.instance != null) {
            idVersion = GameTokenManager.instance.id;
        }
    }
    #endregion
    /// <summary>
    /// Any interactable that is not the bee object takes the butterfly branch.
    /// </summary>
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {

        base.InteractableCompleted(isFinished, interactable);
        if(AchievementManager.instance != null)
        {
            AchievementManager.instance.Level12DAchievement4();
        }

        if(interactable.gameObject == bee) {
            // Negating x mirrors the bee horizontally, so a scale of 1 becomes -1.
            bee.transform.localScale = new Vector3(-bee.transform.localScale.x, bee.transform.localScale.y, bee.transform.localScale.z);
            
            bee.GetComponent<Animator>().enabled = true;
            // Blendable tweens add up: a 1s rise of 0.4 plus a 3s drift of (5, 0.4) gives a net
            // offset of (5, 0.8), with the bob from MoveUpDown layered on top.
            bee.transform.DOBlendableLocalMoveBy(Vector3.up*0.4f, 1).SetEase(Ease.OutSine);
            bee.transform.DOBlendableLocalMoveBy(Vector3.right*5+0.4f*Vector3.up, 3).SetEase(Ease.InSine);
            StartCoroutine(MoveUpDown(bee.transform));
            beeSound.Play(bee.GetComponent<AudioSource>(), 0f);
            beeSmall.SetActive(false);
        } else {
            butterfly.GetComponent<Animator>().enabled = true;
            butterflySound.Play(butterfly.GetComponent<AudioSource>(), 0f);
            // Divides whatever volume the source holds after Play, so 1 becomes 0.2.
            butterfly.GetComponent<AudioSource>().volume /= 5;
            butterfly.transform.DOBlendableLocalMoveBy(Vector3.up*1.15f, 1).SetEase(Ease.OutSine);
            // Net offset after both tweens is (5, 2.15).
            butterfly.transform.DOBlendableLocalMoveBy(Vector3.right*5+Vector3.up, 3).SetEase(Ease.InSine);
            butterflySmall.SetActive(false);
        }

    }

    /// <summary>
    /// Eight alternating 0.15 moves, four down and four up, run 0.4s apart and cancel out over
    /// about 3.2s, leaving only the flight path.
    /// </summary>
    IEnumerator MoveUpDown(Transform butterfly) {
        butterfly.transform.DOBlendableLocalMoveBy(-Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(0.4f);
        butterfly.transform.DOBlendableLocalMoveBy(Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(0.4f);
        butterfly.transform.DOBlendableLocalMoveBy(-Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(0.4f);
        butterfly.transform.DOBlendableLocalMoveBy(Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(0.4f);
        butterfly.transform.DOBlendableLocalMoveBy(-Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(0.4f);
        butterfly.transform.DOBlendableLocalMoveBy(Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(0.4f);
        butterfly.transform.DOBlendableLocalMoveBy(-Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);
        yield return new WaitForSeconds(0.4f);
        butterfly.transform.DOBlendableLocalMoveBy(Vector3.up * 0.15f, 0.4f).SetEase(Ease.InOutSine);
    }

    public void Activate() {

        // Id 0 selects the bee and any other value selects the butterfly.
        if(idVersion == 0)
        {
            bee.SetActive(true);
            beeSmall.SetActive(true);
            bee.GetComponent<ButtonInteractable>().enabled = true;
            bee.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;

        }
        else
        {
            butterfly.SetActive(true);
            butterflySmall.SetActive(true);
            butterfly.GetComponent<ButtonInteractable>().enabled = true;
            butterfly.GetComponent<ButtonInteractable>().onInteractableComplete += InteractableCompleted;
        }
    }
}
