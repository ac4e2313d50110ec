/*
 * Starts loading build index 1 at once, fades the screen after 7 s, and one second later lets the
 * loaded scene activate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntroSceneLoad : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(LoadSceneAsync.instance.LoadSceneAsyncByIndex(1, false, false));
        StartCoroutine(fadeToBlack());
    }

    IEnumerator fadeToBlack()
    {
        yield return new WaitForSeconds(7f);
        FindObjectOfType<FadeImage>().Fade(1, 0.5f, true);
        yield return new WaitForSeconds(1f);
        LoadSceneAsync.instance.AllowSceneActivation();
    }
}
