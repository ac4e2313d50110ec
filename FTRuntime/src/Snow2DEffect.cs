/*
 * Starts two endless wandering tweens on each descendant transform, including nested ones but
 * skipping this object. They run until the GameObject is deactivated or this component is
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class Snow2DEffect : MonoBehaviour
{
    // Used to create subtle movements in the scene
    void Start()
    {
        foreach(Transform transform in GetComponentsInChildren<Transform>())
        {
            if(transform != GetComponent<Transform>())
            {
                StartCoroutine(MoveLittle(transform));
            }
            if (transform != GetComponent<Transform>())
            {
                StartCoroutine(ScaleLittle(transform));
            }
        }

    }

    // moves a transform around an initial position
    IEnumerator MoveLittle(Transform transform)
    {
        Vector2 startPos = (Vector2)transform.localPosition;
        while(true)
        {
            // Each tween lasts as long as the wait, so the moves run back to back, each toward a
            // new point within 0.25 of the start in x and y.
            float timer = Random.Range(2.5f,4.5f);
            transform.DOLocalMove(startPos + Random.insideUnitCircle * 0.25f, timer);
            yield return new WaitForSeconds(timer);
        }
    } 

    // scales a transform around its initial scale
    IEnumerator ScaleLittle(Transform transform)
    {
        Vector3 StartScale = transform.localScale;
        while (true)
        {
            float timer = Random.Range(2.5f, 4.5f);
            // The offset has no z part, so only x and y scale vary, by at most 0.2 from the start
            // scale.
            transform.DOScale(StartScale + (Vector3)(Random.insideUnitCircle / 5.0f), timer);
            yield return new WaitForSeconds(timer);
        }
    }
}
