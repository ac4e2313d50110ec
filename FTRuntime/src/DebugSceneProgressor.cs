/*
 * While DebugMode is on, the debug key loads the next scene in build order and the restart key
 * reloads the current one, both through LoadSceneAsync.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class DebugSceneProgressor : MonoBehaviour
{
    public bool DebugMode = true;
    public KeyCode DebugKey = KeyCode.Space;
    public KeyCode RestartKey = KeyCode.LeftControl;

    private void Update()
    {
        if (DebugMode)
        {
            if (Input.GetKeyDown(DebugKey))
            {
                // The modulo wraps around: with 5 scenes in the build, index 4 goes to 0.
                StartCoroutine(LoadSceneAsync.instance.LoadSceneAsyncByIndex((SceneManager.GetActiveScene().buildIndex + 1) % SceneManager.sceneCountInBuildSettings, true, true));
            }
            if (Input.GetKeyDown(RestartKey))
            {
                StartCoroutine(LoadSceneAsync.instance.LoadSceneAsyncByIndex(SceneManager.GetActiveScene().buildIndex, true, true));
            }
        }
    }
}
