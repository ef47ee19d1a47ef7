using System.Linq;
using UnityEngine;
using Xunit;

public class MissileAndCloudTests
{
    /// <summary>
    /// The last Config argument asks for 2 missiles and the robots argument for none; the checksum
    /// matches, so the config applies.
    /// </summary>
    static MainManager RoundWithMissiles() =>
        World.Round(2, () => MenuNet.configDict = RoundTests.Config(30, 36, 26, 0, 100, 18, 2));

    static GameObject Storm(Vector3 position) => PhotonNetwork.Instantiate("pre_hurc", position, Quaternion.identity, 0, null);

    /// <summary>The player's storm launches the first missile heading north and leaves the map at once.</summary>
    static MissileUpdate LaunchedWithoutTarget(MainManager main)
    {
        var missile = Object.FindObjectsOfType<MissileUpdate>()[0];
        // The storm is lifted 30 units so it stays out of reach while the missile still ignores
        // early contact.
        main.mineHurc.transform.position += new Vector3(0, 30, 0);
        Engine.Run(2.1f);
        // Placed 7 units ahead on z and just above, the storm sets the missile off in one frame.
        main.mineHurc.transform.position = missile.transform.position + new Vector3(0, 0.5f, 7);
        Engine.Frame();
        // The storm then leaves, so the missile flies on with nothing to chase.
        main.mineHurc.transform.position += new Vector3(0, 30, 0);
        return missile;
    }

    [Fact]
    public void MissileLaunchesHomesCrossesHalvesAndBlowsUp()
    {
        var main = RoundWithMissiles();
        var missile = Object.FindObjectsOfType<MissileUpdate>()[0];
        Assert.Same(main.earthEast.transform, missile.transform.parent);
        // Missiles start at y -0.2 under their half of the map.
        Assert.Equal(-0.2f, missile.transform.position.y, 3);
        // Moved to local x 2, so a storm placed at x -4.5 lies across the middle.
        missile.transform.localPosition = new Vector3(2, -0.2f, 0);
        main.mineHurc.transform.position += new Vector3(0, 30, 0);
        Engine.Run(2);

        main.mineHurc.transform.position = new Vector3(-4.5f, 0.3f, 0);
        // One frame in range is enough to launch it, with the first missile clip.
        Engine.Frame();
        Assert.True(missile.isActivate);
        Assert.Same(AudioFX.Instance.missileaClip, AudioFX.Instance.GetComponent<AudioSource>().clip);
        Engine.Run(0.4f);
        // Within 0.4 s it has pitched to 90 degrees, climbed from -0.2 to 0.6 and started toward
        // the storm on -x.
        Assert.Equal(90f, missile.transform.rotation.eulerAngles.x, 1);
        Assert.Equal(0.6f, missile.transform.position.y, 3);
        Assert.True(missile.transform.position.x < 2);

        Engine.Run(1);
        // Passing x 0 moves it under earthWest, the same side rule the cloud test checks.
        Assert.Same(main.earthWest.transform, missile.transform.parent);
        Engine.Run(0.6f);
        Assert.Same(AudioFX.Instance.missilebClip, AudioFX.Instance.GetComponent<AudioSource>().clip);
        Engine.Run(1.1f);
        // Blowing up turns on the bomb range collider and hides the mesh; the object goes 2 s
        // later and is not yet refilled.
        Assert.True(missile.colliderBombRange.enabled);
        Assert.False(missile.GetComponent<MeshRenderer>().enabled);
        Engine.Run(2);
        Assert.True(missile == null);
        Assert.Equal(1, main.countObjMissile);
    }

    [Fact]
    public void MissileHomesOnNearestStormThatIsNotHiding()
    {
        var main = RoundWithMissiles();
        var missile = LaunchedWithoutTarget(main);
        Engine.Run(2.1f);

        // Launched, it takes bots too, the nearest first.
        Vector3 at = missile.transform.position;
        var near = Object.Instantiate(main.preHurcRobot, at + new Vector3(-3, 0, 0), Quaternion.identity);
        Object.Instantiate(main.preHurcRobot, at + new Vector3(5, 0, 0), Quaternion.identity);
        // 0.1 s shows which way it turns: west toward the bot 3 units off, not the one 5 units
        // east.
        Engine.Run(0.1f);
        Assert.True(missile.transform.position.x < at.x);

        // A hiding storm is dropped as a target, so the missile heads for the farther bot.
        near.GetComponent<HurcUpdate>().isSkillHide = true;
        at = missile.transform.position;
        Engine.Run(0.1f);
        Assert.True(missile.transform.position.x > at.x);
    }

    [Fact]
    public void IdleMissileIgnoresEarlyContactAndStormsWithoutPhotonView()
    {
        var main = RoundWithMissiles();
        var missiles = Object.FindObjectsOfType<MissileUpdate>();
        // A networked storm 4 units off within the first 2 s does not launch it.
        Storm(missiles[0].transform.position + new Vector3(4, 0.5f, 0));
        Engine.Run(2);
        Assert.False(missiles[0].isActivate);
        // A bot made with Object.Instantiate sets neither missile off, and the storm left beside
        // the first one still has not.
        Object.Instantiate(main.preHurcRobot, missiles[1].transform.position + new Vector3(4, 0.5f, 0), Quaternion.identity);
        Engine.Run(1);
        Assert.False(missiles[0].isActivate);
        Assert.False(missiles[1].isActivate);
    }

