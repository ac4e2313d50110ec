/*
 * After waiting one frame, turns literal backslash-n sequences in this object's text into real
 * line breaks and rebuilds the mesh.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ForceTMPUpdate : MonoBehaviour {

    public void UpdateText() {
        StartCoroutine(DelaySlightly());
    }

    private IEnumerator DelaySlightly() {
        yield return null;
        GetComponent<TMPro.TMP_Text>().text = GetComponent<TMPro.TMP_Text>().text.Replace("\\n", "\n");
        GetComponent<TMPro.TMP_Text>().ForceMeshUpdate(true, true);
    }
}
