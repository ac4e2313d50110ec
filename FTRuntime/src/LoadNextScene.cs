/*
 * Loads the next scene in build order, wrapping from the last scene back to index 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadNextScene : MonoBehaviour
{
    public void NextScene()
    {
        StartCoroutine(LoadSceneAsync.instance.LoadSceneAsyncByIndex((SceneManager.GetActiveScene().buildIndex + 1) % SceneManager.sceneCountInBuildSettings, true, true));
    }
}
