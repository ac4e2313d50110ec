/*
 * Empty component with no fields or methods; it exists only as an attachable type.
 */
using UnityEngine;

public class CameraBeginNode : MonoBehaviour
{
}
