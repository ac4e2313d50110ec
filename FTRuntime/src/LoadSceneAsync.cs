/*
 * Loads a build scene in the background. With allowSceneActivation false the loaded scene waits,
 * ready, until AllowSceneActivation is called (the intro plays on meanwhile); with true it becomes
 * active as soon as it is loaded. highPriority gives the load the foreground's loading priority.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneAsync : MonoBehaviour
{
    public static LoadSceneAsync instance;

    private AsyncOperation operation;

    private void Awake()
    {
        instance = this;
    }

    public IEnumerator LoadSceneAsyncByIndex(int buildIndex, bool allowSceneActivation, bool highPriority)
    {
        Application.backgroundLoadingPriority = highPriority ? ThreadPriority.High : ThreadPriority.Low;
        operation = SceneManager.LoadSceneAsync(buildIndex);
        operation.allowSceneActivation = allowSceneActivation;
        while (!operation.isDone)
            yield return null;
        operation = null;
    }

    public void AllowSceneActivation()
    {
        if (operation != null) operation.allowSceneActivation = true;
    }
}
