/*
 * Makes an object drift and sway idly. Two independent coroutines each ease the local position or
 * z rotation from its current value to a random target over 4 to 7 seconds, shaped by the curve.
 * Each then pauses 0.1 to 0.5 seconds and starts itself again with a new target. Both chains keep
 * running until OnDisable stops them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CorruptedSoulMovement : MonoBehaviour
{
    private Vector3 basePosition;
    [SerializeField]
    private float move = 0.005f;

    private Vector3 startPosition;
    private float startRotation;
    [SerializeField]
    private AnimationCurve curve;
    private float currentRotation;

    void Start()
    {
        basePosition = transform.localPosition;

        // insideUnitCircle is 2D, so targets lie within radius move of the base position in local
        // x and y, with z unchanged.
        StartCoroutine(MoveSoul(basePosition + (Vector3)Random.insideUnitCircle * move));
        StartCoroutine(RotateSoul(Random.Range(-10f, 10f)));
    }

    private IEnumerator MoveSoul(Vector3 endPosition)
    {
        float timer = 0;
        float moveTime = Random.Range(4f, 7f);
        startPosition = transform.localPosition;

        while (timer < moveTime)
        {
            // The loop can end with the curve short of 1, so the position is snapped to the
            // endpoint afterward.
            transform.localPosition = Vector3.Lerp(startPosition, endPosition, curve.Evaluate(timer / moveTime));
            yield return null;
            timer += Time.deltaTime;
        }

        transform.localPosition = endPosition;
        yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
        StartCoroutine(MoveSoul(basePosition + (Vector3)Random.insideUnitCircle * move));
    }

    private IEnumerator RotateSoul(float endRotation)
    {
        float timer = 0;
        float moveTime = Random.Range(4f, 7f);
        startRotation = transform.localEulerAngles.z;

        while (timer < moveTime)
        {
            // LerpAngle takes the shorter way round, e.g. from 350 (read back from the euler
            // angles for -10) to 10 it turns through 0.
            transform.localEulerAngles = new Vector3(0, 0, Mathf.LerpAngle(startRotation, endRotation, curve.Evaluate(timer / moveTime)));
            yield return null;
            timer += Time.deltaTime;
        }

        transform.localEulerAngles = new Vector3(0, 0, endRotation);
        yield return new WaitForSeconds(Random.Range(0.1f, 0.5f));
        StartCoroutine(RotateSoul(Random.Range(-10f, 10f)));
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}
