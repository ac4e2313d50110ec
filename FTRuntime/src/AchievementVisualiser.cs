/*
 * Drives the achievements screen: buttons for four levels of six achievements each, plus four
 * scroll buttons, become interactable when AchievementManager reports them earned.
 * UpdateHighlights lights up earned entries whose saved Seen flag is still "false" and flips the
 * flag to "true" right away, so each is highlighted on one visit only. Pressing an achievement
 * button fades the shared label out, swaps its localization term and fades it back in, and clears
 * that button's highlight and flag.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AchievementVisualiser : MonoBehaviour
{
    // Each element in list is the button of achievement
    [SerializeField] private List<Button> achievementsLevel12D;
    [SerializeField] private List<Button> achievementsLevel13D;
    [SerializeField] private List<Button> achievementsLevel22D;
    [SerializeField] private List<Button> achievementsLevel23D;

    //For the scroll tab
    [SerializeField] private List<Button> scrolls;

    // Achievement label text
    [SerializeField] private Localize achievementLbl;

    // New achievement terms
    [SerializeField] private List<LocalizedString> achievementsTerms;

    /// <summary>
    /// The first read of achievement state is deferred to the end of the first frame.
    /// </summary>
    private IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        SetAchievements();
    }

    /// <summary>
    /// Without an AchievementManager the buttons keep their inspector state; with one, each list
    /// and each list from AchievementManager must hold at least six entries, and the scroll lists
    /// four, or indexing throws.
    /// </summary>
    private void SetAchievements()
    {
        if (AchievementManager.instance)
        {
            // For the specific Level 1 and 2, enable buttons if player already completed them
            List<bool> level12DList = AchievementManager.instance.GetLevel12DAchievements();
            for (int i = 0; i < 6; i++)
            {
                achievementsLevel12D[i].interactable = level12DList[i];
            }

            List<bool> level13DList = AchievementManager.instance.GetLevel13DAchievements();
            for (int i = 0; i < 6; i++)
            {
                achievementsLevel13D[i].interactable = level13DList[i];
            }

            List<bool> level22DList = AchievementManager.instance.GetLevel22DAchievements();
            for (int i = 0; i < 6; i++)
            {
                achievementsLevel22D[i].interactable = level22DList[i];
            }

            List<bool> level23DList = AchievementManager.instance.GetLevel23DAchievements();
            for (int i = 0; i < 6; i++)
            {
                achievementsLevel23D[i].interactable = level23DList[i];
            }


            //Handle scroll button things
            List<bool> scrollValues = AchievementManager.instance.GetScrollValues();
            for (int i = 0; i < 4; i++)
            {
                scrolls[i].interactable = scrollValues[i];
                // Locked scrolls are only made non-interactable; their image behaviour is enabled
                // for unlocked ones and never turned off here.
                if (scrollValues[i])
                {
                    scrolls[i].GetComponent<ButtonImageBehaviour>().EnableImageBehaviour();
                }
            }
        }
    }


    // Call this function if save file changes
    public void UpdateAchievements()
    {
        SetAchievements();
    }

    public void UpdateHighlights()
    {
        // Go through achievements of levels that have not been seen and enable highlighting
        for (int i = 0; i < achievementsLevel12D.Count; i++)
        {
            // Keys are numbered from 1, so slot 0 maps to "Level12DAch1Seen"; a slot with no
            // stored setting is left untouched.
            if (Serializer.instance.GetSetting("Level12DAch" + (i + 1) + "Seen") != null)
            {
                achievementsLevel12D[i].GetComponent<ButtonImageBehaviour>().StopHighLight();
                // The flag is written back as "true" in the same pass, so a later call stops the
                // highlight and does not relight it.
                if (Serializer.instance.GetSetting("Level12DAch" + (i + 1) + "Seen").ToString() == "false")
                {
                    achievementsLevel12D[i].GetComponent<ButtonImageBehaviour>().HighLightButton();
                    Serializer.instance.ChangeSetting("Level12DAch" + (i + 1) + "Seen", "true");
                }
            }
        }

        for (int i = 0; i < achievementsLevel13D.Count; i++)
        {
            if (Serializer.instance.GetSetting("Level13DAch" + (i + 1) + "Seen") != null)
            {
                achievementsLevel13D[i].GetComponent<ButtonImageBehaviour>().StopHighLight();
                if (Serializer.instance.GetSetting("Level13DAch" + (i + 1) + "Seen").ToString() == "false")
                {
                    achievementsLevel13D[i].GetComponent<ButtonImageBehaviour>().HighLightButton();
                    Serializer.instance.ChangeSetting("Level13DAch" + (i + 1) + "Seen", "true");
                }
            }
        }

        for (int i = 0; i < achievementsLevel22D.Count; i++)
        {
            if (Serializer.instance.GetSetting("Level22DAch" + (i + 1) + "Seen") != null)
            {
                achievementsLevel22D[i].GetComponent<ButtonImageBehaviour>().StopHighLight();
                if (Serializer.instance.GetSetting("Level22DAch" + (i + 1) + "Seen").ToString() == "false")
                {
                    achievementsLevel22D[i].GetComponent<ButtonImageBehaviour>().HighLightButton();
                    Serializer.instance.ChangeSetting("Level22DAch" + (i + 1) + "Seen", "true");
                }
            }
        }

        for (int i = 0; i < achievementsLevel23D.Count; i++)
        {
            if (Serializer.instance.GetSetting("Level23DAch" + (i + 1) + "Seen") != null)
            {
                achievementsLevel23D[i].GetComponent<ButtonImageBehaviour>().StopHighLight();
                if (Serializer.instance.GetSetting("Level23DAch" + (i + 1) + "Seen").ToString() == "false")
                {
                    achievementsLevel23D[i].GetComponent<ButtonImageBehaviour>().HighLightButton();
                    Serializer.instance.ChangeSetting("Level23DAch" + (i + 1) + "Seen", "true");
                }
            }
        }
    }

    // Called from achievement buttons
    public void ShowAchievementLabel(int achievementIndex)
    {
        // The new term is set only after the 0.1-second fade-out completes, so the old text never
        // changes while visible.
        achievementLbl.GetComponent<TextMeshProUGUI>().DOFade(0, 0.1f).OnComplete(() => { FadeInLabel(achievementIndex); });
        
        // Turn offhighlighting for achievement
        TurnOffHighlight(achievementIndex);
    }

    /// <summary>
    /// Maps a flat index 0-23 onto the four lists of six; e.g. index 8 becomes
    /// achievementsLevel13D[2] with key "Level13DAch3Seen". Indices of 24 or more do nothing, and a
    /// negative index reaches the first branch and throws.
    /// </summary>
    private void TurnOffHighlight(int achievementIndex)
    {
        // Index is 0-5
        if (achievementIndex < 6)
        {
            // The saved flag is changed only if the button is currently highlighting.
            if (achievementsLevel12D[achievementIndex].GetComponent<ButtonImageBehaviour>().isHighlighting)
            {
                Serializer.instance.ChangeSetting(
                    "Level12DAch" + (achievementIndex + 1) + "Seen", "true"
                );
                achievementsLevel12D[achievementIndex].GetComponent<ButtonImageBehaviour>().StopHighLight();
            }
        }
        // Index is 6-11
        else if (achievementIndex < 12)
        {
            if (achievementsLevel13D[achievementIndex - 6].GetComponent<ButtonImageBehaviour>().isHighlighting)
            {
                Serializer.instance.ChangeSetting(
                    "Level13DAch" + (achievementIndex - 5) + "Seen", "true"
                );
                achievementsLevel13D[achievementIndex - 6].GetComponent<ButtonImageBehaviour>().StopHighLight();
            }
        }
        // Same for all the rest:
        // Index is 12-17
        else if (achievementIndex < 18)
        {
            if (achievementsLevel22D[achievementIndex - 12].GetComponent<ButtonImageBehaviour>().isHighlighting)
            {
                Serializer.instance.ChangeSetting(
                    "Level22DAch" + (achievementIndex - 11) + "Seen", "true"
                );
                achievementsLevel22D[achievementIndex - 12].GetComponent<ButtonImageBehaviour>().StopHighLight();
            }
        }
        // Index is 18-23
        else if (achievementIndex < 24)
        {
            if (achievementsLevel23D[achievementIndex - 18].GetComponent<ButtonImageBehaviour>().isHighlighting)
            {
                Serializer.instance.ChangeSetting(
                    "Level23DAch" + (achievementIndex - 17) + "Seen", "true"
                );
                achievementsLevel23D[achievementIndex - 18].GetComponent<ButtonImageBehaviour>().StopHighLight();
            }
        }
    }

    public void HideAchievementLabel()
    {
        achievementLbl.GetComponent<TextMeshProUGUI>().DOFade(0, 0.2f);
    }

    private void FadeInLabel(int achievementIndex)
    {
        // achievementsTerms is indexed by the same flat 0-23 index, so it needs an entry for every
        // button that calls ShowAchievementLabel.
        achievementLbl.Term = achievementsTerms[achievementIndex].mTerm;
        achievementLbl.GetComponent<TextMeshProUGUI>().DOFade(1, 0.2f);
    }
}
