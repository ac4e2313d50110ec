/*
 * Stores the local rotation from Start; Activate snaps to targetRotation, and Reset snaps back to
 * the stored rotation.
 */
using UnityEngine;

public class IndicatorBehaviour : MonoBehaviour
{
    private Vector3 initialRotation;
    [SerializeField] private Vector3 targetRotation;
    

    void Start()
    {
        initialRotation = transform.localEulerAngles;
    }

    public void Activate()
    {
        transform.localEulerAngles = targetRotation;
    }

    public void Reset()
    {
        transform.localEulerAngles = initialRotation;
    }
}
