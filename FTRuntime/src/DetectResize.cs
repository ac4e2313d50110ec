/*
 * Watches the window size. In windowed mode (forceResize, set by the settings menu) a resize by
 * the player is corrected to 16:9, keeping the side that was changed; after any change the
 * vignette is rescaled to the new screen.
 */
using UnityEngine;

public class DetectResize : MonoBehaviour
{
    public bool forceResize;

    private int lastWidth;
    private int lastHeight;

    private void Start()
    {
        lastWidth = Screen.width;
        lastHeight = Screen.height;
    }

    private void Update()
    {
        int width = Screen.width;
        int height = Screen.height;
        if (width == lastWidth && height == lastHeight) return;

        if (forceResize && width * 9 != height * 16)
        {
            if (width != lastWidth)
                height = Mathf.RoundToInt(width * 9f / 16f);
            else
                width = Mathf.RoundToInt(height * 16f / 9f);
            Screen.SetResolution(width, height, false);
        }

        lastWidth = width;
        lastHeight = height;

        VignetteBehaviour vignette = FindObjectOfType<VignetteBehaviour>();
        if (vignette) vignette.RescaleVignette();
    }
}
