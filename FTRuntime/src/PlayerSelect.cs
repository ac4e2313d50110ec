/*
 * Runs a click-driven selection screen through the state field. Value 0 waits for a click, -1
 * blocks input while ClickOnCube runs, 1 allows choosing a side, 3 blocks input during
 * CLickBigPlayer, and 2 is the final big player view. Each transition moves the camera forward,
 * fades to black with FadeToColor, changes which objects are visible, and fades back in with
 * FadeIn. In state 1, hovering more than 200 pixels left or right of centre shows that side's
 * overlay and text. A click on the left starts CLickBigPlayer.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class PlayerSelect : MonoBehaviour
{
	public Image fadeImg;

	public GameObject bg1;

	public GameObject bg2;

	public GameObject camera;

	public GameObject overlayL;

	public GameObject overlayR;

	public GameObject textScientist;

	public GameObject textExplorer;

	public GameObject bigplayerview;

	private int state;

	private void Update()
	{
		if (Input.GetMouseButtonDown(0) && state == 0)
		{
			// State leaves 0 before the coroutine starts, so clicks and hover handling are ignored
			// until ClickOnCube sets state 1.
			state = -1;
			StartCoroutine(ClickOnCube());
		}
		if (state != 1)
		{
			return;
		}
		// On a 1920 pixel wide screen, the right zone starts above 1160 and the left zone below
		// 760. The 400 pixel band between them hides both overlays.
		if (Input.mousePosition.x > (float)(Screen.width / 2 + 200))
		{
			overlayR.SetActive(true);
			textScientist.SetActive(true);
			if (Input.GetMouseButtonDown(0))
			{
				CLickSmallPlayer();
			}
		}
		else if (overlayR.activeSelf)
		{
			overlayR.SetActive(false);
			textScientist.SetActive(false);
		}
		if (Input.mousePosition.x < (float)(Screen.width / 2 - 200))
		{
			overlayL.SetActive(true);
			textExplorer.SetActive(true);
			if (Input.GetMouseButtonDown(0))
			{
				state = 3;
				StartCoroutine(CLickBigPlayer());
			}
		}
		else if (overlayL.activeSelf)
		{
			overlayL.SetActive(false);
			textExplorer.SetActive(false);
		}
	}

	public IEnumerator ClickOnCube()
	{
		Vector3 camPos = camera.transform.position;
		// The camera moves 0.6 units forward over 60 frames, so the speed depends on frame rate.
		for (int i = 0; i < 60; i++)
		{
			camera.transform.position += camera.transform.forward * 0.01f;
			yield return new WaitForEndOfFrame();
		}
		yield return StartCoroutine(FadeToColor(Color.black));
		// The camera returns to its start position only once the screen is fully black, so the
		// jump back is not seen.
		camera.transform.position = camPos;
		bg1.SetActive(false);
		StartCoroutine(FadeIn());
		state = 1;
	}

	public IEnumerator CLickBigPlayer()
	{
		for (int i = 0; i < 60; i++)
		{
			camera.transform.position += camera.transform.forward * 0.01f;
			yield return new WaitForEndOfFrame();
		}
		yield return StartCoroutine(FadeToColor(Color.black));
		state = 2;
		overlayL.SetActive(false);
		overlayR.SetActive(false);
		textExplorer.SetActive(false);
		bg2.SetActive(false);
		bigplayerview.SetActive(true);
		StartCoroutine(FadeIn());
	}

	public void CLickSmallPlayer()
	{
	}

	private IEnumerator FadeToColor(Color colorToFadeTo)
	{
		// Alpha rises with elapsed time over about one second. The final assignment then sets the
		// target colour's own alpha, which is 1 for Color.black.
		for (float timer = 0f; timer < 1f; timer += Time.deltaTime)
		{
			fadeImg.color = new Color(colorToFadeTo.r, colorToFadeTo.g, colorToFadeTo.b, timer);
			yield return new WaitForEndOfFrame();
		}
		fadeImg.color = colorToFadeTo;
	}

	private IEnumerator FadeIn()
	{
		float timer = 1f;
		while (timer > 0f)
		{
			fadeImg.color = new Color(0f, 0f, 0f, timer);
			yield return new WaitForEndOfFrame();
			timer -= Time.deltaTime;
		}
	}
}
