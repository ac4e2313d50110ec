/*
 * Moves a furniture piece between two local positions each time it is used, toggling direction on
 * every use. Interact starts the move coroutine only when none is running, and that coroutine also
 * plays a short sound that fades in and out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class FurnitureInteractable : InteractableBase
{
    private Coroutine moveRoutine;

    [SerializeField] private Vector3 startPos;
    [SerializeField] private Vector3 movePos;

    [SerializeField] private float duration;
    [SerializeField] private float maxVol = 1;

    private bool isStartPosition = true;

    private AudioSource myAudio;

    protected override void Start()
    {
        myAudio = GetComponent<AudioSource>();

        base.Start();
    }

    /// <summary>
    /// On interact
    /// </summary>
    /// <param name="position">The interact position normalzied (x and y are 1 for comparison purpose)</param>
    protected override void Interact(Vector2 position)
    {
        base.Interact(position);

        // A use is ignored while a move is running; moveRoutine is cleared only after the
        // coroutine's full 1 s, which matches the 1 s position tween.
        if (moveRoutine == null)
        {
            moveRoutine = StartCoroutine(MoveRoutine());
        }
    }

    private IEnumerator MoveRoutine()
    {
        myInteractAudio.Play(myAudio, 0f);

        // Volume starts at zero and rises to maxVol over 0.02 s to avoid a hard start, then fades
        // out over the last 0.5 s before the sound is stopped.
        myAudio.volume = 0;
        myAudio.DOFade(maxVol, 0.02f);
        if (isStartPosition)
        {
            transform.DOLocalMove(movePos, 1f);
        }
        else
        {
            transform.DOLocalMove(startPos, 1f);
        }

        // The direction flips as soon as the tween starts, so the next use returns the piece to
        // where it came from.
        isStartPosition = !isStartPosition;

        yield return new WaitForSeconds(0.5f);
        myAudio.DOFade(0, 0.5f);
        yield return new WaitForSeconds(0.5f);
        myAudio.Stop();

        moveRoutine = null;
    }
}
