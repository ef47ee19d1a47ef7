using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The Unity player's part. Engine scenes are not written as files, so scene game_main and its
/// prefabs are built here in code, under the names that the scripts look up.
/// </summary>
public static class GameMain
{
    /// <summary>Starts a round as the game-over Continue button does: needReConnect, then reConnect().</summary>
    public static void StartRound(int mode)
    {
        MenuNet.GameMode = mode;
        LoadScene();
        var mainManager = Camera.main.GetComponent<MainManager>();
        mainManager.needReConnect = true;
        mainManager.reConnect();
        Engine.Frame();
    }

    /// <summary>Loads game_main and runs the frame at whose end it is built.</summary>
    public static void LoadScene()
    {
        Engine.scenes["game_main"] = BuildScene;
        SceneManager.LoadScene("game_main");
        Engine.Frame();
    }

    static void BuildScene()
    {
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(MainManager), typeof(CameraFollow), typeof(FPSDisplay));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 12, -8);
        camera.GetComponent<FPSDisplay>().enabled = false;
        var main = camera.GetComponent<MainManager>();

        // The map: 200 by 80 units; land boxes 0 and 1 never get missiles or cities.
        main.earth = new GameObject("earth", typeof(MeshRenderer));
        main.earth.GetComponent<Renderer>().size = new Vector3(200, 0.1f, 80);
        Land(main.earth, -70, 5, 50, 50);
        Land(main.earth, -20, 20, 25, 25);
        Land(main.earth, 40, -20, 40, 30);
        Land(main.earth, 80, 15, 30, 30);
        main.earthWest = new GameObject("earthWest");
        main.earthEast = new GameObject("earthEast");

        var canvas = new GameObject("MainCanvas", typeof(RectTransform)).transform;
        Ui("Text_coin", canvas, typeof(Text));
        Ui("Text_score", canvas, typeof(Text));
        main.textCoin = Ui("Text_coinval", canvas, typeof(Text));
        main.textScore = Ui("Text_scoreval", canvas, typeof(Text));
        var hud = Ui("Panel_hud", canvas).transform;
        Ui("Text_cat", hud, typeof(Text));
        Ui("Text_winds", hud, typeof(Text));
        Ui("Panel_tutorial", canvas).SetActive(false);

        var gameover = Ui("Panel_gameover", canvas);
        gameover.SetActive(false);
        foreach (var button in new[] { "Button_continue", "Button_exit" })
            Ui("Text", Ui(button, gameover.transform).transform, typeof(Text));
        var board = Ui("Panel_board", gameover.transform).transform;
        foreach (var text in new[] { "Text_labwinds", "Text_labkilled", "Text_labscore", "Text_valwinds", "Text_valkilled", "Text_valscore" })
            Ui(text, board, typeof(Text));
        Ui("Panel_reward", gameover.transform).SetActive(false);

        main.panelTips = Ui("Panel_tips", canvas);
        main.panelTips.SetActive(false);
        main.leftTips = Ui("Image_left", main.panelTips.transform, typeof(Image));
        main.imageTips = Ui("Image_tips", main.panelTips.transform, typeof(Image));
        Ui("Text", main.imageTips.transform, typeof(Text));
        main.timeTips = Ui("Image_time", main.panelTips.transform, typeof(Image));
        Ui("Text", main.timeTips.transform, typeof(Text));

        var rank = Ui("Panel_rank", canvas, typeof(RankUpdate)).GetComponent<RectTransform>();
        rank.sizeDelta = new Vector2(180, 40);
        rank.anchoredPosition = new Vector2(-120, -30);
        Ui("Text_info", Ui("rank_info", rank).transform, typeof(Text));
        var detail = Ui("rank_detail", rank);
        detail.SetActive(false);
        foreach (var row in new[] { "rank_1", "rank_2", "rank_3", "rank_4", "rank_5", "rank_6", "rank_me" })
        {
            var rowTransform = Ui(row, detail.transform).transform;
            Ui("Image", rowTransform, typeof(Image));
            foreach (var text in new[] { "Text_rno", "Text_rname", "Text_rspeed" })
                Ui(text, rowTransform, typeof(Text));
        }

        var audio = new GameObject("AudioFX", typeof(AudioSource), typeof(AudioFX)).GetComponent<AudioFX>();
        audio.tipClip = AudioClip.Create("tip", 4410, 1, 44100, false);
        audio.missileaClip = AudioClip.Create("missilea", 4410, 1, 44100, false);
        audio.missilebClip = AudioClip.Create("missileb", 4410, 1, 44100, false);

        BuildPrefabs(main);
    }

    static void BuildPrefabs(MainManager main)
    {
        Engine.Prefab("pre_hurc", o => Storm(o, typeof(HurcUpdate), typeof(PhotonView)));
        main.preHurcRobot = Engine.Prefab("pre_hurc_robot", o => Storm(o, typeof(RobotUpdate)));
        Engine.Prefab("pre_coin", o => o.AddComponent<CoinUpdate>());
        main.preStuff = Engine.Prefab("pre_stuff", o => o.AddComponent<StuffUpdate>());
        main.preDrop = Engine.Prefab("pre_drop", o => o.AddComponent<DropUpdate>());
        Engine.Prefab("pre_city_block", o =>
        {
            o.AddComponent<CityBlockUpdate>();
            o.transform.localScale = new Vector3(0.3f, 0.5f, 0.3f);
        });
        Engine.Prefab("pre_city_tree", o => { });
        Engine.Prefab("pre_missile", o =>
        {
            var missile = o.AddComponent<MissileUpdate>();
            o.AddComponent<PhotonView>();
            o.AddComponent<MeshRenderer>().size = new Vector3(0.2f, 0.2f, 0.6f);
            foreach (var effect in new[] { "vfx", "boom_a", "boom_b" })
                new GameObject(effect, typeof(ParticleSystem)).transform.SetParent(o.transform, false);
            missile.colliderBomb = o.AddComponent<BoxCollider>();
            missile.colliderBomb.size = new Vector3(0.4f, 0.4f, 0.8f);
            missile.colliderBomb.isTrigger = true;
            missile.colliderBombRange = o.AddComponent<SphereCollider>();
            missile.colliderBombRange.radius = 3f;
            missile.colliderBombRange.isTrigger = true;
            missile.colliderBombRange.enabled = false;
            var lockOn = o.AddComponent<SphereCollider>();
            lockOn.radius = 6f;
            lockOn.isTrigger = true;
        });
        for (int i = 1; i <= 5; i++)
        {
            float width = 0.8f + 0.1f * i;
            Engine.Prefab("pre_mycloud_" + i, o =>
            {
                o.AddComponent<MeshRenderer>().size = new Vector3(1, 0.5f, 1);
                o.AddComponent<MeshCollider>().isTrigger = true;
                o.AddComponent<MycloudUpdate>();
                o.transform.localScale = new Vector3(width, 1, 1);
            });
        }
    }

    static void Storm(GameObject o, params Type[] scripts)
    {
        o.tag = "TAG_HURC";
        foreach (var script in scripts)
            o.AddComponent(script);
        var trigger = o.AddComponent<SphereCollider>();
        trigger.radius = 1.5f;
        trigger.isTrigger = true;
    }

    static void Land(GameObject earth, float x, float z, float width, float depth)
    {
        var box = earth.AddComponent<BoxCollider>();
        box.center = new Vector3(x, 0, z);
        box.size = new Vector3(width, 2, depth);
    }

    static GameObject Ui(string name, Transform parent, params Type[] components)
    {
        var types = new Type[components.Length + 1];
        types[0] = typeof(RectTransform);
        components.CopyTo(types, 1);
        var o = new GameObject(name, types);
        o.transform.SetParent(parent, false);
        return o;
    }
}
