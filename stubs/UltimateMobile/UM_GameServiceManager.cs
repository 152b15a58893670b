// Stand-in for Ultimate Mobile's game service (UM_GameServiceManager): the device's game-service sign-in, which always succeeds at once.
using SA.Common.Pattern;
using UnityEngine;

public enum UM_ConnectionState
{
    CONNECTING,
    CONNECTED,
    DISCONNECTED
}

public class UM_Player
{
    public string PlayerId;
}

/// <summary>
/// Connect signs in the player of this device at once. The player id is stable for a device: it
/// is derived from SystemInfo.deviceName and SystemInfo.deviceModel. Connect writes
/// "GameService Connect: player &lt;PlayerId&gt;" with Debug.Log.
/// </summary>
public class UM_GameServiceManager : Singleton<UM_GameServiceManager>
{
    public UM_ConnectionState ConnectionSate { get; private set; } = UM_ConnectionState.DISCONNECTED;

    /// <summary>Null until connected.</summary>
    public UM_Player Player { get; private set; }

    public void Connect()
    {
        // FNV-1a, so the id is the same in every process on the same device.
        ulong hash = 14695981039346656037UL;
        foreach (char c in SystemInfo.deviceName + "/" + SystemInfo.deviceModel)
        {
            hash = (hash ^ c) * 1099511628211UL;
        }
        Player = new UM_Player() { PlayerId = "g" + hash.ToString("D20") };
        ConnectionSate = UM_ConnectionState.CONNECTED;
        Debug.Log("GameService Connect: player " + Player.PlayerId);
    }
}
