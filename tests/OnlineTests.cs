/*
 * Drives online rounds through PhotonServer: creating or joining a room, sharing wind through room
 * properties, falling back to offline play, leaving for the title on disconnect, and adding robots
 * to a lone room until a second player arrives. Each World.Round resets the world first, so setup
 * lambdas start from empty prefs and defaults.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class OnlineTests
{
    [Fact]
    public void OnlineRoundCreatesRoomSharesWindAndSpawnsCoins()
    {
        // With no open room the round creates one holding gtype 1 and its wind, and as creator
        // spawns 26 coins and no robots.
        var main = World.Round(1);
        Assert.False(PhotonNetwork.offlineMode);
        Assert.Equal(1, PhotonNetwork.room.CustomProperties["gtype"]);
        Assert.Equal(MenuNet.MaxPlayers, PhotonNetwork.room.MaxPlayers);
        Assert.Equal((Vector3)PhotonNetwork.room.CustomProperties["WindyDirection"], MainManager.WindyDirection);
        Assert.Equal(26, main.countObjCoin);
        Assert.Equal(0, main.countObjRobot);
        // Just over a second in, the rank shows own place over the room's player count.
        Engine.Run(1.1f);
        Assert.Equal("1 / 1", World.Find<Text>("Panel_rank/rank_info/Text_info").text);
    }

    [Fact]
    public void JoiningAnOpenRoomSpawnsNoCoins()
    {
        // Setup leaves an open room named other with one player and wind (1, 0, 0), then
        // disconnects; the round joins it, takes its wind and, as a joiner, spawns no coins.
        var main = World.Round(1, () =>
        {
            PhotonNetwork.ConnectUsingSettings(MenuNet.OnlineVersion);
            PhotonNetwork.CreateRoom("other", new RoomOptions { MaxPlayers = MenuNet.MaxPlayers, CustomRoomProperties = new ExitGames.Client.Photon.Hashtable { { "WindyDirection", new Vector3(1, 0, 0) } } }, null);
            PhotonNetwork.room.PlayerCount++;
            PhotonNetwork.Disconnect();
        });
        Assert.Equal("other", PhotonNetwork.room.Name);
        Assert.Equal(new Vector3(1, 0, 0), MainManager.WindyDirection);
        Assert.Equal(0, main.countObjCoin);
        Assert.NotNull(main.mineHurc);
    }

    [Fact]
    public void PartyRoomIsNamedByTheLowerCasedCode()
    {
        World.Round(3, () => PlayerPrefs.SetString("hurc_partyroom", "StormCrew"));
        Assert.Equal("stormcrew", PhotonNetwork.room.Name);
        Assert.Equal(MenuNet.MaxPlayersParty, PhotonNetwork.room.MaxPlayers);
        Assert.Equal("game_main", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void NoNetworkOrTheCigGateForcesOfflinePlay()
    {
        // No network or isCIG alone forces offline play; with isCIG and isBLD both set, 257 saved
        // coins still force it while 256 lets the round go online.
        World.Round(1, () => Application.internetReachability = NetworkReachability.NotReachable);
        Assert.True(PhotonNetwork.offlineMode);
        World.Round(1, () => MenuNet.isCIG = true);
        Assert.True(PhotonNetwork.offlineMode);
        World.Round(1, () => { MenuNet.isCIG = true; AdManager.Instance.isBLD = true; PlayerPrefs.SetInt("hurc_prefs_coin", 257); });
        Assert.True(PhotonNetwork.offlineMode);
        var main = World.Round(1, () => { MenuNet.isCIG = true; AdManager.Instance.isBLD = true; PlayerPrefs.SetInt("hurc_prefs_coin", 256); });
        Assert.False(PhotonNetwork.offlineMode);
        Assert.Equal(26, main.countObjCoin);
    }

    [Fact]
    public void UnreachableServerFallsBackToOfflinePlay()
    {
        // Without a server, mode 1 plays offline with no room and the 15 robots of offline play.
        var main = World.Round(1, () => PhotonServer.reachable = false);
        Assert.True(PhotonNetwork.offlineMode);
        Assert.Null(PhotonNetwork.room);
        Assert.Equal(15, main.countObjRobot);
        Assert.NotNull(main.mineHurc);
    }

    [Fact]
    public void DisconnectLeavesForTitleUnlessReconnecting()
    {
        var main = World.Round(1);
        // While needReConnect is set a disconnect keeps this MainManager; once cleared, the next
        // one loads game_title.
        main.needReConnect = true;
        PhotonNetwork.Disconnect();
        Engine.Frame();
        Assert.Same(main, World.Main);

        main.needReConnect = false;
        PhotonNetwork.Disconnect();
        Engine.Frame();
        Assert.Equal("game_title", SceneManager.GetActiveScene().name);
        Assert.Null(Camera.main);
    }

    [Fact]
    public void LoneRoomGetsBotsUntilASecondPlayerJoins()
    {
        var main = World.Round(1);
        // After 30 s alone, 5 robots join with winds from HURC_WINDS_MIN to 180, sensitivity 5 to
        // 8 and max speed scale 0.8.
        Engine.Run(30.5f);
        Assert.Equal("  No other players yet: 5 robots join the round  ", main.imageTips.GetComponentInChildren<Text>().text);
        var bots = Object.FindObjectsOfType<RobotUpdate>();
        Assert.Equal(5, bots.Length);
        Assert.Equal(5, main.countObjRobot);
        Assert.All(bots, b => Assert.InRange(b.windSpeed, HurcUpdate.HURC_WINDS_MIN, 180));
        Assert.All(bots, b => Assert.InRange(b.robotSensitivity, 5, 8));
        Assert.All(bots, b => Assert.Equal(0.8f, b.robotMaxSpeedScale));

        // A second player makes the robots leave within 30 s, leaving only the own storm in
        // hurcList.
        PhotonNetwork.room.PlayerCount = 2;
        Engine.Run(30);
        Assert.Equal("  A player joined: the robots leave  ", main.imageTips.GetComponentInChildren<Text>().text);
        Assert.Empty(Object.FindObjectsOfType<RobotUpdate>());
        Assert.Equal(0, main.countObjRobot);
        Assert.Equal(new[] { main.mineHurc }, main.hurcList.Cast<GameObject>());
    }
}
