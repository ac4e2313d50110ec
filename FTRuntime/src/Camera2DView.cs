/*
 * Component that holds references to neighbouring views in six directions.
 */
using UnityEngine;

public class Camera2DView : MonoBehaviour
{
    public Camera2DView leftView, rightView, upView, downView, forwardView, backView;
}
