/*
 * Records this object's world rotation and local position every 0.01 s from Awake on. Replay plays
 * the samples back at 0.05 s each, so playback runs five times slower than the recording.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SavePosRots : MonoBehaviour
{
    /// <summary>
    /// Filled in pairs with positions, so index i of both lists is one sample.
    /// </summary>
    public List<Quaternion> rotations = new List<Quaternion>();
    public List<Vector3> positions = new List<Vector3>();

    private Coroutine savePosition;

    private void Awake()
    {
        savePosition = StartCoroutine(SavePosRot());
    }

    IEnumerator Replay()
    {
        // Makes the body kinematic so physics does not move it during playback.
        if (GetComponent<Rigidbody>() != null)
        {
            GetComponent<Rigidbody>().isKinematic = true;
        }
        for (int i = 0; i < rotations.Count; i++)
        {
            transform.rotation = rotations[i];
            transform.localPosition = positions[i];
            yield return new WaitForSeconds(0.05f);
        }
    }

    IEnumerator SavePosRot()
    {
        rotations.Clear();
        positions.Clear();
        while (true)
        {
            rotations.Add(transform.rotation);
            positions.Add(transform.localPosition);
            yield return new WaitForSeconds(0.01f);
        }
    }
}
