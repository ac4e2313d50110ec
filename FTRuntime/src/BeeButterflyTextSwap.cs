/*
 * For each entry, points a localized text at either the bee term or the butterfly term, depending
 * on the game id. This is done once in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

/// <summary>
/// Groups the two other terms with the Localize component whose term gets replaced.
/// </summary>
[System.Serializable]
public class TextSwapContainer
{
    public LocalizedString beeTerm;
    public LocalizedString butterflyTerm;
    public Localize textToset;
}

public class BeeButterflyTextSwap : MonoBehaviour
{
    public List<TextSwapContainer> swapContainer;


    // Start is called before the first frame update
    void Start()
    {
        foreach (var entry in swapContainer)
        {
            // Id 0 picks the bee term, and any other id picks the butterfly term.
            if (GameTokenManager.instance.id == 0)
            {
                entry.textToset.Term = entry.beeTerm.mTerm;
            }
            else
            {
                entry.textToset.Term = entry.butterflyTerm.mTerm;
            }
        }
    }
}
