/*
 * An outline drawn by this object's renderers through their materials' outline colour and width.
 * It shows at outlineWidth; with dynamicOutline on (set when the object should draw the eye) the
 * width pulses between zero and outlineWidth.
 */
using UnityEngine;

public class Outline : MonoBehaviour
{
    [SerializeField]
    private Color outlineColor = Color.white;

    [SerializeField]
    private float outlineWidth = 2f;

    /// <summary>
    /// Pulses per second while dynamicOutline is on.
    /// </summary>
    [SerializeField]
    private float pulseSpeed = 1f;

    public bool dynamicOutline;

    private Renderer[] renderers;
    private float shownWidth = -1f;

    private void Start()
    {
        renderers = GetComponentsInChildren<Renderer>();
        foreach (Renderer outlined in renderers)
            outlined.material.SetColor("_OutlineColor", outlineColor);
    }

    private void Update()
    {
        float width = outlineWidth;
        if (dynamicOutline)
            width *= 0.5f - 0.5f * Mathf.Cos(Time.time * pulseSpeed * 2f * Mathf.PI);
        if (width == shownWidth) return;

        shownWidth = width;
        foreach (Renderer outlined in renderers)
            outlined.material.SetFloat("_OutlineWidth", width);
    }
}
