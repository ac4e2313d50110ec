/*
 * Scrolls the texture of this object's material at scrollSpeed (texture widths per second) while
 * enabled, as for a moving arrow.
 */
using UnityEngine;

public class MaterialScroll : MonoBehaviour
{
    [SerializeField]
    private Vector2 scrollSpeed = new Vector2(0.5f, 0f);

    private Material material;

    private void Start()
    {
        material = GetComponent<Renderer>().material;
    }

    private void Update()
    {
        Vector2 offset = material.mainTextureOffset + scrollSpeed * Time.deltaTime;
        offset.x %= 1f;
        offset.y %= 1f;
        material.mainTextureOffset = offset;
    }
}
