/*
 * Blinks the emission of the red button's second material every half second and plays a sound each
 * cycle. It does this until the PaintingRotateInteractable on the same object reports completion,
 * which turns the red emission off and the green button's emission on. A report that is not a
 * completion restarts the blink loop. DelayTurningOffLight clears the red emission one frame after
 * it is started.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ButtonLights : MonoBehaviour
{
    [SerializeField] private GameObject redButton;
    [SerializeField] private GameObject greenButton;

    [SerializeField] private AudioEvent redLight;

    private AudioSource myAudio;

    /// <summary>
    /// Handle of the live blink coroutine. Each cycle stores its successor's handle here, so
    /// StopCoroutine always targets the running loop.
    /// </summary>
    private Coroutine flickerLights;

    private bool noRedLight;

    private void Start()
    {
        GetComponent<PaintingRotateInteractable>().onInteractableComplete += EnableLight;
        myAudio = GetComponent<AudioSource>();
        flickerLights = StartCoroutine(FlickerLights());
    }

    private IEnumerator FlickerLights()
    {
        yield return new WaitForSeconds(0.5f);

        // Emission is only switched on before completion, but the sound plays on every cycle.
        if (!noRedLight)
        {
            redButton.GetComponent<Renderer>().materials[1].EnableKeyword("_EMISSION");
        }

        redLight.Play(myAudio);

        yield return new WaitForSeconds(0.5f);

        redButton.GetComponent<Renderer>().materials[1].DisableKeyword("_EMISSION");

        flickerLights = StartCoroutine(FlickerLights());
    }

    public void EnableLight(bool onComplete,InteractableBase interactable = null)
    {
        if (onComplete)
        {
            noRedLight = true;
            if (flickerLights != null)
            {
                StopCoroutine(flickerLights);
            }

            noRedLight = true;
            redButton.GetComponent<Renderer>().materials[1].DisableKeyword("_EMISSION");
            greenButton.GetComponent<Renderer>().materials[1].EnableKeyword("_EMISSION");

        }
        else
        {
           // The current loop is stopped before a new one starts, so two blink loops never run at
           // once.
           if (flickerLights != null)
           {
               StopCoroutine(flickerLights);
           }
           flickerLights = StartCoroutine(FlickerLights());
        }

    }

    public IEnumerator DelayTurningOffLight()
    {
        // Waits one frame, then zeroes the emission colour and disables the keyword.
        yield return null;
        redButton.GetComponent<Renderer>().materials[1].SetColor("_EmissionColor", new Color(0, 0, 0, 0));
        redButton.GetComponent<Renderer>().materials[1].DisableKeyword("_EMISSION");
        redButton.GetComponent<Renderer>().materials[1] = redButton.GetComponent<Renderer>().materials[1];
    }
}
