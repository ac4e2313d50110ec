/*
 * Shows a fill level, such as the blood in the pump, by scaling this object along fillAxis from
 * the scale it starts with: SetFill(1) is full, SetFill(0) empty.
 */
using UnityEngine;

public class SetFillAmount : MonoBehaviour
{
    [SerializeField]
    private Vector3 fillAxis = Vector3.up;

    private Vector3 fullScale;
    private bool fullScaleKept;

    private void Awake()
    {
        KeepFullScale();
    }

    private void KeepFullScale()
    {
        if (fullScaleKept) return;
        fullScale = transform.localScale;
        fullScaleKept = true;
    }

    public void SetFill(float amount)
    {
        // Also works while the object has never been active, when Awake has not run yet.
        KeepFullScale();
        amount = Mathf.Clamp01(amount);

        Vector3 scale = fullScale;
        if (fillAxis.x != 0) scale.x *= amount;
        if (fillAxis.y != 0) scale.y *= amount;
        if (fillAxis.z != 0) scale.z *= amount;
        transform.localScale = scale;
    }
}
