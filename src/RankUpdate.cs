/*
 * Runs the ranking panel, which switches between a compact summary and a detail list of up to six
 * rows plus the local player's row. switchRank requests the change, and Update animates the
 * RectTransform's size and anchored position toward the target layout, swapping the visible child
 * panels at the right moment. Once a second, Update either refills the detail rows from
 * MainManager's sorted hurcList or rewrites the summary text. All of this pauses while MainManager
 * reports it needs to reconnect.
 */
using UnityEngine;
using UnityEngine.UI;

public class RankUpdate : MonoBehaviour {
    bool needHideList;
    bool needShowList;
    Vector2 hideSize;
    Vector2 hidePos;
    Vector2 showSize;
    Vector2 showPos;
    private float timeCount;
    private MainManager mainManager;

    void Start () {
        needHideList = false;
        needShowList = false;
        // Collapsed and expanded layouts are both 180 wide. The height grows by 128 while Y moves
        // by 64, half that change, which keeps one edge fixed if the pivot is centered.
        this.hideSize = new Vector2 (180f, 40f);
        this.hidePos = new Vector2 (-120f, -30f);
        this.showSize = new Vector2 (180f, 168f);
        this.showPos = new Vector2 (-120f, -94f);
        timeCount = 0f;
        mainManager = Camera.main.GetComponent<MainManager> ();
    }
	
