/*
 * Decides what each press does and drives the interactable it lands on. A processed click from
 * InputProcessor opens a press; at the end of that frame (after UIRaycast had the chance to hand
 * over a UI interactable with SetInteractable) the press is resolved: the handed interactable, or
 * else the first enabled interactable on the collider CameraRaycast finds under the pointer, is
 * started with Interact and lastAction becomes Interact. It stays held until the release, which
 * stops it and hands it to the Serializer (where a scene has one) to keep its end state. A press
 * on no interactable stays Undetermined until it is dragged past dragThreshold (a fraction of the
 * screen height), which makes it a camera Rotate, or released, which makes it a tap (Interact); a
 * tap on a CameraNode's collider asks CameraManager3D for that node.
 * onActionDetermined reports each decision. Between presses lastAction keeps the last decision
 * (Interact at first and after ResetAction), since CameraManager3D refuses unforced node changes
 * while it is Undetermined. Presses start interactables only in the Interacting and
 * ZoomLocked modes, and nothing while a menu is open or in the Cutscene, Disabled and Paused modes.
 */
using UnityEngine;

public class InteractionManager : MonoBehaviour
{
    public delegate void ActionDetermined(E_Action action, InteractableBase interactable);

    public static InteractionManager instance;

    public E_Action lastAction = E_Action.Interact;
    public bool menuActive;
    public ActionDetermined onActionDetermined;

    [SerializeField]
    private E_InteractionMode interactionMode = E_InteractionMode.Interacting;

    [SerializeField]
    private float dragThreshold = 0.02f;

    private bool pressHeld;
    private bool pressPending;
    private bool pressForgotten;
    private Vector2 pressPosition;
    private CameraNode pressedNode;
    private InteractableBase currentInteractable;

    /// <summary>
    /// An interactable handed over with SetInteractable this frame, applied in LateUpdate.
    /// </summary>
    private bool handedOver;
    private InteractableBase handedInteractable;

