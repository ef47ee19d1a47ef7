using UnityEngine;

/// <summary>
/// Bot storm, without a PhotonView. It roams: its heading turns by up to robotSensitivity degrees a
/// frame and it moves at robotMaxSpeedScale times ROBOT_MAX_SPEED, wrapping at the map edges like the
/// clouds. That is slower than a cloud is pulled, so a cloud it passes over follows it and is eaten.
/// </summary>
public class RobotUpdate : HurcUpdate {
    private const float ROBOT_MAX_SPEED = 0.5f;
    private static readonly string[] ROBOT_NAMES = { "Andrew", "Bonnie", "Charley", "Dolly", "Earl", "Fiona", "Gordon", "Hazel" };
    public string robotName;
    public Color myColor;
    public float robotSensitivity = 5f;
    public float robotMaxSpeedScale = 1f;
    private float heading;

    protected override void Start() {
        base.Start ();
        this.robotName = ROBOT_NAMES[UnityEngine.Random.Range (0, ROBOT_NAMES.Length)];
        this.myColor = ColorHSV.GetRandomColor (UnityEngine.Random.Range (0f, 360f), 200f / 255f, 220f / 255f);
        this.heading = UnityEngine.Random.Range (0f, 360f);
        // Never counted out: checkHurc zeroes the count when it clears the bots.
        this.mainManager.countObjRobot++;
    }

    void Update() {
        this.heading += UnityEngine.Random.Range (-robotSensitivity, robotSensitivity);
        this.transform.Translate (Quaternion.Euler (0, heading, 0) * Vector3.forward * ROBOT_MAX_SPEED * robotMaxSpeedScale * Time.deltaTime, Space.World);
        Vector3 tmpVector3 = this.transform.position;
        if (Mathf.Abs (tmpVector3.x) > MainManager.HalfEarthWidth) {
            tmpVector3.x = tmpVector3.x < 0 ? MainManager.HalfEarthWidth : -MainManager.HalfEarthWidth;
            this.transform.position = tmpVector3;
        }
        if (Mathf.Abs (tmpVector3.z) > MainManager.LimitEarthHeight) {
            tmpVector3.z = tmpVector3.z < 0 ? MainManager.LimitEarthHeight : -MainManager.LimitEarthHeight;
            this.transform.position = tmpVector3;
        }
    }
}
