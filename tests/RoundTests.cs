/*
 * Checks an offline round (mode 2): saved totals and labels on the HUD, the first-play tutorial,
 * camera follow, default object counts, remote config gated by a checksum, refills of destroyed
 * objects, and the guard against sudden jumps in coins and wind. Config builds the dictionary that
 * MenuNet.configDict carries into a round.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RoundTests
{
    /// <summary>A remote config; hv_sn is the matching checksum unless sum is given.</summary>
    public static Dictionary<string, string> Config(int coin, int sea, int clouds, int robots, int drops, int cities, int missiles, int? sum = null)
    {
        var values = new Dictionary<string, int> { { "hv_mc", coin }, { "hv_mss", sea }, { "hv_mmc", clouds }, { "hv_mmr", 5 }, { "hv_mr", robots },
            { "hv_md", drops }, { "hv_mct", cities }, { "hv_mp", 8 }, { "hv_mpp", 8 }, { "hv_mms", missiles } };
        // The sum is taken before hv_sn is stored. For Config(27, 30, 5, 3, 40, 2, 1) the ten
        // values sum to 129, 810 + 129 - 27 - 30 + 18 = 900, so hv_sn is 5400 and the 1962 given
        // below mismatches.
        values["hv_sn"] = sum ?? (coin * sea + values.Values.Sum() - coin - sea + 18) * 6;
        return values.ToDictionary(p => p.Key, p => p.Value.ToString());
    }

    [Fact]
    public void OfflineRoundStartsWithSavedTotalsPlayerStormAndFilledWorld()
    {
        // Starting a round shows the saved coin and score and clears the first-play flag.
        var main = World.Round(2, () => { PlayerPrefs.SetInt("hurc_prefs_coin", 12); PlayerPrefs.SetInt("hurc_prefs_score", 34); });

        Assert.Equal("12", main.textCoin.GetComponent<Text>().text);
        Assert.Equal("34", main.textScore.GetComponent<Text>().text);
        Assert.Equal("Coins", World.Find<Text>("Text_coin").text);
        Assert.Equal("Tropical Depression", World.Find<Text>("Panel_hud/Text_cat").text);
        Assert.Equal("Continue", World.Find<Text>("Panel_gameover/Button_continue/Text").text);
        Assert.Equal("Max winds", World.Find<Text>("Panel_gameover/Panel_board/Text_labwinds").text);
        Assert.Equal(0, PlayerPrefs.GetInt("hurc_prefs_firstplay", 1));

        Assert.True(main.mineHurc.GetComponent<PhotonView>().isMine);
        Assert.Same(main.mineHurc, main.GetComponent<CameraFollow>().MyHurc);
        // The camera reaches the own storm only after a frame.
        Engine.Frame();
        Assert.Equal(main.mineHurc.transform.position.x, Camera.main.transform.position.x);
        // Defaults: 15 robots plus the own storm, 10 coins, 26 clouds, 100 drops, no missiles, at
        // least 18 * 8 city blocks, and 1 to 36 debris pieces, none inside the earth's colliders.
        Assert.Equal(16, main.hurcList.Count);
        Assert.Equal(15, main.countObjRobot);
        Assert.Equal(10, main.countObjCoin);
        Assert.Equal(26, main.countObjMycloud);
        Assert.Equal(100, main.countObjDrop);
        Assert.Equal(0, main.countObjMissile);
        Assert.True(main.countObjCityBlock >= 18 * 8);
        var land = main.earth.GetComponents<BoxCollider>();
        var debris = Object.FindObjectsOfType<StuffUpdate>();
        Assert.Equal(debris.Length, main.countObjStuff);
        Assert.InRange(debris.Length, 1, 36);
        Assert.DoesNotContain(debris, d => land.Any(b => b.bounds.Contains(d.transform.position)));
    }

    [Fact]
    public void TutorialShowsOnFirstPlayOnly()
    {
        // Reset deletes prefs, so the first load shows the tutorial and the second finds the saved
        // flag.
        World.Reset();
        PhotonNetwork.offlineMode = true;
        GameMain.LoadScene();
        Assert.True(World.Active("Panel_tutorial"));
        GameMain.LoadScene();
        Assert.False(World.Active("Panel_tutorial"));
    }

    [Fact]
    public void DebugBuildStartsWith8888CoinsAndFpsDisplayAndNoCoinGuard()
    {
        // A debug build starts at 8888 coins and the guard keeps a 100-coin jump: 8888 + 100 =
        // 8988.
        var main = World.Round(2, () => Debug.isDebugBuild = true);
        Engine.Run(1);
        main.addCoin(100);

        Engine.Run(7);
        Assert.Equal(8988, main.coinNum);
        Assert.True(main.GetComponent<FPSDisplay>().enabled);
        Assert.Equal("60 fps", main.GetComponent<FPSDisplay>().text);
    }

    [Fact]
    public void RemoteConfigAppliesOnlyWithMatchingChecksum()
    {
        // With the matching sum, hv_mc 27 yields 9 coins and the other counts apply as given; the
        // wrong sum keeps the defaults.
        var main = World.Round(2, () => MenuNet.configDict = Config(27, 30, 5, 3, 40, 2, 1));
        Assert.Equal(9, main.countObjCoin);
        Assert.Equal(5, main.countObjMycloud);
        Assert.Equal(3, main.countObjRobot);
        Assert.Equal(40, main.countObjDrop);
        Assert.Equal(1, main.countObjMissile);

        main = World.Round(2, () => MenuNet.configDict = Config(27, 30, 5, 3, 40, 2, 1, 1962));
        Assert.Equal(10, main.countObjCoin);
        Assert.Equal(26, main.countObjMycloud);
        Assert.Equal(15, main.countObjRobot);
        Assert.Equal(0, main.countObjMissile);
    }

    [Fact]
    public void RefillsBringBackWhatWasDestroyed()
    {
        var main = World.Round(2, () => MenuNet.configDict = Config(30, 36, 26, 15, 100, 18, 2));
        int debris = main.countObjStuff;
        // Removes 4 of 10 coins, 5 debris, 30 drops, every city block and 1 of 2 missiles.
        foreach (var o in Object.FindObjectsOfType<CoinUpdate>().Take(4).Select(c => c.gameObject)
            .Concat(Object.FindObjectsOfType<StuffUpdate>().Take(5).Select(c => c.gameObject))
            .Concat(Object.FindObjectsOfType<DropUpdate>().Take(30).Select(c => c.gameObject))
            .Concat(Object.FindObjectsOfType<CityBlockUpdate>().Select(c => c.gameObject))
            .Concat(Object.FindObjectsOfType<MissileUpdate>().Take(1).Select(c => c.gameObject)))
            Object.Destroy(o);
        // Destroy takes effect at frame end, so counts fall only after this frame.
        Engine.Frame();
        Assert.Equal(6, main.countObjCoin);
        Assert.Equal(0, main.countObjCityBlock);
        Assert.Equal(1, main.countObjMissile);

        // Within 38 s each kind is refilled, city blocks to between 6 * 8 and 6 * 11.
        Engine.Run(38);
        Assert.Equal(10, main.countObjCoin);
        Assert.Equal(100, main.countObjDrop);
        Assert.True(main.countObjStuff > debris - 5);
        Assert.Equal(2, main.countObjMissile);
        Assert.InRange(main.countObjCityBlock, 6 * 8, 6 * 11);
    }

    [Fact]
    public void ReleaseGuardResetsCoinAndWindJumps()
    {
        var main = World.Round(2);
        var storm = main.mineHurc.GetComponent<HurcUpdate>();
        // Each 7 s run lets the guard check: 30 coins and 520 mph at once are kept, but 31 more
        // coins at once leave the total and the saved pref at 1 instead of 61.
        main.addCoin(30);
        storm.setWindSpeed(520);
        Engine.Run(7);
        Assert.Equal(30, main.coinNum);
        Assert.Equal(520, storm.windSpeed);

        main.addCoin(31);
        Engine.Run(7);
        Assert.Equal(1, main.coinNum);
        Assert.Equal(1, PlayerPrefs.GetInt("hurc_prefs_coin"));

        // From 200 mph up, a jump of up to 4999 is allowed; under 200, more than 499 resets to 29.1.
        storm.setWindSpeed(5000);
        // 520 to 5000 is a jump of 4480; later, 100 to 600 is a jump of 500, so the wind is reset.
        Engine.Run(7);
        Assert.Equal(5000, storm.windSpeed);
        storm.setWindSpeed(100);
        Engine.Run(7);
        storm.setWindSpeed(600);
        Engine.Run(7);
        Assert.Equal(29.1f, storm.windSpeed, 3);
    }
}
