/*
 * Randomise gives a smoke puff a new look: it offsets the parent by up to 0.05 from the position
 * stored in Start, and scales it and its animation speed by 0.8 to 1.2, so repeated calls never
 * add up.
 */
using System;
using UnityEngine;

public class SmokeRandomise : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        startPosParent = transform.parent.localPosition;
    }

    public void Randomise()
    {
        transform.parent.localPosition = startPosParent + Vector3.right * UnityEngine.Random.Range(-0.05f,0.05f);
        transform.localScale = Vector3.one * UnityEngine.Random.Range(0.8f, 1.2f);
        GetComponent<Animator>().speed = UnityEngine.Random.Range(0.8f, 1.2f);
    }

    private Vector3 startPosParent;
}
