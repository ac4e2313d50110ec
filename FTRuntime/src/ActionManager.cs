/*
 * Keeps one ActionManager across scene loads: the first instance becomes the shared one, and later
 * copies destroy their own GameObject.
 */
using UnityEngine;

public class ActionManager : MonoBehaviour
{

    public static ActionManager instance;

    void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
        }

        DontDestroyOnLoad(gameObject);
    }



}
