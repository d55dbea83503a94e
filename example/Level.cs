// The host's part: builds the level that InputControl restarts, holds input for game time and shows the screen.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start registers Build under Name and loads it, so Build runs inside Engine.Load and everything
/// it makes joins the level before Awake is sent. Run and Screen then drive and read that level by
/// object name, so both need Start to have run first.
/// </summary>
public static class Level {
    public const string Name = "OperationIlaaj";

    public static void Start() {
        // This must come before the load, which looks the builder up by name and would throw
        // KeyNotFoundException without it.
        Application.levels[Name] = Build;
        Engine.Load(Name);
    }

    // Holds the named axes and buttons for that many seconds of game time.
    public static void Run(string line) {
        // The first word is the duration in seconds and the rest are NAME=VALUE pairs; repeated
        // spaces give no empty words.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A word without '=' splits into one part, so pair[1] throws; a name given twice keeps its
        // last value.
        foreach (string[] pair in words.Skip(1).Select(w => w.Split('='))) {
            Input.values[pair[0]] = float.Parse(pair[1], CultureInfo.InvariantCulture);
        }
        // The frame count is seconds divided by frame time, rounded: with the 0.02 s frame, '1.5
        // X=1' runs 75 steps, halves round to even, and zero or negative seconds run none.
        for (int i = (int) Math.Round(float.Parse(words[0], CultureInfo.InvariantCulture) / Time.deltaTime); i > 0; i--) {
            Engine.Step();
        }
        // Clearing makes each line start from no input, since GetAxis gives 0 for an absent name.
        Input.values.Clear();
    }

    /// <summary>
    /// Find only sees active objects that are still in the level, so templates and hidden objects
    /// never show up in this report.
    /// </summary>
    public static string Screen() {
        static string Show(string name) {
            Text t = GameObject.Find(name).GetComponent<Text>();
            string colour = t.color == Color.green ? "green" : t.color == Color.yellow ? "yellow" : "red";
            return $"{name.ToLower()} {t.text} {colour}";
        }
        Transform aircraft = GameObject.Find("Aircraft").transform;
        var screen = new StringBuilder($"{Show("Fuel")}, {Show("Ammunition")}, {Show("Armour")}\n");
        // Pitch is moved from 0..360 into -180..180: an eulerAngles.x of 350 gives (350 + 180) %
        // 360 - 180 = -10. F0 rounds every figure to a whole number.
        screen.AppendLine($"aircraft at ({aircraft.position.x:F0}, {aircraft.position.y:F0}, {aircraft.position.z:F0}) heading {aircraft.eulerAngles.y:F0} pitch {(aircraft.eulerAngles.x + 180) % 360 - 180:F0}");
        // Only names that Find still reaches are listed, so a destroyed or deactivated walker
        // drops out.
        screen.AppendLine("walkers at " + string.Join(", ", new[] { "Insurgent", "Unarmed", "Patrol", "Vehicle" }
            .Select(GameObject.Find).Where(o => o).Select(o => $"{o.name} ({o.transform.position.x:F0}, {o.transform.position.z:F0})")));
        GameObject panel = GameObject.Find("Panel");
        if (panel) {
            foreach (Text t in panel.GetComponentsInChildren<Text>()) {
                screen.AppendLine($"  {t.gameObject.name}: {t.text}");
            }
        }
        return screen.ToString();
    }

    /// <summary>
    /// The GameObject constructor adds the object to the level, so it stays live unless Prefab or
    /// Hidden takes it out. With worldPositionStays false, the position is local to the parent, or
    /// world for a root.
    /// </summary>
    static GameObject Make(string name, Vector3 position, GameObject parent = null, Layers layer = 0) {
        var o = new GameObject(name) { layer = (int) layer };
        o.transform.SetParent(parent?.transform, false);
        o.transform.localPosition = position;
        return o;
    }

    static Text Label(string name, string text, GameObject parent) {
        Text label = Make(name, Vector3.zero, parent).AddComponent<Text>();
        (label.text, label.color) = (text, Color.green);
        return label;
    }

