/*
 * Shrinks UI on large screens once, at Start. It estimates the screen diagonal in inches and, on
 * desktops or on handheld devices that IsDeviceTablet accepts, multiplies each listed
 * CanvasScaler's reference resolution and divides each listed RectTransform's scale by the same
 * factor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;



public class DPIScaler : MonoBehaviour
{
    private float dpi = 96f;

    [SerializeField]
    private List<CanvasScaler> dpiCanvasScalers = new List<CanvasScaler>();

    [SerializeField]
    private List<RectTransform> dpiRectScalers = new List<RectTransform>();

    private List<Vector2> startResoltion = new List<Vector2>();
    private List<Vector3> startResoltionRect = new List<Vector3>();

    public float diagonalInches = 6.5f;
    
    void Start()
    {
        
        // An unknown dpi of 0 clamps to 80.
        dpi = Mathf.Clamp(Screen.dpi, 80, 250);

        float width = Screen.width / dpi;
        float height = Screen.height / dpi;
        float diagonalDisplayInches = Mathf.Sqrt(Mathf.Pow(width, 2) + Mathf.Pow(height, 2));
        if (SystemInfo.deviceType != DeviceType.Handheld || (SystemInfo.deviceType == DeviceType.Handheld && IsDeviceTablet()))
        {
            if (diagonalDisplayInches > 6.5f)
            {
                foreach (var item in dpiCanvasScalers)
                {
                    startResoltion.Add(item.referenceResolution);
                    // Factor is clamp(1 + (d - 6.5) / 30, 1, 2.125); e.g. 1920x1080 at 96 dpi
                    // gives d ≈ 22.95 and a factor ≈ 1.55, and the 2.125 cap is reached at about
                    // 40.25 inches.
                    item.referenceResolution = startResoltion[dpiCanvasScalers.IndexOf(item)] * Mathf.Clamp(1 + (diagonalDisplayInches - 6.5f) / 30f, 1f, 2.125f);
                }

                foreach (var item in dpiRectScalers)
                {
                    startResoltionRect.Add(item.localScale);
                    item.localScale = startResoltionRect[dpiRectScalers.IndexOf(item)] / Mathf.Clamp(1 + (diagonalDisplayInches - 6.5f) / 30f, 1f, 2.125f);
                }
            }
        }
    }

    
    public bool IsDeviceTablet() {

        // Unlike Start, uses the raw dpi, so a dpi of 0 or less never counts as a tablet; e.g.
        // 2048x1536 at 264 dpi gives about 9.7 inches, a tablet.
        if (Screen.dpi <= 0f)
        {
            return false;
        }
        float width = Screen.width / Screen.dpi;
        float height = Screen.height / Screen.dpi;
        float diagonalDisplayInches = Mathf.Sqrt(Mathf.Pow(width, 2) + Mathf.Pow(height, 2));
        if (diagonalDisplayInches >= 6.5f) 
        {
            return true;
        }
        return false;
    }
}
