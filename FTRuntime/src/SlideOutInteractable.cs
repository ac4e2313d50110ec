using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SlideOutInteractable : InteractableBase
{
    //The animation curve the card party uses to move its postion
    [SerializeField]
    AnimationCurve curve;
    //The travel distance of the card party
    [SerializeField]
    Vector3 endPosition;

    // Start is called before the first frame update
    protected override void Start()
    {
        base.Start();
    }
    protected override void Interact(Vector2 position)
    {
        base.Interact(position);
        if (!canBeInteractedWith)
            return;
        canBeInteractedWith = false;
        StartCoroutine(MoveToEndPositon());
    }
    IEnumerator MoveToEndPositon()
    {
        float timer = 0;
        Vector3 startPosition = transform.localPosition;
        while (timer < 1f)
        {
            transform.localPosition = Vector3.Lerp(startPosition, endPosition, curve.Evaluate(timer));
            yield return null;
            timer += Time.deltaTime;
        }
        transform.localPosition = Vector3.Lerp(startPosition, endPosition, curve.Evaluate(1));
        GetComponent<BoxCollider>().enabled = false;
    }
}
