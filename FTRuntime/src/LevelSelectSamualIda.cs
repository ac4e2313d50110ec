/*
 * Lets the player choose between two buttons: a first tap selects one and shows its background
 * sprite, and a second tap on the same button loads that button's scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class LevelSelectSamualIda : MonoBehaviour
{
    [SerializeField] private Button SamuelButton;
    [SerializeField] private Button IdaButton;

    [SerializeField] private Sprite SamuelSprite;
    [SerializeField] private Sprite IdaSprite;

    [SerializeField] private Image background;

    private Button selectedButton;

    void Start()
    {
        SamuelButton.onClick.AddListener(SelectSamuel);
        IdaButton.onClick.AddListener(SelectIda);
    }
    
    void SelectSamuel()
    {
        Debug.Log("1");
        // selectedButton starts as null, so the first tap never loads. SamuelButton loads build
        // index 2 and IdaButton loads build index 3.
        if (selectedButton == SamuelButton)
        {
            SceneManager.LoadScene(2);
        }
        else
        {
            selectedButton = SamuelButton;
            background.sprite = SamuelSprite;
        }
    }
    void SelectIda()
    {
        Debug.Log("2");
        if (selectedButton == IdaButton)
        {
            SceneManager.LoadScene(3);
        }
        else
        {
            selectedButton = IdaButton;
            background.sprite = IdaSprite;
        }
    }
}
