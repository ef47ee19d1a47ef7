using System;
using UnityEngine;
using Xunit;

// The Unity stand-in is one world: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts each test's round from an empty world, through the scene that example/ builds.</summary>
static class World
{
    public static MainManager Main => Camera.main.GetComponent<MainManager>();

    /// <summary>Starts a round after Reset; setup runs before it starts.</summary>
    public static MainManager Round(int mode, Action setup = null)
    {
        Reset();
        setup?.Invoke();
        GameMain.StartRound(mode);
        Engine.Frame();
        return Main;
    }

    /// <summary>Empties the world and the saved state.</summary>
    public static void Reset()
    {
        PhotonNetwork.Disconnect();
        PhotonServer.rooms.Clear();
        PhotonServer.reachable = true;
        Engine.Reset();
        PlayerPrefs.DeleteAll();
        MenuNet.configDict = null;
        MenuNet.isCIG = false;
        Debug.isDebugBuild = false;
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        AdManager.Instance = new AdManager();
        Social.reportedScores.Clear();
    }

    public static T Find<T>(string path) => GameObject.Find("/MainCanvas").transform.Find(path).GetComponent<T>();

    public static bool Active(string path) => GameObject.Find("/MainCanvas").transform.Find(path).gameObject.activeInHierarchy;
}
