/*
 * Pushes an object by a set displacement when its ButtonInteractable completes, then lets it
 * spring back. Each frame the target decays towards the start and the object eases towards the
 * target.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

public class ButtonPressBehaviour : MonoBehaviour
{
    private ButtonInteractable myButton;

    [SerializeField] private Vector3 displacement;

    private Vector3 startPosition;

    private Vector3 targetPosition;


    private void Start()
    {
        startPosition = targetPosition = transform.localPosition;

        if (myButton == null)
        {
            myButton = GetComponent<ButtonInteractable>();
        }

        if (myButton != null)
        {
            myButton.onInteractableComplete += ButtonPressed;
        }
    }

    /// <summary>
    /// Only sets the target to the pressed offset. Update pulls it back, so each press gives one
    /// dip and return.
    /// </summary>
    private void ButtonPressed(bool active, InteractableBase button)
    {
        targetPosition = startPosition + displacement;
    }

    private void Update()
    {
        // The target decays at rate 8 per second, and the transform follows at rate 40 per second,
        // capped at 1 so it never overshoots.
        targetPosition += (startPosition - targetPosition) * Time.deltaTime * 8f;

        transform.localPosition += (targetPosition - transform.localPosition) * Mathf.Min(Time.deltaTime * 40, 1);
    }

    private void OnDisable()
    {
        // Resetting on disable stops the object from staying mid-press when it is enabled again.
        transform.localPosition = startPosition;
    }
}
