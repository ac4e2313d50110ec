/*
 * Shows this object's Image for 0.15 s after a 0.15 s delay, then hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlickerOn : MonoBehaviour {
    IEnumerator Start() {
        yield return new WaitForSeconds(0.15f);
        GetComponent<UnityEngine.UI.Image>().enabled = true;
        yield return new WaitForSeconds(0.15f);
        GetComponent<UnityEngine.UI.Image>().enabled = false;
    }
}
