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

	public void ActivateMenu()
	{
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
		((Component)(object)fadeBlackImage).gameObject.SetActive(true);
		((Graphic)fadeBlackImage).color = Color.black;
		((Graphic)fadeBlackImage).canvasRenderer.SetAlpha(0f);
		((Graphic)fadeBlackImage).CrossFadeAlpha(1f, 0.25f, ignoreTimeScale: true);
		yield return new WaitForSeconds(0.25f);
		((Component)(object)holder).gameObject.SetActive(true);
		((Graphic)fadeBlackImage).CrossFadeAlpha(0f, 0.25f, ignoreTimeScale: true);
		yield return new WaitForSeconds(0.25f);
		((Component)(object)fadeBlackImage).gameObject.SetActive(false);
	}

	private IEnumerator GameTransition()
	{
		((Component)(object)fadeBlackImage).gameObject.SetActive(true);
		((Graphic)fadeBlackImage).color = Color.black;
		((Graphic)fadeBlackImage).canvasRenderer.SetAlpha(0f);
		((Graphic)fadeBlackImage).CrossFadeAlpha(1f, 0.25f, ignoreTimeScale: true);
		yield return new WaitForSeconds(0.25f);
		((Component)(object)holder).gameObject.SetActive(false);
		((Graphic)fadeBlackImage).CrossFadeAlpha(0f, 0.25f, ignoreTimeScale: true);
		yield return new WaitForSeconds(0.25f);
		((Component)(object)fadeBlackImage).gameObject.SetActive(false);
		InteractionManager.instance.SetInteractionMode(E_InteractionMode.Interacting, changeCaseMode: false);
	}

	public void SetQualityLow()
	{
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
