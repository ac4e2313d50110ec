/*
 * Rocks the object about its z axis for one second whenever its ButtonInteractable completes,
 * playing an optional prod sound; presses during a wiggle are ignored through the wiggling handle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VoodooWiggle : MonoBehaviour
{
    [SerializeField] private AnimationCurve animCurve;
    [SerializeField] private SimpleAudioEvent voodooProd;
    private Coroutine wiggling;

    private void Start()
    {
        GetComponent<ButtonInteractable>().onInteractableComplete += Wiggle;
    }

    private void Wiggle(bool completed, InteractableBase voodoo)
    {
        if (wiggling == null)
        {
            wiggling = StartCoroutine(WiggleDoll());
        }
    }

    private IEnumerator WiggleDoll()
    {
        if (voodooProd != null)
        {
            voodooProd.Play(GetComponent<AudioSource>());
        }
        float timer = 0f;
        // The int overload excludes the upper bound, so this yields 0 or 1, mapped to -1 or +1.
        int randomDirection = Random.Range(0, 2) * 2 - 1;
        float intensity = Random.Range(2f, 4f);
        while(timer < 1f)
        {
            // Example: a curve value of 0.5 with intensity 3 gives an angle of 1.5 or -1.5
            // degrees.
            transform.localEulerAngles = new Vector3(0f, 0f, randomDirection * animCurve.Evaluate(timer) * intensity);
            timer += Time.deltaTime;
            yield return null;
        }

        // The last sampled angle stays in place; it returns to zero only if the curve ends near
        // zero.
        wiggling = null;
    }
}
