/*
 * On start, logs the texture name behind the sprite of an attached SpriteRenderer, UI Image or
 * both, and tints each one red so the logged object stands out in the scene.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

//use this on image or spriteRenderer to find spriteAtlas out of
public class FindSpriteInAtlas : MonoBehaviour
{
    private void Start()
    {
        if (GetComponent<SpriteRenderer>() != null)
        {
            SpriteRenderer spriteRend = GetComponent<SpriteRenderer>();

            Debug.Log(GetComponent<SpriteRenderer>().sprite.texture.name);

            spriteRend.color = Color.red;
        }

        if (GetComponent<Image>() != null)
        {
            Image image = GetComponent<Image>();

            Debug.Log(GetComponent<Image>().sprite.texture.name);
            image.color = Color.red;
        }
    }
}
