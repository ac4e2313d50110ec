/*
 * Plays a two-stage opening when the scene starts. After two seconds the door slides down its
 * local Y axis. After a further 0.4 seconds the machine slides along its local X axis. Each slide
 * takes one second and is eased by the same curve.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MachinePuzzle : MonoBehaviour
{
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private Transform door;
    [SerializeField] private Transform machine;

    private void Start()
    {
        StartCoroutine(OpenDoor());
    }

    private IEnumerator OpenDoor()
    {
        yield return new WaitForSeconds(2f);

        float timer = 0;

        while (timer < 1f)
        {
            door.localPosition = new Vector3(-0.007991218f, -0.9980493f, -0.5005342f) - new Vector3(0f, 0.7429507f, 0f) * curve.Evaluate(timer);
            yield return null;
            timer += Time.deltaTime;

        }
        // The loop exits with timer at or past 1, so this sets the exact end pose at curve time 1
        // rather than leaving the last sampled frame.
        door.localPosition = new Vector3(-0.007991218f, -0.9980493f, -0.5005342f) - new Vector3(0f, 0.7429507f, 0f) * curve.Evaluate(1);

        timer = 0;

        yield return new WaitForSeconds(0.4f);

        while (timer < 1f)
        {
            machine.localPosition = new Vector3(-0.4571275f, -0.6469909f, -0.4999998f) - new Vector3(-0.4411455f, 0f, 0f) * curve.Evaluate(timer);
            yield return null;
            timer += Time.deltaTime;

        }
        machine.localPosition = new Vector3(-0.4571275f, -0.6469909f, -0.4999998f) - new Vector3(-0.4411455f, 0f, 0f) * curve.Evaluate(1);
    }
}
