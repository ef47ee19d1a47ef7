/*
 * Checks the HUD tip banner, coin, score and kill totals saved to prefs, the round's peak wind,
 * the game-over board and score report, and the rank panel's summary and top-six detail view. Each
 * test starts a round through World.Round, mostly offline mode 2, and drives time with Engine.Run.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScoreAndRankTests
{
    [Fact]
    public void TipSlidesInStaysAndHidesWithSound()
    {
        var main = World.Round(2);
        var tip = main.imageTips.GetComponent<RectTransform>();
        // A tip pads its text with two spaces, shows the UTC time beside it, starts left of its
        // anchor and plays the tip clip.
        main.showTips("Storm ahead", 1);

        Assert.Equal("  Storm ahead  ", main.imageTips.GetComponentInChildren<Text>().text);
        Assert.Matches(new Regex(@"^  \d{1,2}:\d\d [AP]M UTC  $"), main.timeTips.GetComponentInChildren<Text>().text);
        Assert.True(main.panelTips.activeSelf);
        Assert.True(tip.anchoredPosition.x < 0);
        var sound = AudioFX.Instance.GetComponent<AudioSource>();
        Assert.Same(AudioFX.Instance.tipClip, sound.clip);
        Assert.True(sound.isPlaying);

        Engine.Run(2.5f);
        // By 2.5 s it has slid in to half its width plus 6; by 5 s the panel is hidden.
        Assert.Equal(tip.sizeDelta.x / 2 + 6, tip.anchoredPosition.x, 0);
        Engine.Run(2.5f);
        Assert.False(main.panelTips.activeSelf);
    }

    [Fact]
    public void NewTipReplacesOneStillRunning()
    {
        var main = World.Round(2);
        main.showTips("first", 1);
        Engine.Run(1);
        // The second tip, started 1 s into the first, still shows 7 s in, so the first tip's hide
        // does not close it.
        main.showTips("second", 6);
        Engine.Run(6);
        Assert.True(main.panelTips.activeSelf);
        Assert.Equal("  second  ", main.imageTips.GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void ScoringUpdatesHudAndPrefsAndNextRoundReadsThem()
    {
        var main = World.Round(2);
        // Coins and score reach the HUD at once and kills reach prefs; StartRound without Reset
        // then reads all three back.
        main.addCoin(5);
        main.addScore(7);
        main.addKilled(2);
        Assert.Equal("5", main.textCoin.GetComponent<Text>().text);
        Assert.Equal("7", main.textScore.GetComponent<Text>().text);
        Assert.Equal(2, PlayerPrefs.GetInt("hurc_prefs_totalkilled"));

        GameMain.StartRound(2);
        main = World.Main;
        Assert.Equal("5", main.textCoin.GetComponent<Text>().text);
        Assert.Equal("7", main.textScore.GetComponent<Text>().text);
        Assert.Equal(2, main.killedNum);
    }

    [Fact]
    public void RoundWindsKeepsTheOwnStormsPeak()
    {
        var main = World.Round(2);
        var storm = main.mineHurc.GetComponent<HurcUpdate>();
        // RoundWinds keeps the own storm's peak: 120 stays after the drop to 80, adding 50 to 80
        // gives a new peak of 130, and another storm's 900 is not counted.
        storm.setWindSpeed(120);
        storm.setWindSpeed(80);
        Assert.Equal(120, main.RoundWinds);
        storm.addWindSpeed(50);
        Assert.Equal(130, main.RoundWinds);
        ((GameObject)main.hurcList[main.hurcList.IndexOf(main.mineHurc) == 0 ? 1 : 0]).GetComponent<HurcUpdate>().setWindSpeed(900);
        Assert.Equal(130, main.RoundWinds);
    }

    [Fact]
    public void GameOverShowsBoardAdAndReportsThenOffersReward()
    {
        var main = World.Round(2);
        main.mineHurc.GetComponent<HurcUpdate>().setWindSpeed(150.7f);
        main.addKilled(3);
        main.addScore(40);
        // Game over fills the board with winds cut to whole mph (150.7 shows as 150), kills and
        // score, shows an interstitial and reports 150; after 2 s the board gives way to the
        // reward panel.
        main.gameOver();

        Assert.True(World.Active("Panel_gameover/Panel_board"));
        Assert.Equal("150 mph", World.Find<Text>("Panel_gameover/Panel_board/Text_valwinds").text);
        Assert.Equal("3", World.Find<Text>("Panel_gameover/Panel_board/Text_valkilled").text);
        Assert.Equal("40", World.Find<Text>("Panel_gameover/Panel_board/Text_valscore").text);
        Assert.True(AdManager.Instance.isInterstitialShown);
        Assert.Equal(new long[] { 150 }, Social.reportedScores);
        Engine.Run(2.1f);
        Assert.False(World.Active("Panel_gameover/Panel_board"));
        Assert.True(World.Active("Panel_gameover/Panel_reward"));
    }

    [Fact]
    public void OfflineModeOneRanksOfflineAndGameOverReportsNothing()
    {
        // In mode 1 without a server the rank reads Offline, no score is reported, and the board
        // is still up after 2.1 s.
        var main = World.Round(1, () => PhotonServer.reachable = false);
        main.gameOver();
        Engine.Run(2.1f);
        Assert.Empty(Social.reportedScores);
        Assert.True(World.Active("Panel_gameover/Panel_board"));
        Assert.Equal("Offline", World.Find<Text>("Panel_rank/rank_info/Text_info").text);
    }

    [Fact]
    public void RankSummaryAndTopSixList()
    {
        // hv_mr 2 gives three storms, so only rank rows 1 to 3 are shown; at 700 mph the own storm
        // ranks first.
        var main = World.Round(2, () => MenuNet.configDict = RoundTests.Config(30, 36, 26, 2, 100, 18, 0));
        var me = main.mineHurc.GetComponent<HurcUpdate>();
        me.setWindSpeed(700);
        Engine.Run(1.1f);
        Assert.Equal("Survival", World.Find<Text>("Panel_rank/rank_info/Text_info").text);
        Assert.Equal(1, main.getMineRank());

        // switchRank swaps the summary for the detail list, which by 3 s lists each storm's place,
        // name and winds plus a rank_me row; a second switch brings the summary back at once.
        World.Find<RankUpdate>("Panel_rank").switchRank();
        Engine.Run(3);
        Assert.False(World.Active("Panel_rank/rank_info"));
        Assert.Equal("1", World.Find<Text>("Panel_rank/rank_detail/rank_1/Text_rno").text);
        Assert.Equal("Player", World.Find<Text>("Panel_rank/rank_detail/rank_1/Text_rname").text);
        Assert.Equal("700 mph", World.Find<Text>("Panel_rank/rank_detail/rank_1/Text_rspeed").text);
        var hue = (float)PhotonNetwork.player.CustomProperties["myColor"];
        // The own name is coloured from the player's hue with saturation 200/255 and value
        // 220/255, while robot rows use each robot's own colour.
        Assert.Equal(ColorHSV.GetRandomColor(hue, 200f / 255f, 220f / 255f), World.Find<Text>("Panel_rank/rank_detail/rank_1/Text_rname").color);
        var bot = ((GameObject)main.hurcList[1]).GetComponent<RobotUpdate>();
        Assert.Equal(bot.robotName, World.Find<Text>("Panel_rank/rank_detail/rank_2/Text_rname").text);
        Assert.Equal(bot.myColor, World.Find<Text>("Panel_rank/rank_detail/rank_2/Text_rspeed").color);
        Assert.True(World.Active("Panel_rank/rank_detail/rank_3"));
        Assert.False(World.Active("Panel_rank/rank_detail/rank_4"));
        Assert.Equal("1", World.Find<Text>("Panel_rank/rank_detail/rank_me/Text_rno").text);

        World.Find<RankUpdate>("Panel_rank").switchRank();
        Assert.True(World.Active("Panel_rank/rank_info"));
        Assert.False(World.Active("Panel_rank/rank_detail"));
    }

    [Fact]
    public void RankOrderIsFastestFirstAndZeroWithoutOwnStorm()
    {
        var main = World.Round(2);
        // At 0.5 mph the own storm is slowest of 16; the comparer returns -1 when the first storm
        // is faster, 1 the other way round, and 0 against null.
        main.mineHurc.GetComponent<HurcUpdate>().setWindSpeed(0.5f);
        Assert.Equal(16, main.getMineRank());
        IComparer comparer = new MainManager.hurcComparerClass();
        var fast = (GameObject)main.hurcList[0];
        Assert.Equal(-1, comparer.Compare(fast, main.mineHurc));
        Assert.Equal(1, comparer.Compare(main.mineHurc, fast));
        Assert.Equal(0, comparer.Compare(fast, null));

        // Without an own storm getMineRank returns 0.
        main.mineHurc = null;
        Assert.Equal(0, main.getMineRank());
    }
}
