/*
 * Makes a character blink by swapping its sprite on a timer, and on the first interaction replaces
 * that loop with one that flickers a second "burned" renderer on and off. Each coroutine starts a
 * fresh copy of itself at its end, so a loop keeps going until StopAllCoroutines ends it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class AlbertBlink : InteractableBase
{
    [SerializeField] private Sprite initial;
    [SerializeField] private Sprite blink;
    [SerializeField] private SpriteRenderer burned;

    private bool isBurned = false;

    SpriteRenderer renderer;

    protected override void Start()
    {
        base.Start();
        renderer = GetComponent<SpriteRenderer>();
        StartCoroutine(Blink());
    }

    protected override void Interact(Vector2 position)
    {
        // Only the first interaction stops the blink loop, resets the sprite and starts the burn
        // flicker. Later interactions only reach the base call.
        if (!isBurned)
        {
            isBurned = true;
            StopAllCoroutines();
            burned.enabled = true;
            renderer.sprite = initial;

            StartCoroutine(Burn());
        }

        base.Interact(position);
    }


    /// <summary>
    /// Waits 1.2 to 2 seconds, shows the blink sprite for 0.15 seconds, then schedules the next
    /// cycle.
    /// </summary>
    private IEnumerator Blink()
    {
        yield return new WaitForSeconds(Random.Range(1.2f, 2f));

        renderer.sprite = blink;

        yield return new WaitForSeconds(0.15f);

        renderer.sprite = initial;

        StartCoroutine(Blink());
    }

    private IEnumerator Burn()
    {
        yield return new WaitForSeconds(Random.Range(0.3f, 0.6f));

        burned.enabled = true;

        yield return new WaitForSeconds(Random.Range(0.3f, 0.6f));

        burned.enabled = false;

        StartCoroutine(Burn());
    }
}
