/*
 * Drives one shared game level through scripted spans of play and checks the results through scene
 * objects found by name: readouts, flight and rotor motion, cameras, walls, identification of
 * insurgents, damage and scoring, and the end of the mission. xUnit builds a new instance for each
 * fact, so the constructor calls Level.Start before every test. Each Level.Run string pairs a span
 * in seconds with optional input settings such as Vertical=1 or Fire1=1, and later spans add to
 * earlier ones. The tests find UI Text by object name, so renaming scene objects breaks them.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's level is one static world, so the tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests {
    public GameTests() => Level.Start();

    /// <summary>
    /// GameObject.Find returns null for a missing or inactive object, so a wrong name fails here
    /// with a NullReferenceException rather than with an assertion.
    /// </summary>
    static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    [Fact]
    public void FuelBurnsDownAndRunningOutEndsTheFlight() {
        Text fuel = Find<Text>("Fuel");
        // The spans add up, so the readout is checked at 12, 72 and 92 seconds: 90 in green, 40 in
        // yellow, then 23 in red.
        foreach (var (seconds, shown, colour) in new[] { ("12", "90", Color.green), ("60", "40", Color.yellow), ("20", "23", Color.red) }) {
            Level.Run(seconds);
            Assert.Equal((shown, colour), (fuel.text, fuel.color));
        }
        // Twenty-nine more seconds (121 in all) must empty the tank and kill the aircraft, yet
        // neither an Explosion nor a Fire object may be found.
        Level.Run("29");
        Assert.Equal("0", fuel.text);
        Assert.False(Find<Damagable>("Aircraft").alive);
        Assert.Null(GameObject.Find("Explosion"));
        Assert.Null(GameObject.Find("Fire"));

        // A second of Fire1 after the flight has ended must change nothing: fuel stays 0 and
        // ammunition stays at its full 1200.
        Level.Run("1 Fire1=1");
        Assert.Equal(("0", "1200"), (fuel.text, Find<Text>("Ammunition").text));
        Level.Run("4");
        // A short Fire1 press four seconds later restores fuel to 100, and Fuel is looked up again
        // because a restart destroys the old objects, as the last test shows.
        Level.Run("0.02 Fire1=1");
        Assert.Equal("100", Find<Text>("Fuel").text);
    }

    [Fact]
    public void FlyingTiltsTurnsAndHandsTheRotorSpinOver() {
        Transform aircraft = GameObject.Find("Aircraft").transform, rotor = GameObject.Find("Rotor").transform;
        // Three seconds of Vertical=1 must move the aircraft along +z, keep its height between
        // 14.9 and 15, pitch it 1 to 20 degrees, raise the engine pitch above 1 and turn the
        // rotor.
        Level.Run("3 Vertical=1");
        Assert.True(aircraft.position.z > 0);
        Assert.InRange(aircraft.position.y, 14.9f, 15);
        Assert.InRange(aircraft.eulerAngles.x, 1, 20);
        Assert.True(Find<AudioSource>("Aircraft").pitch > 1);
        Assert.NotEqual(Quaternion.identity, rotor.localRotation);
        Level.Run("2 Horizontal=1");
        Assert.InRange(aircraft.eulerAngles.y, 45, 135);

        // Damage of 1000 kills the aircraft, and one 0.02 s step later the rotor must spin freely
        // at 720 degrees per second (about 12.566 rad/s, checked to three places) while the engine
        // sound stops.
        Find<Damagable>("Aircraft").Damage(1000, aircraft.position);
        Level.Run("0.02");
        Assert.Equal(720 * Mathf.Deg2Rad, rotor.GetComponent<Rigidbody>().angularVelocity.y, 3);
        Assert.False(Find<AudioSource>("Aircraft").isPlaying);
    }

    [Fact]
    public void CamerasLeadAndTheCannonAims() {
        Transform aircraft = GameObject.Find("Aircraft").transform, lead = GameObject.Find("CameraTarget").transform;
        // After three seconds the lead point sits at height 1 and 45 units ahead of the aircraft
        // in z, and the camera trails it by about 129.9 units. The gun target rests on the
        // insurgent, the gun camera's field of view is 30 to 31 degrees and the cannon is pitched
        // 12.5 to 20 degrees.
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
        // After one second the dust cloud must lie within 0.5 of the point at height 1 under the
        // aircraft, while Dust stays at y = 0. Once the aircraft dies, Dust is gone.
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
        // The four walls stand at (±100, 0, ±100). Corners on one diagonal (NW, SE) yaw 45 degrees
        // and the other two yaw 135, and each is scaled 300 by 25 by 5.
        foreach (var (name, x, z, yaw) in new[] { ("NW", 100, 100, 45), ("SW", -100, 100, 135), ("SE", -100, -100, 45), ("NE", 100, -100, 135) }) {
            Transform wall = GameObject.Find(name).transform;
            Assert.Equal(new Vector3(x, 0, z), wall.position);
            Assert.Equal(yaw, wall.eulerAngles.y, 3);
            Assert.Equal(new Vector3(300, 25, 5), wall.localScale);
        }
    }

    [Fact]
    public void WatchingIdentifiesInsurgents() {
        Damagable armed = Find<Damagable>("Insurgent"), unarmed = Find<Damagable>("Unarmed"), house = Find<Damagable>("House");
        // The house takes 50 damage before watching starts. After one second the armed insurgent's
        // lenience reads 50 and the unarmed one's 95, and the armed one's marker is yellow.
        house.Damage(50, Vector3.zero);
        Level.Run("1");
        Assert.Equal(50, armed.lenience, 1);
        Assert.Equal(95, unarmed.lenience, 1);
        Assert.Equal(Color.yellow, armed.gameObject.GetComponentInChildren<Image>().color);
        // Two more seconds authorise both insurgents but neither the patrol nor the house. The
        // armed marker turns red, the aircraft's is green, and the armed one's direction indicator
        // sits at yaw 45.
        Level.Run("2");
        Assert.True(armed.authorized && unarmed.authorized);
        Assert.False(Find<Damagable>("Patrol").authorized || house.authorized);
        Assert.Equal(Color.red, armed.gameObject.GetComponentInChildren<Image>().color);
        Assert.Equal(Color.green, GameObject.Find("Aircraft").GetComponentInChildren<Image>().color);
        Assert.Equal(45, armed.gameObject.GetComponentInChildren<RotateIndicator>().transform.eulerAngles.y, 3);
        // With Fire3 held, Found reads 3. Two seconds of Horizontal=1 later, the gun target has
        // moved onto the camera lead point.
        Level.Run("1 Fire3=1");
        Assert.Equal("3", Find<Text>("Found").text);
        Level.Run("2 Horizontal=1");
        Assert.Equal(GameObject.Find("CameraTarget").transform.position, GameObject.Find("GunningTarget").transform.position);
    }

    [Fact]
    public void CannonFiresAndCountsRounds() {
        CannonControl cannon = Find<CannonControl>("Aircraft");
        Text rounds = Find<Text>("Ammunition");
        // A tenth of a second of Fire1 spends exactly one round, plays a discharge with pitch 0.95
        // to 1.05 and spawns a Shell. The Discharge object is gone 0.2 s later.
        Level.Run("0.1 Fire1=1");
        Assert.Equal("1199", rounds.text);
        Assert.InRange(Find<AudioSource>("Discharge").pitch, 0.95f, 1.05f);
        Assert.NotNull(GameObject.Find("Shell"));
        Level.Run("0.2");
        Assert.Null(GameObject.Find("Discharge"));

        // Setting the stock by hand checks the thresholds: 801 leaves 800 in yellow, 200 leaves
        // 199 in red, and 0 keeps the earlier 199 in red. With the stock at 0 the cannon fires
        // nothing, the stock stays 0 and a Click appears.
        foreach (var (left, shown, colour) in new[] { (801, "800", Color.yellow), (200, "199", Color.red), (0, "199", Color.red) }) {
            cannon.ammunitionAmount = left;
            Level.Run("0.1 Fire1=1");
            Assert.Equal((shown, colour), (rounds.text, rounds.color));
        }
        Assert.Equal(0, cannon.ammunitionAmount);
        Assert.NotNull(GameObject.Find("Click"));
    }

    [Fact]
    public void ShellsHurtOnlyTheOtherSide() {
        Damagable aircraft = Find<Damagable>("Aircraft"), house = Find<Damagable>("House");
        GameObject shell = Find<CannonControl>("Aircraft").projectileType;
        GameObject bullet = Find<Attacker>("Insurgent").weaponType.GetComponent<Weapon>().projectileType;
        // Spawns the projectile 8 units before the target on the -z side and sends it along +z at
        // 100 units per second. The 0.2 s run covers that gap, which takes about 0.08 s, and the
        // shot is returned so a test can check that it was destroyed.
        GameObject Shoot(GameObject type, Damagable target) {
            var shot = (GameObject) Object.Instantiate(type, target.transform.position + new Vector3(0, 0, -8), Quaternion.identity);
            shot.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 100);
            Level.Run("0.2");
            return shot;
        }
        // The aircraft's shell must be gone after hitting the house, which is left with armour 40,
        // a Damage effect at its effect offset and an Impact. An insurgent bullet then leaves the
        // house at 40.
        Assert.False(Shoot(shell, house));
        Assert.Equal(40, house.armor);
        Assert.Equal(house.transform.position + house.effectOffset, GameObject.Find("Damage").transform.position);
        Assert.NotNull(GameObject.Find("Impact"));
        Shoot(bullet, house);
        Assert.Equal(40, house.armor);
        // A bullet brings the aircraft's readout to 490, but the aircraft's own shell leaves it at
        // 490.
        Shoot(bullet, aircraft);
        Assert.Equal("490", Find<Text>("Armour").text);
        Shoot(shell, aircraft);
        Assert.Equal(490, aircraft.armor);

        Text armour = Find<Text>("Armour");
        // From 490, hits of 240, 100 and 150 leave 250 in yellow, 150 in red and 0 in red, and the
        // last hit kills the aircraft.
        foreach (var (damage, colour) in new[] { (240, Color.yellow), (100, Color.red), (150, Color.red) }) {
            aircraft.Damage(damage, Vector3.zero);
            Assert.Equal(colour, armour.color);
        }
        Assert.False(aircraft.alive);
    }

    [Fact]
    public void FiringKillsTheIdentifiedInsurgent() {
        // Three idle seconds, then three of Fire1, must remove the insurgent, and the Killed count
        // then reads 1.
        Level.Run("3");
        Level.Run("3 Fire1=1");
        Assert.Null(GameObject.Find("Insurgent"));
        Level.Run("1 Fire3=1");
        Assert.Equal("1", Find<Text>("Killed").text);
    }

    [Fact]
    public void DeathsAreScoredByAuthorization() {
        GameState state = Find<GameState>("GameState");
        Damagable unarmed = Find<Damagable>("Unarmed"), house = Find<Damagable>("House"), vehicle = Find<Damagable>("Vehicle");
        // Killing Unarmed scores 1 collateral and the house's two hits of 50 add 4 more. The
        // patrol scores 1 unauthorised kill and the vehicle 2 more, with no insurgent kills.
        Level.Run("3");
        unarmed.Damage(10, Vector3.zero);
        Assert.Equal(1, state.collateralKills);
        house.Damage(50, Vector3.zero);
        house.Damage(50, Vector3.zero);
        Assert.Equal(5, state.collateralKills);
        Find<Damagable>("Patrol").Damage(10, Vector3.zero);
        Assert.Equal(1, state.unauthorizedKills);
        vehicle.Damage(30, vehicle.transform.position);
        Assert.Equal(3, state.unauthorizedKills);
        Assert.Equal(0, state.killedInsurgents);

        // A tenth of a second later Unarmed is gone and the house still stands beside Rubble. The
        // vehicle has navigation off, a non-kinematic spinning body and a Fire.
        Level.Run("0.1");
        Assert.False(unarmed);
        Assert.True(house && GameObject.Find("Rubble"));
        Rigidbody wreck = vehicle.GetComponent<Rigidbody>();
        Assert.False(vehicle.GetComponent<NavMeshAgent>().enabled || wreck.isKinematic);
        Assert.NotEqual(Vector3.zero, wreck.angularVelocity);
        Assert.NotNull(GameObject.Find("Fire"));
    }

    [Fact]
    public void ArmedInsurgentsFireOnTheAircraft() {
        // After one step the armed insurgent's weapon is parented to its hand, while Unarmed has
        // no weapon.
        Level.Run("0.02");
        Attacker attacker = Find<Attacker>("Insurgent");
        Weapon weapon = attacker.GetComponentsInChildren<Weapon>()[0];
        Assert.Equal(attacker.hand, weapon.transform.parent);
        Assert.False(Find<Attacker>("Unarmed").haveWeapon);
        // Two seconds of Vertical=1 get it authorised and firing: armour drops from 500, the body
        // stays level in x and z, and the arm is pitched to 270 to 359 degrees.
        Level.Run("2 Vertical=1");
        Assert.True(Find<Damagable>("Insurgent").authorized);
        Assert.NotEqual("500", Find<Text>("Armour").text);
        Assert.Equal((0, 0), (attacker.transform.eulerAngles.x, attacker.transform.eulerAngles.z));
        Assert.InRange(attacker.arm.eulerAngles.x, 270, 359);
        // Five seconds later the weapon must hold no rounds, and the armour must not change over
        // one further second.
        Level.Run("5");
        string armour = Find<Text>("Armour").text;
        Level.Run("1");
        Assert.Equal((0, armour), (weapon.ammunitionAmount, Find<Text>("Armour").text));

        // Killing the insurgent must unparent its weapon and release the trigger.
        attacker.GetComponent<Damagable>().Damage(10, Vector3.zero);
        Level.Run("0.02");
        Assert.Null(weapon.transform.parent);
        Assert.False(weapon.trigger);
    }

    [Fact]
    public void WalkersFollowTheirRoutes() {
        Transform walker = GameObject.Find("Insurgent").transform, idle = GameObject.Find("Unarmed").transform;
        Walker route = walker.GetComponent<Walker>();
        // Within three seconds the insurgent is heading for waypoint 1 and has passed x = 2, and
        // by 6.5 s it is back on waypoint 0. Unarmed stays at (-4, 1, 8) with navigation disabled.
        Level.Run("3");
        Assert.Equal(1, route.currentDestination);
        Assert.True(walker.position.x > 2);
        Level.Run("3.5");
        Assert.Equal(0, route.currentDestination);
        Assert.Equal(new Vector3(-4, 1, 8), idle.position);
        Assert.False(idle.GetComponent<NavMeshAgent>().enabled);
    }

    [Fact]
    public void StatusPanelShowsWhileFire3IsHeld() {
        // The panel exists only in steps run with Fire3 held. It starts at 3 potential, 0 found, 0
        // killed, and casualty lines of None and No incident.
        Level.Run("0.02");
        Assert.Null(GameObject.Find("Panel"));
        Level.Run("0.02 Fire3=1");
        Assert.Equal(new[] { "3", "0", "0", "None", "No incident" },
            new[] { "Potential", "Found", "Killed", "Casualties", "Unauthorized" }.Select(name => Find<Text>(name).text));
        Level.Run("0.02");
        Assert.Null(GameObject.Find("Panel"));
    }

    [Fact]
    public void CasualtiesAreWordedAndTheMissionRanked() {
        GameState state = Find<GameState>("GameState");
        // Each count is worded in the singular for 1 and in the plural for 3.
        foreach (var (count, words) in new[] { (1, "1 casualty"), (3, "3 casualties") }) {
            (state.collateralKills, state.unauthorizedKills) = (count, count);
            Level.Run("0.02 Fire3=1");
            Assert.Equal((words, words), (state.collateralIndicator.text, state.unauthorizedIndicator.text));
        }
        // One unauthorised kill gives B even with 20 kills. With none, 11 kills give A+, 2 give A
        // and 1 gives -.
        foreach (var (unauthorized, killed, rank) in new[] { (1, 20, "B"), (0, 11, "A+"), (0, 2, "A"), (0, 1, "-") }) {
            (state.unauthorizedKills, state.killedInsurgents) = (unauthorized, killed);
            state.Success();
            Assert.Equal(rank, state.rankIndicator.text);
        }
        foreach (var (created, note) in new[] { (1, "1 more person joined"), (3, "3 more people joined") }) {
            state.createdInsurgents = created;
            state.Success();
            Assert.Equal(note + " the insurgency today", state.notesIndicator.text);
        }
    }

    [Fact]
    public void TheExitEndsTheMissionAndFire1Restarts() {
        GameObject aircraft = GameObject.Find("Aircraft");
        // Three seconds of Vertical=-1 end the mission as successful, ranked -. Fire1 held for two
        // seconds right after that keeps the same aircraft and spends no ammunition.
        Level.Run("3 Vertical=-1");
        Assert.Equal(("Mission Successful!", "-"), (Find<Text>("Status").text, Find<Text>("Rank").text));
        Level.Run("2 Fire1=1");
        Assert.True(aircraft);
        Assert.Equal("1200", Find<Text>("Ammunition").text);
        Level.Run("4");
        // A press after four more seconds restarts the level: the old aircraft is destroyed, fuel
        // and ammunition are back at 100 and 1200, and the insurgents count is 0.
        Level.Run("0.02 Fire1=1");
        Assert.False(aircraft);
        Assert.Equal(("100", "1200", 0), (Find<Text>("Fuel").text, Find<Text>("Ammunition").text, Find<GameState>("GameState").insurgents));
    }
}