    void Update () {
        // Returning here also stops timeCount, so no refresh happens while reconnecting.
        if (mainManager.needReConnect) {
            return;
        }
        // Hide is checked first, so when both flags are set the shrink finishes before the grow
        // starts. The 5 × deltaTime lerp never quite reaches its target, so V2Equal's tolerance
        // ends each animation.
        if (needHideList) {
            var tempRect = this.GetComponent<RectTransform> ();
            tempRect.sizeDelta = Vector2.Lerp (tempRect.sizeDelta, hideSize, 5f * Time.deltaTime);
            tempRect.anchoredPosition = Vector2.Lerp (tempRect.anchoredPosition, hidePos, 5f * Time.deltaTime);
            if(V2Equal(tempRect.sizeDelta, hideSize) && V2Equal(tempRect.anchoredPosition, hidePos)) {
                needHideList = false;
            }
        } else if (needShowList) {
            var tempRect = this.GetComponent<RectTransform> ();
            tempRect.sizeDelta = Vector2.Lerp (tempRect.sizeDelta, showSize, 5f * Time.deltaTime);
            tempRect.anchoredPosition = Vector2.Lerp (tempRect.anchoredPosition, showPos, 5f * Time.deltaTime);
            // The detail list appears only once the panel is fully expanded, whereas switchRank
            // hides it at once, before shrinking.
            if(V2Equal(tempRect.sizeDelta, showSize) && V2Equal(tempRect.anchoredPosition, showPos)) {
                this.transform.Find("rank_info").gameObject.SetActive (false);
                this.transform.Find("rank_detail").gameObject.SetActive (true);
                needShowList = false;
            }
        }
        timeCount += Time.deltaTime;

        // Refreshes at most about once a second. timeCount resets to 0, so any time past 1 second
        // is dropped.
        if (timeCount > 1.0f) {
            if (transform.Find("rank_detail").gameObject.activeSelf) {
                // Rows 1 to 6 are filled from the sorted list. Networked storms take their hue and
                // nickname from the owner's myColor property, falling back to hue 66 and a blank
                // name when there is no owner; robots use their own color and name. A perfect
                // storm's row background gets alpha 0.68 instead of 0.24.
                mainManager.sortHurcList();
                var owner = mainManager.mineHurc.GetComponent<PhotonView>().owner;
                for (int i = 0; i < mainManager.hurcList.Count && i < 6; i++) {
                    var tempGameObject = (GameObject)mainManager.hurcList[i];
                    if (tempGameObject == null) {
                        continue;
                    }
                    if (PhotonNetwork.connected && tempGameObject.GetComponent<PhotonView>() != null) {
                        owner = tempGameObject.GetComponent<PhotonView>().owner;
                        var hurcColor = ColorHSV.GetRandomColor(owner == null ? 66 : (float)owner.CustomProperties["myColor"], 200f / 255f, 220f / 255f);
                        var tempTrans = transform.Find("rank_detail/rank_" + (i + 1));
                        var tempHurcUpdate = tempGameObject.GetComponent<HurcUpdate>();
                        var tmpImage = tempTrans.Find("Image").GetComponent<Image>();
                        Color tmpColor = tmpImage.color;
                        if (tempHurcUpdate.isPerfectStorm) {
                            tmpColor.a = 0.68f;
                        } else {
                            tmpColor.a = 0.24f;
                        }
                        tmpImage.color = tmpColor;
                        var tempText = tempTrans.Find("Text_rno").GetComponent<Text>();
                        tempText.text = (i + 1).ToString();
                        tempText.color = hurcColor;
                        tempText = tempTrans.Find("Text_rname").GetComponent<Text>();
                        tempText.text = owner == null ? " " : owner.NickName;
                        tempText.color = hurcColor;
                        tempText = tempTrans.Find("Text_rspeed").GetComponent<Text>();
                        tempText.text = ((int)tempHurcUpdate.windSpeed).ToString() + " mph";
                        tempText.color = hurcColor;
                        tempTrans.gameObject.SetActive(true);
                    }
                    else if (tempGameObject.GetComponent<RobotUpdate>() != null){
                        var tempRobotUpdate = tempGameObject.GetComponent<RobotUpdate>();
                        var tempTrans = transform.Find("rank_detail/rank_" + (i + 1));
                        var tmpImage = tempTrans.Find("Image").GetComponent<Image>();
                        Color tmpColor = tmpImage.color;
                        
                        tmpColor.a = 0.24f;
                        
                        tmpImage.color = tmpColor;

                        var tempText = tempTrans.Find("Text_rno").GetComponent<Text>();
                        tempText.text = (i + 1).ToString();
                        tempText.color = tempRobotUpdate.myColor;
                        tempText = tempTrans.Find("Text_rname").GetComponent<Text>();
                        tempText.text = tempRobotUpdate.robotName;
                        tempText.color = tempRobotUpdate.myColor;

                        tempText = tempTrans.Find("Text_rspeed").GetComponent<Text>();
                        tempText.text = ((int)tempRobotUpdate.windSpeed).ToString() + " mph";
                        tempText.color = tempRobotUpdate.myColor;
                        tempTrans.gameObject.SetActive(true);
                    }
                }
                // Hides the unused rows: with 4 entries this hides rank_5 and rank_6, with 0
                // entries all six, and with 6 or more none.
                for (int i = mainManager.hurcList.Count + 1; i <= 6; i++) {
                    var tempTrans = transform.Find("rank_detail/rank_" + i);
                    tempTrans.gameObject.SetActive(false);
                }
                // The local player's row is refreshed every time, with its position taken from
                // getMineRank rather than from the loop.
                owner = mainManager.mineHurc.GetComponent<PhotonView>().owner;
                var tempColor2 = ColorHSV.GetRandomColor(owner == null ? 66 : (float)owner.CustomProperties["myColor"], 200f / 255f, 220f / 255f);
                var tempTrans2 = transform.Find("rank_detail/rank_me");
                var tempHurcUpdate2 = mainManager.mineHurc.GetComponent<HurcUpdate>();
                var tmpImage2 = tempTrans2.Find("Image").GetComponent<Image>();
                Color tmpColor2 = tmpImage2.color;
                if (tempHurcUpdate2.isPerfectStorm) {
                    tmpColor2.a = 0.68f;
                } else {
                    tmpColor2.a = 0.24f;
                }
                tmpImage2.color = tmpColor2;
                var tempText2 = tempTrans2.Find("Text_rno").GetComponent<Text>();
                tempText2.text = mainManager.getMineRank().ToString();
                tempText2.color = tempColor2;
                tempText2 = tempTrans2.Find("Text_rname").GetComponent<Text>();
                tempText2.text = owner == null ? " " : owner.NickName;
                tempText2.color = tempColor2;
                tempText2 = tempTrans2.Find("Text_rspeed").GetComponent<Text>();
                tempText2.text = ((int)tempHurcUpdate2.windSpeed).ToString() + " mph";
                tempText2.color = tempColor2;
            } else {
                // Offline play shows a localized label chosen by MenuNet.GameMode, where 2 selects
                // rank_survival. Online play shows the rank over the total, for example 3 / 10.
                if (PhotonNetwork.offlineMode) {
                    this.transform.Find("rank_info/Text_info").GetComponent<Text>().text = MenuNet.GameMode == 2 ? LocalizationManager.instance.GetLocalizedValue("rank_survival") : LocalizationManager.instance.GetLocalizedValue("rank_offline");
                } else {
                    this.transform.Find("rank_info/Text_info").GetComponent<Text>().text = this.mainManager.getMineRank() + " / " + this.mainManager.hurcList.Count;
                }
            }
            timeCount = 0f;
        }
    }

    /// <summary>
    /// Collapsing swaps to the summary at once and then shrinks; expanding only sets the flag, and
    /// Update shows the detail list after the growth. A call during a collapse sets needShowList
    /// while needHideList still holds, so the panel finishes shrinking and then grows again.
    /// </summary>
    public void switchRank() {
        if (transform.Find("rank_detail").gameObject.activeSelf) {
            this.transform.Find("rank_detail").gameObject.SetActive (false);
            this.transform.Find("rank_info").gameObject.SetActive (true);
            needHideList = true;
        } else {
            needShowList = true;
        }
    }
    /// <summary>
    /// True when the squared distance is under 0.1, i.e. the vectors are within about 0.316 UI
    /// units.
    /// </summary>
    private bool V2Equal(Vector2 a, Vector2 b) {
        return Vector2.SqrMagnitude(a - b) < 0.1f;
    }
}
