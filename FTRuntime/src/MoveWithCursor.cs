/*
 * Makes a UI element follow the mouse until a double click, then fades it out and sends a gradient
 * up the screen before entering the next scene. Start preloads scene build index 2 but holds its
 * activation, so loading runs in the background. The InputProcessor double-click event calls
 * StopFollowing, which stops the cursor tracking, fades the image and text, and starts
 * MoveGradient. MoveGradient only releases the held scene after its 5 second animation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MoveWithCursor : MonoBehaviour
{
	[SerializeField]
	private RectTransform rect;

	[SerializeField]
	private RectTransform rectGradient;

	[SerializeField]
	private TMPro.TMP_Text text;

	[SerializeField]
	private AnimationCurve curve;

	private AsyncOperation sceneLoad;

	private bool isFollowing = true;

	private void Start()
	{
		rect = GetComponent<RectTransform>();
		InputProcessor.instance.onDoubleClick += StopFollowing;
		sceneLoad = SceneManager.LoadSceneAsync(2);
		sceneLoad.allowSceneActivation = false;
	}

	private void Update()
	{
		if (isFollowing)
		{
			// The offset from the screen centre is divided by the canvas scale factor to give
			// canvas units. For example, on a 1920x1080 screen with the mouse at (1460, 540) and a
			// scale factor of 2, the result is (250, 0).
			rect.anchoredPosition = (Vector2)((Input.mousePosition - new Vector3((float)(Screen.width / 2), (float)(Screen.height / 2))) / GetComponentInParent<Canvas>().scaleFactor);
		}
	}

	private void StopFollowing(Vector2 position)
	{
		// Unsubscribing first means a second double click cannot start MoveGradient again.
		InputProcessor.instance.onDoubleClick -= StopFollowing;
		isFollowing = false;
		GetComponent<Image>().CrossFadeAlpha(0f, 0.5f, ignoreTimeScale: true);
		text.CrossFadeAlpha(0f, 0.5f, ignoreTimeScale: true);
		StartCoroutine(MoveGradient());
	}

	private IEnumerator MoveGradient()
	{
		bool audioPlayed = false;
		float timer = 0f;
		while (timer < 5f)
		{
			if (timer > 1.4f && !audioPlayed)
			{
				GetComponent<AudioSource>().Play();
				audioPlayed = true;
			}
			// The curve is sampled at normalised time and scaled to a 3300 unit rise. At timer 2.5
			// the height is 3300 × curve(0.5).
			rectGradient.anchoredPosition = Vector3.up * 3300f * curve.Evaluate(timer / 5f);
			timer += Time.deltaTime;
			yield return null;
		}
		// The preloaded scene activates only here, once the animation has finished.
		sceneLoad.allowSceneActivation = true;
	}
}
