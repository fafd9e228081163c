using System.Linq;
using UnityEngine;

/// <summary>
/// The obstacle prefabs of a track (TerrainControl.obstaclesTerrain), in the order the track files
/// index them: 0 Rock, 1 Tire, 2 Car, 3 Bus, 4 ExplosiveBar, 5 Mine, 6 Explosive, 7 Bridge,
/// 8 Flipper, 9 Guillotine, 10 Lift, 11 TeslaCoil, 12 Treadmill, 13 Spikes, 14 Gas, 15 GasEmitter,
/// 16 Firework, 17 Checkpoint, 18 StrobeLight. Each is a piece with TrackElementControl and the
/// children it finds ("CubeSelect", "Anchor" with "Column1"/"Column", "Obstacle"), and under
/// "Obstacle" the parts its own scripts look up. Pieces are about one unit big; tracks scale them
/// by 50 or 100. Layers: 8 the piece's selection box, 9 obstacle bodies, 11 detonators (as their
/// scripts reset them), 12 the moving parts of machines.
/// </summary>
public static class Obstacles
{
    static Mesh cube;

    public static GameObject[] Build()
    {
        cube = Cube();
        return new[]
        {
            Rock(), Tire(), Car(), Bus(), ExplosiveBar(), Mine(), Explosive(), Bridge(), Flipper(),
            Guillotine(), Lift(), TeslaCoil(), Treadmill(), Spikes(), Gas(), GasEmitter(), Firework(),
            Checkpoint(), StrobeLight(),
        }.Select(Engine.Prefab).ToArray();
    }

    /// <summary>The firework effects for RecordedFirework.fireworks, by FireworkControl.myIndex.</summary>
    public static GameObject[] Fireworks()
    {
        if (cube == null) cube = Cube();
        return new[] { Engine.Prefab(Rocket(0)) };
    }

    /// <summary>
    /// The rider's outfit on a bike prefab: every renderer under "Rider" wears the first outfit of
    /// its StyleControlPilot, the torso two materials (suit and trim), so that StyleControlPilot
    /// dresses them in the outfit chosen in Settings when the bike appears.
    /// </summary>
    public static void AddRiderParts(GameObject moto)
    {
        Transform rider = moto.transform.Find("Rider");
        StyleControlPilot style = (StyleControlPilot)rider.GetComponent(typeof(StyleControlPilot));
        foreach (Renderer look in rider.gameObject.GetComponentsInChildren(typeof(Renderer)))
            look.materials = look.name == "TORSO" ? new[] { style.styles1[0], style.styles2[0] } : new[] { style.styles1[0] };
    }

    // The piece: selection box on the root, its selection cube, one column under the anchor and
    // the obstacle body. Mechanisms are forever static: they stay where they are put, apart from
    // the merged static meshes, so their own renderers and lights live on.
    static GameObject Piece(string name, int weight, bool foreverStatic, out GameObject obstacle, bool isBridge = false)
    {
        GameObject root = new GameObject(name) { tag = "TrackObject", layer = 8 };
        TrackElementControl control = (TrackElementControl)root.AddComponent(typeof(TrackElementControl));
        control.obstacleWeight = weight;
        control.isForeverStatic = foreverStatic;
        ((BoxCollider)root.AddComponent(typeof(BoxCollider))).center = new Vector3(0, 0.5f, 0);

        GameObject select = Part("CubeSelect", root, new Vector3(0, 0.5f, 0), 8);
        Look(select, new Material { name = "Select", color = new Color(0.3f, 0.6f, 1f, 0f) });

        GameObject anchor = Part("Anchor", root, Vector3.zero, 8);
        anchor.transform.rotation = Quaternion.Euler(0, 90, 0);
        GameObject column1 = Part("Column1", anchor, Vector3.zero, 8);
        Look(column1, Mat("Post"));
        // A bridge's column is stretched itself; the others stretch the "Column" inside it.
        if (!isBridge)
        {
            GameObject column = Part("Column", column1, new Vector3(0, -0.5f, 0), 8);
            column.transform.localScale = new Vector3(0.2f, 0.1f, 0.2f);
            Look(column, Mat("Post"));
        }

        obstacle = Part("Obstacle", root, new Vector3(0, 0.5f, 0), 9);
        Look(obstacle, Mat(name));
        return root;
    }

    static Rigidbody Body(GameObject go, float mass)
    {
        Rigidbody body = (Rigidbody)go.AddComponent(typeof(Rigidbody));
        body.mass = mass;
        return body;
    }

