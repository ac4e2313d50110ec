/*
 * Plays spark and spotlight-flicker effects. StartEmergencyFX starts audio on the object's first
 * two AudioSources, runs the big-spark and beam-blink coroutines and shows the side sparks.
 * StopEmergencyFX stops the coroutines, restores beam intensity and hides the sparks. While
 * EndNode is selected, the big spark and the first side spark pause.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EmergencyFXController : MonoBehaviour
{
    public GameObject cubeSpark;
    public VLB.VolumetricLightBeam lightBeam;
    public List<GameObject> sideSparks;
    /// <summary>
    /// Handle for BigSpark; null means no loop is running, which ToggleScreenLightingFX uses to
    /// avoid starting a second one.
    /// </summary>
    Coroutine sparkFX;
    Coroutine spotLightFX;
    AudioSource myAudio1;
    AudioSource myAudio2;
    [SerializeField] private SimpleAudioEvent sparkEvent;
    [SerializeField] private SimpleAudioEvent sparkLoop;

    [SerializeField] private CameraNode EndNode;

    /// <summary>
    /// Base beam intensity, read when BlinkSpotLight starts and restored by StopEmergencyFX.
    /// </summary>
    float startIntensity;
    public void StartEmergencyFX(bool fromLoad = false)
    {
        // Paired with the unsubscribe in StopEmergencyFX.
        EndNode.onNodeSelected += ToggleScreenLightingFX;

        // Needs at least two AudioSources on this object: the first plays spark bursts, the second
        // the loop.
        myAudio1 = GetComponents<AudioSource>()[0];
        myAudio2 = GetComponents<AudioSource>()[1];
        sparkEvent.Play(myAudio1, 0f);
        sparkLoop.Play(myAudio2, 0f);

        if (!fromLoad)
        sparkFX = StartCoroutine(BigSpark());

        spotLightFX = StartCoroutine(BlinkSpotLight());
        foreach (GameObject item in sideSparks)
        {
            item.SetActive(true);
        }
        // On load, the first side spark stays hidden and any BigSpark from an earlier call is
        // stopped, the same state as when EndNode is selected.
        if (fromLoad) 
        {
            sideSparks[0].SetActive(false);
            if (sparkFX != null)
                StopCoroutine(sparkFX);
        }
    }

    void ToggleScreenLightingFX(bool selected, CameraNode node)
    {
        if (selected)
        {
            sideSparks[0].SetActive(false); //only one of two so the other works with TV
            if (sparkFX != null)
            {
                StopCoroutine(sparkFX);
                // Cleared so that deselecting can start a fresh loop.
                sparkFX = null;
            }
        }
        else
        {
            sideSparks[0].SetActive(true);
            if (sparkFX == null)
                sparkFX = StartCoroutine(BigSpark());
        }
    }

    IEnumerator BigSpark()
    {
        while (true)
        {
            cubeSpark.SetActive(true);
            // Flash lasts 0.1–0.3 s, then a 5–9 s gap, with a spark sound at each change.
            yield return new WaitForSeconds(Random.Range(.1f, .3f));
            sparkEvent.Play(myAudio1, 0f);


            cubeSpark.SetActive(false);
            yield return new WaitForSeconds(Random.Range(5f, 9f));
            sparkEvent.Play(myAudio1, 0f);
        }
    }
     IEnumerator BlinkSpotLight()
    {
        startIntensity = lightBeam.intensityGlobal;
        while (true)
        {
            for (int i = 0; i < 3; i++)
            {
                // Offset from -2 to 5 around the base; for example, base 3 gives 1 to 8. Three
                // jolts of 0.05–0.12 s each, then base for 0.3–0.5 s.
                float value = Random.Range(-2f, 5f);
                lightBeam.intensityGlobal = startIntensity + value;

                yield return new WaitForSeconds(Random.Range(.05f, .12f));
            }
            lightBeam.intensityGlobal = startIntensity;
            yield return new WaitForSeconds(Random.Range(.3f, .5f));
        }
    }

    public void StopEmergencyFX()
    {
        if (sparkFX != null)
        StopCoroutine(sparkFX);
        if (spotLightFX != null)
        StopCoroutine(spotLightFX);

        lightBeam.intensityGlobal = startIntensity;
        foreach (GameObject item in sideSparks)
        {
            item.SetActive(false);
        }

        EndNode.onNodeSelected -= ToggleScreenLightingFX;
    }
}
