/*
 * Scales this object uniformly once on Start to fit the screen against a reference size editable
 * in the Inspector, and sets the main camera's orthographic size from the same ratios, without
 * focus-driven rescaling or a scale factor handoff.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class VignetteBehaviourMenu : MonoBehaviour 
{
	
	[SerializeField] private float startWidth = 800f;
	[SerializeField]private float startHeight = 480f;

	private int width, height;
	private float widthRatio, heightRatio;

	private Camera camera;
	private float startSize;

	// Start is called before the first frame update
	void Start () 
	{
        if (Camera.main)
        {
            camera = Camera.main;
        }
        startSize = camera.orthographicSize;
		width = Screen.width;
        height = Screen.height;
        widthRatio = width / startWidth;
        heightRatio = height / startHeight;
        // Choosing the smaller ratio keeps the object within both screen dimensions.
        if (widthRatio < heightRatio) {
	    	transform.localScale = new Vector3 (widthRatio, widthRatio, 1);
	    } else {
	    	transform.localScale = new Vector3 (heightRatio, heightRatio, 1);
	    }
	    camera.orthographicSize = 2.33f * heightRatio / widthRatio;
	}
}
