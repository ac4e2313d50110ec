/*
 * Offsets this object toward maxOffset as its parent leaves the base node, with no offset at
 * distance 0.65 and the full offset at 1.85.
 */
using UnityEngine;

public class OffsetManager : MonoBehaviour
{
  CameraNode centreNode;

  [SerializeField]
  Vector3 maxOffset;

  void Start() {
    centreNode = CameraManager3D.instance.baseNode;
  }

  void Update() {
    transform.localPosition = Vector3.Lerp(Vector3.zero, maxOffset, ((Vector3.Distance(centreNode.transform.position, transform.parent.position) - 0.65f) / 1.2f));
  }
}
