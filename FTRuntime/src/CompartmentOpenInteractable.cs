/*
 * Opens a compartment by playing its OpenDeco animation and moves the camera to zoomNode. The
 * firstOne compartment opens on its first interaction, and the others open only through Activate.
 * Once a compartment is open, an interaction just moves the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CompartmentOpenInteractable : InteractableBase {
    [SerializeField] GameObject node;
    [SerializeField] CameraNode zoomNode;
    [SerializeField] bool firstOne;
    bool opened;
    protected override void Start() {
        base.Start();
    }

    protected override void Interact(Vector2 position) {
        base.Interact(position);
        if(firstOne && !opened) {
            StartCoroutine(SwitchCamera());
        }
        else if (opened) {
            CameraManager3D.instance.SetCameraNode(zoomNode);
        }
    }

    private IEnumerator SwitchCamera() {
        // This is set before the waits, so any interaction during them goes straight to zoomNode
        // instead of starting the coroutine again.
        opened = true;
        yield return new WaitForSeconds(0.1f);
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().Play("OpenDeco", 0, 0);
        yield return new WaitForSeconds(0.2f);
        zoomNode.gameObject.SetActive(true);
        CameraManager3D.instance.SetCameraNode(zoomNode);
    }

    /// <summary>
    /// Opens at once, with no delay, and does not move the camera.
    /// </summary>
    public void Activate() {
        if (GetComponent<BoxCollider>()) {
            GetComponent<BoxCollider>().enabled = true;
        }
        opened = true;
        GetComponent<Animator>().enabled = true;
        GetComponent<Animator>().Play("OpenDeco", 0, 0);
        zoomNode.gameObject.SetActive(true);
    }
}
