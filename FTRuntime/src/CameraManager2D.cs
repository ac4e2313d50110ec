/*
 * Moves a camera between linked Camera2DView nodes and shows arrow buttons for the neighbours each
 * node has. StartViewChange picks the next node and sets isTransitioning. A drag waits for the
 * click release to call EndViewChange, while immediate changes start the fade at once. Every
 * frame, Update tilts the camera toward the pan direction, eases it back afterwards and pulls it
 * back slightly for downward moves. FadeOutScene swaps the current node behind a short black fade
 * and then raises onViewChanged. Drag gestures only count while InteractionManager reports a
 * Rotate action and the click has not yet been released.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CameraManager2D : CameraManager
{
    public delegate void ViewChanged(Camera2DView view);

    public static CameraManager2D instance;
    public ViewChanged onViewChanged;

    /// <summary>
    /// The camera snaps to this node in Start and it becomes the first currentView.
    /// </summary>
    [SerializeField] private Camera2DView startView;

    /// <summary>
    /// curve shapes the tilt toward the next view while a change is pending or being cancelled, and
    /// curveBack shapes the settle after arriving; both are sampled at lerpValue in 0..1.
    /// </summary>
    [SerializeField] private AnimationCurve curve;
    [SerializeField] private AnimationCurve curveBack;
    [SerializeField] private Image fadeImage; 

    [SerializeField] private GameObject rightArrow;
    [SerializeField] private GameObject leftArrow;
    [SerializeField] private GameObject UpArrow;
    [SerializeField] private GameObject DownArrow;



    /// <summary>
    /// Units of lerpValue per second, so at 8 a full tilt from 0 to 1 takes 0.125 s.
    /// </summary>
    [SerializeField] private float turnSpeed = 8f;

    private Camera2DView currentView;
    private Camera2DView nextView;
    private Vector2 panDirection;
    private E_ViewDirection viewDirection;

    private bool isTransitioning;
    /// <summary>
    /// Tilt progress in 0..1. StartViewChange refuses to begin a new move while it is above 0.5.
    /// </summary>
    private float lerpValue;
    private bool isFadingOut = false;
    private bool isZoomingOut = false;
    /// <summary>
    /// Pull-back amount in 0..1, scaled to at most 0.1 world units along -Z in Update.
    /// </summary>
    private float zoomLerp = 0f;
    private Coroutine FlickerArrow;
    private bool isDragging = false;


    public Volume postFXVolume;

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    void Start()
    {
        currentView = startView;
        transform.position = currentView.transform.position;
        InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting);

        CheckCameraView();
        InteractionManager.instance.onActionDetermined += ActionDetermined;
        InputProcessor.instance.onClickRelease += OnClickRelease;
    }


    public override void SetCameraNode(Camera2DView view, E_ViewDirection direction = E_ViewDirection.Forward,
        bool immediately = false)
    {
        // The base always receives Forward and false, and the real direction and immediacy go only
        // to StartViewChange.
        base.SetCameraNode(view, E_ViewDirection.Forward, false);
        StartViewChange(direction, view, immediately);
    }

    public void StartViewChange(E_ViewDirection direction, Camera2DView referenceView = null,
        bool immediately = false)
    {
        // A change already in flight, or a tilt still past halfway, blocks a new one. After a fade
        // lerpValue is 1 and falls at turnSpeed per second, so at 8 a new move is possible after
        // about 0.0625 s.
        if (lerpValue > .5f || isTransitioning) return;
        // A stopped flicker can leave an arrow part-faded, so all four arrows go back to white at
        // full alpha.
        if (FlickerArrow != null)
        {
            StopCoroutine(FlickerArrow);
            FlickerArrow = null;
            rightArrow.GetComponent<Image>().color = Color.white;
            leftArrow.GetComponent<Image>().color = Color.white;
            UpArrow.GetComponent<Image>().color = Color.white;
            DownArrow.GetComponent<Image>().color = Color.white;
            rightArrow.GetComponent<Image>().CrossFadeAlpha(1f, 0f, true);
            leftArrow.GetComponent<Image>().CrossFadeAlpha(1f, 0f, true);
            UpArrow.GetComponent<Image>().CrossFadeAlpha(1f, 0f, true);
            DownArrow.GetComponent<Image>().CrossFadeAlpha(1f, 0f, true);
        }


        lerpValue = 0;
        panDirection = Vector2.zero;
        // An explicit node overrides the direction lookup; Back changes, as from the scroll wheel,
        // only arrive this way.
        if (referenceView != null)
        {
            nextView = referenceView;
        }
        else
        {
            switch (direction)
            {
                case E_ViewDirection.Right:
                    nextView = currentView.rightView;
                    panDirection = Vector2.right;
                    break;

                case E_ViewDirection.Left:
                    nextView = currentView.leftView;
                    panDirection = Vector2.left;
                    break;

                case E_ViewDirection.Up:
                    // upView takes precedence over forwardView, the same rule CheckCameraView uses
                    // to show the Up arrow. Forward leaves panDirection at zero, so there is no
                    // tilt.
                    if (currentView.upView != null)
                    {
                        nextView = currentView.upView;
                        panDirection = Vector2.up;
                    }
                    else if (currentView.forwardView != null)
                    {
                        nextView = currentView.forwardView;
                    }
                    break;

                case E_ViewDirection.Down:
                    // Down moves do not tilt but set isZoomingOut, so the camera pulls back until
                    // the fade.
                    if (currentView.downView != null)
                    {
                        nextView = currentView.downView;
                        isZoomingOut = true;
                    }
                    else if (currentView.backView != null)
                    {
                        nextView = currentView.backView;
                        isZoomingOut = true;
                    }
                    break;
            }
        }

        viewDirection = direction;
        isTransitioning = true;

        // A drag only commits on release, through a one-shot EndViewChange subscription. Immediate
        // changes skip the release and fade straight away.
        if (!immediately)
        {
            if (InputProcessor.instance)
            {
                InputProcessor.instance.onClickRelease += EndViewChange;
            }

        }
        else
            StartCoroutine(FadeOutScene());
    }

    private void Update()
    {
        if (isFadingOut)
            return;

        // A negative wheel axis steps back at once; repeated wheel ticks during the fade are
        // dropped by the guard in StartViewChange.
        if (Input.GetAxis("Mouse ScrollWheel") < 0)
        {
            if (currentView != null && currentView.backView != null)
            {
                SetCameraNode(currentView.backView, E_ViewDirection.Back, true);
            }
        }
        if (isTransitioning)
        {
            lerpValue = Mathf.Clamp01(lerpValue + Time.deltaTime * turnSpeed);
            // The Vector2 becomes Euler (x, y, 0). Right pan (1,0) yaws up to 2 × curve(1)
            // degrees, and Up pan (0,1) pitches by −2 × curve.
            transform.eulerAngles = new Vector2(-panDirection.y, panDirection.x) * curve.Evaluate(lerpValue) * 2;
        }
        else if (nextView != null)
        {
            lerpValue = Mathf.Clamp01(lerpValue - Time.deltaTime * turnSpeed * Mathf.Max(2f, (8f * lerpValue)));
            transform.eulerAngles = new Vector2(-panDirection.y, panDirection.x) * curve.Evaluate(lerpValue) * 2;
        }
        else
        {
            lerpValue = Mathf.Clamp01(lerpValue - Time.deltaTime * turnSpeed);
            // After arrival lerpValue starts at 1 and the angle signs are flipped, so the camera
            // settles in from the opposite side along curveBack.
            transform.eulerAngles = new Vector2(panDirection.y, -panDirection.x) * curveBack.Evaluate(lerpValue) * 2;
        }

        if (isZoomingOut && currentView != null)
        {
            // Exponential approach at rate 8 per second. Position is rebuilt from currentView each
            // frame, so the camera never drifts from its node.
            zoomLerp += (1f - zoomLerp) * Time.deltaTime * 8;
            transform.localPosition = currentView.transform.position - Vector3.forward * zoomLerp * .1f;
        }
        else if (currentView != null)
        {
            zoomLerp += (0f - zoomLerp) * Time.deltaTime * 8 * (1f);
            transform.localPosition = currentView.transform.position - Vector3.forward * zoomLerp * .1f;
        }

        if (isDragging)
        {
            if (!isTransitioning)
                CheckDragViewChange();
            else
                CheckDragViewChangeCancel();
        }

    }
    /// <summary>
    /// Works on the pointer's offset from where the single active click started. Integer division
    /// sets the thresholds, e.g. 1920 / 4 = 480 px on a 1920×1080 screen.
    /// </summary>
    private void CheckDragViewChange()
    {
        if (InputProcessor.instance.GetClickInputs().Count == 1 &&
            InputProcessor.instance.GetClickInputs()[0].FingerId != -1 && currentView != null)
        {
            Vector2 direction = InputProcessor.instance.GetPointerPosition() - InputProcessor.instance.GetClickInputs()[0].StartPosition;

            // Dragging down (negative y) looks up or forward, and dragging right looks left.
            KeyValuePair<bool, float> up =
                new KeyValuePair<bool, float>(
                    direction.y < -Screen.height / 4 && currentView.upView != null, Mathf.Abs(direction.y));
            KeyValuePair<bool, float> forward = new KeyValuePair<bool, float>(
                    direction.y < -Screen.height / 4 && currentView.forwardView != null, Mathf.Abs(direction.y));
            KeyValuePair<bool, float> down = new KeyValuePair<bool, float>(
                    direction.y > Screen.height / 4 && currentView.downView != null, Mathf.Abs(direction.y));
            KeyValuePair<bool, float> backward = new KeyValuePair<bool, float>(
                   direction.y > Screen.height / 4 && currentView.backView != null, Mathf.Abs(direction.y));
            KeyValuePair<bool, float> left =
                new KeyValuePair<bool, float>(
                    direction.x > Screen.width / 4 && currentView.leftView != null, Mathf.Abs(direction.x));
            KeyValuePair<bool, float> right =
                new KeyValuePair<bool, float>(
                    direction.x < -Screen.width / 4 && currentView.rightView != null, Mathf.Abs(direction.x));

            float maxValue = Mathf.Max(Mathf.Abs(direction.x), Mathf.Abs(direction.y));

            // Only Left or Right starts a change here, and only when its axis is the larger one.
            // An offset of (600, −300) starts Left, but (600, −700) starts nothing if upView
            // exists, since 700 is the maximum.
            if (up.Key || forward.Key || down.Key || backward.Key || left.Key || right.Key)
            {
                if (left.Key && left.Value == maxValue)
                {
                    StartViewChange(E_ViewDirection.Left, null, false);
                }
                else if (right.Key && right.Value == maxValue)
                {
                    StartViewChange(E_ViewDirection.Right, null, false);
                }
            }
        }
    }

    /// <summary>
    /// Runs while a drag-started change waits for release. It cancels when the drag falls back
    /// inside the threshold, for Left and Right only while the pointer moves back toward the start,
    /// or when the click is no longer a single finger.
    /// </summary>
    private void CheckDragViewChangeCancel()
    {
        if (InputProcessor.instance.GetClickInputs().Count == 1 &&
            InputProcessor.instance.GetClickInputs()[0].FingerId != -1)
        {
            Vector2 direction = InputProcessor.instance.GetPointerPosition() - InputProcessor.instance.GetClickInputs()[0].StartPosition;

            if (viewDirection == E_ViewDirection.Up && direction.y > -Screen.height / 4)
            {
                ResetTransition();
                return;
            }
            else if (viewDirection == E_ViewDirection.Down && direction.y > Screen.height / 4)
            {
                ResetTransition();
                return;
            }
            else if (viewDirection == E_ViewDirection.Left &&
                direction.x < Screen.width / 4 && InputProcessor.instance.GetDeltaPosition().x < 0)
            {
                ResetTransition();
                return;
            }
            else if (viewDirection == E_ViewDirection.Right &&
                direction.x > -Screen.width / 4 && InputProcessor.instance.GetDeltaPosition().x > 0)
            {
                ResetTransition();
                return;
            }
        }
        else
        {
            ResetTransition();
        }
    }

    /// <summary>
    /// lerpValue and nextView are kept so Update eases the tilt back. Removing EndViewChange stops
    /// the coming release from committing the move.
    /// </summary>
    public void ResetTransition()
    {
        isZoomingOut = false;
        isTransitioning = false;
        if (InputProcessor.instance)
        {
            InputProcessor.instance.onClickRelease -= EndViewChange;
        }
    }

    /// <summary>
    /// Unsubscribes itself so each release commits at most one move. Nothing happens if the change
    /// was cancelled before release.
    /// </summary>
    private void EndViewChange(Vector2 position, float duration, float distance)
    {
        if (InputProcessor.instance)
        {
            InputProcessor.instance.onClickRelease -= EndViewChange;
        }
        if (isTransitioning)
        {
            StartCoroutine(FadeOutScene());
        }
    }

    IEnumerator FadeOutScene()
    {
        // CrossFadeAlpha drives the CanvasRenderer alpha, so the colour is set opaque black and
        // the renderer alpha starts at 0. Fades ignore time scale.
        fadeImage.color = Color.black;
        fadeImage.canvasRenderer.SetAlpha(0);
        fadeImage.CrossFadeAlpha(1f, .2f, true);
        yield return new WaitForSeconds(0.2f);

        // At full black the tilt restarts from 1 for the settle in Update, and the pull-back is
        // cleared so the new node is shown without offset.
        lerpValue = 1;
        zoomLerp = 0f;
        isZoomingOut = false;

        // The fade back in is not awaited; the node swap happens at once behind it.
        fadeImage.CrossFadeAlpha(0, .2f, true);

        currentView = nextView;
        CheckCameraView();
        if (currentView)
        {
            transform.position = currentView.transform.position;
        }

        if (onViewChanged != null)
        {

            onViewChanged(nextView);
        }

        nextView = null;
        // Cleared last so StartViewChange stays blocked for the whole fade.
        isTransitioning = false;
    }

    public void CheckCameraView()
    {
        if (currentView == null)
        {
            return;
        }
        rightArrow.SetActive(currentView.rightView != null);
        leftArrow.SetActive(currentView.leftView != null);
        // Up and Down arrows also stand for forward and back, matching the fallbacks in
        // StartViewChange.
        UpArrow.SetActive(currentView.upView != null || currentView.forwardView != null);
        DownArrow.SetActive(currentView.downView != null || currentView.backView != null);
    }

    /// <summary>
    /// Forward shares the Up arrow and Back shares the Down arrow. The blink runs until
    /// StartViewChange stops it.
    /// </summary>
    public void FlickerArrowDirection(E_ViewDirection e_View)
    {
        switch (e_View)
        {
            case E_ViewDirection.Right:
                FlickerArrow = StartCoroutine(FlickerArrowRoutine(rightArrow));
                break;
            case E_ViewDirection.Left:
                FlickerArrow = StartCoroutine(FlickerArrowRoutine(leftArrow));
                break;
            case E_ViewDirection.Up:
            case E_ViewDirection.Forward:
                FlickerArrow = StartCoroutine(FlickerArrowRoutine(UpArrow));
                break;
            case E_ViewDirection.Down:
            case E_ViewDirection.Back:
                FlickerArrow = StartCoroutine(FlickerArrowRoutine(DownArrow));
                break;
        }
    }

    /// <summary>
    /// One blink cycle is 0.6 s: a 0.3 s fade out and a 0.3 s fade in, repeated without end.
    /// </summary>
    IEnumerator FlickerArrowRoutine(GameObject arrow)
    {
        Image arrowImage = arrow.GetComponent<Image>();
        while (true)
        {
            arrowImage.CrossFadeAlpha(0, .3f, true);
            yield return new WaitForSeconds(0.3f);
            arrowImage.CrossFadeAlpha(1, .3f, true);
            yield return new WaitForSeconds(0.3f);
        }
    }
    public Camera2DView GetCurrentView()
    {
        return currentView;
    }

    private void OnClickRelease(Vector2 clickPosition, float duration, float distance)
    {
        isDragging = false;
    }

    /// <summary>
    /// Only a Rotate action turns pointer movement into view-change drags; any other action ends
    /// drag tracking.
    /// </summary>
    private void ActionDetermined(E_Action action, InteractableBase interactable)
    {
        if (action == E_Action.Rotate)
        {
            isDragging = true;
        }
        else
        {
            isDragging = false;
        }
    }
}
