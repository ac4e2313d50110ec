/*
 * Keeps a lab room busy: hoses shake in endless rounds, and one random button from a list turns on
 * and off.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LabRoomActivity : MonoBehaviour
{
    [SerializeField] private List<Renderer> flickBtns;

    Renderer currentFlickBtn;

    [SerializeField] private List<Transform> hoses;

    void Start()
    {
        StartCoroutine(RandomizeFlickBtns());

        TweenHoses();



    }

    private void TweenHoses()
    {
        var sequence = DOTween.Sequence();

        foreach (Transform hose in hoses)
        {
            // Each hose gets a new integer strength from -10 to 9 on the z axis for each
            // five-second round, since OnComplete rebuilds the sequence.
            sequence.Join(hose.DOShakeRotation(5, new Vector3(0, 0, Random.Range(-10, 10)), 0, 75).SetEase(Ease.InOutCirc));
        }

        sequence.OnComplete(TweenHoses);
    }

    IEnumerator RandomizeFlickBtns()
    {
        while(true)
        {
            // About 35% of ticks show a random button and hide the previous one, which may pick
            // the same button again; the other ticks hide the current button.
            if (Random.Range(0f, 1f) > 0.65f)
            {
                if (currentFlickBtn != null)
                {
                    currentFlickBtn.gameObject.SetActive(false);
                }

                int rndmBtn = Random.Range(0, flickBtns.Count);
                currentFlickBtn = flickBtns[rndmBtn];
                flickBtns[rndmBtn].gameObject.SetActive(true);
            }

            else if (currentFlickBtn != null)
            {
                currentFlickBtn.gameObject.SetActive(false);
            }

            yield return new WaitForSeconds(Random.Range(2, 10));
        }
    }
}
