/*
 * Closes a hatch when either of its first two interactables completes, records which item was
 * placed and sets the added hour and minute values. Later, VaultCompleted reopens the hatch and
 * reveals a screw. The hatch moves through coroutines that shift its local y by one unit per
 * second until it crosses a bound.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ClockPuzzle : PuzzleBase {

    int hoursBig = 1;
    int hoursSmall = 2;
    int addedHours = 12;
    int minutesBig;
    int minutesSmall;
    int addedMinutes;
    int hours;
    int minutes;
    bool oilPlaced;
    bool barPlaced;

    [SerializeField] TMP_Text hourBigFront;
    [SerializeField] TMP_Text hourBigBack;
    [SerializeField] TMP_Text hourSmallFront;
    [SerializeField] TMP_Text hourSmallBack;

    [SerializeField] TMP_Text minuteBigFront;
    [SerializeField] TMP_Text minuteBigBack;
    [SerializeField] TMP_Text minuteSmallFront;
    [SerializeField] TMP_Text minuteSmallBack;

    [SerializeField] TMP_Text time;

    [SerializeField] Transform flipBigHour;
    [SerializeField] Transform flipSmallHour;
    [SerializeField] Transform flipBigMinute;
    [SerializeField] Transform flipSmallMinute;
    [SerializeField] Transform hatch;
    [SerializeField] GameObject screw;
    bool screwShown;


    protected override void Start() {
        base.Start();
        
       
    }
    protected override void InteractableCompleted(bool isFinished, InteractableBase interactable) {
        base.InteractableCompleted(isFinished, interactable);
        // The finished item is found by its position in interactables: index 0 sets oilPlaced and
        // index 1 sets barPlaced. Whichever completes last leaves its added values in place.
        if (interactables.IndexOf(interactable) == 0) {
            CloseHatch();
            oilPlaced = true;
            addedMinutes = 9;
            addedHours = 13;
        }
        if (interactables.IndexOf(interactable) == 1) {
            CloseHatch();
            barPlaced = true;
            addedMinutes = 8;
            addedHours = 14;
        }
    }

    private void CloseHatch() {
        StartCoroutine(CloseHatchAnimation());
    }
    private IEnumerator CloseHatchAnimation() {
         while (hatch.localPosition.y > -0.029f) {
            hatch.localPosition -= Vector3.up * Time.deltaTime;
                yield return null;
        }
    }
    private IEnumerator OpenHatchAnimation()
    {
        while (hatch.localPosition.y < (0.029f + 0.0744f))
        {
            hatch.localPosition += Vector3.up * Time.deltaTime;
            yield return null;
        }
    }

    public void VaultCompleted() {
        // This runs at most once, and only after the index-0 interactable has completed. The
        // parent object must carry a BoxCollider, or the last line throws.
        if (!screwShown && oilPlaced) {
            screwShown = true;
            StartCoroutine(OpenHatchAnimation());
            if (screw != null)
            {
                screw.SetActive(true);
            }
            transform.parent.GetComponent<BoxCollider>().enabled = true;
        }
    }


}