    [Fact]
    public void UntouchedMissileWrapsAndIsDestroyedWithin52Seconds()
    {
        var missile = LaunchedWithoutTarget(RoundWithMissiles());
        for (int i = 0; i < 30; i++)
        {
            Engine.Run(1);
            // Each second the missile stays within plus or minus LimitEarthHeight on local z, so
            // it wraps instead of leaving the map.
            Assert.InRange(missile.transform.localPosition.z, -MainManager.LimitEarthHeight, MainManager.LimitEarthHeight);
        }
        Assert.True(missile != null);
        // It keeps its cruise height of 0.6 the whole time.
        Assert.Equal(0.6f, missile.transform.position.y, 3);
        // 30 s plus 22 s gives the 52 s of the test name.
        Engine.Run(22);
        Assert.True(missile == null);
    }

    [Fact]
    public void CloudGrowsDriftsAndIsEatenThenRefilled()
    {
        // The last Config argument is 0, so this round has no missiles.
        var main = World.Round(2, () => MenuNet.configDict = RoundTests.Config(30, 36, 26, 0, 100, 18, 0));
        // The storm is parked 300 units up, out of reach of every cloud.
        main.mineHurc.transform.position = new Vector3(0, 300, 0);
        var clouds = Object.FindObjectsOfType<MycloudUpdate>();
        // A cloud hangs under earthWest when its x is negative and under earthEast otherwise.
        Assert.All(clouds, c => Assert.Same(c.transform.position.x < 0 ? main.earthWest.transform : main.earthEast.transform, c.transform.parent));
        Engine.Run(2);
        // The cloud nearest the middle does not wrap while it drifts.
        var cloud = clouds.OrderBy(c => c.transform.position.magnitude).First();
        Assert.InRange(cloud.transform.localScale.z, 1.97f, 6.03f);
        var from = cloud.transform.position;
        Engine.Run(1);
        var drift = cloud.transform.position - from;
        // The 1 s drift, normalised, matches the normalised WindyDirection to 2 decimals.
        Assert.Equal(0, Vector3.Distance(drift / drift.magnitude, MainManager.WindyDirection / MainManager.WindyDirection.magnitude), 2);

        main.mineHurc.transform.position = cloud.transform.position + new Vector3(1, 0.1f, 0);
        // Up to 40 s of frames at 60 per second; once destroyed the cloud compares equal to null,
        // which ends the loop early.
        for (int i = 0; i < 40 * 60 && cloud != null; i++)
            Engine.Frame();
        Assert.True(cloud == null);
        // Eating lowers the count at once; 22 s later it is back to 26.
        Assert.True(main.countObjMycloud < 26);
        main.mineHurc.transform.position = new Vector3(0, 300, 0);
        Engine.Run(22);
        Assert.Equal(26, main.countObjMycloud);
    }

    [Fact]
    public void TwoStormsEatACloudTwiceAsFast()
    {
        var main = World.Round(2, () => MenuNet.configDict = RoundTests.Config(30, 36, 26, 0, 100, 18, 0));
        Engine.Run(2);
        var cloud = Object.FindObjectsOfType<MycloudUpdate>()[0].transform;
        main.mineHurc.transform.position = cloud.position;
        // 0.1 s lets eating begin before the scale is sampled.
        Engine.Run(0.1f);
        float z = cloud.localScale.z;
        Engine.Run(1);
        // At 60 frames per second, 0.0032 per frame shrinks z by 0.192 a second; two storms double
        // it to 0.384.
        Assert.Equal(60 * 0.0032f, z - cloud.localScale.z, 3);

        main.mineHurc.transform.position = cloud.position;
        Storm(cloud.position);
        Engine.Frame();
        z = cloud.localScale.z;
        Engine.Run(1);
        Assert.Equal(2 * 60 * 0.0032f, z - cloud.localScale.z, 2);
    }

    [Fact]
    public void CloudShownAgainIsNotEatenByAStormThatLeft()
    {
        var main = World.Round(2, () => MenuNet.configDict = RoundTests.Config(30, 36, 26, 0, 100, 18, 0));
        Engine.Run(2);
        var cloud = Object.FindObjectsOfType<MycloudUpdate>()[0].transform;
        var eater = main.mineHurc;
        eater.transform.position = cloud.position;
        Engine.Frame();
        // The player's new storm starts far away, so the cloud hides, then comes near and shows it again.
        var player = Storm(cloud.position + new Vector3(0, 300, 0));
        Engine.Run(0.1f);
        player.transform.position = cloud.position + new Vector3(0, 10, 0);
        Engine.Frame();
        // The eater leaves; the cloud, shown again by the player, must keep its scale exactly.
        eater.transform.position = new Vector3(0, 300, 0);
        Engine.Frame();
        float z = cloud.localScale.z;
        Engine.Run(1);
        Assert.Equal(z, cloud.localScale.z);
    }

    [Fact]
    public void FarAwayMissilesAndCloudsHide()
    {
        var main = RoundWithMissiles();
        var missile = Object.FindObjectsOfType<MissileUpdate>()[0];
        var cloud = Object.FindObjectsOfType<MycloudUpdate>()[0];
        main.mineHurc.transform.position = new Vector3(0, 300, 0);
        Engine.Frame();
        // With the storm 300 up, the missile's mesh and third child and the cloud's collider are
        // switched off.
        Assert.False(missile.GetComponent<MeshRenderer>().enabled);
        Assert.False(missile.transform.GetChild(2).gameObject.activeSelf);
        Assert.False(cloud.GetComponent<MeshCollider>().enabled);

        // Within 10 units the missile shows again.
        main.mineHurc.transform.position = missile.transform.position + new Vector3(0, 10, 0);
        Engine.Frame();
        Assert.True(missile.GetComponent<MeshRenderer>().enabled);
        Assert.True(missile.transform.GetChild(0).gameObject.activeSelf);
    }
}
