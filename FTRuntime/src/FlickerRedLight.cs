/*
 * Makes a light flash red for as long as a flag stays set. Start saves the light colour, beam
 * colour and tank emission colour. FlickerRed, started as a coroutine by another script, switches
 * between red and those saved colours every half second. Start must run before the coroutine,
 * because the restore colours come from it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using VLB;

public class FlickerRedLight : MonoBehaviour
{
    private Color startColor;
    private Color startColorBeam;
    private Light myLight;
    private VolumetricLightBeam lightBeam;
    [SerializeField] private Renderer tankRenderer;
    [SerializeField] private Renderer tankGlass;
    private Color originalColor;

    // Start is called before the first frame update
    void Start()
    {
        myLight = GetComponent<Light>();
        lightBeam = GetComponent<VolumetricLightBeam>();
        startColor = myLight.color;
        startColorBeam = lightBeam.color;
        // Material slot 1 is used here and during the flicker, so the renderer needs at least two
        // materials.
        originalColor = tankRenderer.materials[1].GetColor("_EmissionColor");
    }
    /// <summary>
    /// Checked once per one-second cycle, so setting it false lets the current cycle finish before
    /// the loop exits.
    /// </summary>
    public bool activated = true;
    public IEnumerator FlickerRed()
    {
        while (activated)
        {
            GetComponent<VolumetricDustParticles>().enabled = false;
            myLight.color = Color.red;
            lightBeam.color = Color.red;
            tankRenderer.materials[1].SetColor("_EmissionColor", Color.red * 5);
            tankGlass.material.SetColor("_EmissionColor", new Color(0.5f,0.07f,0.07f) * 2);
            yield return new WaitForSeconds(0.5f);
            myLight.color = startColor;
            lightBeam.color = startColorBeam;
            tankRenderer.materials[1].SetColor("_EmissionColor", originalColor);
            // The glass returns to a fixed grey rather than to a saved colour.
            tankGlass.material.SetColor("_EmissionColor", Color.grey);
            yield return new WaitForSeconds(0.5f);
        }
        // Reached only when the loop exits on the flag; stopping the coroutine from outside leaves
        // the dust particles disabled.
        GetComponent<VolumetricDustParticles>().enabled = true;
    }
}