    // An impact sound on the obstacle body; the terrain's sound replaces the clip except on tires,
    // rocks, cars, buses and checkpoints.
    static void Sound(GameObject go, string clip)
    {
        go.AddComponent(typeof(AudioSource));
        ((SoundController)go.AddComponent(typeof(SoundController))).obstacleSound = Clip(clip);
    }

    static GameObject Rock()
    {
        GameObject rock = Piece("Rock", 2, false, out GameObject obstacle);
        Body(obstacle, 20);
        ((MeshCollider)obstacle.AddComponent(typeof(MeshCollider))).sharedMesh = cube;
        RockRandomizer shape = (RockRandomizer)obstacle.AddComponent(typeof(RockRandomizer));
        shape.noiseAmplitude = 1.3f;
        // One material for each landscape.
        shape.materiales = new[] { Mat("RockSpring"), Mat("RockSummer"), Mat("RockFall"), Mat("RockWinter") };
        Sound(obstacle, "Rock");
        return rock;
    }

    static GameObject Tire()
    {
        GameObject tire = Piece("Tire", 1, false, out GameObject obstacle);
        Rigidbody body = Body(obstacle, 5);
        body.maxAngularVelocity = 20;
        ((CapsuleCollider)obstacle.AddComponent(typeof(CapsuleCollider))).radius = 0.5f;
        Sound(obstacle, "Tire");
        return tire;
    }

    static GameObject Car()
    {
        GameObject car = Piece("Car", 4, false, out GameObject obstacle);
        obstacle.transform.localScale = new Vector3(2, 1, 1);
        Body(obstacle, 100);
        obstacle.AddComponent(typeof(BoxCollider));
        Sound(obstacle, "Car");
        return car;
    }

    // The bus keeps two collider sets: the old one for the original tracks, the new one for
    // custom tracks and online tracks numbered from numLimitOnline on.
    static GameObject Bus()
    {
        GameObject bus = Piece("Bus", 6, false, out GameObject obstacle);
        obstacle.transform.localScale = new Vector3(4, 1.5f, 1);
        Body(obstacle, 300);
        Sound(obstacle, "Bus");
        ColliderSwitcher switcher = (ColliderSwitcher)obstacle.AddComponent(typeof(ColliderSwitcher));
        switcher.colliderOld = ColliderSet("CollidersOld", obstacle, 1f);
        switcher.colliderNew = ColliderSet("CollidersNew", obstacle, 0.9f);
        switcher.childGenName = "Col";
        switcher.numLimitOnline = 100;
        return bus;
    }

    static GameObject ColliderSet(string name, GameObject parent, float height)
    {
        GameObject set = Part(name, parent, Vector3.zero, 9);
        for (int i = 1; i <= 2; i++)
        {
            GameObject col = Part("Col" + i, set, new Vector3(i == 1 ? -0.25f : 0.25f, 0, 0), 9);
            ((BoxCollider)col.AddComponent(typeof(BoxCollider))).size = new Vector3(0.5f, height, 1);
        }
        return set;
    }

    // The explosion of the detonators: the force reaches 200 units, the blast of the track's
    // scripts; ElementDetonator sets its power on each contact.
    static void Blast(GameObject go)
    {
        go.AddComponent(typeof(Detonator));
        DetonatorForce force = (DetonatorForce)go.AddComponent(typeof(DetonatorForce));
        force.power = 1500;
        force.radius = 200;
    }

    // The renderers a detonator hides when it explodes or falls: the column under its anchor.
    static Renderer[] Columns(GameObject piece)
    {
        Transform column1 = piece.transform.Find("Anchor/Column1");
        return new[] { column1.GetComponent<Renderer>(), column1.Find("Column").GetComponent<Renderer>() };
    }

    // The bar goes off when both wheels stand on it; its "Collider" child holds the parts Part1..
    // PartN that it moves to layer 8 after the blast.
    static GameObject ExplosiveBar()
    {
        GameObject bar = Piece("ExplosiveBar", 3, false, out GameObject obstacle);
        obstacle.layer = 11;
        obstacle.transform.localScale = new Vector3(2, 0.3f, 1);
        Body(obstacle, 10);
        obstacle.AddComponent(typeof(AudioSource));
        BarDetonator detonator = (BarDetonator)obstacle.AddComponent(typeof(BarDetonator));
        detonator.sndExplosion = Clip("Explosion", 1.5f);
        detonator.obstacleSound = Clip("BarHit");
        detonator.otherRenderers = Columns(bar);
        Blast(obstacle);
        GameObject colliders = Part("Collider", obstacle, Vector3.zero, 11);
        for (int i = 1; i <= 2; i++)
            Part("Part" + i, colliders, new Vector3(i == 1 ? -0.25f : 0.25f, 0, 0), 11).AddComponent(typeof(BoxCollider));
        return bar;
    }

