using UnityEngine;

/// <summary>
/// Sea debris (MainManager.preStuff), counted in MainManager.countObjStuff while it lives.
/// </summary>
public class StuffUpdate : MonoBehaviour {
    private MainManager mainManager;

    private void Start() {
        this.mainManager = Camera.main.GetComponent<MainManager> ();
        this.mainManager.countObjStuff++;
    }

    private void OnDestroy() {
        if (this.mainManager != null) {
            this.mainManager.countObjStuff--;
        }
    }
}