    private bool subscribed;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        Subscribe();
    }

    private void Subscribe()
    {
        if (subscribed || !InputProcessor.instance) return;
        InputProcessor.instance.onProcessClick += ProcessClick;
        InputProcessor.instance.onClickRelease += ClickRelease;
        subscribed = true;
    }

    private void OnDestroy()
    {
        if (subscribed && InputProcessor.instance)
        {
            InputProcessor.instance.onProcessClick -= ProcessClick;
            InputProcessor.instance.onClickRelease -= ClickRelease;
        }
        if (instance == this) instance = null;
    }

    private void Update()
    {
        Subscribe();

        // A held press on nothing turns into a camera drag once it has moved far enough.
        if (pressHeld && !pressPending && !pressForgotten && lastAction == E_Action.Undetermined && !currentInteractable && InputProcessor.instance
            && Vector2.Distance(InputProcessor.instance.GetPointerPosition(), pressPosition) > Screen.height * dragThreshold
            && AcceptsInput())
        {
            DetermineAction(E_Action.Rotate, null);
        }
    }

    private void LateUpdate()
    {
        if (pressPending)
        {
            ResolvePress();
        }
        else if (handedOver)
        {
            // Handed over outside a new press: it replaces the held interactable, and null only
            // drops it.
            EndInteraction(InputProcessor.instance ? InputProcessor.instance.GetPointerPosition() : pressPosition);
            if (pressHeld && handedInteractable && AcceptsInteractables()) StartInteraction(handedInteractable, pressPosition);
        }
        handedOver = false;
        handedInteractable = null;
    }

    private void ProcessClick(Vector2 position)
    {
        // Further fingers while a press is held do not start another one.
        if (pressHeld || menuActive) return;

        pressHeld = true;
        pressPending = true;
        pressForgotten = false;
        pressPosition = position;
        pressedNode = null;
        lastAction = E_Action.Undetermined;
    }

    private void ResolvePress()
    {
        pressPending = false;

        InteractableBase interactable = null;
        if (handedOver)
        {
            interactable = handedInteractable;
        }
        else if (CameraRaycast.instance && CameraRaycast.instance.Raycast(pressPosition, out RaycastHit hit))
        {
            pressedNode = hit.collider.GetComponent<CameraNode>();
            foreach (InteractableBase candidate in hit.collider.GetComponents<InteractableBase>())
            {
                if (candidate.isActiveAndEnabled)
                {
                    interactable = candidate;
                    break;
                }
            }
        }

        if (interactable && interactable.isActiveAndEnabled && AcceptsInteractables())
            StartInteraction(interactable, pressPosition);
    }

    private void ClickRelease(Vector2 position, float duration, float distance)
    {
        if (!pressHeld) return;

        // The last finger up ends the press.
        if (InputProcessor.instance && InputProcessor.instance.GetClickInputs().Count > 0) return;

        if (pressPending) ResolvePress();
        pressHeld = false;

        EndInteraction(position);

        if (lastAction == E_Action.Undetermined)
            DetermineAction(E_Action.Interact, null);

        // A tap, not a drag, on a node's collider moves the camera there.
        CameraNode node = pressedNode;
        pressedNode = null;
        if (node && node.isActiveAndEnabled && lastAction == E_Action.Interact && AcceptsInput()
            && Vector2.Distance(position, pressPosition) <= Screen.height * dragThreshold && CameraManager3D.instance)
        {
            CameraManager3D.instance.SetCameraNode(node);
        }
    }

    private void StartInteraction(InteractableBase interactable, Vector2 position)
    {
        currentInteractable = interactable;
        DetermineAction(E_Action.Interact, interactable);
        interactable.StartInteracting(position);
    }

    private void EndInteraction(Vector2 position)
    {
        InteractableBase interactable = currentInteractable;
        currentInteractable = null;
        if (interactable) interactable.StopInteracting(position);
        if (interactable && Serializer.instance) Serializer.instance.SaveInteractableEndState(interactable);
    }

    private void DetermineAction(E_Action action, InteractableBase interactable)
    {
        lastAction = action;
        if (onActionDetermined != null) onActionDetermined(action, interactable);
    }

    private bool AcceptsInput()
    {
        return !menuActive && interactionMode != E_InteractionMode.Cutscene
            && interactionMode != E_InteractionMode.Disabled && interactionMode != E_InteractionMode.Paused;
    }

    private bool AcceptsInteractables()
    {
        return !menuActive && (interactionMode == E_InteractionMode.Interacting || interactionMode == E_InteractionMode.ZoomLocked);
    }

    /// <summary>
    /// Hands over the interactable a press landed on outside the scene, such as a UI element;
    /// null drops the held one. Takes effect at the end of the frame.
    /// </summary>
    public void SetInteractable(InteractableBase interactable)
    {
        handedOver = true;
        handedInteractable = interactable;
    }

    /// <summary>
    /// Forgets the current press: the held interactable is stopped, nothing more is decided or
    /// started for it, and lastAction goes back to Interact, the value between presses.
    /// </summary>
    public void ResetAction()
    {
        EndPress();
        handedOver = false;
        handedInteractable = null;
        lastAction = E_Action.Interact;
    }

    private void EndPress()
    {
        EndInteraction(InputProcessor.instance ? InputProcessor.instance.GetPointerPosition() : pressPosition);
        pressPending = false;
        pressForgotten = pressHeld;
        pressedNode = null;
    }

    /// <summary>
    /// changeCaseMode also ends the press in progress, stopping its interactable; the decided
    /// action is kept, so camera moves that follow are not held up.
    /// </summary>
    public void SetInteractionMode(E_InteractionMode mode, bool changeCaseMode = false)
    {
        interactionMode = mode;
        if (changeCaseMode) EndPress();
    }

    public E_InteractionMode GetInteractionMode()
    {
        return interactionMode;
    }

    /// <summary>
    /// While a menu is open presses are ignored; opening one ends the press in progress.
    /// </summary>
    public void SetMenuActive(bool active)
    {
        menuActive = active;
        if (active) EndPress();
    }
}
