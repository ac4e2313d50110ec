/*
 * Once the level has run longer than timeSinceStartEvent seconds, Update starts ShowEffect a
 * single time; eventStarted keeps it from starting again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class RandomEventManager : MonoBehaviour
{
    [SerializeField]
    private float timeSinceStartEvent;

    private bool eventStarted;

    void Update()
    {
        if (Time.timeSinceLevelLoad > timeSinceStartEvent && !eventStarted)
        {
            eventStarted = true;
            StartCoroutine(ShowEffect());
        }
    }

    IEnumerator ShowEffect()
    {
        yield return null;

        yield return new WaitForSeconds(0.2f);
    }

}
