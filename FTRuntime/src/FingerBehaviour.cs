/*
 * Slides a finger 0.2 units along world z when it is activated, forward for most fingers and
 * backward for the index finger, and returns it to its starting position when deactivated.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Moves a finger forward when it is activated and back to its start position when it is deactivated
/// </summary>
public class FingerBehaviour : MonoBehaviour
{

    public bool isActivated = false;

    private Vector3 originalStartPos;
    Vector3 targetPos;

    public bool indexFinger = false;


    // Start is called before the first frame update
    void Start()
    {
        // Recorded once in world space; every later movement is measured from this point.
        originalStartPos = transform.position;
    }

    private IEnumerator MoveFinger(Vector3 startPos, Vector3 targetPos)
    {
        float progress = 0;

        // Progress grows by seven times the frame time, so a move takes about a seventh of a
        // second, and the final assignment snaps the finger exactly to the target.
        while (progress < 1)
        {
            transform.position = Vector3.Lerp(startPos, targetPos, progress);
            progress += Time.deltaTime * 7;
            yield return new WaitForEndOfFrame();
        }
        transform.position = targetPos;
    }

    public void SetActivated(bool activated)
    {
        isActivated = activated;

        if (isActivated)
        {

            // Activation always begins from the original position, so the finger jumps back there
            // first if it was not at rest.
            Vector3 startPos = originalStartPos;
            Vector3 targetPos = Vector3.back;
            if (!indexFinger)
            {
                targetPos = new Vector3(originalStartPos.x, originalStartPos.y, originalStartPos.z + 0.2f);
            }
            else
            {
                targetPos = new Vector3(originalStartPos.x, originalStartPos.y, originalStartPos.z - 0.2f);
            }
            StartCoroutine(MoveFinger(startPos, targetPos));
        }
        else
        {
            // Deactivation starts from wherever the finger is now, so the return is smooth.
            Vector3 startPos = transform.position;
            Vector3 targetPos = originalStartPos;
            StartCoroutine(MoveFinger(startPos, targetPos));
        }
    }
}
