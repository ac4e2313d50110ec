/*
 * Animates a static overlay. Every 20–120 ms it steps to another sprite and gives the Image a
 * random reddish tint and opacity, and it also moves the other sprite to a random sorting order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ScreenEffect : MonoBehaviour
{
    [SerializeField] List<Sprite> staticImages;
    Image myRenderer;
    [SerializeField] SpriteRenderer otherImage;

    private void Start()
    {
        StartCoroutine(Static());
    }

    private void OnEnable()
    {
        myRenderer = GetComponent<Image>();
        myRenderer.enabled = true;
    }

    IEnumerator Static()
    {
        int staticCount = 0;
        otherImage.enabled = true;
        while (true)
        {
            // Adds 1 to 3, and the modulo wraps the count into the list; an empty list throws.
            staticCount += Random.Range(1, 4);
            myRenderer.sprite = staticImages[staticCount % staticImages.Count];
            yield return new WaitForSeconds(Random.Range(0.02f, 0.12f));
            float rand = Random.Range(0.5f, 1.0f);
             myRenderer.color = new Color(1.0f, rand, rand, Random.Range(0.2f, 1.0f));
            otherImage.sortingOrder = Random.Range(1, 15);
        }
    }
}
