/*
 * Captures screenshots on key press: digit keys 0–3 choose a suffix that persists between
 * captures, and Q saves the screen as a PNG.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenshotMaker : MonoBehaviour
{
    int screenNumber;

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            screenNumber = 0;
        }
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            screenNumber = 1;
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            screenNumber = 2;
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            screenNumber = 3;
        }
        if (Input.GetKeyDown(KeyCode.Q))
        {
            // The name joins scene, resolution and suffix: scene Forest at 1920x1080 with suffix 2
            // gives TPW-Forest-1920x1080-2.png.
            ScreenCapture.CaptureScreenshot("TPW_Store_Screenshots/TPW-" + SceneManager.GetActiveScene().name + "-" + Screen.width + "x" + Screen.height + "-" + screenNumber + ".png");
        }
    }

}
