/*
 * Moves the object forever between randomly chosen waypoints, pausing 3 to 8 seconds after each
 * arrival. The same waypoint can be picked twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PretaPatrol : MonoBehaviour
{
    public List<Transform> waypoints;

    private void Start()
    {
        StartCoroutine(SwitchWP());
    }

    private IEnumerator SwitchWP()
    {
        while (true)
        {
            yield return LerpToWP();
            yield return new WaitForSeconds(Random.Range(3f, 8f));
        }
    }

    private IEnumerator LerpToWP()
    {
        float time = 0;
        Vector3 curPos = transform.position;
        Vector3 targetPos = waypoints[Random.Range(0, waypoints.Count)].position;

        while (time < 1)
        {
            // At 0.02 per second each move takes about 50 seconds, measured from the position at
            // its start.
            time += Time.deltaTime * 0.02f;
            transform.position = Vector3.Lerp(curPos, targetPos, time);
            yield return new WaitForEndOfFrame();
        }
    }
}
