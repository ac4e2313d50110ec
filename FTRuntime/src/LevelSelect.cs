/*
 * Shows a horizontal strip of level previews and loads the chosen level. The player moves the
 * strip by tapping indicator buttons, tapping level buttons, or dragging that starts on a level
 * button. Every input only changes levelScrollValue and the selected indicator sprite. Update
 * eases the preview toward 800 units left per level of that value, so selection and movement stay
 * separate. Only levels 0 to levelsCompleted get listeners or can be reached by dragging. Tapping
 * the level that is already selected fades the screen and loads its scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelSelect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    [SerializeField] private Sprite levelSelectSprite;
    [SerializeField] private Sprite levelDeselectSprite;
    [SerializeField] private Image fadeImage;
    [SerializeField] private List<Image> levelLinkers;

    [SerializeField] private List<Button> levelSelectIndicatorButtons;

    [SerializeField] private RectTransform levelPreview;

    [SerializeField] private List<Button> levelSelectButtons;

    /// <summary>
    /// Index of the furthest unlocked level. Both button lists need at least levelsCompleted + 1
    /// entries. Linker i is shown only while levelsCompleted &gt; i; for example, 2 shows linkers 0
    /// and 1.
    /// </summary>
    public int levelsCompleted;

    private int levelSelected;

    /// <summary>
    /// Scroll target measured in levels. It is a whole number except while a drag is moving it.
    /// </summary>
    private float levelScrollValue;



    private Vector2 startPosition;

    /// <summary>
    /// Set once a drag passes the distance threshold. After that the drag keeps scrolling, even if
    /// the pointer returns near its start.
    /// </summary>
    private bool levelChanged;
    private bool dragging;

    private float fadeTime = 0.2f;
    void Start()
    {
        for (int i = 0; i < levelLinkers.Count; i++)
        {
            levelLinkers[i].enabled = levelsCompleted > i;
        }
       
        for (int i = 0; i <= levelsCompleted; i++)
        {
            // Copied into a local on each pass so every lambda captures its own button.
            Button selectButton = levelSelectIndicatorButtons[i];
            levelSelectIndicatorButtons[i].onClick.AddListener(() => LevelIndicatorSelected(selectButton));
        }            
        for (int i = 0; i <= levelsCompleted; i++)
        {
            Button selectButton = levelSelectButtons[i];
            levelSelectButtons[i].onClick.AddListener(() => LevelSelected(selectButton));
        }

        levelSelectIndicatorButtons[levelsCompleted].image.sprite = levelSelectSprite;

        levelSelected = levelsCompleted;
        levelScrollValue = levelsCompleted;
        levelPreview.anchoredPosition = new Vector2(-800 * levelSelected, 0);
    }
    private void LevelIndicatorSelected(Button selectedButton)
    {
        foreach (Button button in levelSelectIndicatorButtons)
        {
            button.image.sprite = levelDeselectSprite;
        }
        levelSelected = levelSelectIndicatorButtons.IndexOf(selectedButton);
        levelScrollValue = levelSelected;

        levelSelectIndicatorButtons[levelSelected].image.sprite = levelSelectSprite;
    }
    private void LevelSelected(Button selectedButton)
    {
        if(levelSelectButtons.IndexOf(selectedButton) > levelsCompleted)
        {
            return;
        }
        foreach (Button button in levelSelectIndicatorButtons)
        {
            button.image.sprite = levelDeselectSprite;
        }
        // A first tap only selects the level; a second tap on the same level loads it. The build
        // index is the button index + 2, so button 0 loads scene 2.
        if (levelSelected == levelSelectButtons.IndexOf(selectedButton))
        {
            fadeImage.CrossFadeAlpha(1, fadeTime, true);
            StartCoroutine(LoadLevelASync(levelSelectButtons.IndexOf(selectedButton) + 2));
        }

        levelSelected = levelSelectButtons.IndexOf(selectedButton);
        levelScrollValue = levelSelected;
        levelSelectIndicatorButtons[levelSelected].image.sprite = levelSelectSprite;
    }

    void IDragHandler.OnDrag(PointerEventData eventData)
    {
        if (dragging)
        {
            // Integer division sets the threshold; on a 1920-pixel-wide screen it is 96 pixels.
            if (Vector2.Distance(Input.mousePosition, startPosition) > Screen.width / 20 || levelChanged)
            {
                // Dragging left by 960 pixels on a 1920-wide screen adds 960 / 1920 * 4 = 2 levels
                // to levelSelected. The result is clamped to the unlocked range.
                levelScrollValue = Mathf.Clamp(levelSelected + (startPosition - (Vector2)Input.mousePosition).x / Screen.width * 4, 0, levelsCompleted);
                if (!levelChanged)
                {
                    foreach (Button button in levelSelectIndicatorButtons)
                    {
                        button.image.sprite = levelDeselectSprite;
                    }
                    levelChanged = true;
                }
            }
        }
    }

    void IBeginDragHandler.OnBeginDrag(PointerEventData eventData)
    {
        if (eventData.pointerEnter != null && eventData.pointerEnter.GetComponent<Button>() != null)
        {
            if (levelSelectButtons.Contains(eventData.pointerEnter.GetComponent<Button>()))
            {               
                dragging = true;
                startPosition = Input.mousePosition;
            }
        }
    }

    void IEndDragHandler.OnEndDrag(PointerEventData eventData)
    {
        if (dragging)
        {
            dragging = false;
            // Snaps to the nearest whole level, for example 1.6 to 2. If the threshold was never
            // passed, levelSelected stays the same and its indicator is lit again.
            levelScrollValue = Mathf.Round(levelScrollValue);
            levelSelected = Mathf.RoundToInt(levelScrollValue);
            levelSelectIndicatorButtons[levelSelected].image.sprite = levelSelectSprite;
            levelChanged = false;
        }

    }

    private void Update()
    {
        // Each frame covers deltaTime * 12 of the remaining gap, which is about a fifth of it at
        // 60 fps, so the strip slows as it arrives.
        levelPreview.anchoredPosition += new Vector2((-800 * levelScrollValue - levelPreview.anchoredPosition.x) * Time.deltaTime * 12, 0);
    }

    IEnumerator LoadLevelASync(int index)
    {
        // Lets the fade started in LevelSelected finish before loading begins.
        yield return new WaitForSeconds(fadeTime);

        AsyncOperation operation = SceneManager.LoadSceneAsync(index);
        // While activation is held back, load progress stops at 0.9 until activation is released.
        operation.allowSceneActivation = false;

        float timer = 0;
        while (operation.progress != 0.9f)
        {          
            yield return null;
            timer += Time.deltaTime;
        }
        
        operation.allowSceneActivation = true;
    }
}
