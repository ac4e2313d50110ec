/*
 * Runs a zoom-then-interact tutorial for a switch and turns on a set of lights when the switch
 * completes. Start hooks the switch's completion event and the zoomed camera node's selection
 * event, and selecting or leaving that node swaps which hint is shown. The completed flag stops
 * further hint changes. EnableLights then unhooks the node, hides both hints, shows the screen
 * effect and turns on emission after a short wait.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnableAllPCLights : MonoBehaviour
{
    [SerializeField] private List<Renderer> lightsToEnable;
    [SerializeField] private GameObject screenWithFX;
    [SerializeField] private CameraNode zoomedNode;

    bool completed = false;
    void Start()
    {
        // FlickSwitchInteractable raises this with true from CompleteInteractable, so the first
        // flick turns the lights on.
        GetComponent<FlickSwitchInteractable>().onInteractableComplete += EnableLights;
        if (!completed)
        {
            StartCoroutine(ActivateHint());
            zoomedNode.onNodeSelected += TurnOffTutorial;
        }
    }

    /// <summary>
    /// Waits one second, then shows the zoom hint, or clears both hints if the switch completed
    /// during that second.
    /// </summary>
    IEnumerator ActivateHint()
    {
        yield return new WaitForSeconds(1f);
        if (!completed)
        {
            TutorialManager.instance.ActivateHint("StartZoom", 3f);
        }
        else
        {
            TutorialManager.instance.DeactivateHint("StartZoom");
            TutorialManager.instance.DeactivateHint("StartInteract");
        }
    }

    void TurnOffTutorial(bool isSelected, CameraNode zoomedNode)
    {
        if (isSelected && !completed)
        {
            TutorialManager.instance.DeactivateHint("StartZoom");
            TutorialManager.instance.ActivateHint("StartInteract", 3f);
        }
        else if (!completed)
        {
            // Leaving the zoomed node before completion clears both hint identifiers and shows the
            // zoom hint again, so the prompts start over.
            TutorialManager.instance.DeactivateHint("StartInteract");
            TutorialManager.instance.RemoveIdentifier("StartZoom");
            TutorialManager.instance.RemoveIdentifier("StartInteract");
            TutorialManager.instance.ActivateHint("StartZoom", 3f);
        }
    }

    public void EnableLights(bool onComplete, InteractableBase interactable = null)
    {
        if (onComplete)
        {
            zoomedNode.onNodeSelected -= TurnOffTutorial;
            completed = true;
            TutorialManager.instance.DeactivateHint("StartInteract");
            TutorialManager.instance.DeactivateHint("StartZoom");
            screenWithFX.SetActive(true);
            StartCoroutine(EnableLightsSequence());
        }
    }

    IEnumerator EnableLightsSequence()
    {
        yield return new WaitForSeconds(1.5f);

        foreach (Renderer lightInside in lightsToEnable)
        {
            // For the renderer named LEDLeft the keyword is set on its second material (index 1);
            // every other renderer uses its main material.
            if(lightInside.gameObject.name == "LEDLeft")
            {
                lightInside.materials[1].EnableKeyword("_EMISSION");
            }
            else
            {
                lightInside.material.EnableKeyword("_EMISSION");
            }
        }
    }
}
