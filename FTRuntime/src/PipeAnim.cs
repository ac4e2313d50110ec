/*
 * Makes an object jitter endlessly around the local position it had when its coroutine started,
 * beginning in OnEnable and stopping in OnDisable.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PipeAnim : MonoBehaviour
{
    Coroutine shake;
    private void OnEnable()
    {
        shake = StartCoroutine(ShakePipe());
    }
    private void OnDisable()
    {
        StopCoroutine(shake);
    }
    IEnumerator ShakePipe()
    {
        Vector3 basePos = transform.localPosition;
        while (true)
        {
            Vector3 curPos = transform.localPosition;
            // Each hop targets a random point within 0.002 of the base and eases there in about
            // 0.1 s, because timer grows by 10 per second.
            Vector3 randomPos = basePos + Random.insideUnitSphere*0.002f;
            float timer = 0;
            while (timer < 1)
            {
                transform.localPosition = Vector3.Lerp(curPos, randomPos, timer);
                timer += 10 * Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();
        }
    }
}
