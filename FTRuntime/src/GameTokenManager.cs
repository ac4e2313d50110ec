/*
 * Holds which of the two player variants this device plays: token id 0 is the bee, 1 the
 * butterfly. It is chosen in the menus through SetTokenID and read by the puzzles of every
 * chapter, so the first manager survives scene loads and later copies destroy themselves.
 */
using UnityEngine;

public class GameTokenManager : MonoBehaviour
{
    public static GameTokenManager instance;

    /// <summary>
    /// 0 bee, 1 butterfly; puzzles use it as an index into their per-variant lists.
    /// </summary>
    [SerializeField]
    public int id;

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

    public void SetTokenID(int tokenId)
    {
        id = tokenId;
    }
}
