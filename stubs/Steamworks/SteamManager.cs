// Stand-in for the SteamManager script that ships with Steamworks.NET (Steam): a sign-in service
// that reports whatever the host set; it starts no Steam client.
using UnityEngine;

[DisallowMultipleComponent]
public class SteamManager : MonoBehaviour
{
    static bool initialized;

    static SteamManager()
    {
        Host.Resetting += () => initialized = false;
    }

    // Set by the host (false by default: nobody is signed in).
    public static bool Initialized
    {
        get { return initialized; }
        set { initialized = value; }
    }
}
