using UnityEngine;

/// <summary>
/// The menu's button handlers. The round calls only reportScores.
/// </summary>
public class MenuButtonClick : MonoBehaviour {
    public const string LEADERBOARD_WINDS = "leaderboard_winds";

    /// <summary>
    /// Hands the round's peak wind to the leaderboard.
    /// </summary>
    public static void reportScores(float winds) {
        Social.ReportScore ((long)winds, LEADERBOARD_WINDS, success => { });
    }
}
