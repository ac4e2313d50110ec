using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SettingsMenu : MonoBehaviour
{
	[SerializeField]
	private Image fadeBlackImage;

	[SerializeField]
	private RectTransform holder;

	/// <summary>
	/// Opens and closes the settings panel behind a short fade to black, and changes
	/// InteractionManager's mode around each transition. Also loads scene build index 1 and sets
	/// quality levels 0, 1 or 2.
	/// </summary>
	public void ActivateMenu()
	{
		// Zoom is locked before the fade begins, so input stays restricted while the menu appears.
		InteractionManager.instance.SetInteractionMode(E_InteractionMode.ZoomLocked, changeCaseMode: false);
		StartCoroutine(MenuTransition());
	}

	public void DeactivateMenu()
	{
		StartCoroutine(GameTransition());
	}

	public void MainMenu()
	{
		SceneManager.LoadScene(1);
	}

	private IEnumerator MenuTransition()
	{
		fadeBlackImage.gameObject.SetActive(true);
		fadeBlackImage.color = Color.black;
		// The colour is set fully black first. The renderer alpha is then zeroed so CrossFadeAlpha
		// fades in from transparent, since it works on the canvasRenderer alpha and not on the
		// colour.
		fadeBlackImage.canvasRenderer.SetAlpha(0f);
		fadeBlackImage.CrossFadeAlpha(1f, 0.25f, ignoreTimeScale: true);
		yield return new WaitForSeconds(0.25f);
		// The panel is switched only while the overlay is fully black, which hides the change.
		holder.gameObject.SetActive(true);
		fadeBlackImage.CrossFadeAlpha(0f, 0.25f, ignoreTimeScale: true);
		yield return new WaitForSeconds(0.25f);
		fadeBlackImage.gameObject.SetActive(false);
	}

	private IEnumerator GameTransition()
	{
		fadeBlackImage.gameObject.SetActive(true);
		fadeBlackImage.color = Color.black;
		fadeBlackImage.canvasRenderer.SetAlpha(0f);
		fadeBlackImage.CrossFadeAlpha(1f, 0.25f, ignoreTimeScale: true);
		yield return new WaitForSeconds(0.25f);
		holder.gameObject.SetActive(false);
		fadeBlackImage.CrossFadeAlpha(0f, 0.25f, ignoreTimeScale: true);
		yield return new WaitForSeconds(0.25f);
		fadeBlackImage.gameObject.SetActive(false);
		// Interaction comes back only after the fade out has finished.
		InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, changeCaseMode: false);
	}

	public void SetQualityLow()
	{
		// The number is an index into the project's list of quality levels, so its meaning depends
		// on that list's order.
		QualitySettings.SetQualityLevel(0);
	}

	public void SetQualityMedium()
	{
		QualitySettings.SetQualityLevel(1);
	}

	public void SetQualityHigh()
	{
		QualitySettings.SetQualityLevel(2);
	}
}
