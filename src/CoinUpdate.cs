using UnityEngine;

/// <summary>
/// A coin (pre_coin), counted in MainManager.countObjCoin while it lives.
/// </summary>
public class CoinUpdate : MonoBehaviour {
    private MainManager mainManager;

    private void Start() {
        this.mainManager = Camera.main.GetComponent<MainManager> ();
        this.mainManager.countObjCoin++;
    }

    private void OnDestroy() {
        if (this.mainManager != null) {
            this.mainManager.countObjCoin--;
        }
    }
}