    static GameObject Element(string name, int weight, float size, float mass)
    {
        GameObject piece = Piece(name, weight, false, out GameObject obstacle);
        obstacle.layer = 11;
        obstacle.transform.localScale = Vector3.one * size;
        Body(obstacle, mass);
        obstacle.AddComponent(typeof(BoxCollider));
        obstacle.AddComponent(typeof(AudioSource));
        ElementDetonator detonator = (ElementDetonator)obstacle.AddComponent(typeof(ElementDetonator));
        detonator.sndExplosion = Clip("Explosion", 1.5f);
        detonator.otherRenderers = Columns(piece);
        Blast(obstacle);
        return piece;
    }

    static GameObject Mine() { return Element("Mine", 2, 0.5f, 5); }

    static GameObject Explosive() { return Element("Explosive", 3, 1f, 15); }

    // A bridge is two connected pieces: this outer end and its inner end "Ex-Bridge_Out", each
    // with a kinematic hinge body holding its point and anchor. In a game the outer end's name
    // gives the inner end's place; BridgeBuilder then chains planks from PointA to PointB. It is
    // off until then: it only builds when asked.
    static GameObject Bridge()
    {
        GameObject bridge = BridgeEnd("Bridge", out GameObject hingeA);
        TrackElementControl outer = (TrackElementControl)bridge.GetComponent(typeof(TrackElementControl));
        GameObject inner = BridgeEnd("Ex-Bridge_Out", out GameObject hingeB);
        inner.transform.parent = bridge.transform;
        inner.transform.localPosition = new Vector3(2, 0, 0);
        TrackElementControl innerControl = (TrackElementControl)inner.GetComponent(typeof(TrackElementControl));

        BridgeBuilder builder = (BridgeBuilder)bridge.AddComponent(typeof(BridgeBuilder));
        builder.enabled = false;
        builder.pointA = Part("PointA", hingeA, Vector3.zero, 12).transform;
        // The planks are laid along PointA's x: turned so, under the hinge's turn, x runs along the span.
        builder.pointA.localRotation = Quaternion.Euler(0, -90, 0);
        builder.anchorA = Part("AnchorA", hingeA, Vector3.zero, 12).transform;
        builder.pointB = Part("PointB", hingeB, Vector3.zero, 12).transform;
        builder.anchorB = Part("AnchorB", hingeB, Vector3.zero, 12).transform;
        builder.refPlank = Engine.Prefab(Plank());
        outer.builder = builder;
        innerControl.builder = builder;
        // The span snaps to 26.6 + n * 52: from one to nine steps.
        foreach (TrackElementControl end in new[] { outer, innerControl })
        {
            end.circleDistanceMin = 78.6f;
            end.circleDistanceMax = 494.6f;
        }
        // The casters look along their right axis on layer 10 to tell a bridge built up from one
        // built down.
        outer.casters = new[]
        {
            Part("Caster1", bridge, new Vector3(0, 0.5f, 0), 8).transform,
            Part("Caster2", bridge, new Vector3(0, -0.5f, 0), 8).transform,
        };
        return bridge;
    }

    static GameObject BridgeEnd(string name, out GameObject hinge)
    {
        GameObject end = Piece(name, 3, true, out GameObject obstacle, true);
        ((TrackElementControl)end.GetComponent(typeof(TrackElementControl))).isConnecting = true;
        Look(Part("Base", end, Vector3.zero, 8), Mat("BridgeBase"));
        hinge = Part("Hinge", end, new Vector3(0, 1, 0), 12);
        Body(hinge, 50).isKinematic = true;
        return end;
    }

    // One plank of a bridge: it falls into its chain once play starts, and sounds under the wheels.
    static GameObject Plank()
    {
        GameObject plank = new GameObject("Plank") { layer = 12 };
        // About one step of the bridge (52 units) long once put under PointA, whose scale is 50.
        plank.transform.localScale = new Vector3(50, 2.5f, 50);
        Look(plank, Mat("Plank"));
        Body(plank, 2).isKinematic = true;
        plank.AddComponent(typeof(BoxCollider));
        plank.AddComponent(typeof(AudioSource));
        ((TerrainSound)plank.AddComponent(typeof(TerrainSound))).terrainSound = Clip("Wood");
        plank.AddComponent(typeof(PlankControl));
        return plank;
    }

