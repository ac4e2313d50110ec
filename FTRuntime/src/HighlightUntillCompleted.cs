/*
 * A tutorial highlight kept on an interactable until the player uses it. The highlight sprite
 * pulses while waiting; the first completion report from the target stops it and raises
 * onHighlightDone, which the highlight managers use to save their progress. Stop ends the
 * highlight without raising it, as when progress is restored.
 */
using UnityEngine;

public class HighlightUntillCompleted : MonoBehaviour
{
    public delegate void HighlightDone(bool done, HighlightUntillCompleted highlighter);

    [SerializeField]
    private InteractableBase target;

    [SerializeField]
    private SpriteRenderer highlight;

    [SerializeField]
    private float maxAlpha = 0.6f;

    /// <summary>
    /// Seconds for the highlight to fade in and out once.
    /// </summary>
    [SerializeField]
    private float pulseDuration = 1f;

    public HighlightDone onHighlightDone;

    private bool stopped;

    private void Start()
    {
        if (target && !stopped) target.onInteractableComplete += TargetCompleted;
    }

    private void Update()
    {
        if (stopped || !highlight) return;
        Color color = highlight.color;
        color.a = maxAlpha * Mathf.PingPong(Time.time * 2f / pulseDuration, 1f);
        highlight.color = color;
    }

    private void TargetCompleted(bool isFinished, InteractableBase interactable)
    {
        if (stopped) return;
        Stop();
        if (onHighlightDone != null) onHighlightDone(true, this);
    }

    public void Stop()
    {
        stopped = true;
        if (target) target.onInteractableComplete -= TargetCompleted;
        if (highlight)
        {
            Color color = highlight.color;
            color.a = 0;
            highlight.color = color;
        }
    }
}
