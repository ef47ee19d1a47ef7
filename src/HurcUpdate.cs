using UnityEngine;

/// <summary>
/// A storm: the player's networked storm (pre_hurc) and, through RobotUpdate, the bots. It is in
/// MainManager.hurcList while it lives; the local player's own storm is MainManager.mineHurc.
/// </summary>
public class HurcUpdate : MonoBehaviour {
    // The wind a storm starts with.
    public static float HURC_WINDS_MIN = 29f;
    public float windSpeed { get; private set; } = HURC_WINDS_MIN;
    public bool isGameOver { get; set; }
    public bool isSkillHide { get; set; }
    public bool isFirstNetUpdate { get; set; }
    public bool isPerfectStorm { get; set; }
    protected MainManager mainManager;

    protected virtual void Start() {
        this.mainManager = Camera.main.GetComponent<MainManager> ();
        this.mainManager.hurcList.Add (this.gameObject);
        var pv = GetComponent<PhotonView> ();
        if (pv != null && pv.isMine) {
            this.mainManager.mineHurc = this.gameObject;
        }
    }

    public void setWindSpeed(float val) {
        this.windSpeed = val;
        feedRoundWinds ();
    }

    public void addWindSpeed(float val) {
        this.windSpeed += val;
        feedRoundWinds ();
    }

    // The local storm's wind feeds the round's peak for the game-over board.
    private void feedRoundWinds() {
        if (this.mainManager != null && this.mainManager.mineHurc == this.gameObject) {
            this.mainManager.RoundWinds = this.windSpeed;
        }
    }

    void OnTriggerEnter(Collider other) {
        // Touching a launched missile's bomb collider sets it off.
        var missile = other.GetComponent<MissileUpdate> ();
        if (missile != null && other == missile.colliderBomb && missile.isActivate) {
            missile.bomb ();
        }
    }

    void OnDestroy() {
        if (this.mainManager != null) {
            this.mainManager.hurcList.Remove (this.gameObject);
        }
    }
}