    // The paddle swings up on its hinge a moment after something lands on it.
    static GameObject Flipper()
    {
        GameObject flipper = Piece("Flipper", 3, true, out GameObject obstacle);
        GameObject paddle = Part("Paddle", obstacle, new Vector3(0, 0.6f, 0), 12);
        paddle.transform.localScale = new Vector3(1.5f, 0.1f, 1);
        Look(paddle, Mat("Paddle"));
        Body(paddle, 20);
        paddle.AddComponent(typeof(BoxCollider));
        ((HingeJoint)paddle.AddComponent(typeof(HingeJoint))).anchor = new Vector3(-0.5f, 0, 0);
        ((AudioSource)paddle.AddComponent(typeof(AudioSource))).clip = Clip("Flip");
        Flipper control = (Flipper)paddle.AddComponent(typeof(Flipper));
        control.pushTorque = 400000;
        control.delayTime = 0.5f;
        control.waitTime = 1;
        return flipper;
    }

    // The blade rises to the top, waits, falls to -3.1 and waits three times as long there.
    static GameObject Guillotine()
    {
        GameObject guillotine = Piece("Guillotine", 4, true, out GameObject obstacle);
        GameObject blade = Part("Blade", obstacle, Vector3.zero, 12);
        blade.transform.localScale = new Vector3(1, 0.2f, 1);
        Look(blade, Mat("Blade"));
        Body(blade, 30);
        blade.AddComponent(typeof(BoxCollider));
        ConfigurableJoint joint = (ConfigurableJoint)blade.AddComponent(typeof(ConfigurableJoint));
        joint.linearLimit = new SoftJointLimit { limit = 80 };
        blade.AddComponent(typeof(AudioSource));
        Guillotine control = (Guillotine)blade.AddComponent(typeof(Guillotine));
        control.fallForce = 60000;
        control.upForce = 20000;
        control.waitTime = 1;
        control.risingSound = Clip("BladeUp");
        return guillotine;
    }

    // The platform is held down until something lands on it, then pushed up for waitTime.
    static GameObject Lift()
    {
        GameObject lift = Piece("Lift", 4, true, out GameObject obstacle);
        GameObject platform = Part("Platform", obstacle, Vector3.zero, 12);
        platform.transform.localScale = new Vector3(1.5f, 0.1f, 1);
        Look(platform, Mat("Platform"));
        Body(platform, 40);
        platform.AddComponent(typeof(BoxCollider));
        ConfigurableJoint joint = (ConfigurableJoint)platform.AddComponent(typeof(ConfigurableJoint));
        joint.anchor = new Vector3(0, 1.025001f, 0);
        joint.linearLimit = new SoftJointLimit { limit = 10 };
        platform.AddComponent(typeof(AudioSource));
        Lift control = (Lift)platform.AddComponent(typeof(Lift));
        control.pushForce = 150000;
        control.delayTime = 1;
        control.waitTime = 3;
        control.upListSound = Clip("LiftUp");
        control.downLiftSound = Clip("LiftDown");
        return lift;
    }

    // The coil charges with a hum, then fires its arc at a bike within reach, switching the engine.
    static GameObject TeslaCoil()
    {
        GameObject tesla = Piece("TeslaCoil", 4, true, out GameObject obstacle);
        GameObject top = Part("Top", obstacle, new Vector3(0, 1, 0), 12);
        ((AudioSource)top.AddComponent(typeof(AudioSource))).clip = Clip("Hum");
        ((ParticleEmitter)top.AddComponent(typeof(ParticleEmitter))).emit = false;
        GameObject end = Part("EndLight", top, Vector3.zero, 12);
        TeslaCoil coil = (TeslaCoil)top.AddComponent(typeof(TeslaCoil));
        coil.endLight = (Light)end.AddComponent(typeof(Light));
        coil.zapSound = Clip("Zap");
        coil.chargeTime = 3;
        coil.shotTime = 1.5f;
        coil.maxDistance = 600;
        coil.scale = 20;
        return tesla;
    }

