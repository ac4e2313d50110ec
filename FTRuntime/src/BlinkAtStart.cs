/*
 * Enables this object's Animator at once, then enables the assigned CameraManager 1.5 seconds
 * later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlinkAtStart : MonoBehaviour {

    [SerializeField] private CameraManager myManager;

    IEnumerator Start() {
        GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(1.5f);
        myManager.enabled = true;
    }
}
