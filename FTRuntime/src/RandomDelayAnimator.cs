/*
 * Starts layer 0's animation at a random point, so instances fall out of step.
 */
using UnityEngine;

public class RandomDelayAnimator : MonoBehaviour
{
    void Start()
    {
        GetComponent<Animator>().Play(0, 0, Random.Range(0f, 1f));
    }
}
