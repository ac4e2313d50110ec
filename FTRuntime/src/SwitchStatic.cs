using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SwitchStatic : MonoBehaviour
{
    private SpriteRenderer myRenderer;
	//NoiseFX

	//Sprites that exist in NoiseFX folder
	[SerializeField]
	List<Sprite> staticSprites;

	//just count how many times it has changed
	int count;
	
    // Start is called before the first frame update
    void Start()
    {
        myRenderer = GetComponent<SpriteRenderer>();
        StartCoroutine(staticSwitch());
    }

    IEnumerator staticSwitch()
    {
        yield return null;
        yield return null;
        count++;
        myRenderer.sprite = staticSprites[count % staticSprites.Count];
        myRenderer.color = new Color(1, 1, 1, Random.Range(0.00784313725490196f, 0.0196078431372549f));
        StartCoroutine(staticSwitch());

    }
}
