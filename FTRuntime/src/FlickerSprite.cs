/*
 * Flickers sprites through their alpha in one of two modes, picked by endFlicker. The plain mode
 * offsets the alpha of every listed sprite from the first sprite's starting colour in bursts, and
 * restores it between pauses. The end mode drives only the first sprite with DOTween fades that
 * alternate between jittery bursts near 0.5 and near 0.2. StopFlicker halts whichever coroutine is
 * stored, kills its tweens and fades the first sprite out.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FlickerSprite : MonoBehaviour
{
    [SerializeField] private List<SpriteRenderer> renderersToFlicker;

    private Color startColor;

    public float minIntensity = -0.2f;
    public float maxIntensity = 0.1f;
    public float minFlickerAmount = 1;
    public float maxFlickerAmount = 4;

    public float minDelay = 3;
    public float maxDelay = 5;

    [SerializeField] private bool flickerOnStart;

    public bool isActive = true;

    [SerializeField] private bool endFlicker;

    Coroutine flickerSequence;

    private void Start()
    {

        startColor = renderersToFlicker[0].color;   

        if (flickerOnStart)
        {
            StartFlicker();
        }
    }

    public void StartFlicker()
    {

        if(endFlicker)
        {
            flickerSequence = StartCoroutine(EndFlicker());

            return;
        }

        flickerSequence = StartCoroutine(FlickerLight());
    }

    public void StopFlicker()
    {
        if(flickerSequence != null)
        {
            StopCoroutine(flickerSequence);
        }

        isActive = false;
        // Kills running fades first, so a burst tween still in flight does not fight the fade-out.
        renderersToFlicker[0].DOKill();
        renderersToFlicker[0].DOFade(0, 0.5f);
    }

    IEnumerator EndFlicker()
    {

        while (isActive)
        {

            renderersToFlicker[0].DOFade(0.5f, 1);

            yield return new WaitForSeconds(1);



            float randomNmbr = Random.Range(minFlickerAmount, maxFlickerAmount);

            // One offset is drawn per burst, so every step in it aims at the same alpha; for
            // example, 0.5 - 0.1 = 0.4.
            float rndmIntensity = Random.Range(minIntensity, maxIntensity);

            for (int i = 0; i < randomNmbr; i++)
            {
                float tweenTime = Random.Range(0.05f, 0.1f);

                renderersToFlicker[0].DOFade(0.5f + rndmIntensity, tweenTime);


                // Waiting the tween's own length lets each step finish before the next one starts.
                yield return new WaitForSeconds(tweenTime);
            }

            renderersToFlicker[0].DOFade(0.2f, 1);


            yield return new WaitForSeconds(1);


            randomNmbr = Random.Range(minFlickerAmount, maxFlickerAmount);

            rndmIntensity = Random.Range(minIntensity, maxIntensity);

            for (int i = 0; i < randomNmbr; i++)
            {
                float tweenTime = Random.Range(0.05f, 0.1f);

                renderersToFlicker[0].DOFade(0.2f + rndmIntensity, tweenTime);


                yield return new WaitForSeconds(tweenTime);
            }

            yield return new WaitForSeconds(Random.Range(0.5f, 1f));

        }
    }

    IEnumerator FlickerLight()
    {
        // isActive is checked once per cycle; StopFlicker also stops the coroutine directly.
        while (isActive)
        {

            float randomNmbr = Random.Range(minFlickerAmount, maxFlickerAmount);

            for (int i = 0; i < randomNmbr; i++)
            {
                float random = Random.Range(minIntensity, maxIntensity);


                foreach (SpriteRenderer renderer in renderersToFlicker)
                {
                    // With the default offsets, alpha ranges from the starting alpha minus 0.2 to
                    // the starting alpha plus 0.1.
                    renderer.color = new Color(startColor.r, startColor.g, startColor.b, startColor.a + random);

                }

                yield return new WaitForSeconds(Random.Range(0.05f, 0.1f));
            }

            foreach (SpriteRenderer renderer in renderersToFlicker)
            {
                renderer.color = startColor;

            }

            yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
        }
    }
}
