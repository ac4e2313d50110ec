/*
 * Scales this object uniformly to the screen against an 800 by 480 reference, sets the main
 * camera's orthographic size from the same ratios, and can hand a derived scale factor to a parent
 * InventoryVisualiser. Start does this once, and RescaleVignette repeats it on every focus change.
 * SetWindow separately requests 16:9 window sizes.
 */
using UnityEngine;

public class VignetteBehaviour : MonoBehaviour
{
    /// <summary>
    /// Reference resolution at which the scale is exactly 1.
    /// </summary>
    private float startWidth = 800f;
    private float startHeight = 480f;

    private int width, height;
    private float widthRatio, heightRatio;

    private Camera camera;
    private float startSize;

    public bool setScalingFactor = true;

    // Start is called before the first frame update
    void Start()
    {
        if (Camera.main)
        {
            camera = Camera.main;
        }
        startSize = camera.orthographicSize;
        width = Screen.width;
        height = Screen.height;
        // Dividing the int screen size by a float reference gives a fractional ratio rather than
        // integer division.
        widthRatio = width / startWidth;
        heightRatio = height / startHeight;
        // The smaller ratio wins, so the object fits both dimensions; for example, a 1600 by 480
        // screen gives ratios 2 and 1, a scale of 1, and an orthographic size of 2.33 * 1 / 2 =
        // 1.165.
        if (widthRatio < heightRatio)
        {
            transform.localScale = new Vector3(widthRatio, widthRatio, 1);
        }
        else
        {
            transform.localScale = new Vector3(heightRatio, heightRatio, 1);
        }
        camera.orthographicSize = 2.33f * heightRatio / widthRatio;

        if(setScalingFactor)
        {
            // Stores the scale times 1.2 on the nearest InventoryVisualiser found on this object
            // or its parents.
            GetComponentInParent<InventoryVisualiser>().vignetteScaleFactor = transform.localScale.x*1.2f;
        }
    }

    public void SetWindow()
    {
        int width = Screen.width;
        int height = Screen.height;
        double normalHeight = (double)width / 16 * 9;
        Screen.SetResolution(width, (int)Mathf.Round((float)normalHeight), false);
        // Uses the height read before the first call, so a 1920 by 1200 screen requests 1920 by
        // 1080, then 2133 by 1200, both windowed.
        Screen.SetResolution((int)Mathf.Round((float)((double)height / 9 * 16)), height, false);
    }
    /// <summary>
    /// Runs on both gaining and losing focus, since hasFocus is ignored.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        RescaleVignette();
    }
    public void RescaleVignette()
    {
        if (camera == null)
        {
            camera = Camera.main;
        }
        if (camera == null)
        {
            return;
        }
        width = Screen.width;
        height = Screen.height;
        widthRatio = width / startWidth;
        heightRatio = height / startHeight;
        if (widthRatio < heightRatio)
        {
            transform.localScale = new Vector3(widthRatio, widthRatio, 1);
        }
        else
        {
            transform.localScale = new Vector3(heightRatio, heightRatio, 1);
        }
        camera.orthographicSize = 2.33f * heightRatio / widthRatio;

        if (setScalingFactor)
        {
            GetComponentInParent<InventoryVisualiser>().vignetteScaleFactor = transform.localScale.x * 1.2f;
        }
    }
}
