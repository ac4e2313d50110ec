using UnityEngine;

public class SliderPuzzle : PuzzleBase
{
    // Start is called before the first frame update
    protected override void Start()
    {
	    
	    base.Start();
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
	    
	    base.InteractableCompleted(isFinished, interactable);
    }
    protected override void OnEnable()
    {
	    base.OnEnable();
    }
}