    /// <summary>
    /// In these stubs a Collider is an axis-aligned box of this size, scaled by localScale. A
    /// trigger box sends OnTriggerEnter and stops nothing.
    /// </summary>
    static Collider Box(GameObject o, Vector3 size, bool trigger = false) {
        Collider box = o.AddComponent<Collider>();
        (box.size, box.isTrigger) = (size, trigger);
        return box;
    }

    /// <summary>
    /// Inactive objects get no messages or physics and are invisible to Find. Fire and Rubble are
    /// built this way for activateOnDestruction lists.
    /// </summary>
    static GameObject Hidden(string name, GameObject parent) {
        GameObject o = Make(name, Vector3.zero, parent);
        o.SetActive(false);
        return o;
    }

    /// <summary>
    /// This is a template: Prefab pulls it out of the level, so it does nothing until Instantiate
    /// copies it.
    /// </summary>
    static GameObject Effect(string name, float lifeTime) {
        GameObject o = Make(name, Vector3.zero);
        o.AddComponent<TransientEffect>().lifeTime = lifeTime;
        o.AddComponent<AudioSource>();
        return Engine.Prefab(o);
    }

    /// <summary>
    /// The layer decides which IgnoreLayerCollision pairs from Build the shot skips; the Rigidbody
    /// keeps gravity on.
    /// </summary>
    static GameObject Shot(string name, Layers layer, GameObject impact) {
        GameObject o = Make(name, Vector3.zero, null, layer);
        Box(o, Vector3.one * 0.2f);
        o.AddComponent<Rigidbody>();
        o.AddComponent<Damager>();
        o.AddComponent<Projectile>().impactEffectType = impact;
        return Engine.Prefab(o);
    }

    /// <summary>
    /// The route holds x, z pairs, and an odd last value is dropped. (2, 5, 9, 5) gives waypoints
    /// (2, y, 5) and (9, y, 5), where y is the walker's current height; an empty route gives no
    /// destinations.
    /// </summary>
    static void Walk(GameObject o, float speed, params float[] route) {
        o.AddComponent<NavMeshAgent>().speed = speed;
        o.AddComponent<Walker>().destinations = Enumerable.Range(0, route.Length / 2).Select(i => new Destination {
            transform = Make("Waypoint", new Vector3(route[2 * i], o.transform.position.y, route[2 * i + 1])).transform,
            delay = 2,
        }).ToArray();
    }

