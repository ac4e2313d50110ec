/*
 * Moves a camera between scene nodes and lets the player zoom toward a node while a button is
 * held. SetCameraNode records the start pose and target and arms a timed move. Update then
 * advances that move each frame, switches the interaction mode once at 80% of its time, and at the
 * end parents the camera under the target's first child. ProcessZoom feeds a target distance that
 * Update smooths and turns into a zoom pose. After release, the camera eases back to where the
 * zoom began, and CanMove stays false until it arrives.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Beautify.Universal;

public class CameraManager3D : CameraManager {
     /// <summary>
     /// Set in Awake, so the last instance to wake is the one other code reaches.
     /// </summary>
     public static CameraManager3D instance;
	 /// <summary>
	 /// Base seconds for a move, scaled by animationMultiplier. It becomes 2.9 for two-step moves
	 /// and 1.6 after every finished move, so 1.2 only lasts until the first move ends.
	 /// </summary>
	 public float animationDuration = 1.2f;
     public CameraNode baseTopNode = null;
	 private CameraNode lastNode;
	 public bool isTransitioning;

     /// <summary>
     /// When set, a running move can only be replaced by a call that passes overrideCheck.
     /// </summary>
     public bool blockRetransitioning = false;

     public AnimationCurve CameraMovement;
     public AnimationCurve CameraMovementWhileTransitioning;
     public AnimationCurve RotationAcceleratonCurve;
     private AnimationCurve currentCurve;
     
     public bool moveBackToBaseOnStart = false;
     /// <summary>
     /// Seconds since the current move began; Update compares it to animationDuration *
     /// animationMultiplier.
     /// </summary>
     private float animationTimer = 0;
     private float animationMultiplier = 1;
     private Vector3 startPosition;
     private Quaternion startRotation;
     private Vector3 eulerDifference;

     /// <summary>
     /// Raised with the old and new node before currentNode changes, so handlers still see the old
     /// value in the field.
     /// </summary>
     public delegate void NodeChanged(CameraNode oldNode, CameraNode newNode);

     public bool IsZooming;
     private Vector3 startZoomPosition;
     /// <summary>
     /// False when zooming starts from a node marked IsZoomedNode; such a node then only zooms
     /// outward.
     /// </summary>
     private bool canZoomIn;
     /// <summary>
     /// Smoothed follower of targetDistance. Positive values move toward zoomNode, negative values
     /// move back along the node's offset axis.
     /// </summary>
     private float distance;
     private float targetDistance;
     private float maxDistance;
     private CameraNode zoomNode;
     private Quaternion zoomStartRotation;
     private bool zoomRotating = false;
     private bool zoomMoving = false;

     public bool CanZoomOut = true;

     /// <summary>
     /// When true, MoveToBaseNode is ignored unless overridden, and moves between nodes with equal
     /// rotation do not turn the camera.
     /// </summary>
     public bool IsBlockingBaseNode = false;
     public bool IsBlockingTransitioning = false;

     /// <summary>
     /// Chooses the four-point curve path in Update for the current move.
     /// </summary>
     private bool twoStepped = false;

     public NodeChanged onNodeChanged;

     /// <summary>
     /// Where the camera snaps once the timer passes the move's length, so curve end values never
     /// leave it short.
     /// </summary>
     private Vector3 endPosition;
     
     /// <summary>
     /// Ensures the interaction-mode switch near the end of a move happens only once per move.
     /// </summary>
     private bool resetInteractionMode;

     protected override void Awake() {
          base.Awake();

          instance = this;
     }

     /// <summary>
     /// overrideCheck lets the already-current node be set again, which starts a move onto it and
     /// makes lastNode equal currentNode.
     /// </summary>
     void Start() {
          if (currentNode) {
               SetCameraNode(currentNode, true, false, false);
          }

          currentCurve = CameraMovement;

          if (moveBackToBaseOnStart) {
               MoveToBaseNode();
          }
     }
     
     void Update() {
          // A downward scroll while idle steps one level back toward the base node.
          if (Input.GetAxis("Mouse ScrollWheel") < 0 && !isTransitioning) {
               MoveToBaseNode();
          }

          if (currentNode && isTransitioning) {
               if (twoStepped) {
                    // Four-point curve. The two middle controls push forward along the node's
                    // forward axis, rotated by the average of both nodes' InitialRotation. The end
                    // is the node's position plus Offset along its rotated right axis.
                    transform.position = Bezier.GetPoint(startPosition, startPosition + Quaternion.Euler(currentNode.InitialRotation / 2f + lastNode.InitialRotation / 2f) * currentNode.transform.forward * .5f, currentNode.transform.position + Quaternion.Euler(currentNode.InitialRotation) * currentNode.transform.forward * 1f + Quaternion.Euler(currentNode.InitialRotation / 2f + lastNode.InitialRotation / 2f) * currentNode.transform.forward * 1f, currentNode.transform.position + Quaternion.Euler(currentNode.InitialRotation) * currentNode.transform.right * currentNode.Offset, currentCurve.Evaluate(animationTimer / (animationDuration * animationMultiplier)));
                    // Always aims at the node's first child, which is also the parent the camera
                    // ends under.
                    Quaternion r = Quaternion.LookRotation(currentNode.transform.GetChild(0).position - transform.position);
                    transform.rotation = Quaternion.Slerp(startRotation, r, RotationAcceleratonCurve.Evaluate(animationTimer / (animationDuration * animationMultiplier)));

                    animationTimer += Time.deltaTime;
               }
               else {
                    // Skipping a zero-length move avoids dividing the timer by zero; the
                    // end-of-move snap still places the camera.
                    if (animationDuration * animationMultiplier > 0) {
                         // Going to the base node is a straight line; LerpUnclamped lets a curve
                         // that overshoots 1 carry past the target.
                         if (currentNode == baseNode) {
                              transform.position = Vector3.LerpUnclamped(startPosition, currentNode.transform.position + Quaternion.Euler(currentNode.InitialRotation) * currentNode.transform.right * currentNode.Offset, currentCurve.Evaluate(animationTimer / (animationDuration * animationMultiplier)));
                         }
                         else if (lastNode == baseNode) {
                              // Leaving the base node uses the end point as both control and end
                              // point.
                              transform.position = Bezier.GetPoint(startPosition, currentNode.transform.position + Quaternion.Euler(currentNode.InitialRotation) * currentNode.transform.right * currentNode.Offset, currentNode.transform.position + Quaternion.Euler(currentNode.InitialRotation) * currentNode.transform.right * currentNode.Offset, currentCurve.Evaluate(animationTimer / (animationDuration * animationMultiplier)));
                         }
                         else
                         {
                              // The middle control is pushed sideways by 1 minus the dot of both
                              // nodes' right axes. Nodes facing the same way give 0, perpendicular
                              // ones give 1, and opposite ones give 2 units.
                              transform.position = Bezier.GetPoint(startPosition, currentNode.transform.position + Quaternion.Euler(currentNode.InitialRotation) * currentNode.transform.right * currentNode.Offset + currentNode.transform.right * (1 - Vector3.Dot(currentNode.transform.right, lastNode.transform.right)), currentNode.transform.position + Quaternion.Euler(currentNode.InitialRotation) * currentNode.transform.right * currentNode.Offset, currentCurve.Evaluate(animationTimer / (animationDuration * animationMultiplier)));
                         }
                    }

                    // Rotation is skipped only when both nodes have the same rotation and
                    // IsBlockingBaseNode is set.
                    if (!(lastNode.transform.rotation == currentNode.transform.rotation) || !IsBlockingBaseNode) {
                         Quaternion rt = Quaternion.LookRotation(currentNode.transform.GetChild(0).position - transform.position);
                         if (animationDuration * animationMultiplier > 0) {
                              // Cubing the curve value delays the turn: a curve value of 0.5 gives
                              // only 0.125 of the rotation.
                              transform.rotation = Quaternion.Slerp(startRotation, rt, Mathf.Pow(currentCurve.Evaluate(animationTimer / (animationDuration * animationMultiplier)), 3));
                         }
                    }

                    animationTimer += Time.deltaTime;
               }

          }

          // At 80% of the move, player input is re-enabled for non-base nodes. The base node, a
          // Disabled mode or a ZoomLocked mode (which is left untouched) blocks this.
          if (animationTimer > animationDuration * animationMultiplier * 0.8f
               && isTransitioning
               && InteractionManager.instance && !resetInteractionMode) {
               resetInteractionMode = true;

               if (InteractionManager.instance.GetInteractionMode() != E_InteractionMode.ZoomLocked) {
                    if (!currentNode.IsBaseNode && InteractionManager.instance.GetInteractionMode() != E_InteractionMode.Disabled) {
                         InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting);
                    }
                    else {
                         InteractionManager.instance.SetInteractionMode(E_InteractionMode.NotInteracting);
                    }
               }
          }

          // End of move: snap to the stored end point and reparent. The fixed local angles then
          // set the final view instead of the look rotation.
          if (animationTimer > animationDuration * animationMultiplier && isTransitioning) {
               transform.position = endPosition;
               transform.SetParent(currentNode.transform.GetChild(0));
               lastNode.ResetRotation();
               transform.localEulerAngles = Vector3.down * 90f;
               isTransitioning = false;
               twoStepped = false;
               animationDuration = 1.6f;
          }

          // Exponential approach to targetDistance. At 60 fps the factor is 0.2, so about a fifth
          // of the gap closes each frame; it is capped at 1 on long frames.
          distance += (targetDistance - distance) * Mathf.Clamp01(Time.deltaTime * 12);

          if (!isTransitioning) {
               if (IsZooming && CanZoomOut) {
                    if (zoomNode) {
                         if (!currentNode.IsBaseNode) {
                              // Zoom progress is distance/2400, capped at Offset/5. With Offset 5
                              // and distance 1200, the curve is sampled at 0.5 of the way to
                              // zoomNode.
                              if (canZoomIn) {
                                   if (distance > 0) {
                                        transform.position = Vector3.Lerp(startZoomPosition, zoomNode.transform.position, currentCurve.Evaluate(Mathf.Clamp(distance / 2400, 0, currentNode.Offset / 5f)));
                                   }
                                   else if (distance < 0) {
                                        // Outward zoom: progress is re-measured from the current
                                        // position and advanced by deltaTime/12. The camera then
                                        // drifts along the offset axis toward 0.6 times the
                                        // absolute distance.
                                        transform.position = Vector3.Lerp(startZoomPosition, startZoomPosition + Quaternion.Euler(currentNode.InitialRotation) * currentNode.transform.right * Mathf.Abs(distance) * .6f, currentCurve.Evaluate(Mathf.Clamp(Vector3.Distance(startZoomPosition, transform.position) / Vector3.Distance(startZoomPosition, startZoomPosition + Quaternion.Euler(currentNode.InitialRotation) * currentNode.transform.right * Mathf.Abs(distance)) + Time.deltaTime / 12, 0, 1)));
                                   }
                              }
                              else {
                                   // From a zoomed node, only outward zoom moves the camera.
                                   // Progress is |distance|/600 capped at 0.1.
                                   if (distance < 0) {
                                        transform.position = Vector3.Lerp(startZoomPosition, startZoomPosition + Quaternion.Euler(currentNode.InitialRotation) * currentNode.transform.right * currentNode.Offset, currentCurve.Evaluate(Mathf.Clamp(Mathf.Abs(distance / 600), 0, .1f)));
                                   }
                              }
                         }
                         // The base node always zooms toward zoomNode, whatever canZoomIn holds.
                         if (currentNode.IsBaseNode) {
                              transform.position = Vector3.Lerp(startZoomPosition, zoomNode.transform.position, currentCurve.Evaluate(Mathf.Clamp(distance / 2400, 0, currentNode.Offset / 5f)));
                         }
                    }

                    if (zoomNode) {
                         // Turn toward zoomNode's first child grows with distance/600. Negative
                         // distances clamp to 0 and keep the start rotation.
                         Quaternion zoomTargetRotation = Quaternion.LookRotation(zoomNode.transform.GetChild(0).position - transform.position);
                         transform.rotation = Quaternion.Slerp(zoomStartRotation, zoomTargetRotation, Mathf.Clamp(distance / 600, 0, 1));
                    }
               }
               else {
                    if (zoomRotating) {
                         // After release, turn back 0.5 degrees per frame, so return speed depends
                         // on frame rate. Exact or approximate equality ends it.
                         transform.rotation = Quaternion.RotateTowards(transform.rotation, zoomStartRotation, .5f);
                         if (transform.rotation.Equals(zoomStartRotation) || transform.rotation == zoomStartRotation) {
                              zoomRotating = false;
                         }
                    }
                    if (zoomMoving) {
                         // Drift back to the zoom start at 0.1 units per second until the position
                         // matches.
                         transform.position = Vector3.MoveTowards(transform.position, startZoomPosition, Time.deltaTime / 10);
                         if (transform.position.Equals(startZoomPosition) || transform.position == startZoomPosition) {
                              zoomMoving = false;
                         }
                    }
               }
          }
     }

     /// <summary>
     /// Starts a timed move to cameraNode, or snaps there when instant. overrideCheck lifts the
     /// mode, same-node, undetermined-action and re-transition checks. It cannot bypass
     /// IsBlockingTransitioning, an active zoom, or a running move whose target cannot be broken.
     /// </summary>
     public override void SetCameraNode(CameraNode cameraNode, bool overrideCheck = false, bool twoStepped = false, bool instant = false) {
          if (IsBlockingTransitioning || (!cameraNode.canBreakTransition && isTransitioning) || IsZooming || (InteractionManager.instance.lastAction == E_Action.Undetermined && !overrideCheck) || (cameraNode.enabled && cameraNode == currentNode && !overrideCheck) || (isTransitioning && blockRetransitioning && !overrideCheck) || (InteractionManager.instance.GetInteractionMode() == E_InteractionMode.Cutscene && !overrideCheck) || (InteractionManager.instance.GetInteractionMode() == E_InteractionMode.ZoomLocked && !overrideCheck) || (InteractionManager.instance.GetInteractionMode() == E_InteractionMode.Paused && !overrideCheck)) return;

          if (currentNode) {
               currentNode.SetSelected(false);
          }

          // The target node's collider is turned off, and the node being left gets its collider
          // back when it asks for it.
          if (cameraNode.GetComponent<BoxCollider>()) {
               cameraNode.GetComponent<BoxCollider>().enabled = false;
          }

          if (currentNode && currentNode.enabled && currentNode.GetComponent<BoxCollider>() && currentNode.ReactivateCollider) {
               currentNode.GetComponent<BoxCollider>().enabled = true;
          }

          if (InteractionManager.instance && InteractionManager.instance.GetInteractionMode() != E_InteractionMode.ZoomLocked) {
               InteractionManager.instance.SetInteractionMode(E_InteractionMode.NotInteracting);
          }

          // Interrupting a move with a new non-base target uses the separate curve for moves made
          // while another is running.
          if (isTransitioning && cameraNode != baseNode) {
               currentCurve = CameraMovementWhileTransitioning;
          }
          else {
               currentCurve = CameraMovement;
          }

          if (isTransitioning) {
               lastNode.ResetRotation();
          }

          if (onNodeChanged != null)
               onNodeChanged.Invoke(currentNode, cameraNode);

          cameraNode.SetSelected(true);

          // lastNode must be set before Update runs a move, since the curve and rotation code read
          // it.
          lastNode = currentNode;
          currentNode = cameraNode;
          IsZooming = false;
          zoomNode = null;

          if (instant) {
               isTransitioning = false;
               zoomRotating = false;
               zoomMoving = false;
               transform.SetParent(currentNode.transform.GetChild(0));
               // The instant placement offsets along world right, not the node's rotated right
               // axis used by timed moves.
               transform.position = currentNode.transform.position + Vector3.right * currentNode.Offset;
               transform.localEulerAngles = Vector3.down * 90f;
          } else {
               isTransitioning = true;
               resetInteractionMode = false;
               zoomRotating = false;
               zoomMoving = false;

               startPosition = transform.position;
               startRotation = transform.rotation;

               // Unparenting keeps node rotations from dragging the camera during the move.
               transform.SetParent(null);
               lastNode.ResetRotation();

               // Duration scales with the square root of travel distance, floored at 0.3. With 4
               // units and speedFactor 1 the multiplier is 2, so a 1.2 second base takes 2.4
               // seconds.
               animationMultiplier = Mathf.Max((Mathf.Sqrt(Vector3.Distance(startPosition, currentNode.transform.position + Quaternion.Euler(currentNode.InitialRotation) * currentNode.transform.right * currentNode.Offset))), 0.3f) * (1 / currentNode.speedFactor);

               this.twoStepped = twoStepped;

               if (twoStepped)
                    animationDuration = 2.9f;

               animationTimer = 0;

               if (currentNode == baseNode) {
                    endPosition = currentNode.transform.position + Quaternion.Euler(currentNode.InitialRotation) * currentNode.transform.right * currentNode.Offset;
               } else {
                    endPosition = currentNode.transform.position + Quaternion.Euler(currentNode.InitialRotation) * currentNode.transform.right * currentNode.Offset;
               }
          }
     }

     /// <summary>
     /// Steps back one level. A top node other than baseTopNode goes to baseTopNode; otherwise the
     /// camera goes to previousNode, or to the base node when there is none.
     /// </summary>
     public override void MoveToBaseNode(bool overrideCheck = false) {
          if (!CanZoomOut && !overrideCheck) return;
          if (IsBlockingBaseNode && !overrideCheck) return;

          if (currentNode != baseNode) {
               if (currentNode.IsTopNode && currentNode != baseTopNode) {
                    SetCameraNode(baseTopNode);
               }
               else if (currentNode.previousNode != null) {
                    SetCameraNode(currentNode.previousNode);
               }
               else {
                    // The base node takes the current node's yaw so the overview faces the same
                    // way.
                    baseNode.InitialRotation = new Vector3(0, currentNode.transform.eulerAngles.y, 0);
                    SetCameraNode(baseNode);
                    baseNode.ResetRotation();
               }
          }
     }

     /// <summary>
     /// Called each frame of a zoom gesture with the wanted distance; ignored during moves.
     /// </summary>
     public void ProcessZoom(float distance, bool zoomIn, bool reset, bool released = false, CameraNode node = null) {
          if (isTransitioning) return;

          if (!isTransitioning) {
               targetDistance = distance;
               if (node != null) {
                    zoomNode = node;
               }
          }

          // The first call captures the pose to return to and skips smoothing by setting distance
          // directly. Both return flags are armed for after release.
          if (!IsZooming && !reset) {
               zoomStartRotation = transform.rotation;
               this.distance = distance;
               startZoomPosition = transform.position;
               IsZooming = true;
               if (!currentNode.IsZoomedNode) {
                    canZoomIn = true;
               } else {
                    canZoomIn = false;
               }
               zoomRotating = true;
               zoomMoving = true;
               if (node != null) {
                    zoomNode = node;
               }
          }

          // A reset on release also drops zoomNode; a plain release keeps it but targets distance
          // 0.
          if (IsZooming && reset && released) {
               targetDistance = 0;
               IsZooming = false;
               zoomNode = null;
          }

          if (released) {
               IsZooming = false;
               targetDistance = 0;
          }
     }

     public override CameraNode GetZoomNode() {
          return zoomNode;
     }

     /// <summary>
     /// True only when no move is running and the camera has fully returned from a zoom.
     /// </summary>
     public bool CanMove() {
          return !isTransitioning && !zoomRotating && !zoomMoving;
     }
}
