using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// dotnet run --project example -- MODE SECONDS: starts a round in MODE (1 online, 2 survival
/// offline, 3 party) and runs SECONDS of simulated time, printing a status line every 10 s.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        int mode = args.Length > 0 ? int.Parse(args[0]) : 2;
        float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 60;
        GameMain.StartRound(mode);
        for (int t = 1; t <= seconds; t++)
        {
            Engine.Run(1);
            if (t == 1 || t % 10 == 0 || t == (int)seconds)
                Console.WriteLine(Status(t));
        }
    }

    static string Status(int t)
    {
        var main = Camera.main?.GetComponent<MainManager>();
        if (main == null)
            return string.Format("{0,4}s scene {1}", t, SceneManager.GetActiveScene().name);
        var camera = Camera.main.transform.position;
        var fps = main.GetComponent<FPSDisplay>();
        return string.Format("{0,4}s scene {1} mode {2} {3} | storms {4} robots {5} coins {6} missiles {7} clouds {8} drops {9} debris {10} blocks {11} | rank \"{12}\" | {13} {14} {15} {16}{17}{18}",
            t, SceneManager.GetActiveScene().name, MenuNet.GameMode, PhotonNetwork.offlineMode ? "offline" : "online",
            main.hurcList.Count, main.countObjRobot, main.countObjCoin, main.countObjMissile, main.countObjMycloud, main.countObjDrop, main.countObjStuff, main.countObjCityBlock,
            Text("/MainCanvas/Panel_rank/rank_info/Text_info"),
            Text("/MainCanvas/Text_coin"), main.textCoin.GetComponent<Text>().text, Text("/MainCanvas/Text_score"), main.textScore.GetComponent<Text>().text,
            main.mineHurc != null ? " | camera " + camera + " over storm " + main.mineHurc.transform.position : "",
            fps.enabled ? " | " + fps.text : "");
    }

    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;
}
