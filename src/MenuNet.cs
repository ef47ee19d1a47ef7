using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The title menu's network settings. The menu itself is not part of these scripts; the round reads
/// only these.
/// </summary>
public class MenuNet : MonoBehaviour {
    // The remote config, null when none was fetched.
    public static Dictionary<string, string> configDict;
    // 1 online, 2 survival offline, 3 party.
    public static int GameMode = 1;
    public static bool isCIG;
    public static string OnlineVersion = "1.0";
    public static byte MaxPlayers = 10;
    public static byte MaxPlayersParty = 6;
}