    // The treadmill: a belt that drives what stands on it and scrolls its texture, rollers that
    // spin under torque and sound on hits (their sound source is the obstacle), a gear turned by
    // hand, a wheel with its own hum and a hinge hum recorded for replays.
    static GameObject Treadmill()
    {
        GameObject treadmill = Piece("Treadmill", 5, true, out GameObject obstacle);
        obstacle.AddComponent(typeof(AudioSource));

        GameObject belt = Part("Belt", obstacle, new Vector3(0, 0.1f, 0), 12);
        belt.transform.localScale = new Vector3(2, 0.1f, 1);
        ((MeshFilter)belt.AddComponent(typeof(MeshFilter))).sharedMesh = cube;
        ((MeshRenderer)belt.AddComponent(typeof(MeshRenderer))).materials = new[] { Mat("Frame"), Mat("Belt") };
        belt.AddComponent(typeof(BoxCollider));
        belt.AddComponent(typeof(TreadmillHelper));
        ((TreadmillTexture)belt.AddComponent(typeof(TreadmillTexture))).movSpeed = 0.5f;
        ((AudioSource)Part("Rodillo 2", belt, Vector3.zero, 12).AddComponent(typeof(AudioSource))).clip = Clip("Belt");

        GameObject rollers = Part("Rollers", obstacle, Vector3.zero, 12);
        for (int i = 1; i <= 2; i++)
        {
            GameObject roller = Part("Roller" + i, rollers, new Vector3(i == 1 ? -0.9f : 0.9f, 0, 0), 12);
            Look(roller, Mat("Roller"));
            Body(roller, 10);
            ((SphereCollider)roller.AddComponent(typeof(SphereCollider))).radius = 0.1f;
            roller.AddComponent(typeof(HingeJoint));
            ((ThreadmillControl)roller.AddComponent(typeof(ThreadmillControl))).mySound = Clip("RollerHit");
            if (i == 1)
            {
                GameObject hinge = Part("Hinge", roller, Vector3.zero, 12);
                ((AudioSource)hinge.AddComponent(typeof(AudioSource))).clip = Clip("Hinge");
                hinge.AddComponent(typeof(HingeSound));
            }
        }
        GameObject gear = Part("Gear", rollers, new Vector3(0, -0.3f, 0), 12);
        Look(gear, Mat("Gear"));
        gear.AddComponent(typeof(ThreadmillControl));

        GameObject wheel = Part("Wheel", obstacle, new Vector3(0, -0.4f, 0), 12);
        Look(wheel, Mat("Wheel"));
        Body(wheel, 10);
        wheel.AddComponent(typeof(HingeJoint));
        ((AudioSource)wheel.AddComponent(typeof(AudioSource))).clip = Clip("Wheel");
        wheel.AddComponent(typeof(RollerSound));
        return treadmill;
    }

    // The spikes pop each tyre once.
    static GameObject Spikes()
    {
        GameObject spikes = Piece("Spikes", 2, true, out GameObject obstacle);
        GameObject points = Part("Points", obstacle, new Vector3(0, 0.5f, 0), 12);
        ((BoxCollider)points.AddComponent(typeof(BoxCollider))).isTrigger = true;
        points.AddComponent(typeof(AudioSource));
        ((SpikesControl)points.AddComponent(typeof(SpikesControl))).popSound = Clip("Pop");
        return spikes;
    }

    static GameObject Vent(string name, System.Type gasType, bool isKiller)
    {
        GameObject piece = Piece(name, 2, true, out GameObject obstacle);
        GameObject cloud = Part("Cloud", obstacle, new Vector3(0, 1, 0), 12);
        cloud.transform.localScale = new Vector3(1, 2, 1);
        ((BoxCollider)cloud.AddComponent(typeof(BoxCollider))).isTrigger = true;
        ((AudioSource)cloud.AddComponent(typeof(AudioSource))).clip = Clip("Gas");
        ParticleEmitter[] jets = new ParticleEmitter[2];
        for (int i = 0; i < 2; i++)
            jets[i] = (ParticleEmitter)Part("Jet" + (i + 1), cloud, new Vector3(i == 0 ? -0.2f : 0.2f, -0.5f, 0), 12).AddComponent(typeof(ParticleEmitter));
        Component gas = cloud.AddComponent(gasType);
        if (gas is GasControl control)
        {
            control.gasEmiters = jets;
            control.isKillerGas = isKiller;
        }
        else
        {
            GasEmitterController emitter = (GasEmitterController)gas;
            emitter.gasEmiters = jets;
            emitter.isKillerGas = isKiller;
        }
        return piece;
    }

    // The gas cloud kills: the rider coughs, then dies.
    static GameObject Gas() { return Vent("Gas", typeof(GasControl), true); }

