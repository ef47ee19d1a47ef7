using UnityEngine;

/// <summary>
/// One block of a city (pre_city_block), counted in MainManager.countObjCityBlock while it lives.
/// </summary>
public class CityBlockUpdate : MonoBehaviour {
    private MainManager mainManager;

    private void Start() {
        this.mainManager = Camera.main.GetComponent<MainManager> ();
        this.mainManager.countObjCityBlock++;
    }

    /// <summary>
    /// Level 0 keeps the prefab's height; each level above adds that height once more.
    /// </summary>
    public void initBlock(int hightLevel) {
        Vector3 tempScale = this.transform.localScale;
        tempScale.y *= hightLevel + 1;
        this.transform.localScale = tempScale;
    }

    private void OnDestroy() {
        if (this.mainManager != null) {
            this.mainManager.countObjCityBlock--;
        }
    }
}
