/*
 * Slides a settings panel between a hidden and a shown anchored position, and offers restart,
 * home, save and load commands for UI buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class InGameSettings : MonoBehaviour
{
    [SerializeField]
    private RectTransform settingsHolder;

    private Vector2 targetPosition = new Vector2(-250, 210f);

    private bool areSettingsShowing = false;

    void Update()
    {
        // Each frame moves a fraction deltaTime × 8 of the remaining distance, about 13% at 60
        // fps, easing toward the target without ever quite arriving.
        settingsHolder.anchoredPosition += (targetPosition - settingsHolder.anchoredPosition) * Time.deltaTime * 8f;
    }

    public void ToggleSettings()
    {
        if (areSettingsShowing) 
        {
            targetPosition = new Vector2(-250, 210f);
        }
        else
        {
            targetPosition = new Vector2(-250, -70f);
        }
        
        areSettingsShowing = !areSettingsShowing;
    }

    public void RestartLevel() 
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void GoToHome()
    {
        SceneManager.LoadScene(1);
    }

    public void Save()
    {
        // Save and Load quietly do nothing without a Serializer instance.
        if (Serializer.instance)
        {
            Serializer.instance.SaveAllData();
        }
    }

    public void Load()
    {
        if (Serializer.instance)
        {
            Serializer.instance.LoadAllData("");
        }
    }
}
