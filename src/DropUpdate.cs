using UnityEngine;

/// <summary>
/// A drop (MainManager.preDrop). It spawns at the origin and places itself at a random spot on the
/// map, and is counted in MainManager.countObjDrop while it lives.
/// </summary>
public class DropUpdate : MonoBehaviour {
    private MainManager mainManager;

    private void Start() {
        this.mainManager = Camera.main.GetComponent<MainManager> ();
        this.transform.position = new Vector3 (UnityEngine.Random.Range (-MainManager.HalfEarthWidth, MainManager.HalfEarthWidth),
                                               0.3f,
                                               UnityEngine.Random.Range (-MainManager.LimitEarthHeight, MainManager.LimitEarthHeight));
        this.mainManager.countObjDrop++;
    }

    private void OnDestroy() {
        if (this.mainManager != null) {
            this.mainManager.countObjDrop--;
        }
    }
}
