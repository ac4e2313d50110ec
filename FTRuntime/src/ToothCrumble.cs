/*
 * Pulls one tooth piece into a suction point once it comes within 0.35 units, reports the hit to
 * the puzzle and the sucker, and then destroys the piece.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
              
public class ToothCrumble : MonoBehaviour
{
    [SerializeField] private Transform suckThingy;
    [SerializeField] private Tooth2DPuzzle puzzle;
    [SerializeField] private SimpleAudioEvent suckSound;
    [SerializeField] private ToothSuckInteractable sucker;

    private bool isSucking = false;

    private void Update()
    {
        if (Vector3.Distance(transform.position, suckThingy.position) < 0.35f && !isSucking)
        {
            StartCoroutine(SuckUp());
        }
         
    }

    private IEnumerator SuckUp()
    {
        suckSound.Play(GetComponent<AudioSource>(), 0);
        puzzle.Sucked();
        sucker.Sucked();
        // This is set before the first yield, so the next Update does not start a second coroutine
        // and Sucked is counted once per piece.
        isSucking = true;

        Tweener t = transform.DOMove(suckThingy.position, 0.2f).SetEase(Ease.OutQuad);
        // The tween is retargeted on every update to follow the moving point. The piece is
        // destroyed after 0.1 s, before the 0.2 s tween would end.
        t.OnUpdate(() =>
        {
            t.ChangeEndValue(suckThingy.position, true);
        });

        yield return new WaitForSeconds(0.1f);

        transform.DOKill();
        Destroy(gameObject);
    }
}
