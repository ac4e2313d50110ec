/*
 * Keeps snow flakes drifting and pulsing: each child RectTransform wanders within 50 units of its
 * start and varies its scale. The whole effect is reparented to whichever listed camera view
 * becomes active.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SnowEffectBehaviour : MonoBehaviour
{
    [SerializeField]
    private List<Camera2DView> activeViews;

    private void Start()
    {
        CameraManager2D.instance.onViewChanged += CheckActiveView;
        foreach (RectTransform transform in GetComponentsInChildren<RectTransform>())
        {
            // GetComponentsInChildren includes this object's own RectTransform, so the check keeps
            // the container still and animates only the flakes.
            if (transform != gameObject.GetComponent<RectTransform>())
            {
                StartCoroutine(MoveLittle(transform));
            }

            if (transform != gameObject.GetComponent<RectTransform>())
            {
                StartCoroutine(ScaleLittle(transform));
            }
        }
    }

    private void CheckActiveView(Camera2DView newView)
    {
        if (activeViews.Contains(newView))
        {
            // worldPositionStays false keeps the local layout, so the snow sits the same way in
            // each view.
            transform.SetParent(newView.transform, false);
        }
    }

    private IEnumerator MoveLittle(RectTransform transform)
    {
        Vector2 startPos = transform.anchoredPosition;

        while (true)
        {
            float time = Random.Range(2.5f, 4.5f);
            // Each target is measured from the original position rather than the last one, so
            // flakes never drift away over time.
            transform.DOAnchorPos(startPos + (Random.insideUnitCircle * 50f), time);
            yield return new WaitForSeconds(time);
        }
    }

    private IEnumerator ScaleLittle(RectTransform transform)
    {
        Vector3 StartScale = transform.localScale;

        while (true)
        {
            float time = Random.Range(2.5f, 4.5f);
            // Only x and y change, by at most 0.2 each; z keeps its start scale.
            transform.DOScale(StartScale + (Vector3)(Random.insideUnitCircle / 5f), time);
            yield return new WaitForSeconds(time);
        }
    }
}
