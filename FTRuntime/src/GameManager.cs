/*
 * Exposes the current puzzle scene-wide through a static instance that the latest Awake
 * overwrites.
 */
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public PuzzleBase CurrentPuzzle;

    private void Awake()
    {
        instance = this;

    }


}