    /// <summary>
    /// Runs from Engine.Load. Templates come first because Entity and Person capture them.
    /// </summary>
    static void Build() {
        // The project's layer settings: projectiles pass through their own side and each other.
        int good = (int) Layers.GoodProjectile, bad = (int) Layers.BadProjectile;
        // Physics keeps these pairs in a set outside the level, so rebuilding the level adds them
        // again with no effect.
        Physics.IgnoreLayerCollision(good, (int) Layers.GoodEntity);
        Physics.IgnoreLayerCollision(bad, (int) Layers.BadEntity);
        Physics.IgnoreLayerCollision(good, bad);
        Physics.IgnoreLayerCollision(good, good);
        Physics.IgnoreLayerCollision(bad, bad);

        GameState state = Make("GameState", Vector3.zero).AddComponent<GameState>();
        // The labels below are children of this hidden panel, so Find and Screen cannot see them
        // until the panel is activated.
        GameObject panel = Hidden("Panel", state.gameObject);
        state.canvas = panel.AddComponent<Canvas>();
        state.statusIndicator = Label("Status", "Mission in progress", panel);
        state.potentialIndicator = Label("Potential", "", panel);
        state.foundIndicator = Label("Found", "", panel);
        state.killedIndicator = Label("Killed", "", panel);
        state.collateralIndicator = Label("Casualties", "", panel);
        state.unauthorizedIndicator = Label("Unauthorized", "", panel);
        state.notesIndicator = Label("Notes", "", panel);
        state.rankIndicator = Label("Rank", "", panel);
        GameObject hud = Make("HUD", Vector3.zero);

        GameObject impact = Effect("Impact", 1), discharge = Effect("Discharge", 0.2f), click = Effect("Click", 0.2f);
        GameObject damage = Effect("Damage", 1), explosion = Effect("Explosion", 3);
        // Shells fly on the good side and pass through the aircraft; bullets fly on the bad side
        // and pass through the people and places.
        GameObject shell = Shot("Shell", Layers.GoodProjectile, impact), bullet = Shot("Bullet", Layers.BadProjectile, impact);
        GameObject marker = Make("Marker", Vector3.zero);
        marker.AddComponent<RotateIndicator>();
        marker.AddComponent<Image>();
        Engine.Prefab(marker);
        // Instantiate points a copy's muzzle at the copy's own Muzzle. The bullet and effect
        // templates stay shared because they lie outside the copied tree.
        GameObject weapon = Make("Weapon", Vector3.zero);
        Weapon gun = weapon.AddComponent<Weapon>();
        gun.muzzle = Make("Muzzle", new Vector3(0, 0, 0.5f), weapon).transform;
        (gun.projectileType, gun.dischargeEffectType, gun.clickEffectType) = (bullet, discharge, click);
        Engine.Prefab(weapon);

        Damagable Entity(GameObject o, Vector3 size, float armor, float priority) {
            Box(o, size);
            Damagable d = o.AddComponent<Damagable>();
            (d.armor, d.targetPriority, d.fofIndicatorType) = (armor, priority, marker);
            (d.damageEffectType, d.destructionEffectType, d.effectOffset) = (damage, explosion, new Vector3(0, size.y, 0));
            return d;
        }

        Damagable Person(string name, float x, float z, float weaponChance, float priority, params float[] route) {
            // At y 1 the 2-high box spans 0 to 2, so it rests on the ground, whose 1-high box is
            // centred at -0.5.
            GameObject o = Make(name, new Vector3(x, 1, z), null, Layers.BadEntity);
            Damagable d = Entity(o, new Vector3(1, 2, 1), 10, priority);
            d.insurgent = true;
            Attacker attacker = o.AddComponent<Attacker>();
            attacker.arm = Make("Arm", new Vector3(0, 0.5f, 0), o).transform;
            attacker.hand = Make("Hand", new Vector3(0, 0, 0.5f), attacker.arm.gameObject).transform;
            (attacker.weaponType, attacker.weaponChance) = (weapon, weaponChance);
            Walk(o, 1.5f, route);
            return d;
        }

        // The aircraft, its cameras and the targets they follow.
        GameObject exit = Make("Exit", new Vector3(0, 15, -80));
        Box(exit, new Vector3(40, 20, 10), true);
        GameObject aircraft = Make("Aircraft", new Vector3(0, 15, -40), null, Layers.GoodEntity);
        Damagable armour = Entity(aircraft, new Vector3(4, 3, 10), 500, 1);
        armour.armorIndicator = Label("Armour", "500", hud);
        armour.autoDestroy = false;
        armour.activateOnDestruction = new[] { Hidden("Fire", aircraft) };
        // With the 0.02 s frame, drag 5 keeps 90% of the velocity each frame (1 - 5 * 0.02).
        Rigidbody body = aircraft.AddComponent<Rigidbody>();
        (body.mass, body.drag, body.angularDrag, body.inertiaTensor) = (1250, 5, 5, Vector3.one * 30000);

        // CameraControl and CannonControl are both given these same two transforms.
        Transform lead = Make("CameraTarget", Vector3.zero).transform, aim = Make("GunningTarget", Vector3.zero).transform;
        GameObject camera = Make("Camera", new Vector3(0, 76, -135));
        camera.transform.eulerAngles = new Vector3(30, 0, 0);
        CameraControl view = aircraft.AddComponent<CameraControl>();
        (view.myCamera, view.cameraTarget, view.gunningTarget) = (camera.transform, lead, aim);

        CannonControl cannon = aircraft.AddComponent<CannonControl>();
        cannon.cannon = Make("Cannon", new Vector3(0, -1.5f, 3), aircraft).transform;
        cannon.muzzle = Make("Muzzle", new Vector3(0, 0, 1), cannon.cannon.gameObject).transform;
        cannon.gunCamera = Make("GunCamera", new Vector3(0, -1, 3), aircraft).AddComponent<Camera>();
        cannon.gunCamera.fieldOfView = 45;
        cannon.gunCameraPointer = Make("GunCameraPointer", new Vector3(0, -1, 3), aircraft).transform;
        (cannon.cameraTarget, cannon.gunningTarget, cannon.indicator) = (lead, aim, Label("Ammunition", "1200", hud));
        (cannon.projectileType, cannon.dischargeEffectType, cannon.clickEffectType) = (shell, discharge, click);

        InputControl controls = aircraft.AddComponent<InputControl>();
        (controls.self, controls.cannon, controls.exit, controls.gameState) = (body, cannon, exit, state);
        aircraft.AddComponent<FakePhysics>().rotorSound = aircraft.AddComponent<AudioSource>();
        aircraft.AddComponent<FuelControl>().fuelIndicator = Label("Fuel", "100", hud);
        RotorAnimation rotors = aircraft.AddComponent<RotorAnimation>();
        GameObject rotor = Make("Rotor", new Vector3(0, 2, 0), aircraft), tailRotor = Make("TailRotor", new Vector3(0, 1, -6), aircraft);
        // The chained assignment makes both rotor bodies kinematic, so the physics step leaves
        // them alone.
        rotor.AddComponent<Rigidbody>().isKinematic = tailRotor.AddComponent<Rigidbody>().isKinematic = true;
        (rotors.rotor, rotors.tailRotor) = (rotor.transform, tailRotor.transform);
        aircraft.AddComponent<DustCloudMover>().dustCloud = Make("DustCloud", Vector3.zero).transform;
        GameObject caster = Make("DustCloudCaster", Vector3.zero, aircraft);
        // Turning 90 degrees about x points the caster's forward straight down.
        caster.transform.localEulerAngles = new Vector3(90, 0, 0);
        caster.AddComponent<DustCloudCaster>().dustCloudType = Engine.Prefab(Make("Dust", Vector3.zero));

        // The ground, the walls and the people and places ahead.
        Box(Make("Ground", new Vector3(0, -0.5f, 0), null, Layers.Scenery), new Vector3(400, 1, 400));
        GameObject walls = Make("Walls", Vector3.zero);
        SetupInvisibleWalls setup = walls.AddComponent<SetupInvisibleWalls>();
        (setup.nw, setup.sw, setup.se, setup.ne) =
            (Make("NW", Vector3.zero, walls).transform, Make("SW", Vector3.zero, walls).transform,
             Make("SE", Vector3.zero, walls).transform, Make("NE", Vector3.zero, walls).transform);

        // The arguments are name, x, z, weapon chance, target priority, then the route. Unarmed
        // has no route and a weapon chance of 0.
        Person("Insurgent", 2, 5, 1, 3, 2, 5, 9, 5);
        Person("Unarmed", -4, 8, 0, 2);
        Person("Patrol", -30, 40, 0.25f, 3, -30, 40, -30, 60);
        Damagable civilian = Entity(Make("Civilian", new Vector3(-5, 1, 0), null, Layers.BadEntity), new Vector3(1, 2, 1), 10, 1);
        civilian.innocentInhabitants = 1;
        GameObject house = Make("House", new Vector3(-8, 3, 14), null, Layers.BadEntity);
        Damagable home = Entity(house, new Vector3(6, 6, 6), 50, 1);
        (home.innocentInhabitants, home.autoDestroy, home.activateOnDestruction) = (4, false, new[] { Hidden("Rubble", house) });
        GameObject vehicle = Make("Vehicle", new Vector3(20, 1, 30), null, Layers.BadEntity);
        Damagable wreck = Entity(vehicle, new Vector3(2, 2, 4), 30, 1);
        (wreck.innocentInhabitants, wreck.autoDestroy, wreck.activateOnDestruction) = (2, false, new[] { Hidden("Fire", vehicle) });
        // Being kinematic, the vehicle is skipped by the physics step, so gravity and forces do
        // not move it; its agent walks at speed 4 between (20, 30) and (20, -20).
        Rigidbody chassis = vehicle.AddComponent<Rigidbody>();
        (chassis.isKinematic, chassis.mass, chassis.inertiaTensor) = (true, 1000, Vector3.one * 100000);
        Walk(vehicle, 4, 20, 30, 20, -20);
    }
}
