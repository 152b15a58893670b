// Stand-in for the PlayFab SDK's settings (PlayFab.PlayFabSettings): the game's title.
namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId = "GalnoDor";
    }
}
