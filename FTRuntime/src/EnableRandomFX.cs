/*
 * Flashes lightning objects at random. Started from Start, a loop hides the last one shown, shows
 * a random one about 80% of the time, and then waits a random delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnableRandomFX : MonoBehaviour
{
    public List<GameObject> lightningFX;

    GameObject previousLightning;

    public float minDelay;
    public float maxDelay;
    void Start()
    {
        StartRandomLightningFX();
    }
    public void StartRandomLightningFX()
    {
        StartCoroutine(ToggleRandomFX());
    }

    IEnumerator ToggleRandomFX()
    {
        while(true)
        {
            if (previousLightning != null)
            {
                previousLightning.SetActive(false);
            }


            // Values above 0.2 from 0–1 pass, so roughly one interval in five stays dark.
            if(Random.Range(0f,1f) > .2f)
            {
                // Integer Random.Range excludes the upper bound, so any index from 0 to Count-1
                // can be drawn; the list must not be empty.
                GameObject randomLightning = lightningFX[Random.Range(0, lightningFX .Count)];
                randomLightning.SetActive(true);
                previousLightning = randomLightning;
            }


            yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
        }
    }
}
