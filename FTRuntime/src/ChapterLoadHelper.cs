/*
 * Carries the chapter to load through the "ChapterLoader" scene. Menus and transitions set
 * levelToLoad (and loadSaveData) before loading that scene, whose ChapterLoad reads it on waking,
 * so the first helper survives scene loads and later copies destroy themselves. ChapterLoad
 * reports FinishedLoadImmediately right after the chapter is loaded additively and FinishedLoad
 * two seconds later; each raises its delegate for the chapter's scripts.
 */
using UnityEngine;

public class ChapterLoadHelper : MonoBehaviour
{
    public delegate void LoadFinished();

    public static ChapterLoadHelper instance;

    /// <summary>
    /// Scene name of the chapter to load; "" reloads nothing.
    /// </summary>
    [SerializeField]
    public string levelToLoad = "";

    /// <summary>
    /// Set when the chapter should restore its saved data; the Serializer clears it once used.
    /// </summary>
    public bool loadSaveData;

    public LoadFinished onFinishedLoadImmediately;
    public LoadFinished onFinishedLoad;

    private void Awake()
    {
        if (instance && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void FinishedLoadImmediately()
    {
        if (onFinishedLoadImmediately != null) onFinishedLoadImmediately();
    }

    public void FinishedLoad()
    {
        if (onFinishedLoad != null) onFinishedLoad();
    }
}
