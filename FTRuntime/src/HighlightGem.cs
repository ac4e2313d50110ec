/*
 * Drives a gem's emission colour through short highlight animations. A normal highlight ramps from
 * the current emission to highlightColor and then down to half grey. A solution highlight ramps to
 * four times highlightColor and stays there. Both run through one stored coroutine, and starting
 * either one stops the other, so the two never write the colour at the same time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Experimental.GlobalIllumination;

public class HighlightGem: MonoBehaviour
{
    Coroutine highlight;
    Renderer renderer;
    public Color highlightColor;

    void Start()
    {
        renderer = GetComponent<Renderer>();
    }

    public void StartHighlight()
    {
        if (highlight != null)
        {
            StopCoroutine(highlight);
        }
        highlight = StartCoroutine(DoHighlight());

    }

    IEnumerator DoHighlight()
    {
        float lerptimer = 0;

        // Starting from the current colour lets an interrupted highlight carry on without a jump.
        Color startColor = renderer.material.GetColor("_EmissionColor");

        while (lerptimer < 1)
        {
            // At rate 5, full highlight is reached in about 0.2 s; the fade back at rate 10 takes
            // about 0.1 s.
            lerptimer += Time.deltaTime * 5;


            renderer.material.SetColor("_EmissionColor",
           Color.Lerp(startColor, highlightColor, lerptimer));

            yield return new WaitForSeconds(Time.deltaTime);

        }

        lerptimer = 0;

        while(lerptimer < 1)
        {
            lerptimer += Time.deltaTime*10;
            renderer.material.SetColor("_EmissionColor",
            Color.Lerp(highlightColor, Color.grey * 0.5f, lerptimer));

            yield return new WaitForSeconds(Time.deltaTime);
        }

        renderer.material.SetColor("_EmissionColor",
            Color.grey * 0.5f);

    }



    public void DoSolutionHighlight()
    {
        if (highlight != null)
        {
            StopCoroutine(highlight);
        }
        highlight = StartCoroutine(SolutionHighlight());

    }

    IEnumerator SolutionHighlight()
    {
        float lerptimer = 0;

        Color startColor = renderer.material.GetColor("_EmissionColor");

        while (lerptimer < 1)
        {
            lerptimer += Time.deltaTime * 3;


            renderer.material.SetColor("_EmissionColor",
           Color.Lerp(startColor, highlightColor * 4, lerptimer));

            yield return new WaitForSeconds(Time.deltaTime);

        }
    }
}
