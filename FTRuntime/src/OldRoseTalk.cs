/*
 * Makes the old character blink on each completed interaction, closing the eyes for 0.5 s and then
 * reopening them. On the first interaction only, it also shows a localized line through
 * UISpaceText.
 */
using I2.Loc;
using System.Collections;
using UnityEngine;

public class OldRoseTalk : PuzzleBase
{
    [SerializeField] private LocalizedString textMe;
    [SerializeField] private SpriteRenderer eyes;
    [SerializeField] private Sprite eyesOpen;
    [SerializeField] private Sprite eyesClosed;


    private Coroutine Blink = null;
    private bool roseTalked = false;


    protected override void Start()
    {
        base.Start();
    }

    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);

        if (!roseTalked)
        {
            roseTalked = true;
            UISpaceText.instance.ShowText(textMe.ToString());
        }
        // Blink holds the running coroutine, so clicks during a blink start no second one;
        // BlinkRose clears it when it finishes.
        if (Blink == null)
        {
            Blink = StartCoroutine(BlinkRose());

        }
    }

    IEnumerator BlinkRose()
    {
        eyes.sprite = eyesClosed;
        yield return new WaitForSeconds(0.5f);
        eyes.sprite = eyesOpen;

        Blink = null;
    }

}
