/*
 * A puzzle whose enable handling adds nothing to its base class.
 */
using UnityEngine;

public class ScrewdriverPlacePuzzle : PuzzleBase {


    protected override void OnEnable()
    {
        base.OnEnable();

    }



}
