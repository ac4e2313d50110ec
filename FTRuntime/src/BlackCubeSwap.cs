/*
 * Puts the opaque material on the object's renderer at start. LerpMaterial fades that material's
 * alpha from 1 toward 0.5, one step per frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BlackCubeSwap : MonoBehaviour
{
    public float lerpSpeed = 3;
    public Material opaqueMat;
    public Material transparantMat;
    Renderer renderer;
    // Start is called before the first frame update
    void Start()
    {
        renderer = GetComponent<Renderer>();
        renderer.material = opaqueMat;
    }

    IEnumerator LerpMaterial()
    {
        float lerpTimer = 0;
        while (lerpTimer < 1)
        {
            Debug.Log(lerpTimer);
            // With lerpSpeed 3 at 60 fps the timer gains 0.05 a frame, so the fade takes about 20
            // frames; Mathf.Lerp clamps any overshoot past 1 to an alpha of 0.5.
            lerpTimer += lerpSpeed * Time.deltaTime;
            Color color = new Color(renderer.material.color.r, renderer.material.color.g, renderer.material.color.b, Mathf.Lerp(1, 0.5f, lerpTimer));
            renderer.material.color = color;
            yield return new WaitForEndOfFrame();
        }
    }
}
