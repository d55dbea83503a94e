using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's level is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
    public GameTests() => Level.Start();

    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    [Fact]
    public void FuelBurnsDown() {
        Level.Run("12");
        Assert.Equal("90", Find<Text>("Fuel").text);
        Assert.Equal(Color.green, Find<Text>("Fuel").color);
    }

    [Fact]
    public void FlyingTiltsTurnsAndHandsTheRotorSpinOver() {
        Transform aircraft = GameObject.Find("Aircraft").transform, rotor = GameObject.Find("Rotor").transform;
        Level.Run("3 Vertical=1");
        Assert.True(aircraft.position.z > 0);
        Assert.InRange(aircraft.position.y, 14.9f, 15);
        Assert.InRange(aircraft.eulerAngles.x, 1, 20);
        Assert.True(Find<AudioSource>("Aircraft").pitch > 1);
        Assert.NotEqual(Quaternion.identity, rotor.localRotation);
        Level.Run("2 Horizontal=1");
        Assert.InRange(aircraft.eulerAngles.y, 45, 135);

        Find<Damagable>("Aircraft").Damage(1000, aircraft.position);
        Level.Run("0.02");
        Assert.Equal(720 * Mathf.Deg2Rad, rotor.GetComponent<Rigidbody>().angularVelocity.y, 3);
        Assert.False(Find<AudioSource>("Aircraft").isPlaying);
    }

    [Fact]
    public void CamerasLeadAndTheCannonAims() {
        Transform aircraft = GameObject.Find("Aircraft").transform, lead = GameObject.Find("CameraTarget").transform;
        Level.Run("3");
        Assert.Equal(1, lead.position.y);
        Assert.Equal(45, lead.position.z - aircraft.position.z, 2);
        Assert.Equal(-129.9f, GameObject.Find("Camera").transform.position.z - lead.position.z, 1);
        Assert.Equal(GameObject.Find("Insurgent").transform.position, GameObject.Find("GunningTarget").transform.position);
        Assert.InRange(Find<Camera>("GunCamera").fieldOfView, 30, 31);
        Assert.InRange(GameObject.Find("Cannon").transform.eulerAngles.x, 12.5f, 20);
    }

    [Fact]
    public void DustCloudsLieBelowTheAircraft() {
        Transform aircraft = GameObject.Find("Aircraft").transform;
        Level.Run("1 Vertical=1");
        Vector3 below = new(aircraft.position.x, 1, aircraft.position.z);
        Assert.InRange((below - GameObject.Find("DustCloud").transform.position).magnitude, 0, 0.5f);
        Assert.Equal(0, GameObject.Find("Dust").transform.position.y, 3);
        Find<Damagable>("Aircraft").Damage(1000, aircraft.position);
        Level.Run("0.02");
        Assert.Null(GameObject.Find("Dust"));
    }

    [Fact]
    public void WallsCloseTheLevel() {
        Level.Run("0.02");
        foreach (var (name, x, z, yaw) in new[] { ("NW", 100, 100, 45), ("SW", -100, 100, 135), ("SE", -100, -100, 45), ("NE", 100, -100, 135) }) {
            Transform wall = GameObject.Find(name).transform;
            Assert.Equal(new Vector3(x, 0, z), wall.position);
            Assert.Equal(yaw, wall.eulerAngles.y, 3);
            Assert.Equal(new Vector3(300, 25, 5), wall.localScale);
        }
    }
}
