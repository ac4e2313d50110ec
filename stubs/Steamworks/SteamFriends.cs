// Stand-in for Steamworks.NET's SteamFriends (Steam): answers for the signed-in player.
namespace Steamworks
{
    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return SteamManager.Initialized ? "Player" : string.Empty;
        }
    }
}
