/*
 * Slides the object's first child toward a fixed local position, once, on the first click that
 * finds it interactable, then stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An interactable box that slides open once when clicked
/// </summary>
public class MatchInteractable : InteractableBase
{

  protected override void Start()
  {
    base.Start();
  }

  protected override void Interact(Vector2 position)
  {
    base.Interact(position);
    if (!canBeInteractedWith) return;

    canBeInteractedWith = false;
    StartCoroutine(OpenBox());
  }

  private IEnumerator OpenBox()
  {
    Vector3 targetPosition = new Vector3(-0.534f, 1.0189f, 0.2804f);

    // MoveTowards lands exactly on the target once it is within one step, so this equality ends
    // the loop; speed is a third of a unit per second.
    while(transform.GetChild(0).localPosition != targetPosition)
    {
      transform.GetChild(0).localPosition = Vector3.MoveTowards(transform.GetChild(0).localPosition, targetPosition, Time.deltaTime / 3);
      yield return null;
    }
  }
}
