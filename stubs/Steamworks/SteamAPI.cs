// Stand-in for the Steam client API (Steamworks): no Steam client runs here.
namespace Steamworks
{
    public static class SteamAPI
    {
        public static bool IsSteamRunning()
        {
            return false;
        }
    }
}
