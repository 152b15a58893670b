// Stand-in for Ultimate Mobile's Google Play access (GooglePlayManager): hands out the signed-in player's token.
using System;
using SA.Common.Pattern;
using UnityEngine;

/// <summary>
/// The token of a player is "4/" + its PlayerId; the PlayFab stand-in takes it as the Google
/// identity. LoadToken writes "GooglePlay LoadToken: &lt;token&gt;" with Debug.Log, or
/// "GooglePlay LoadToken: not connected" and raises nothing when no player is signed in.
/// </summary>
public class GooglePlayManager : Singleton<GooglePlayManager>
{
    public static event Action<string> ActionOAuthTokenLoaded;

    public void LoadToken()
    {
        var player = Singleton<UM_GameServiceManager>.Instance.Player;
        if (player == null)
        {
            Debug.Log("GooglePlay LoadToken: not connected");
            return;
        }

        string token = "4/" + player.PlayerId;
        Debug.Log("GooglePlay LoadToken: " + token);
        ActionOAuthTokenLoaded?.Invoke(token);
    }
}
