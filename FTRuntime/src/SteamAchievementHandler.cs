/*
 * Sets, reads, clears and resets Steam achievements through one component reached via Instance.
 * Every call first checks SteamManager.Initialized and quietly does nothing when Steam is not
 * running. Each change is followed by StoreStats, which sends it to Steam. Awake keeps only one
 * instance, and Start can run a test that logs the Steam name and unlocks a test achievement
 * again.
 */
using UnityEngine;
using Steamworks;

public class SteamAchievementHandler : MonoBehaviour
{
    [SerializeField]
    private bool m_ShouldTestOnStart;

    protected static SteamAchievementHandler s_instance;
    public static SteamAchievementHandler Instance
    {
        get
        {
            // When no instance exists, a new GameObject is created. AddComponent runs its Awake at
            // once, which stores the new component in s_instance, so later calls return that one.
            if (s_instance == null)
            {
                return new GameObject(nameof(SteamAchievementHandler)).AddComponent<SteamAchievementHandler>();
            }
            else
            {
                return s_instance;
            }
        }
    }

    public void SetAchievement(string achievementName)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        SteamUserStats.SetAchievement(achievementName);
        SteamUserStats.StoreStats();
    }

    public void GetAchievement(string achievementName)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        bool achieved = false;
        SteamUserStats.GetAchievement(achievementName, out achieved);
        // The result is only logged, and callers get nothing back.
        Debug.Log("Achieved: " + achievementName + ":" + achieved);
    }

    public void ClearAchievement(string achievementName)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        SteamUserStats.ClearAchievement(achievementName);
        SteamUserStats.StoreStats();
    }

    public void ResetAllStats(bool achievementsToo)
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        SteamUserStats.ResetAllStats(achievementsToo);
        SteamUserStats.StoreStats();
    }

    private void TestSteamIntegration()
    {
        //This should always be the primary method used to ensure steam integration is active before continuing
        if (!SteamManager.Initialized)
        {
            return;
        }

        var name = SteamFriends.GetPersonaName();
        Debug.Log("Steam Name = " + name);

        // For achievements, ensure they are in your game's Steamworks for testing purposes
        ClearAchievement("Level12DAch1");
        SetAchievement("Level12DAch1");
    }

    private void Awake()
    {
        // A second copy destroys its whole GameObject, so the first instance stays the only one.
        if (s_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        s_instance = this;
    }

    private void Start()
    {
        if (m_ShouldTestOnStart)
        {
            TestSteamIntegration();
        }
    }
}
