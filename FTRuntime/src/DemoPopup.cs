/*
 * The demo's time limit. StartTimer, called when a level's start overlay is removed, starts
 * counting play time (enableTimer pauses the count while off). When demoDuration has passed it
 * shows its popup and stops play: the popup blocks the screen, a menu counts as open and
 * interaction is disabled, and that state is held every frame from then on.
 */
using UnityEngine;

public class DemoPopup : MonoBehaviour
{
    public static DemoPopup instance;

    public bool enableTimer = true;

    [SerializeField]
    private float demoDuration = 900f;

    [SerializeField]
    private CanvasGroup popup;

    private bool timerStarted;
    private float playedTime;
    private bool timeUp;

    private void Awake()
    {
        instance = this;
        if (popup)
        {
            popup.alpha = 0;
            popup.blocksRaycasts = false;
            popup.interactable = false;
        }
    }

    /// <summary>
    /// Starts the count once; later calls keep the time already played.
    /// </summary>
    public void StartTimer()
    {
        timerStarted = true;
    }

    private void Update()
    {
        if (timeUp)
        {
            StopPlay();
            return;
        }
        if (!timerStarted || !enableTimer) return;

        playedTime += Time.unscaledDeltaTime;
        if (playedTime >= demoDuration)
        {
            timeUp = true;
            ShowPopup();
            StopPlay();
        }
    }

    private void ShowPopup()
    {
        if (!popup) return;
        popup.gameObject.SetActive(true);
        popup.alpha = 1;
        popup.blocksRaycasts = true;
        popup.interactable = true;
    }

    private void StopPlay()
    {
        if (!InteractionManager.instance) return;
        if (!InteractionManager.instance.menuActive) InteractionManager.instance.SetMenuActive(true);
        if (InteractionManager.instance.GetInteractionMode() != E_InteractionMode.Disabled)
            InteractionManager.instance.SetInteractionMode(E_InteractionMode.Disabled, true);
    }
}
