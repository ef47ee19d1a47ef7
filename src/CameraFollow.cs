using UnityEngine;

/// <summary>
/// Keeps the main camera over MyHurc, at the offset the camera has from the origin in the scene.
/// </summary>
public class CameraFollow : MonoBehaviour {
    public GameObject MyHurc;
    private Vector3 offset;

    private void Start() {
        this.offset = this.transform.position;
    }

    private void LateUpdate() {
        if (MyHurc != null) {
            this.transform.position = MyHurc.transform.position + offset;
        }
    }
}
