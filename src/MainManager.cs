/*
 * Sets up and runs one match scene. Awake reads saved totals and an optional remote config, sizes
 * the world from the earth renderer, spawns the local player's hurricane through Photon, and fills
 * the map with coins, missiles, debris, drops, clouds and cities, plus robots when offline. Start
 * then launches endless coroutines, most of which periodically compare a public countObj counter
 * with its MAX limit and spawn the difference. Coins and missiles are created only by the master
 * client as shared scene objects; the rest are instantiated locally on each client. Coin, score
 * and kill totals live in properties and are written to PlayerPrefs on each change, while round
 * values feed the game-over panel. The Photon callbacks drive a rejoin flow that acts only while
 * needReConnect is true.
 */
using System.Collections;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainManager : Photon.PunBehaviour
{
    public GameObject earth;
    public GameObject earthWest;
    public GameObject earthEast;
    public GameObject preHurcRobot;
    public GameObject preDrop;
    public GameObject preStuff;
    public GameObject preLabelScore;

    // count object
    public int countObjCoin;
    /// <summary>
    /// The refill coroutines read these counters as the live object counts and spawn up to the
    /// matching MAX value. In this class they are only read, except countObjRobot, which checkHurc
    /// resets to zero after destroying robots.
    /// </summary>
    public int countObjStuff;
    public int countObjMycloud;
    public int countObjDrop;
    public int countObjCityBlock;
    public int countObjRobot;
    public int countObjMissile;


    /// <summary>
    /// These defaults hold unless Awake accepts the remote config; offline play lowers MAX_COIN and
    /// MAX_MYCLOUDS first. MAX_MISSILE is assigned only from that config, so it stays 0 otherwise
    /// and no missiles spawn.
    /// </summary>
    private int MAX_MYCLOUDS = 30;
    private int MAX_CLOUDS;
    private int MAX_MISSILE;
    private int MAX_COIN = 26;
    private int MAX_MYROBOT = 5;
    private int MAX_ROBOT = 15;
    private int MAX_STUFF_LAND = 40;
    private int MAX_STUFF_SEA = 36;
    private int MAX_DROP = 100;
    private int MAX_CITY = 18;
    /// <summary>
    /// Static, so other scripts can read them without a reference to this manager.
    /// </summary>
    public static float FAR_FROM_ME_DIST_HURC = 30f;
    public static float FAR_FROM_ME_DIST_STUFF = 20f;
    public static int SKILL_COIN_HIDE = 20;
    public static int SKILL_COIN_SPRINT = 10;

    /// <summary>
    /// Filled in Awake from the earth renderer bounds. Every random spawn position is drawn from x
    /// in ±HalfEarthWidth and z in ±LimitEarthHeight.
    /// </summary>
    public static Vector3 EarthSize;
    public static float HalfEarthWidth;
    public static float QuarterEarthWidth;
    public static float LimitEarthHeight;
    public static Vector3 WindyDirection;
    /// <summary>
    /// The elements are cast to GameObject and read for HurcUpdate in the comparer, so every entry
    /// must be a GameObject carrying that component.
    /// </summary>
    public ArrayList hurcList { get; set; }
    /// <summary>
    /// Stays null until something outside Awake assigns it; getMineRank and checkHEI both check for
    /// null first.
    /// </summary>
    public GameObject mineHurc { get; set; }

    /// <summary>
    /// Sorts in place with the fastest wind speed first, so index 0 holds the fastest hurricane.
    /// </summary>
    public void sortHurcList()
    {
        hurcList.Sort(new hurcComparerClass());
    }

    /// <summary>
    /// The rank is one-based after the sort: the fastest hurricane is 1. When mineHurc is null the
    /// result is 0, and when it is missing from the list IndexOf returns -1, which also gives 0.
    /// </summary>
    public int getMineRank()
    {
        sortHurcList();
        if (mineHurc != null)
            return hurcList.IndexOf(mineHurc) + 1;
        else
            return 0;
    }

    /// <summary>
    /// The box colliders on the earth, used as land areas. Spawners pick from index 2 onward, so
    /// the first two are never chosen as a land spawn box.
    /// </summary>
    BoxCollider[] landBC;

    public GameObject textCoin;
    public GameObject textScore;

    /// <summary>
    /// The highest wind reached this round, shown on the game-over board and passed to
    /// reportScores.
    /// </summary>
    float roundWinds;

    /// <summary>
    /// The setter only raises the value, so it keeps a running maximum: setting 120 and then 90
    /// leaves 120.
    /// </summary>
    public float RoundWinds
    {
        get
        {
            return roundWinds;
        }

        set
        {
            if (value > roundWinds)
            {
                roundWinds = value;
            }
        }
    }

    /// <summary>
    /// Set after checkHurc tops up robots for a lone player, so the robots are cleared once when
    /// another player joins.
    /// </summary>
    bool needClearRobot;

    /// <summary>
    /// Order matters here. The counters are reset, then overwritten from PlayerPrefs, then the
    /// debug override is applied, and only after that is the checkHEI baseline seeded. Any config
    /// limits must be set before the spawn loops further down use them.
    /// </summary>
    void Awake()
    {

        hurcList = new ArrayList();

        coinNum = 0;
        scoreNum = 0;
        killedNum = 0;

        zheiJB = 0;
        zheiFS = 0;

        mineHurc = null;
        isGameOver = false;

        // The world extent comes from the rendered earth, so resizing that object changes every
        // spawn range.
        EarthSize = earth.GetComponent<Renderer>().bounds.size;
        HalfEarthWidth = EarthSize.x / 2;
        QuarterEarthWidth = HalfEarthWidth / 2;
        LimitEarthHeight = 40f;

        // Online, every client takes the same wind direction from the room properties. That
        // property is set by the room-creating callbacks below, and the cast needs it to be
        // present in the room.
        if (!PhotonNetwork.offlineMode && PhotonNetwork.connected)
        {
            WindyDirection = (Vector3)PhotonNetwork.room.CustomProperties["WindyDirection"];
        }
        else
        {
            // Offline, the x and z parts are each drawn from -1 to 1 without normalizing, so the
            // vector's length ranges from 0 to about 1.41.
            WindyDirection = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f));
            MAX_COIN = 10;
            MAX_MYCLOUDS = 26;
        }

        landBC = earth.GetComponents<BoxCollider>();

        needReConnect = false;
        needClearRobot = false;

        roundScore = 0;
        roundKilled = 0;
        roundWinds = 0;

        // Lifetime totals persist across sessions under these PlayerPrefs keys and are saved again
        // by addCoin, addKilled and addScore.
        coinNum = PlayerPrefs.GetInt("hurc_prefs_coin", 0);
        scoreNum = PlayerPrefs.GetInt("hurc_prefs_score", 0);
        killedNum = PlayerPrefs.GetInt("hurc_prefs_totalkilled", 0);

        // Debug builds start with 8888 coins. checkHEI, which resets coins above that amount, is
        // started only in non-debug builds.
        if (Debug.isDebugBuild)
        {
            coinNum = 8888;
            gameObject.GetComponent<FPSDisplay>().enabled = true;
        }

        // Seeds the baselines for checkHEI as value*3+1, and checkHEI reads them back as (x-1)/3.
        // For example, 50 coins gives 151, and (151-1)/3 = 50.
        zheiJB = coinNum * 3 + 1;
        zheiFS = HurcUpdate.HURC_WINDS_MIN * 3 + 1;

        // The config is applied only when its sum check passes; otherwise the defaults above stay.
        if (MenuNet.configDict != null)
        {
            if (MenuNet.configDict.Count >= 8)
            {
                int _MAX_COIN = 0;
                int _MAX_MYROBOT = 0;
                int _MAX_ROBOT = 0;

                int _MAX_STUFF_SEA = 0;
                int _MAX_DROP = 0;
                int _MAX_MYCLOUDS = 0;
                int _MAX_CITY = 0;
                int _MAX_MISSILE = 0;
                int _VAL_MP = 0;
                int _VAL_MPP = 0;
                // valSum stays -1 if "hv_sn" fails to parse, and values below 1 are forced to -1.
                // The check below always yields 108 or more when every parsed value is zero or
                // positive, so such a config is never accepted in that case.
                int valSum = -1;

                int.TryParse(MenuNet.configDict["hv_mc"], out _MAX_COIN);
                int.TryParse(MenuNet.configDict["hv_mss"], out _MAX_STUFF_SEA);
                int.TryParse(MenuNet.configDict["hv_mmc"], out _MAX_MYCLOUDS);
                int.TryParse(MenuNet.configDict["hv_mmr"], out _MAX_MYROBOT);
                int.TryParse(MenuNet.configDict["hv_mr"], out _MAX_ROBOT);

                int.TryParse(MenuNet.configDict["hv_md"], out _MAX_DROP);
                int.TryParse(MenuNet.configDict["hv_mct"], out _MAX_CITY);
                int.TryParse(MenuNet.configDict["hv_mp"], out _VAL_MP);
                int.TryParse(MenuNet.configDict["hv_mpp"], out _VAL_MPP);

                int.TryParse(MenuNet.configDict["hv_mms"], out _MAX_MISSILE);
                int.TryParse(MenuNet.configDict["hv_sn"], out valSum);

                if (valSum < 1)
                {
                    valSum = -1;
                }

                // Example: mc 26 and mss 36 give 936; adding mmc 30, mmr 5, mr 15, md 100, mct 18,
                // mp 0, mpp 0, mms 0 and 18 gives 1122, and 1122*6 = 6732 must equal hv_sn.
                // _VAL_MP and _VAL_MPP count only toward this check.
                if ((_MAX_COIN * _MAX_STUFF_SEA + _MAX_MYCLOUDS + _MAX_MYROBOT + _MAX_ROBOT + _MAX_DROP + _MAX_CITY + _VAL_MP + _VAL_MPP + _MAX_MISSILE + 18) * 6 == valSum)
                {
                    MAX_COIN = _MAX_COIN;
                    MAX_STUFF_SEA = _MAX_STUFF_SEA;
                    MAX_MYCLOUDS = _MAX_MYCLOUDS;
                    MAX_MYROBOT = _MAX_MYROBOT;
                    MAX_ROBOT = _MAX_ROBOT;

                    MAX_DROP = _MAX_DROP;
                    MAX_CITY = _MAX_CITY;
                    MAX_MISSILE = _MAX_MISSILE;

                    if (!PhotonNetwork.offlineMode && PhotonNetwork.connected)
                    {
                        //used

                    }
                    else
                    {
                        // Offline, the accepted coin limit is cut to a third with integer
                        // division, for example 26 becomes 8. This replaces the offline default of
                        // 10 set earlier.
                        MAX_COIN = MAX_COIN / 3;
                    }


                    if (Debug.isDebugBuild)
                    {
                        print("Set max val ok..." + valSum);
                    }
                }
            }
        }

        // PlayerPrefs holds booleans as ints, and both flags default to 1 (true) on a fresh
        // install.
        isFirstPlay = System.Convert.ToBoolean(PlayerPrefs.GetInt("hurc_prefs_firstplay", 1));
        isFirstPlayLand = System.Convert.ToBoolean(PlayerPrefs.GetInt("hurc_prefs_firstplay_land", 1));

        textCoin.GetComponent<Text>().text = coinNum.ToString();
        textScore.GetComponent<Text>().text = scoreNum.ToString();

        GameObject.Find("/MainCanvas/Text_coin").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("uicoin");
        GameObject.Find("/MainCanvas/Text_score").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("uiscore");
        GameObject.Find("/MainCanvas/Panel_hud/Text_cat").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("hlv_td");
        GameObject.Find("/MainCanvas/Panel_hud/Text_winds").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("hud_winds");
        GameObject.Find("/MainCanvas").transform.Find("Panel_gameover/Button_continue").GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("btn_continue");
        GameObject.Find("/MainCanvas").transform.Find("Panel_gameover/Button_exit").GetComponentInChildren<Text>().text = LocalizationManager.instance.GetLocalizedValue("btn_exit");
        GameObject.Find("/MainCanvas").transform.Find("Panel_gameover/Panel_board/Text_labwinds").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("lab_winds");
        GameObject.Find("/MainCanvas").transform.Find("Panel_gameover/Panel_board/Text_labkilled").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("lab_killed");
        GameObject.Find("/MainCanvas").transform.Find("Panel_gameover/Panel_board/Text_labscore").GetComponent<Text>().text = LocalizationManager.instance.GetLocalizedValue("lab_score");

        // The tutorial panel opens once; the flag is cleared right away, so later sessions skip
        // it.
        if (isFirstPlay)
        {
            GameObject.Find("/MainCanvas").transform.Find("Panel_tutorial").gameObject.SetActive(true);
            PlayerPrefs.SetInt("hurc_prefs_firstplay", 0);
        }

        
        // All spawning happens only while PhotonNetwork reports a connection.
        if (PhotonNetwork.connected)
        {
            Vector3 mypos;

            // The int overload of Random.Range excludes its upper bound, so one of cases 0 to 7
            // picks a spawn rectangle for the player.
            switch (UnityEngine.Random.Range(0, 8))
            {
                case 0:
                    mypos = new Vector3(UnityEngine.Random.Range(-HalfEarthWidth, -46f), 0.3f, UnityEngine.Random.Range(-LimitEarthHeight, 11));
                    break;
                case 1:
                    mypos = new Vector3(UnityEngine.Random.Range(-HalfEarthWidth, -69), 0.3f, UnityEngine.Random.Range(11f, 32f));
                    break;
                case 2:
                    mypos = new Vector3(UnityEngine.Random.Range(-9f, -32f), 0.3f, UnityEngine.Random.Range(6f, 32f));
                    break;
                case 3:
                    mypos = new Vector3(UnityEngine.Random.Range(5f, -20f), 0.3f, UnityEngine.Random.Range(-LimitEarthHeight, 2));
                    break;
                case 4:
                    mypos = new Vector3(UnityEngine.Random.Range(23f, 62f), 0.3f, UnityEngine.Random.Range(-LimitEarthHeight, -2));
                    break;
                case 5:
                    mypos = new Vector3(UnityEngine.Random.Range(76, HalfEarthWidth), 0.3f, UnityEngine.Random.Range(0f, 28f));
                    break;
                case 6:
                    mypos = new Vector3(UnityEngine.Random.Range(85, HalfEarthWidth), 0.3f, UnityEngine.Random.Range(-LimitEarthHeight, 0));
                    break;
                case 7:
                    mypos = new Vector3(UnityEngine.Random.Range(62, HalfEarthWidth), 0.3f, UnityEngine.Random.Range(-LimitEarthHeight, -21));
                    break;
                default:
                    mypos = new Vector3(UnityEngine.Random.Range(-HalfEarthWidth, HalfEarthWidth), 0.3f, UnityEngine.Random.Range(-LimitEarthHeight, LimitEarthHeight));
                    break;
            }

            GameObject hurcObj;

            if (Debug.isDebugBuild)
            {
                // The instantiation data sent to every client is a random int from 2 to 6 and
                // whether the spawn point lies at or above z = 0.
                hurcObj = PhotonNetwork.Instantiate("pre_hurc", mypos, Quaternion.identity, 0, new object[] { UnityEngine.Random.Range(2, 7), mypos.z >= 0 });
            }
            else
            {
                hurcObj = PhotonNetwork.Instantiate("pre_hurc", mypos, Quaternion.identity, 0, new object[] { UnityEngine.Random.Range(2, 7), mypos.z >= 0 });
            }
            // The camera follows the player's own networked hurricane.
            Camera.main.GetComponent<CameraFollow>().MyHurc = hurcObj;

            // Only the master client creates coins and missiles, as scene objects, so each one
            // exists once in the room rather than once per client.
            if (PhotonNetwork.isMasterClient)
            {

                //############### Stuff on ground ###############

                for (int i = 0; i < MAX_COIN; i++)
                {
                    // Coins spawn anywhere across the full earth rectangle, with no land or sea
                    // test.
                    mypos = new Vector3(UnityEngine.Random.Range(-HalfEarthWidth, HalfEarthWidth), 0.3f, UnityEngine.Random.Range(-LimitEarthHeight, LimitEarthHeight));

                    PhotonNetwork.InstantiateSceneObject("pre_coin", mypos, Quaternion.Euler(-90, 0, 0), 0, null);

                }

                for (int i = 0; i < MAX_MISSILE; i++)
                {

                    // The chosen collider's bounds are shifted by the earth's x position, and a
                    // point is drawn inside that box just below ground level.
                    Bounds firstBounds = landBC[UnityEngine.Random.Range(2, landBC.Length)].bounds;
                    Vector3 ptMin = firstBounds.min;
                    ptMin.x -= earth.transform.position.x;

                    Vector3 ptMax = firstBounds.max;
                    ptMax.x -= earth.transform.position.x;

                    mypos = new Vector3(UnityEngine.Random.Range(ptMin.x, ptMax.x), -0.2f, UnityEngine.Random.Range(ptMin.z, ptMax.z));
                    PhotonNetwork.InstantiateSceneObject("pre_missile", mypos, Quaternion.identity, 0, null);

                }

            }


            // Sea debris is local to each client. A point that falls inside any land box is
            // skipped, not retried, so fewer than MAX_STUFF_SEA pieces may appear.
            for (int i = 0; i < MAX_STUFF_SEA; i++)
            {

                mypos = new Vector3(UnityEngine.Random.Range(-HalfEarthWidth, HalfEarthWidth), 0.1f, UnityEngine.Random.Range(-LimitEarthHeight, LimitEarthHeight));
                bool isInLand = false;
                for (int j = 0; j < landBC.Length; j++)
                {
                    // Shifts a copy of each land box by the earth's x offset, as checkStuff does.
                    Bounds bds = landBC[j].bounds;
                    Vector3 center = bds.center;
                    center.x -= earth.transform.position.x;
                    bds.center = center;
                    if (bds.Contains(mypos))
                    {
                        isInLand = true;
                        break;
                    }
                }

                if (!isInLand)
                    Instantiate(preStuff, mypos, Quaternion.identity);
            }

            //############### Drop ###############
            for (int i = 0; i < MAX_DROP; i++)
            {

                // Drops and clouds spawn at the origin; the shown code gives them no other
                // placement.
                Instantiate(preDrop, Vector3.zero, Quaternion.identity);

            }

            //############### Clouds ###############
            for (int i = 0; i < MAX_MYCLOUDS; i++)
            {
                // The int Range(1, 6) picks one of the prefabs pre_mycloud_1 to pre_mycloud_5.
                Instantiate(Resources.Load("pre_mycloud_" + UnityEngine.Random.Range(1, 6)), Vector3.zero, Quaternion.identity);

            }

            //############### City and Trees ###############
            for (int i = 0; i < MAX_CITY; i++)
            {
                // Each city is centred at a random point inside a land box chosen from index 2
                // onward, with the box shifted by the earth's x position.
                Bounds firstBounds = landBC[UnityEngine.Random.Range(2, landBC.Length)].bounds;
                Vector3 ptMin = firstBounds.min;
                ptMin.x -= earth.transform.position.x;

                Vector3 ptMax = firstBounds.max;
                ptMax.x -= earth.transform.position.x;

                mypos = new Vector3(UnityEngine.Random.Range(ptMin.x, ptMax.x), 0f, UnityEngine.Random.Range(ptMin.z, ptMax.z));
                makeCity(mypos);
            }


            // Robots are spawned at start only offline, with wind speeds from HURC_WINDS_MIN to
            // 600. Online lone players get them later from checkHurc.
            if (PhotonNetwork.offlineMode)
            {

                //############### Robots ###############
                for (int i = 0; i < MAX_ROBOT; i++)
                {

                    mypos = new Vector3(UnityEngine.Random.Range(-HalfEarthWidth, HalfEarthWidth), 0.3f, UnityEngine.Random.Range(-LimitEarthHeight, LimitEarthHeight));

                    GameObject hurcObj1 = Instantiate(preHurcRobot, mypos, Quaternion.identity);
                    RobotUpdate hurcRobot = hurcObj1.GetComponent<RobotUpdate>();
                    hurcRobot.setWindSpeed(UnityEngine.Random.Range(HurcUpdate.HURC_WINDS_MIN, 600f));

                }

            }

        }
    }

    /// <summary>
    /// Start runs after every Awake, so the coroutines read the limits and landBC that Awake has
    /// already set.
    /// </summary>
    void Start()
    {
        StartCoroutine(checkCoin());
        StartCoroutine(checkStuff());
        StartCoroutine(checkDrop());
        StartCoroutine(checkMyclouds());
        StartCoroutine(checkCity());
        StartCoroutine(checkMissile());

        // checkHEI runs only outside debug builds, which keeps the debug start of 8888 coins.
        if (!Debug.isDebugBuild)
        {
            StartCoroutine(checkHEI());
        }
        // The robot top-up applies only to game mode 1 when online.
        if (MenuNet.GameMode == 1 && !PhotonNetwork.offlineMode)
        {
            StartCoroutine(checkHurc());
        }

        // Ad requests are made now so an interstitial and the reward ad can be ready by gameOver.
        AdManager.Instance.showAdBanner();
        AdManager.Instance.requestAdVungle();
        AdManager.Instance.requestAdInterstitial();
    }

    /// <summary>
    /// Handles kept so that showTips can stop a running tip animation before starting a new one.
    /// </summary>
    Coroutine panelTipsAnimBegin;
    Coroutine panelTipsAnimEnd;

    public GameObject panelTips;
    public GameObject imageTips;
    public GameObject timeTips;
    public GameObject leftTips;

    public GameObject imagePropertyR;
    public GameObject imagePropertyG;
    public GameObject imagePropertyB;

    void Update()
    {

    }

    /// <summary>
    /// Shows a banner for showTime seconds, 5 by default. The image and time labels are sized to
    /// their text and placed at minus half their width, then slid in by showTipsBegin.
    /// </summary>
    public void showTips(string str, float showTime = 5)
    {

        // Stopping both coroutines makes a new tip restart cleanly even if an earlier one is still
        // sliding in or out.
        if (panelTipsAnimBegin != null)
            StopCoroutine(panelTipsAnimBegin);

        if (panelTipsAnimEnd != null)
            StopCoroutine(panelTipsAnimEnd);

        // The two spaces on each side add room around the text, because the box width is taken
        // from preferredWidth.
        str = "  " + str + "  ";

        var textTipsObj = imageTips.GetComponentInChildren<Text>();
        textTipsObj.text = str;
        var rectTips = imageTips.GetComponent<RectTransform>();
        rectTips.sizeDelta = new Vector2(textTipsObj.preferredWidth, 34);
        rectTips.anchoredPosition = new Vector2(-textTipsObj.preferredWidth / 2, -17);

        textTipsObj = timeTips.GetComponentInChildren<Text>();
        // Shows the current UTC time, for example "3:07 PM UTC", in a second label below the tip.
        textTipsObj.text = "  " + string.Format("{0:h:mm tt}", DateTime.UtcNow) + " UTC  ";
        rectTips = timeTips.GetComponent<RectTransform>();
        rectTips.sizeDelta = new Vector2(textTipsObj.preferredWidth, 28);
        rectTips.anchoredPosition = new Vector2(-textTipsObj.preferredWidth / 2, -48);


        // The side bar starts collapsed to zero height and grows in showTipsBegin.
        leftTips.transform.localScale = new Vector3(1, 0, 1);

        panelTips.SetActive(true);

        panelTipsAnimBegin = StartCoroutine(showTipsBegin(showTime));

        AudioFX.Instance.tip();

    }

    /// <summary>
    /// Each WaitForSeconds lasts at least 0.01 s and never less than a frame, so each loop runs
    /// over about 10 and 100 frames or more.
    /// </summary>
    IEnumerator showTipsBegin(float showTime)
    {
        // Halving the gap ten times brings the bar's height to about 0.999 of full, since 1 −
        // 0.5^10 ≈ 0.999.
        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(0.01f);
            leftTips.transform.localScale = Vector3.Lerp(leftTips.transform.localScale, Vector3.one, 0.5f);
        }
        // Each step moves 6.8% of the remaining distance toward half the width plus 6; after 100
        // steps about 0.09% of the gap remains (0.932^100).
        for (int i = 0; i < 100; i++)
        {
            yield return new WaitForSeconds(0.01f);
            var rt = imageTips.GetComponent<RectTransform>();
            rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, new Vector2(rt.sizeDelta.x / 2 + 6, -17), 0.068f);

            rt = timeTips.GetComponent<RectTransform>();
            rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, new Vector2(rt.sizeDelta.x / 2 + 6, -48), 0.068f);


        }

        // The tip holds for showTime seconds before the slide-out starts.
        yield return new WaitForSeconds(showTime);
        panelTipsAnimEnd = StartCoroutine(showTipsEnd());
    }


    /// <summary>
    /// Mirrors showTipsBegin in reverse: it slides both labels out to the left, collapses the bar,
    /// and only then hides the panel.
    /// </summary>
    IEnumerator showTipsEnd()
    {
        for (int i = 0; i < 100; i++)
        {
            yield return new WaitForSeconds(0.01f);
            var rt = imageTips.GetComponent<RectTransform>();
            rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, new Vector2(-rt.sizeDelta.x / 2 - 6, -17), 0.068f);

            rt = timeTips.GetComponent<RectTransform>();
            rt.anchoredPosition = Vector2.Lerp(rt.anchoredPosition, new Vector2(-rt.sizeDelta.x / 2 - 6, -48), 0.068f);
        }

        for (int i = 0; i < 10; i++)
        {
            yield return new WaitForSeconds(0.01f);
            leftTips.transform.localScale = Vector3.Lerp(leftTips.transform.localScale, new Vector3(1, 0, 1), 0.5f);
        }
        // Hiding the panel happens last, so the panel stays visible while the slide-out animation
        // runs.
        panelTips.SetActive(false);
    }


    /// <summary>
    /// False after Awake; only the public setter can turn it on, and every reconnect callback below
    /// checks it.
    /// </summary>
    public bool needReConnect { get; set; }

    public bool isGameOver { get; set; }

    public bool isFirstPlay { get; set; }
    public bool isFirstPlayLand { get; set; }

    /// <summary>
    /// Fills the game-over board from the round values. Scores are reported and the reward check
    /// runs in every case except offline game mode 1.
    /// </summary>
    public void gameOver()
    {
        GameObject.Find("/MainCanvas").transform.Find("Panel_gameover").gameObject.SetActive(true);

        // The wind maximum is truncated to an int before " mph" is appended, so 123.9 shows as
        // "123 mph".
        GameObject.Find("/MainCanvas").transform.Find("Panel_gameover").Find("Panel_board/Text_valwinds").GetComponent<Text>().text = ((int)roundWinds) + " mph";
        GameObject.Find("/MainCanvas").transform.Find("Panel_gameover").Find("Panel_board/Text_valkilled").GetComponent<Text>().text = roundKilled.ToString();
        GameObject.Find("/MainCanvas").transform.Find("Panel_gameover").Find("Panel_board/Text_valscore").GetComponent<Text>().text = roundScore.ToString();

        AdManager.Instance.showAdInterstitial();

        if (!(MenuNet.GameMode == 1 && PhotonNetwork.offlineMode))
        {
            MenuButtonClick.reportScores(roundWinds);
            StartCoroutine(showRewardButton());

        }
    }

    /// <summary>
    /// Waits 2 seconds, then swaps the stats board for the reward panel only if the ad check
    /// reports loaded; otherwise the board stays.
    /// </summary>
    IEnumerator showRewardButton()
    {
        yield return new WaitForSeconds(2);

        if (AdManager.Instance.isAdVungleLoaded())
        {
            GameObject.Find("/MainCanvas").transform.Find("Panel_gameover").Find("Panel_board").gameObject.SetActive(false);
            GameObject.Find("/MainCanvas").transform.Find("Panel_gameover").Find("Panel_reward").gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Lifetime totals, loaded in Awake and saved on each add call.
    /// </summary>
    public int coinNum { get; set; }
    public int scoreNum { get; set; }
    public int killedNum { get; set; }

    /// <summary>
    /// Per-round values; they start at 0 in Awake and only grow through addScore and addKilled.
    /// </summary>
    public int roundScore { get; set; }
    public int roundKilled { get; set; }

    /// <summary>
    /// A negative val lowers the total. The label and the saved value are updated together, so they
    /// stay equal to coinNum.
    /// </summary>
    public void addCoin(int val)
    {
        coinNum = coinNum + val;
        textCoin.GetComponent<Text>().text = coinNum.ToString();
        PlayerPrefs.SetInt("hurc_prefs_coin", coinNum);
    }

    /// <summary>
    /// Updates only the counter and the saved value; no text label shows kills until gameOver.
    /// </summary>
    public void addKilled(int val)
    {
        killedNum = killedNum + val;

        roundKilled += val;

        PlayerPrefs.SetInt("hurc_prefs_totalkilled", killedNum);
    }

    /// <summary>
    /// Adds val to both the lifetime and the round score, then refreshes the label and saves the
    /// total.
    /// </summary>
    public void addScore(int val)
    {
        scoreNum = scoreNum + val;

        roundScore += val;

        textScore.GetComponent<Text>().text = scoreNum.ToString();
        PlayerPrefs.SetInt("hurc_prefs_score", scoreNum);
    }

    /// <summary>
    /// Baselines kept as value*3+1 and read back as (x-1)/3 on each check.
    /// </summary>
    int zheiJB;
    float zheiFS;
    /// <summary>
    /// Runs every 6.6 seconds in non-debug builds. Coins above 8888, or more than 30 above the last
    /// check, are reset to 1. For the player's hurricane, a wind speed more than 499 above the last
    /// reading (or 4999 once that reading is 200 or more) is reset to the minimum plus 0.1.
    /// </summary>
    IEnumerator checkHEI()
    {
        while (true)
        {
            yield return new WaitForSeconds(6.6f);

            if (coinNum > 8888)
            {
                coinNum = 1;
                PlayerPrefs.SetInt("hurc_prefs_coin", 1);
            }

            // Example: a baseline of 151 gives (151-1)/3 = 50, so 81 coins would be a gain of 31
            // and triggers the reset, while 80 does not.
            if (coinNum - (zheiJB - 1) / 3 > 30)
            {
                coinNum = 1;
                PlayerPrefs.SetInt("hurc_prefs_coin", 1);
            }


            // The baseline is updated after the checks, so each comparison measures only the gain
            // since the previous tick.
            zheiJB = coinNum * 3 + 1;

            if (mineHurc != null)
            {
                HurcUpdate hurc = mineHurc.GetComponent<HurcUpdate>();

                if ((zheiFS - 1) / 3 < 200)
                {
                    // Example: with a last reading of 150, a jump to 650 is 500 above it and
                    // causes the reset, while 649 does not.
                    if (hurc.windSpeed - ((zheiFS - 1) / 3) > 499)
                    {
                        hurc.setWindSpeed(HurcUpdate.HURC_WINDS_MIN);
                        hurc.addWindSpeed(0.1f);
                    }
                }
                else if (hurc.windSpeed - ((zheiFS - 1) / 3) > 4999)
                {
                    hurc.setWindSpeed(HurcUpdate.HURC_WINDS_MIN);
                    hurc.addWindSpeed(0.1f);
                }

                // The new baseline uses the speed after any reset, so the next check measures from
                // there.
                zheiFS = hurc.windSpeed * 3 + 1;
            }

        }
    }

    /// <summary>
    /// Every 30 seconds, while online, a lone player gets robots topped up to MAX_MYROBOT. When
    /// another player is in the room, those robots are cleared once.
    /// </summary>
    IEnumerator checkHurc()
    {
        while (true)
        {

            yield return new WaitForSeconds(30);


            if (PhotonNetwork.connected && PhotonNetwork.room != null)
            {
                // Robots are created with plain Instantiate, so they exist only on this client.
                if (PhotonNetwork.room.PlayerCount == 1)
                {
                    int count = countObjRobot;

                    // The announcement appears only when no robots exist yet, not on every top-up.
                    if (count == 0)
                    {
                        showTips(LocalizationManager.instance.GetLocalizedValue("tips_addrobot_a") +  MAX_MYROBOT + LocalizationManager.instance.GetLocalizedValue("tips_addrobot_b"));
                    }



                    // Example: with MAX_MYROBOT 5 and 3 robots counted, 2 more are made. These are
                    // slower than the offline ones, with wind up to 180 and a speed scale of 0.8.
                    if (count < MAX_MYROBOT)
                    {
                        for (int i = 0; i < MAX_MYROBOT - count; i++)
                        {
                            Vector3 mypos = new Vector3(UnityEngine.Random.Range(-HalfEarthWidth, HalfEarthWidth), 0.3f, UnityEngine.Random.Range(-LimitEarthHeight, LimitEarthHeight));

                            GameObject hurcObj1 = Instantiate(preHurcRobot, mypos, Quaternion.identity);
                            RobotUpdate hurcRobot = hurcObj1.GetComponent<RobotUpdate>();
                            hurcRobot.setWindSpeed(UnityEngine.Random.Range(HurcUpdate.HURC_WINDS_MIN, 180f));
                            hurcRobot.robotSensitivity = UnityEngine.Random.Range(5f, 8f);
                            hurcRobot.robotMaxSpeedScale = 0.8f;
                        }
                    }

                    needClearRobot = true;

                }
                else
                {

                    // needClearRobot makes this block run once per lone-player spell, not every 30
                    // seconds.
                    if (needClearRobot)
                    {
                        showTips(LocalizationManager.instance.GetLocalizedValue("tips_playerjoin"));

                        // Every TAG_HURC object is checked, and only those with a RobotUpdate
                        // component are destroyed, so players' hurricanes stay.
                        GameObject[] all = GameObject.FindGameObjectsWithTag("TAG_HURC");

                        for (int i = 0; i < all.Length; i++)
                        {
                            if (all[i] != null)
                                if (all[i].GetComponent<RobotUpdate>() != null)
                                    Destroy(all[i]);

                        }
                        countObjRobot = 0;
                        needClearRobot = false;
                    }
                }
            }
        }
    }




    //subcloud
    IEnumerator checkCloud()
    {
        while (true)
        {
            yield return new WaitForSeconds(10);

            if (PhotonNetwork.isMasterClient)
            {
                int count = GameObject.FindGameObjectsWithTag("TAG_CLOUD").Length;

                if (count < MAX_CLOUDS)
                {
                    for (int i = 0; i < MAX_CLOUDS - count; i++)
                    {
                        PhotonNetwork.InstantiateSceneObject("pre_cloud_" + UnityEngine.Random.Range(1, 6), Vector3.zero, Quaternion.identity, 0, new object[] { UnityEngine.Random.Range(0.001f, 0.01f), UnityEngine.Random.Range(0, 360f) });

                    }
                }

            }

        }
    }

    /// <summary>
    /// Builds one city around cityPos: 8 to 11 blocks within a random radius of 1 to 2, then 4 or 5
    /// trees within radius 3, each tree with a random turn about the y axis.
    /// </summary>
    void makeCity(Vector3 cityPos)
    {
        //城镇

        int hightLevel = UnityEngine.Random.Range(0, 2);
        // The int Range(0, 2) gives 0 or 1, and that same level is passed to every block in this
        // city.
        float circleRadius = UnityEngine.Random.Range(1f, 2f);

        int count = UnityEngine.Random.Range(8, 12);
        for (int i = 0; i < count; i++)
        {
            Vector2 circlePos = UnityEngine.Random.insideUnitCircle * circleRadius;
            Vector3 mypos = new Vector3(circlePos.x + cityPos.x, cityPos.y, circlePos.y + cityPos.z);
            GameObject cityObj = (GameObject)Instantiate(Resources.Load("pre_city_block"), mypos, Quaternion.identity);

            cityObj.GetComponent<CityBlockUpdate>().initBlock(hightLevel);
        }
        count = UnityEngine.Random.Range(4, 6);
        for (int i = 0; i < count; i++)
        {
            circleRadius = 3;
            Vector2 circlePos = UnityEngine.Random.insideUnitCircle * circleRadius;
            Vector3 mypos = new Vector3(circlePos.x + cityPos.x, cityPos.y, circlePos.y + cityPos.z);

            Instantiate(Resources.Load("pre_city_tree"), mypos, Quaternion.Euler(0, UnityEngine.Random.Range(0f, 360f), 0));
        }
    }

    /// <summary>
    /// Every 38 seconds, if fewer than half of 16 blocks per city remain, it adds MAX_CITY/3 new
    /// cities on land.
    /// </summary>
    IEnumerator checkCity()
    {
        while (true)
        {

            yield return new WaitForSeconds(38);


            // Example: MAX_CITY 18 gives 18*16/2 = 144 blocks as the threshold, and 18/3 = 6 new
            // cities each with 8 to 11 blocks.
            if (countObjCityBlock < (MAX_CITY * 16 / 2))
            {
                int xcount = MAX_CITY / 3;

                for (int xx = 0; xx < xcount; xx++)
                {
                    Bounds firstBounds = landBC[UnityEngine.Random.Range(2, landBC.Length)].bounds;
                    Vector3 ptMin = firstBounds.min;
                    ptMin.x -= earth.transform.position.x;

                    Vector3 ptMax = firstBounds.max;
                    ptMax.x -= earth.transform.position.x;

                    Vector3 mypos = new Vector3(UnityEngine.Random.Range(ptMin.x, ptMax.x), 0f, UnityEngine.Random.Range(ptMin.z, ptMax.z));
                    makeCity(mypos);
                }
            }
        }
    }

    /// <summary>
    /// Every 15 seconds the master client tops up missiles on land boxes to MAX_MISSILE, which is 0
    /// unless the remote config set it.
    /// </summary>
    IEnumerator checkMissile()
    {
        while (true)
        {

            yield return new WaitForSeconds(15);


            if (PhotonNetwork.isMasterClient)
            {
                if (countObjMissile < MAX_MISSILE)
                {

                    for (int i = 0; i < MAX_MISSILE - countObjMissile; i++)
                    {
                        Bounds firstBounds = landBC[UnityEngine.Random.Range(2, landBC.Length)].bounds;
                        Vector3 ptMin = firstBounds.min;
                        ptMin.x -= earth.transform.position.x;

                        Vector3 ptMax = firstBounds.max;
                        ptMax.x -= earth.transform.position.x;

                        Vector3 mypos = new Vector3(UnityEngine.Random.Range(ptMin.x, ptMax.x), -0.2f, UnityEngine.Random.Range(ptMin.z, ptMax.z));
                        PhotonNetwork.InstantiateSceneObject("pre_missile", mypos, Quaternion.identity, 0, null);

                    }
                }
            }
        }
    }


    /// <summary>
    /// Every 8 seconds the master client tops coins up to MAX_COIN as scene objects anywhere on the
    /// earth rectangle.
    /// </summary>
    IEnumerator checkCoin()
    {
        while (true)
        {

            yield return new WaitForSeconds(8);

            if (PhotonNetwork.isMasterClient)
            {
                int count = countObjCoin;

                if (count < MAX_COIN)
                {
                    for (int i = 0; i < MAX_COIN - count; i++)
                    {
                        Vector3 mypos = new Vector3(UnityEngine.Random.Range(-HalfEarthWidth, HalfEarthWidth), 0.3f, UnityEngine.Random.Range(-LimitEarthHeight, LimitEarthHeight));
                        PhotonNetwork.InstantiateSceneObject("pre_coin", mypos, Quaternion.Euler(-90, 0, 0), 0, null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Every 20 seconds each client tops up its local drops to MAX_DROP, spawning them at the
    /// origin as in Awake.
    /// </summary>
    IEnumerator checkDrop()
    {
        while (true)
        {

            yield return new WaitForSeconds(20);

            int count = countObjDrop;
            if (count < MAX_DROP)
            {
                for (int i = 0; i < MAX_DROP - count; i++)
                {
                    Instantiate(preDrop, Vector3.zero, Quaternion.identity);



                }

            }
        }
    }

    /// <summary>
    /// Every 22 seconds each client tops up its local clouds to MAX_MYCLOUDS, using a random prefab
    /// from 1 to 5.
    /// </summary>
    IEnumerator checkMyclouds()
    {
        while (true)
        {

            yield return new WaitForSeconds(22);

            int count = countObjMycloud;
            if (count < MAX_MYCLOUDS)
            {
                for (int i = 0; i < MAX_MYCLOUDS - count; i++)
                {
                    Instantiate(Resources.Load("pre_mycloud_" + UnityEngine.Random.Range(1, 6)), Vector3.zero, Quaternion.identity);

                }
            }
        }
    }

    /// <summary>
    /// Every 12 seconds each client tops up its local sea debris. Points that land on a land box
    /// are skipped, so a refill can add fewer than the gap.
    /// </summary>
    IEnumerator checkStuff()
    {
        while (true)
        {

            yield return new WaitForSeconds(12);

            int count = countObjStuff;
            if (count < MAX_STUFF_SEA)
            {
                for (int i = 0; i < MAX_STUFF_SEA - count; i++)
                {
                    Vector3 mypos = new Vector3(UnityEngine.Random.Range(-HalfEarthWidth, HalfEarthWidth), 0.1f, UnityEngine.Random.Range(-LimitEarthHeight, LimitEarthHeight));
                    bool isInLand = false;
                    for (int j = 0; j < landBC.Length; j++)
                    {
                        // Shifts a copy of each land box by the earth's x offset before testing.
                        // This keeps refill debris off land on a moved earth, as in the first
                        // spawn in Awake.
                        Bounds bds = landBC[j].bounds;
                        Vector3 center = bds.center;
                        center.x -= earth.transform.position.x;
                        bds.center = center;
                        if (bds.Contains(mypos))
                        {
                            isInLand = true;
                            break;
                        }
                    }

                    if (!isInLand)
                        Instantiate(preStuff, mypos, Quaternion.identity);

                }

            }
        }
    }



    /// <summary>
    /// Orders hurricanes by descending wind speed for sortHurcList. A null on either side compares
    /// as equal.
    /// </summary>
    public class hurcComparerClass : IComparer
    {
        int IComparer.Compare(object a, object b)
        {
            if (a == null || b == null)
                return 0;

            HurcUpdate c1 = ((GameObject)a).GetComponent<HurcUpdate>();
            HurcUpdate c2 = ((GameObject)b).GetComponent<HurcUpdate>();

            // A higher speed returns -1, so the faster object sorts earlier, and equal speeds
            // return 0.
            if (c1.windSpeed > c2.windSpeed)
            {
                return -1;
            }
            else if (c1.windSpeed < c2.windSpeed)
            {
                return 1;
            }

            return 0;
        }
    }

    #region OutEvents


    /// <summary>
    /// A lost connection returns to the title scene unless needReConnect is set, in which case the
    /// rejoin flow handles it.
    /// </summary>
    public override void OnDisconnectedFromPhoton()
    {

        if (needReConnect)
        {

        }
        else
        {
            SceneManager.LoadScene("game_title", LoadSceneMode.Single);
        }
    }
    public override void OnLeftRoom()
    {

    }


    /// <summary>
    /// Starts the rejoin flow and does nothing unless needReConnect is true. It either reloads the
    /// game scene offline or connects again, and the callbacks below then join a room.
    /// </summary>
    public void reConnect()
    {

        if (!needReConnect)
            return;

        // Game mode 2, or no network reachability, forces offline play.
        if (MenuNet.GameMode == 2 || Application.internetReachability == NetworkReachability.NotReachable)
            PhotonNetwork.offlineMode = true;



        // When MenuNet.isCIG is set, play is forced offline if AdManager.Instance.isBLD is false
        // or the saved coin count is above 256.
        if (MenuNet.isCIG)
        {
            if (!AdManager.Instance.isBLD || PlayerPrefs.GetInt("hurc_prefs_coin", 0) > 256)
            {
                PhotonNetwork.offlineMode = true;
            }

        }

        // The name and a random colour hue from 0 to 359 are set before connecting, so they go
        // with the player into the room.
        PhotonNetwork.player.NickName = PlayerPrefs.GetString("hurc_myname", "Player");

        ExitGames.Client.Photon.Hashtable customProp = new ExitGames.Client.Photon.Hashtable();
        customProp.Add("myColor", UnityEngine.Random.Range(0f, 359f));
        PhotonNetwork.player.SetCustomProperties(customProp);

        // Offline needs no connection callbacks, so the game scene is loaded at once.
        if (PhotonNetwork.offlineMode == true)
        {
            PhotonNetwork.LoadLevel("game_main");
        }
        else
        {
            if (Debug.isDebugBuild)
            {
                PhotonNetwork.ConnectToRegion(CloudRegionCode.eu, MenuNet.OnlineVersion);
            }
            else
            {
                PhotonNetwork.ConnectUsingSettings(MenuNet.OnlineVersion);
            }
        }

    }

    public override void OnLeftLobby()
    {

    }

    /// <summary>
    /// With needReConnect set, joining any room reloads the game scene, and Awake then reads the
    /// room's WindyDirection.
    /// </summary>
    public override void OnJoinedRoom()
    {

        if (needReConnect)
        {

            if (PhotonNetwork.room.PlayerCount >= 1)
            {

                PhotonNetwork.LoadLevel("game_main");
            }

        }
    }

    /// <summary>
    /// Once connected to the master server during a rejoin, game mode 3 joins or creates the saved
    /// party room, and other modes try a random room.
    /// </summary>
    public override void OnConnectedToMaster()
    {

        if (needReConnect)
        {

            if (MenuNet.GameMode == 3)
            {
                RoomOptions roomOptions = new RoomOptions();
                roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "gtype", 1 }, { "WindyDirection", new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)) } };
                roomOptions.MaxPlayers = MenuNet.MaxPlayersParty;
                roomOptions.IsOpen = true;
                // The party room name is lowercased, so names differing only in case lead to the
                // same room.
                PhotonNetwork.JoinOrCreateRoom(PlayerPrefs.GetString("hurc_partyroom", String.Empty).ToLower(), roomOptions, null);

            }
            else
            {
                // If no room can be joined this way, OnPhotonRandomJoinFailed creates one.
                PhotonNetwork.JoinRandomRoom(null, MenuNet.MaxPlayers);
            }

        }
    }

    /// <summary>
    /// Creates a new room with a server-assigned name. Like the party room, it carries a random
    /// WindyDirection, which Awake reads for every client.
    /// </summary>
    public override void OnPhotonRandomJoinFailed(object[] codeAndMsg)
    {
        {
            RoomOptions roomOptions = new RoomOptions();
            roomOptions.CustomRoomProperties = new ExitGames.Client.Photon.Hashtable() { { "gtype", 1 }, { "WindyDirection", new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, UnityEngine.Random.Range(-1f, 1f)) } };
            roomOptions.MaxPlayers = MenuNet.MaxPlayers;
            roomOptions.IsOpen = true;

            PhotonNetwork.CreateRoom(null, roomOptions, null);
        }
    }

    /// <summary>
    /// Switches to offline and calls reConnect, which loads the game scene offline only when
    /// needReConnect is true and otherwise returns.
    /// </summary>
    public override void OnFailedToConnectToPhoton(DisconnectCause cause)
    {
        PhotonNetwork.offlineMode = true;
        reConnect();
    }



    #endregion
}
