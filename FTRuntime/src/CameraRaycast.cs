/*
 * Casts rays from the main camera through screen points into the scene. Raycast gives the nearest
 * collider under a point, which InteractionManager uses to find what a press landed on.
 * CheckPlacable gives every PlaceInteractable on the colliders under a point, nearest first, and an
 * empty array when there is none or no main camera.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraRaycast : MonoBehaviour
{
    public static CameraRaycast instance;

    [SerializeField]
    private LayerMask layerMask = Physics.DefaultRaycastLayers;

    private void Awake()
    {
        instance = this;
    }

    public bool Raycast(Vector2 screenPosition, out RaycastHit hit)
    {
        Camera camera = Camera.main;
        if (!camera)
        {
            hit = default(RaycastHit);
            return false;
        }

        Ray ray = camera.ScreenPointToRay(screenPosition);
        return Physics.Raycast(ray, out hit, camera.farClipPlane, layerMask);
    }

    public PlaceInteractable[] CheckPlacable(Vector2 screenPosition)
    {
        Camera camera = Camera.main;
        if (!camera) return new PlaceInteractable[0];

        Ray ray = camera.ScreenPointToRay(screenPosition);
        List<PlaceInteractable> placables = new List<PlaceInteractable>();
        RaycastHit[] hits = Physics.RaycastAll(ray.origin, ray.direction, camera.farClipPlane, layerMask);
        System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
        foreach (RaycastHit hit in hits)
            placables.AddRange(hit.collider.GetComponents<PlaceInteractable>());

        return placables.ToArray();
    }
}
