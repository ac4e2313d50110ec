/*
 * Prints pages onto a paper by choosing which TMP texts, images and frames are active, then
 * scrolling the texture offsets of a paper material and a text material. Each Setup coroutine
 * marks isPrinting, scrolls any centred page out through EndScroll, arranges its own layout and
 * then starts CenterScroll. CenterScroll brings the new page to the centre, sets
 * hasScrollCentered, switches the render texture camera off and clears isPrinting. All scrolling
 * shares materialOffset and is advanced by ScrollStep. The Setup methods are iterators and do
 * nothing unless run with StartCoroutine, as Start does for the localized initial text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using TMPro;

public class PrinterBehaviour : MonoBehaviour
{
    [SerializeField]
    private Material textMaterial;
    [SerializeField]
    private Material paperMaterial;

    /// <summary>
    /// Shared scroll position, which is 0 at the start of a page, 1 when centred and 2 when
    /// scrolled out; only the y component changes.
    /// </summary>
    private Vector2 materialOffset;

    [SerializeField]
    private TMP_Text paperText;
    [SerializeField]
    private TMP_Text labTextTitel;
    [SerializeField]
    private TMP_Text labText1;
    [SerializeField]
    private TMP_Text labText2;
    [SerializeField]
    private TMP_Text labText3;

    [SerializeField] private TMP_Text introText1;
    [SerializeField] private TMP_Text introText2;
    [SerializeField] private TMP_Text introText3;
    [SerializeField] private TMP_Text introText4;

    [SerializeField]
    private Image paperImage;


    [SerializeField]
    private Sprite introSprite;
    [SerializeField]
    private Sprite emptyFrame;

    [SerializeField]
    private GameObject squareIntro;
    [SerializeField] 
    private GameObject labIntroComplete;

    [SerializeField] private List<Sprite> elements;
    [SerializeField] private List<int> solution1;
    [SerializeField] private List<int> solution2;
    [SerializeField] private List<int> solution3;

    /// <summary>
    /// True between a finished CenterScroll and the next EndScroll, and each Setup method checks it
    /// so the previous page is scrolled out first.
    /// </summary>
    private bool hasScrollCentered = false;
    [SerializeField] LocalizedString initialText;

    [SerializeField]
    GameObject renderTexCam;
    /// <summary>
    /// Set by each Setup method and cleared only at the end of CenterScroll, so callers can poll it
    /// to learn when a page is fully shown.
    /// </summary>
    public bool isPrinting;


    IEnumerator Start()
    {
        // Literal backslash-n sequences in the localized text are turned into real line breaks
        // before printing.
        StartCoroutine(SetupText(initialText.ToString().Replace("\\n", "\n")));

        yield return new WaitForSeconds(2);
    }

    public IEnumerator SetupText(string textToShow)
    {
        isPrinting = true;

        //Wait for the finished scroll, when printing new content
        while (hasScrollCentered)
        {
            // Yielding a nested coroutine waits until EndScroll finishes, and EndScroll also
            // clears the flag, which ends this loop.
            yield return EndScroll();
        }

        squareIntro.gameObject.SetActive(false);
        labIntroComplete.gameObject.SetActive(false);
        labTextTitel.gameObject.SetActive(false);
        labText1.gameObject.SetActive(false);
        labText2.gameObject.SetActive(false);
        labText3.gameObject.SetActive(false);

        introText1.gameObject.SetActive(false);
        introText2.gameObject.SetActive(false);
        introText3.gameObject.SetActive(false);
        introText4.gameObject.SetActive(false);

        paperImage.gameObject.SetActive(true);
        paperImage.sprite = emptyFrame;

        paperText.gameObject.SetActive(true);
        paperText.text = textToShow;
        // Started as a separate coroutine, so this method returns before the scroll ends;
        // isPrinting tracks when it is done.
        StartCoroutine(CenterScroll());
    }

    public IEnumerator SetupImage(Sprite imageToShow)
    {
        isPrinting = true;

        //Wait for the finished scroll, when printing new content
        while (hasScrollCentered)
        {
            yield return EndScroll();
        }

        introText1.gameObject.SetActive(false);
        introText2.gameObject.SetActive(false);
        introText3.gameObject.SetActive(false);
        introText4.gameObject.SetActive(false);
        labIntroComplete.gameObject.SetActive(false);
        squareIntro.gameObject.SetActive(false);
        labTextTitel.gameObject.SetActive(false);
        labText1.gameObject.SetActive(false);
        labText2.gameObject.SetActive(false);
        labText3.gameObject.SetActive(false);
        paperText.gameObject.SetActive(false);

        paperImage.gameObject.SetActive(true);
        paperImage.sprite = imageToShow;
        StartCoroutine(CenterScroll());
    }

    public IEnumerator SetupLab(Sprite imageToShow, string text1, string text2, string text3, String introTitle, int step = 2)
    {
        isPrinting = true;

        //Wait for the finished scroll, when printing new content
        while (hasScrollCentered)
        {
            yield return EndScroll();
        }

        introText1.gameObject.SetActive(false);
        introText2.gameObject.SetActive(false);
        introText3.gameObject.SetActive(false);
        introText4.gameObject.SetActive(false);
        labIntroComplete.gameObject.SetActive(false);
        squareIntro.gameObject.SetActive(false);
        paperText.gameObject.SetActive(false);

        labTextTitel.gameObject.SetActive(true);
        labText1.gameObject.SetActive(true);
        labText2.gameObject.SetActive(true);
        labText3.gameObject.SetActive(true);

        List<int> solution = new List<int>();
        // Step 2, 3 or 4 selects solution1, solution2 or solution3, and any other step leaves an
        // empty list. The indexing below needs at least nine entries, each a valid index into
        // elements.
        if (step == 2)
        {
            solution = solution1;
        }
        if(step == 3)
        {
            solution = solution2;
        }
        if(step == 4)
        {
            solution = solution3;
        }

        // Each lab text has three child images filled row by row: labText1 takes solution entries
        // 0 to 2, labText2 takes 3 to 5 and labText3 takes 6 to 8.
        labText1.transform.GetChild(0).GetComponent<Image>().sprite = elements[solution[0]];
        labText1.transform.GetChild(1).GetComponent<Image>().sprite = elements[solution[1]];
        labText1.transform.GetChild(2).GetComponent<Image>().sprite = elements[solution[2]];
        labText2.transform.GetChild(0).GetComponent<Image>().sprite = elements[solution[3]];
        labText2.transform.GetChild(1).GetComponent<Image>().sprite = elements[solution[4]];
        labText2.transform.GetChild(2).GetComponent<Image>().sprite = elements[solution[5]];
        labText3.transform.GetChild(0).GetComponent<Image>().sprite = elements[solution[6]];
        labText3.transform.GetChild(1).GetComponent<Image>().sprite = elements[solution[7]];
        labText3.transform.GetChild(2).GetComponent<Image>().sprite = elements[solution[8]];

        labTextTitel.text = introTitle;
        labText1.text = text1;
        labText2.text = text2;
        labText3.text = text3;

        paperImage.gameObject.SetActive(true);
        paperImage.sprite = emptyFrame;
        StartCoroutine(CenterScroll());
    }

    public IEnumerator SetupIntro(Sprite imageToShow, string text1, string text2, string text3, string text4)
    {
        isPrinting = true;

        //Wait for the finished scroll, when printing new content
        while (hasScrollCentered)
        {
            yield return EndScroll();
        }

        squareIntro.gameObject.SetActive(false);
        labIntroComplete.gameObject.SetActive(false);
        labTextTitel.gameObject.SetActive(false);
        labText1.gameObject.SetActive(false);
        labText2.gameObject.SetActive(false);
        labText3.gameObject.SetActive(false);

        squareIntro.gameObject.SetActive(true);
        paperText.gameObject.SetActive(false);
        introText1.gameObject.SetActive(true);
        introText2.gameObject.SetActive(true);
        introText3.gameObject.SetActive(true);
        introText4.gameObject.SetActive(true);
        introText1.text = text1;
        introText2.text = text2;
        introText3.text = text3;
        introText4.text = text4;

        paperImage.gameObject.SetActive(true);
        // A null image falls back to the empty frame.
        if (imageToShow == null)
        {
            imageToShow = emptyFrame;
        }

        paperImage.sprite = imageToShow;
        StartCoroutine(CenterScroll());
    }

    public IEnumerator SetupLabIntro(Sprite imageToShow, string introText)
    {
        isPrinting = true;

        //Wait for the finished scroll, when printing new content
        while (hasScrollCentered)
        {
            yield return EndScroll();
        }

        introText1.gameObject.SetActive(false);
        introText2.gameObject.SetActive(false);
        introText3.gameObject.SetActive(false);
        introText4.gameObject.SetActive(false);
        // Unlike the other layouts, this one keeps the completion graphic on together with the
        // plain paper text.
        labIntroComplete.gameObject.SetActive(true);
        squareIntro.gameObject.SetActive(false);

        labTextTitel.gameObject.SetActive(false);
        labText1.gameObject.SetActive(false);
        labText2.gameObject.SetActive(false);
        labText3.gameObject.SetActive(false);

        paperText.gameObject.SetActive(true);
        paperText.text = introText;

        paperImage.gameObject.SetActive(true);
        paperImage.sprite = emptyFrame;
        StartCoroutine(CenterScroll());
    }

    IEnumerator CenterScroll()
    {
        if (!renderTexCam.activeSelf)
        {
            // The render texture camera runs only while the paper moves, and it is switched off
            // again once the page is centred.
            renderTexCam.SetActive(true);
        }
        // Resetting to zero makes each new page scroll in from the start, whatever offset
        // EndScroll left behind.
        materialOffset = Vector2.zero;
        // The condition is checked only between steps, so the offset can overshoot 1 by up to one
        // step's travel.
        while (materialOffset.y < 1)
        {
            yield return ScrollStep();
        }
        hasScrollCentered = true;

        renderTexCam.SetActive(false);
        isPrinting = false;
    }

    IEnumerator EndScroll()
    {
        if (!renderTexCam.activeSelf)
        {
            renderTexCam.SetActive(true);
        }

        // Continues from about 1 to 2 without resetting. The camera is left on because the
        // following CenterScroll turns it off.
        while (materialOffset.y < 2)
        {
            yield return ScrollStep();
        }
        hasScrollCentered = false;
    }

    /// <summary>
    /// Moves both offsets by deltaTime / 1.5 per frame for at least 0.05 seconds. The paper
    /// therefore scrolls about 0.67 units per second, and CenterScroll and EndScroll each take
    /// about 1.5 seconds.
    /// </summary>
    IEnumerator ScrollStep()
    {
        float timer = 0;
        while (timer < 0.05f)
        {
            materialOffset += Vector2.up * Time.deltaTime / 1.5f;
            paperMaterial.SetTextureOffset("_BaseMap", materialOffset);
            // The text texture trails the paper by one whole unit, so when the paper offset
            // reaches 1 at the centre, the text offset is 0.
            textMaterial.SetTextureOffset("_BaseMap", materialOffset + Vector2.down);
            yield return null;
            timer += Time.deltaTime;
        }
    }
}
