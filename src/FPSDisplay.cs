using UnityEngine;

/// <summary>
/// Frame rate display on the main camera. It is disabled in the scene; debug builds enable it.
/// </summary>
public class FPSDisplay : MonoBehaviour {
    private float deltaTime;
    public string text { get; private set; }

    private void Update() {
        // Smoothed over about ten frames.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        text = string.Format ("{0:0.} fps", 1.0f / deltaTime);
    }
}
