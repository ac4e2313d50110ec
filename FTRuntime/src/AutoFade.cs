/*
 * Holds an image fully black for one second, then fades its alpha to zero over half a second,
 * ignoring time scale.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AutoFade : MonoBehaviour
{
    private IEnumerator Start()
    {
        GetComponent<Image>().color = Color.black;

        yield return new WaitForSeconds(1f);

        GetComponent<Image>().CrossFadeAlpha(0f, 0.5f, true);
    }
}
