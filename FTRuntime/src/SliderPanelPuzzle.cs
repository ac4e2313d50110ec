using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SliderPanelPuzzle : PuzzleBase
{
	//The animation curve the panel uses to move its postion
	[SerializeField]
	AnimationCurve curve;
    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable)
    {
        base.InteractableCompleted(isFinished, interactable);
    }
    public IEnumerator StartAnimation()
    {
		float timer = 0;
		while (timer < 1)
		{
			transform.localEulerAngles = new Vector3(0,0,-180) + Vector3.up * 180 * curve.Evaluate(timer);
			yield return null;
			timer += Time.deltaTime;
		}
	}
    protected override void OnEnable()
    {
	    StartCoroutine(StartAnimation());
    }
}
