/*
 * Stress-tests puzzles. It picks up every diamond, waits one second, then every 0.01 seconds
 * completes a random entry among the first three of one of two puzzle lists, chosen evenly. This
 * runs until the object is deactivated or destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CrashTestDiamond : MonoBehaviour
{
  public List<PickUpInteractable> diamonds;
  public List<PlaceInteractable> cilinderPuzzles;
  public List<ButtonInteractable> buttonCilinderPuzzles;

  IEnumerator Start()
  {
    foreach (var diamond in diamonds)
    {
      diamond.PickUp();
    }

    yield return new WaitForSeconds(1);

    StartCoroutine(ClickDiamonds());
  }

  IEnumerator ClickDiamonds() {
    while (true) {
      int idx = Random.Range(0, 3);
      bool useButton = Random.Range(0, 2) == 0;

      if (useButton) {
        cilinderPuzzles[idx].CompleteInteractable(true, cilinderPuzzles[idx]);
      } else {
        buttonCilinderPuzzles[idx].CompleteInteractable(true, buttonCilinderPuzzles[idx]);
      }

      yield return new WaitForSeconds(0.01f);
    }
  }
}
