/*
 * Tracks twenty-four level achievements and four scroll pickups as bool fields, each mirrored into
 * a string setting with the same key held by Serializer.instance. Start loads the flags from those
 * settings and writes "false" for any key that is missing; each unlock method only acts on a key
 * that already exists, so that seeding must happen before unlocks can fire. An unlock writes
 * "true", sets the field, reports level achievements to SteamAchievementHandler and calls
 * ShowPopUp, which enables the canvas, optionally plays a sound, refreshes any
 * AchievementVisualiser and restarts a single AnimatePopup coroutine. The getters and
 * AllAchievementsComplete read only the in-memory fields.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The first instance to run Awake is kept in the static field, and every later copy destroys its
/// own GameObject.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake by the first instance; other code reaches the unlock, query and clear
    /// methods through it.
    /// </summary>
    public static AchievementManager instance;

	/// <summary>
	/// This Image is never changed directly: only its first child's Image gets the sprite swap and
	/// the fade tweens in AnimatePopup.
	/// </summary>
	[SerializeField] Image achievementImage;
	/// <summary>
	/// Put on the child image when ShowPopUp is called with scroll true, which only the four Scroll
	/// methods do.
	/// </summary>
	[SerializeField] Sprite scrollSprite;
	/// <summary>
	/// Used for level achievement popups, and put back at the end of every popup so the next one
	/// starts from this sprite.
	/// </summary>
	[SerializeField] Sprite achievementSprite;

    /// <summary>
    /// In-memory mirror of the setting with the same key. It stays false until RetrieveData reads
    /// exactly "true" for that key or the matching unlock method runs. The matching getter returns
    /// the six flags of a level in numeric order.
    /// </summary>
    bool Level12DAch1;
    bool Level12DAch2;
    bool Level12DAch3;
    bool Level12DAch4;
    bool Level12DAch5;
    bool Level12DAch6;

    bool Level13DAch1;
    bool Level13DAch2;
    bool Level13DAch3;
    bool Level13DAch4;
    bool Level13DAch5;
    bool Level13DAch6;

    bool Level22DAch1;
    bool Level22DAch2;
    bool Level22DAch3;
    bool Level22DAch4;
    bool Level22DAch5;
    bool Level22DAch6;

    bool Level23DAch1;
    bool Level23DAch2;
    bool Level23DAch3;
    bool Level23DAch4;
    bool Level23DAch5;
    bool Level23DAch6;
    
    /// <summary>
    /// Mirror the scrollNFound settings. GetScrollValues returns them, but AllAchievementsComplete
    /// does not count them and ClearAllAchievements does not reset them.
    /// </summary>
    bool scroll1Found;
    bool scroll2Found;
    bool scroll3Found;
    bool scroll4Found;

	/// <summary>
	/// Played on the AudioSource of this GameObject at the start of a popup, unless the caller
	/// passes playSound false.
	/// </summary>
	[SerializeField] SimpleAudioEvent achievementSound;

    /// <summary>
    /// Cached in Start. ShowPopUp fetches it again if it is still null, which covers a popup
    /// requested before Start has run.
    /// </summary>
    Canvas myCanvas;
    /// <summary>
    /// Handle of the running popup animation, kept so that a new popup can stop the old one instead
    /// of running two at once.
    /// </summary>
    Coroutine popupRoutine;

    private void Awake()
    {
        // A later copy returns right after Destroy, so it never overwrites instance and the first
        // manager stays the one that every caller reaches.
        if(instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
    }

    private void Start() 
    {
        // The canvas is expected on this same GameObject. ShowPopUp enables it and AnimatePopup
        // disables it when the popup ends.
        myCanvas = GetComponent<Canvas>();
        // When no Serializer exists at Start, loading is skipped: the flags stay false and no keys
        // are seeded, so the unlock methods find no key and do nothing.
        if (Serializer.instance != null)
        {
            RetrieveData();
        }
    }

    /// <summary>
    /// Returns true only when all 24 level flags are true; the four scroll flags are ignored. The
    /// loops run to the end rather than stopping at the first false, which gives the same result.
    /// Example: 23 flags true and Level23DAch6 false returns false.
    /// </summary>
    public bool AllAchievementsComplete()
    {
        bool allComplete = true;
        foreach(bool b in GetLevel12DAchievements())
        {
            if(!b)
            {
                allComplete = false;
            }
        }
        foreach(bool b in GetLevel13DAchievements())
        {
            if(!b)
            {
                allComplete = false;
            }
        }
        foreach(bool b in GetLevel22DAchievements())
        {
            if(!b)
            {
                allComplete = false;
            }
        }
        foreach(bool b in GetLevel23DAchievements())
        {
            if(!b)
            {
                allComplete = false;
            }
        }
        return allComplete;
    }

    /// <summary>
    /// The same read-or-seed step runs for each of the 28 keys. A stored value sets the field only
    /// when its text is exactly "true", and the comparison is case-sensitive, so "True" leaves the
    /// field false. A missing key is written as "false" so the unlock methods, which ignore missing
    /// keys, can flip it later. Fields are only ever set to true here and never cleared, so a
    /// second run cannot undo an unlock made earlier in the session.
    /// </summary>
    void RetrieveData()
    {
        // GetSetting is called twice for each key. This first call, the null check, guards the
        // ToString on the second call.
        if(Serializer.instance.GetSetting("Level12DAch1") != null)
        {
            if(Serializer.instance.GetSetting("Level12DAch1").ToString() == "true")
            {
                Level12DAch1 = true;
            }
        }
        else
        {
            // Seeding with "false" rather than leaving the key absent is what lets
            // Level12DAchievement1 act later, because it returns without doing anything when the
            // key is null.
            Serializer.instance.ChangeSetting("Level12DAch1", "false");
        }
        
        if(Serializer.instance.GetSetting("Level12DAch2") != null)
        {
            if(Serializer.instance.GetSetting("Level12DAch2").ToString() == "true")
            {
                Level12DAch2 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level12DAch2", "false");
        }
        
        if(Serializer.instance.GetSetting("Level12DAch3") != null)
        {
            if(Serializer.instance.GetSetting("Level12DAch3").ToString() == "true")
            {
                Level12DAch3 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level12DAch3", "false");
        }
        
        if(Serializer.instance.GetSetting("Level12DAch4") != null)
        {
            if(Serializer.instance.GetSetting("Level12DAch4").ToString() == "true")
            {
                Level12DAch4 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level12DAch4", "false");
        }
        
        if(Serializer.instance.GetSetting("Level12DAch5") != null)
        {
            if(Serializer.instance.GetSetting("Level12DAch5").ToString() == "true")
            {
                Level12DAch5 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level12DAch5", "false");
        }
        
        if(Serializer.instance.GetSetting("Level12DAch6") != null)
        {
            if(Serializer.instance.GetSetting("Level12DAch6").ToString() == "true")
            {
                Level12DAch6 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level12DAch6", "false");
        }




        // Same read-or-seed pattern for the second group of six level keys.
        if(Serializer.instance.GetSetting("Level13DAch1") != null)
        {
            if(Serializer.instance.GetSetting("Level13DAch1").ToString() == "true")
            {
                Level13DAch1 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level13DAch1", "false");
        }
        
        if(Serializer.instance.GetSetting("Level13DAch2") != null)
        {
            if(Serializer.instance.GetSetting("Level13DAch2").ToString() == "true")
            {
                Level13DAch2 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level13DAch2", "false");
        }
        
        if(Serializer.instance.GetSetting("Level13DAch3") != null)
        {
            if(Serializer.instance.GetSetting("Level13DAch3").ToString() == "true")
            {
                Level13DAch3 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level13DAch3", "false");
        }
        
        if(Serializer.instance.GetSetting("Level13DAch4") != null)
        {
            if(Serializer.instance.GetSetting("Level13DAch4").ToString() == "true")
            {
                Level13DAch4 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level13DAch4", "false");
        }
        
        if(Serializer.instance.GetSetting("Level13DAch5") != null)
        {
            if(Serializer.instance.GetSetting("Level13DAch5").ToString() == "true")
            {
                Level13DAch5 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level13DAch5", "false");
        }
        
        if(Serializer.instance.GetSetting("Level13DAch6") != null)
        {
            if(Serializer.instance.GetSetting("Level13DAch6").ToString() == "true")
            {
                Level13DAch6 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level13DAch6", "false");
        }



        // Same read-or-seed pattern for the third group of six level keys.
        if(Serializer.instance.GetSetting("Level22DAch1") != null)
        {
            if(Serializer.instance.GetSetting("Level22DAch1").ToString() == "true")
            {
                Level22DAch1 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level22DAch1", "false");
        }
        
        if(Serializer.instance.GetSetting("Level22DAch2") != null)
        {
            if(Serializer.instance.GetSetting("Level22DAch2").ToString() == "true")
            {
                Level22DAch2 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level22DAch2", "false");
        }
        
        if(Serializer.instance.GetSetting("Level22DAch3") != null)
        {
            if(Serializer.instance.GetSetting("Level22DAch3").ToString() == "true")
            {
                Level22DAch3 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level22DAch3", "false");
        }
        
        if(Serializer.instance.GetSetting("Level22DAch4") != null)
        {
            if(Serializer.instance.GetSetting("Level22DAch4").ToString() == "true")
            {
                Level22DAch4 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level22DAch4", "false");
        }
        
        if(Serializer.instance.GetSetting("Level22DAch5") != null)
        {
            if(Serializer.instance.GetSetting("Level22DAch5").ToString() == "true")
            {
                Level22DAch5 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level22DAch5", "false");
        }
        
        if(Serializer.instance.GetSetting("Level22DAch6") != null)
        {
            if(Serializer.instance.GetSetting("Level22DAch6").ToString() == "true")
            {
                Level22DAch6 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level22DAch6", "false");
        }



        // Same read-or-seed pattern for the fourth group of six level keys.
        if(Serializer.instance.GetSetting("Level23DAch1") != null)
        {
            if(Serializer.instance.GetSetting("Level23DAch1").ToString() == "true")
            {
                Level23DAch1 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level23DAch1", "false");
        }
        
        if(Serializer.instance.GetSetting("Level23DAch2") != null)
        {
            if(Serializer.instance.GetSetting("Level23DAch2").ToString() == "true")
            {
                Level23DAch2 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level23DAch2", "false");
        }
        
        if(Serializer.instance.GetSetting("Level23DAch3") != null)
        {
            if(Serializer.instance.GetSetting("Level23DAch3").ToString() == "true")
            {
                Level23DAch3 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level23DAch3", "false");
        }
        
        if(Serializer.instance.GetSetting("Level23DAch4") != null)
        {
            if(Serializer.instance.GetSetting("Level23DAch4").ToString() == "true")
            {
                Level23DAch4 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level23DAch4", "false");
        }
        
        if(Serializer.instance.GetSetting("Level23DAch5") != null)
        {
            if(Serializer.instance.GetSetting("Level23DAch5").ToString() == "true")
            {
                Level23DAch5 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level23DAch5", "false");
        }
        
        if(Serializer.instance.GetSetting("Level23DAch6") != null)
        {
            if(Serializer.instance.GetSetting("Level23DAch6").ToString() == "true")
            {
                Level23DAch6 = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("Level23DAch6", "false");
        }


        // Scroll keys follow the same pattern; they are seeded here so Scroll1 to Scroll4 can set
        // them later.
        if(Serializer.instance.GetSetting("scroll1Found") != null)
        {
            if(Serializer.instance.GetSetting("scroll1Found").ToString() == "true")
            {
                scroll1Found = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("scroll1Found", "false");
        }
        
        if(Serializer.instance.GetSetting("scroll2Found") != null)
        {
            if(Serializer.instance.GetSetting("scroll2Found").ToString() == "true")
            {
                scroll2Found = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("scroll2Found", "false");
        }
        
        if(Serializer.instance.GetSetting("scroll3Found") != null)
        {
            if(Serializer.instance.GetSetting("scroll3Found").ToString() == "true")
            {
                scroll3Found = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("scroll3Found", "false");
        }
        
        if(Serializer.instance.GetSetting("scroll4Found") != null)
        {
            if(Serializer.instance.GetSetting("scroll4Found").ToString() == "true")
            {
                scroll4Found = true;
            }
        }
        else
        {
            Serializer.instance.ChangeSetting("scroll4Found", "false");
        }

    }

    /// <summary>
    /// Unlocks at most once per stored state: it acts only when the key exists and does not already
    /// hold "true". Trace: Start seeds the key with "false", and the first call then writes "true",
    /// sets the field, reports to Steam and shows the popup. A second call reads "true" and does
    /// nothing, so neither the popup nor the Steam report repeats. If the key was never seeded, the
    /// call does nothing.
    /// </summary>
    public void Level12DAchievement1()
    {
        // A null key returns here silently, without writing the setting and without creating it.
        if(Serializer.instance.GetSetting("Level12DAch1") != null)
        {
            if(Serializer.instance.GetSetting("Level12DAch1").ToString() != "true")
            {
                Level12DAch1 = true;
                // The stored "true" is what blocks repeat unlocks, because the check above reads
                // the setting, not the field.
                Serializer.instance.ChangeSetting("Level12DAch1", "true");
                // Marks the achievement as not yet seen. This class only writes the Seen keys:
                // "false" on each unlock and "true" in ClearAllAchievements.
                Serializer.instance.ChangeSetting("Level12DAch1Seen", "false");
                // The same key string is used as the Steam achievement name.
                SteamAchievementHandler.Instance.SetAchievement("Level12DAch1");
                // In this method ShowPopUp runs after the setting, field and Seen key are all
                // written, so the visualiser refresh inside it sees all three.
                ShowPopUp();
            }
        }
    }

    /// <summary>
    /// Same check and unlock as Level12DAchievement1; only the order of the writes before ShowPopUp
    /// differs.
    /// </summary>
    public void Level12DAchievement2()
    {
        if(Serializer.instance.GetSetting("Level12DAch2") != null)
        {
            if(Serializer.instance.GetSetting("Level12DAch2").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level12DAch2", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level12DAch2");
                Serializer.instance.ChangeSetting("Level12DAch2Seen", "false");
                Level12DAch2 = true;
                ShowPopUp();
            }
        }
    }

    /// <summary>
    /// Same check and unlock; the field is set first and the Seen key is written before the popup.
    /// </summary>
    public void Level12DAchievement3()
    {
        if(Serializer.instance.GetSetting("Level12DAch3") != null)
        {
            if(Serializer.instance.GetSetting("Level12DAch3").ToString() != "true")
            {
                Level12DAch3 = true;
                Serializer.instance.ChangeSetting("Level12DAch3", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level12DAch3");
                Serializer.instance.ChangeSetting("Level12DAch3Seen", "false");
                ShowPopUp();
            }
        }
    }

    /// <summary>
    /// Same check and unlock as the methods above.
    /// </summary>
    public void Level12DAchievement4()
    {
        if(Serializer.instance.GetSetting("Level12DAch4") != null)
        {
            if(Serializer.instance.GetSetting("Level12DAch4").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level12DAch4", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level12DAch4");
                Level12DAch4 = true;
                ShowPopUp();
                // From this method on, the Seen key is written after ShowPopUp returns, so the
                // AchievementVisualiser refresh inside ShowPopUp runs while the Seen key still
                // holds its earlier value.
                Serializer.instance.ChangeSetting("Level12DAch4Seen", "false");
            }
        }
    }

    public void Level12DAchievement5()
    {
        if(Serializer.instance.GetSetting("Level12DAch5") != null)
        {
            if(Serializer.instance.GetSetting("Level12DAch5").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level12DAch5", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level12DAch5");
                Level12DAch5 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level12DAch5Seen", "false");
            }
        }
    }

    public void Level12DAchievement6()
    {
        if(Serializer.instance.GetSetting("Level12DAch6") != null)
        {
            if(Serializer.instance.GetSetting("Level12DAch6").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level12DAch6", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level12DAch6");
                Level12DAch6 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level12DAch6Seen", "false");
            }
        }
    }




    /// <summary>
    /// Second level group: same once-only unlock, with the Seen key written after the popup.
    /// </summary>
    public void Level13DAchievement1()
    {
        if(Serializer.instance.GetSetting("Level13DAch1") != null)
        {
            if(Serializer.instance.GetSetting("Level13DAch1").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level13DAch1", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level13DAch1");
                Level13DAch1 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level13DAch1Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock for the second flag of this group.
    /// </summary>
    public void Level13DAchievement2()
    {
        if(Serializer.instance.GetSetting("Level13DAch2") != null)
        {
            if(Serializer.instance.GetSetting("Level13DAch2").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level13DAch2", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level13DAch2");
                Level13DAch2 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level13DAch2Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock for the third flag of this group.
    /// </summary>
    public void Level13DAchievement3()
    {
        if(Serializer.instance.GetSetting("Level13DAch3") != null)
        {
            if(Serializer.instance.GetSetting("Level13DAch3").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level13DAch3", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level13DAch3");
                Level13DAch3 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level13DAch3Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock for the fourth flag of this group.
    /// </summary>
    public void Level13DAchievement4()
    {
        if(Serializer.instance.GetSetting("Level13DAch4") != null)
        {
            if(Serializer.instance.GetSetting("Level13DAch4").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level13DAch4", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level13DAch4");
                Level13DAch4 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level13DAch4Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock for the fifth flag of this group.
    /// </summary>
    public void Level13DAchievement5()
    {
        if(Serializer.instance.GetSetting("Level13DAch5") != null)
        {
            if(Serializer.instance.GetSetting("Level13DAch5").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level13DAch5", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level13DAch5");
                Level13DAch5 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level13DAch5Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock for the sixth flag of this group.
    /// </summary>
    public void Level13DAchievement6()
    {
        if(Serializer.instance.GetSetting("Level13DAch6") != null)
        {
            if(Serializer.instance.GetSetting("Level13DAch6").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level13DAch6", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level13DAch6");
                Level13DAch6 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level13DAch6Seen", "false");
            }
        }
    }




    /// <summary>
    /// Third level group: same once-only unlock and Steam report as the groups above.
    /// </summary>
    public void Level22DAchievement1()
    {
        if(Serializer.instance.GetSetting("Level22DAch1") != null)
        {
            if(Serializer.instance.GetSetting("Level22DAch1").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level22DAch1", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level22DAch1");
                Level22DAch1 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level22DAch1Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock for the second flag of this group.
    /// </summary>
    public void Level22DAchievement2()
    {
        if(Serializer.instance.GetSetting("Level22DAch2") != null)
        {
            if(Serializer.instance.GetSetting("Level22DAch2").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level22DAch2", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level22DAch2");
                Level22DAch2 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level22DAch2Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock, but its popup is silent.
    /// </summary>
    public void Level22DAchievement3()
    {
        if(Serializer.instance.GetSetting("Level22DAch3") != null)
        {
            if(Serializer.instance.GetSetting("Level22DAch3").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level22DAch3", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level22DAch3");
                Level22DAch3 = true;
                // Passing playSound false means the popup still animates with the achievement
                // sprite and the visualiser is still refreshed, but achievementSound is not
                // played.
                ShowPopUp(false, false);
                Serializer.instance.ChangeSetting("Level22DAch3Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock for the fourth flag of this group, with sound.
    /// </summary>
    public void Level22DAchievement4()
    {
        if(Serializer.instance.GetSetting("Level22DAch4") != null)
        {
            if(Serializer.instance.GetSetting("Level22DAch4").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level22DAch4", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level22DAch4");
                Level22DAch4 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level22DAch4Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock for the fifth flag of this group.
    /// </summary>
    public void Level22DAchievement5()
    {
        if(Serializer.instance.GetSetting("Level22DAch5") != null)
        {
            if(Serializer.instance.GetSetting("Level22DAch5").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level22DAch5", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level22DAch5");
                Level22DAch5 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level22DAch5Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock for the sixth flag of this group.
    /// </summary>
    public void Level22DAchievement6()
    {
        if(Serializer.instance.GetSetting("Level22DAch6") != null)
        {
            if(Serializer.instance.GetSetting("Level22DAch6").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level22DAch6", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level22DAch6");
                Level22DAch6 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level22DAch6Seen", "false");
            }
        }
    }




    /// <summary>
    /// Fourth level group: same once-only unlock and Steam report.
    /// </summary>
    public void Level23DAchievement1()
    {
        if(Serializer.instance.GetSetting("Level23DAch1") != null)
        {
            if(Serializer.instance.GetSetting("Level23DAch1").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level23DAch1", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level23DAch1");
                Level23DAch1 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level23DAch1Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock for the second flag of this group.
    /// </summary>
    public void Level23DAchievement2()
    {
        if(Serializer.instance.GetSetting("Level23DAch2") != null)
        {
            if(Serializer.instance.GetSetting("Level23DAch2").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level23DAch2", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level23DAch2");
                Level23DAch2 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level23DAch2Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock; like the third flag of the previous group, its popup is silent.
    /// </summary>
    public void Level23DAchievement3()
    {
        if(Serializer.instance.GetSetting("Level23DAch3") != null)
        {
            if(Serializer.instance.GetSetting("Level23DAch3").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level23DAch3", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level23DAch3");
                Level23DAch3 = true;
                // playSound false: the animation and visualiser refresh run, but no sound plays.
                ShowPopUp(false, false);
                Serializer.instance.ChangeSetting("Level23DAch3Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock for the fourth flag of this group, with sound.
    /// </summary>
    public void Level23DAchievement4()
    {
        if(Serializer.instance.GetSetting("Level23DAch4") != null)
        {
            if(Serializer.instance.GetSetting("Level23DAch4").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level23DAch4", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level23DAch4");
                Level23DAch4 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level23DAch4Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock for the fifth flag of this group.
    /// </summary>
    public void Level23DAchievement5()
    {
        if(Serializer.instance.GetSetting("Level23DAch5") != null)
        {
            if(Serializer.instance.GetSetting("Level23DAch5").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level23DAch5", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level23DAch5");
                Level23DAch5 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level23DAch5Seen", "false");
            }
        }
    }

    /// <summary>
    /// Same once-only unlock for the sixth flag of this group.
    /// </summary>
    public void Level23DAchievement6()
    {
        if(Serializer.instance.GetSetting("Level23DAch6") != null)
        {
            if(Serializer.instance.GetSetting("Level23DAch6").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("Level23DAch6", "true");
                SteamAchievementHandler.Instance.SetAchievement("Level23DAch6");
                Level23DAch6 = true;
                ShowPopUp();
                Serializer.instance.ChangeSetting("Level23DAch6Seen", "false");
            }
        }
    }

    /// <summary>
    /// Scroll pickups use the same once-only check, but they make no Steam report and write no Seen
    /// key. Passing scroll true makes the popup show scrollSprite, and the sound still plays.
    /// </summary>
    public void Scroll1()
    {
        if(Serializer.instance.GetSetting("scroll1Found") != null)
        {
            if(Serializer.instance.GetSetting("scroll1Found").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("scroll1Found", "true");
                scroll1Found = true;
                ShowPopUp(true);
            }
        }
    }

    /// <summary>
    /// Same once-only pickup for the second scroll key.
    /// </summary>
    public void Scroll2()
    {
        if(Serializer.instance.GetSetting("scroll2Found") != null)
        {
            if(Serializer.instance.GetSetting("scroll2Found").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("scroll2Found", "true");
                scroll2Found = true;
                ShowPopUp(true);
            }
        }
    }

    /// <summary>
    /// Same once-only pickup for the third scroll key.
    /// </summary>
    public void Scroll3()
    {
        if(Serializer.instance.GetSetting("scroll3Found") != null)
        {
            if(Serializer.instance.GetSetting("scroll3Found").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("scroll3Found", "true");
                scroll3Found = true;
                ShowPopUp(true);
            }
        }
    }

    /// <summary>
    /// Same once-only pickup for the fourth scroll key.
    /// </summary>
    public void Scroll4()
    {
        if(Serializer.instance.GetSetting("scroll4Found") != null)
        {
            if(Serializer.instance.GetSetting("scroll4Found").ToString() != "true")
            {
                Serializer.instance.ChangeSetting("scroll4Found", "true");
                scroll4Found = true;
                ShowPopUp(true);
            }
        }
    }
    
    /// <summary>
    /// The part of a popup that runs at once inside the unlock call. The fading and hiding happen
    /// later in AnimatePopup. Defaults: scroll false selects the achievement sprite and playSound
    /// true plays achievementSound.
    /// </summary>
    void ShowPopUp(bool scroll = false, bool playSound = true)
    {
        // Covers a call that arrives before Start has cached the canvas; without it, the next line
        // would dereference null.
        if(myCanvas == null)
        {
            myCanvas = GetComponent<Canvas>();
        }

        // Enabled in the same frame as the unlock. AnimatePopup enables it again after one frame
        // and disables it when it finishes.
        myCanvas.enabled = true;
        if(playSound)
            achievementSound.Play(GetComponent<AudioSource>(), 0);

        // FindObjectOfType runs twice here; the refresh happens only when an active
        // AchievementVisualiser is found, so scenes without one skip it.
        if(FindObjectOfType<AchievementVisualiser>() != null)
        {
            FindObjectOfType<AchievementVisualiser>().UpdateAchievements();
        }

        // Stopping the old routine makes a second unlock during a popup restart the animation from
        // the beginning. The stopped routine never reaches its own canvas disable, so the newest
        // routine is the one that hides the canvas.
        if(popupRoutine != null)
        {
            StopCoroutine(popupRoutine);
        }
        // StartCoroutine runs AnimatePopup at once up to its first yield, which comes before any
        // sprite or tween work, so none of that work happens inside this call.
        popupRoutine = StartCoroutine(AnimatePopup(scroll));
    }

    /// <summary>
    /// Timeline after two frame waits: fade in over 0.5 s with an elastic ease, stay fully shown
    /// until 2.5 s after the fade began, fade out over 1 s, then reset the sprite and hide the
    /// canvas. That is about 3.5 s plus two frames in all.
    /// </summary>
    IEnumerator AnimatePopup(bool scroll = false)
    {
        // One frame passes before, and one after, the canvas is enabled again, so the sprite and
        // the tweens are set up in a later frame than the unlock call.
        yield return null;
        myCanvas.enabled = true;
        yield return null;

        // The sprite is chosen before the fade-in starts, so the popup appears with the right
        // image from its first visible frame.
        if(scroll)
        {
            achievementImage.transform.GetChild(0).GetComponent<Image>().sprite = scrollSprite;
        }
        else
        {
            achievementImage.transform.GetChild(0).GetComponent<Image>().sprite = achievementSprite;
        }

        // Kills any tween still on the child image, such as a fade-out from a popup that was just
        // stopped, so the new fade-in does not compete with it and starts from the image's current
        // alpha.
        achievementImage.transform.GetChild(0).GetComponent<Image>().DOKill();
        // DOFade changes only the image's alpha toward 1 over 0.5 s; OutElastic can overshoot
        // briefly before it settles.
        achievementImage.transform.GetChild(0).GetComponent<Image>().DOFade(1, 0.5f).SetEase(Ease.OutElastic);
        // Counted from the start of the fade-in, so the image stays fully shown for about 2 s.
        yield return new WaitForSeconds(2.5f);
        // Fades back to transparent over 1 s; the wait below matches this duration so the canvas
        // is hidden only after the fade ends.
        achievementImage.transform.GetChild(0).GetComponent<Image>().DOFade(0, 1f);
        yield return new WaitForSeconds(1f);
        // Puts the achievement sprite back, so a scroll sprite never carries over into the start
        // of the next popup.
        achievementImage.transform.GetChild(0).GetComponent<Image>().sprite = achievementSprite;
        // Hides the whole canvas. A routine stopped by ShowPopUp never gets here and leaves this
        // step to its replacement.
        myCanvas.enabled = false;
        
    }

    /// <summary>
    /// Builds a new six-item list on every call, with index 0 for Ach1 through index 5 for Ach6.
    /// Changing the returned list does not change the flags.
    /// </summary>
    public List<bool> GetLevel12DAchievements()
    {
        List<bool> temp = new List<bool>();
        temp.Add(Level12DAch1);
        temp.Add(Level12DAch2);
        temp.Add(Level12DAch3);
        temp.Add(Level12DAch4);
        temp.Add(Level12DAch5);
        temp.Add(Level12DAch6);
        return temp;
    }

    /// <summary>
    /// Same shape for the second level group: a new list, index 0 for Ach1.
    /// </summary>
    public List<bool> GetLevel13DAchievements()
    {
        List<bool> temp = new List<bool>();
        temp.Add(Level13DAch1);
        temp.Add(Level13DAch2);
        temp.Add(Level13DAch3);
        temp.Add(Level13DAch4);
        temp.Add(Level13DAch5);
        temp.Add(Level13DAch6);
        return temp;
    }

    /// <summary>
    /// Same shape for the third level group.
    /// </summary>
    public List<bool> GetLevel22DAchievements()
    {
        List<bool> temp = new List<bool>();
        temp.Add(Level22DAch1);
        temp.Add(Level22DAch2);
        temp.Add(Level22DAch3);
        temp.Add(Level22DAch4);
        temp.Add(Level22DAch5);
        temp.Add(Level22DAch6);
        return temp;
    }

    /// <summary>
    /// Same shape for the fourth level group.
    /// </summary>
    public List<bool> GetLevel23DAchievements()
    {
        List<bool> temp = new List<bool>();
        temp.Add(Level23DAch1);
        temp.Add(Level23DAch2);
        temp.Add(Level23DAch3);
        temp.Add(Level23DAch4);
        temp.Add(Level23DAch5);
        temp.Add(Level23DAch6);
        return temp;
    }

    /// <summary>
    /// Four items, index 0 for scroll1Found through index 3 for scroll4Found; a new list on each
    /// call.
    /// </summary>
    public List<bool> GetScrollValues()
    {
        List<bool> temp = new List<bool>();
        temp.Add(scroll1Found);
        temp.Add(scroll2Found);
        temp.Add(scroll3Found);
        temp.Add(scroll4Found);
        return temp;
    }

    /// <summary>
    /// Resets all 24 level achievements to unearned in both the settings and the fields, marks
    /// every Seen key "true", and refreshes any visualiser. Scroll settings and fields are left
    /// unchanged, and SteamAchievementHandler is not called. The keys still exist afterward with
    /// "false", so each unlock method can fire and show its popup again.
    /// </summary>
    public void ClearAllAchievements()
    {
        // Writing "false" rather than removing the key keeps the unlock methods working, because
        // they ignore keys that are null.
        Serializer.instance.ChangeSetting("Level12DAch1", "false");
        Serializer.instance.ChangeSetting("Level12DAch2", "false");
        Serializer.instance.ChangeSetting("Level12DAch3", "false");
        Serializer.instance.ChangeSetting("Level12DAch4", "false");
        Serializer.instance.ChangeSetting("Level12DAch5", "false");
        Serializer.instance.ChangeSetting("Level12DAch6", "false");

        Serializer.instance.ChangeSetting("Level13DAch1", "false");
        Serializer.instance.ChangeSetting("Level13DAch2", "false");
        Serializer.instance.ChangeSetting("Level13DAch3", "false");
        Serializer.instance.ChangeSetting("Level13DAch4", "false");
        Serializer.instance.ChangeSetting("Level13DAch5", "false");
        Serializer.instance.ChangeSetting("Level13DAch6", "false");

        Serializer.instance.ChangeSetting("Level22DAch1", "false");
        Serializer.instance.ChangeSetting("Level22DAch2", "false");
        Serializer.instance.ChangeSetting("Level22DAch3", "false");
        Serializer.instance.ChangeSetting("Level22DAch4", "false");
        Serializer.instance.ChangeSetting("Level22DAch5", "false");
        Serializer.instance.ChangeSetting("Level22DAch6", "false");

        Serializer.instance.ChangeSetting("Level23DAch1", "false");
        Serializer.instance.ChangeSetting("Level23DAch2", "false");
        Serializer.instance.ChangeSetting("Level23DAch3", "false");
        Serializer.instance.ChangeSetting("Level23DAch4", "false");
        Serializer.instance.ChangeSetting("Level23DAch5", "false");
        Serializer.instance.ChangeSetting("Level23DAch6", "false");





        // Every Seen key is set to "true", the opposite of the "false" written on unlock.
        Serializer.instance.ChangeSetting("Level12DAch1Seen", "true");
        Serializer.instance.ChangeSetting("Level12DAch2Seen", "true");
        Serializer.instance.ChangeSetting("Level12DAch3Seen", "true");
        Serializer.instance.ChangeSetting("Level12DAch4Seen", "true");
        Serializer.instance.ChangeSetting("Level12DAch5Seen", "true");
        Serializer.instance.ChangeSetting("Level12DAch6Seen", "true");

        Serializer.instance.ChangeSetting("Level13DAch1Seen", "true");
        Serializer.instance.ChangeSetting("Level13DAch2Seen", "true");
        Serializer.instance.ChangeSetting("Level13DAch3Seen", "true");
        Serializer.instance.ChangeSetting("Level13DAch4Seen", "true");
        Serializer.instance.ChangeSetting("Level13DAch5Seen", "true");
        Serializer.instance.ChangeSetting("Level13DAch6Seen", "true");

        Serializer.instance.ChangeSetting("Level22DAch1Seen", "true");
        Serializer.instance.ChangeSetting("Level22DAch2Seen", "true");
        Serializer.instance.ChangeSetting("Level22DAch3Seen", "true");
        Serializer.instance.ChangeSetting("Level22DAch4Seen", "true");
        Serializer.instance.ChangeSetting("Level22DAch5Seen", "true");
        Serializer.instance.ChangeSetting("Level22DAch6Seen", "true");

        Serializer.instance.ChangeSetting("Level23DAch1Seen", "true");
        Serializer.instance.ChangeSetting("Level23DAch2Seen", "true");
        Serializer.instance.ChangeSetting("Level23DAch3Seen", "true");
        Serializer.instance.ChangeSetting("Level23DAch4Seen", "true");
        Serializer.instance.ChangeSetting("Level23DAch5Seen", "true");
        Serializer.instance.ChangeSetting("Level23DAch6Seen", "true");

        // The fields have to be cleared here as well, because RetrieveData only ever sets them to
        // true and is not run again.
        Level12DAch1 = false;
        Level12DAch2 = false;
        Level12DAch3 = false;
        Level12DAch4 = false;
        Level12DAch5 = false;
        Level12DAch6 = false;
        Level13DAch1 = false;
        Level13DAch2 = false;
        Level13DAch3 = false;
        Level13DAch4 = false;
        Level13DAch5 = false;
        Level13DAch6 = false;
        Level22DAch1 = false;
        Level22DAch2 = false;
        Level22DAch3 = false;
        Level22DAch4 = false;
        Level22DAch5 = false;
        Level22DAch6 = false;
        Level23DAch1 = false;
        Level23DAch2 = false;
        Level23DAch3 = false;
        Level23DAch4 = false;
        Level23DAch5 = false;
        Level23DAch6 = false;

        // The refresh runs after both the settings and the fields are reset, so any visualiser
        // that reads this component sees the cleared state.
        if(FindObjectOfType<AchievementVisualiser>() != null)
        {
            FindObjectOfType<AchievementVisualiser>().UpdateAchievements();
        }
    }
}