    // The emitter's gas paralyses the rider for its time.
    static GameObject GasEmitter() { return Vent("GasEmitter", typeof(GasEmitterController), false); }

    static GameObject Firework()
    {
        GameObject firework = Piece("Firework", 1, true, out GameObject obstacle);
        Rocket(0).transform.parent = obstacle.transform;
        return firework;
    }

    // The firework itself; a copy of it fires at once when made during a replay.
    static GameObject Rocket(int index)
    {
        GameObject rocket = new GameObject("Rocket") { layer = 12 };
        ((ParticleEmitter)rocket.AddComponent(typeof(ParticleEmitter))).emit = false;
        ((AudioSource)rocket.AddComponent(typeof(AudioSource))).clip = Clip("Firework");
        FireworkControl control = (FireworkControl)rocket.AddComponent(typeof(FireworkControl));
        control.myIndex = index;
        control.timeLimit = 10;
        return rocket;
    }

    // The gate: its own trigger under the selection box, lit when a bike passes.
    static GameObject Checkpoint()
    {
        GameObject checkpoint = Piece("Checkpoint", 1, true, out GameObject obstacle);
        BoxCollider gate = (BoxCollider)checkpoint.AddComponent(typeof(BoxCollider));
        gate.isTrigger = true;
        gate.center = new Vector3(0, 1, 0);
        gate.size = new Vector3(0.5f, 2, 1);
        checkpoint.AddComponent(typeof(AudioSource));
        Checkpoint control = (Checkpoint)checkpoint.AddComponent(typeof(Checkpoint));
        control.offTexture = SceneList.Blank("CheckpointOff", 64, 64);
        control.onTexture = SceneList.Blank("CheckpointOn", 64, 64);
        control.obstacleRenderer = (Renderer)obstacle.GetComponent(typeof(Renderer));
        control.obstacleRenderer.material.mainTexture = control.offTexture;
        control.checkSound = Clip("Check");
        Sound(obstacle, "Checkpoint");
        return checkpoint;
    }

    static GameObject StrobeLight()
    {
        GameObject strobe = Piece("StrobeLight", 1, true, out GameObject obstacle);
        GameObject lamp = Part("Lamp", obstacle, new Vector3(0, 0.5f, 0), 12);
        lamp.AddComponent(typeof(Light));
        lamp.AddComponent(typeof(StrobeLight));
        return strobe;
    }

    static GameObject Part(string name, GameObject parent, Vector3 localPosition, int layer)
    {
        GameObject part = new GameObject(name) { layer = layer };
        part.transform.parent = parent.transform;
        part.transform.localPosition = localPosition;
        return part;
    }

    static void Look(GameObject go, Material material)
    {
        ((MeshFilter)go.AddComponent(typeof(MeshFilter))).sharedMesh = cube;
        ((MeshRenderer)go.AddComponent(typeof(MeshRenderer))).material = material;
    }

    static Material Mat(string name)
    {
        return new Material { name = name, mainTexture = SceneList.Blank(name, 64, 64) };
    }

    static AudioClip Clip(string name, float length = 1f)
    {
        return new AudioClip(length) { name = name };
    }

    // A unit cube with its own four corners a face, as a modelled mesh has them.
    static Mesh Cube()
    {
        Vector3[] corners =
        {
            new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, -0.5f), new Vector3(-0.5f, 0.5f, -0.5f),
            new Vector3(-0.5f, -0.5f, 0.5f), new Vector3(0.5f, -0.5f, 0.5f), new Vector3(0.5f, 0.5f, 0.5f), new Vector3(-0.5f, 0.5f, 0.5f),
        };
        int[][] faces = { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 3, 7, 6, 2 }, new[] { 0, 4, 7, 3 }, new[] { 1, 2, 6, 5 } };
        Vector3[] vertices = new Vector3[24];
        Vector2[] uv = new Vector2[24];
        int[] triangles = new int[36];
        for (int f = 0; f < 6; f++)
        {
            for (int k = 0; k < 4; k++)
            {
                vertices[f * 4 + k] = corners[faces[f][k]];
                uv[f * 4 + k] = new Vector2(k == 1 || k == 2 ? 1 : 0, k >= 2 ? 1 : 0);
            }
            int[] quad = { 0, 1, 2, 0, 2, 3 };
            for (int k = 0; k < 6; k++) triangles[f * 6 + k] = f * 4 + quad[k];
        }
        Mesh mesh = new Mesh { name = "Cube", vertices = vertices, uv = uv, triangles = triangles };
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }
}
