/*
 * Lets the light play on a lens: while enabled, the alpha of this object's SpriteRenderer swells
 * between minAlpha and maxAlpha over period seconds. It starts disabled and a puzzle enables it
 * once the lens is lit.
 */
using UnityEngine;

public class LensAlpha : MonoBehaviour
{
    [SerializeField]
    private float minAlpha = 0.1f;

    [SerializeField]
    private float maxAlpha = 0.4f;

    [SerializeField]
    private float period = 3f;

    private SpriteRenderer spriteRenderer;
    private float timer;

    private void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Update()
    {
        if (!spriteRenderer) return;
        timer += Time.deltaTime;
        Color color = spriteRenderer.color;
        color.a = Mathf.Lerp(minAlpha, maxAlpha, 0.5f - 0.5f * Mathf.Cos(timer / period * 2f * Mathf.PI));
        spriteRenderer.color = color;
    }
}
