/*
 * Checks each obstacle's behaviour, mostly in this process. Load builds a bundled track just
 * before play. The tests then find objects by path, inject contacts with Engine.Trigger and
 * Engine.Collide, step frames, and read physics values, flags and the clips played. Most tests
 * step ten frames first for play to begin, and until then the pieces are kinematic or held in
 * place. A few tests run the host's command script instead, where its printed output is enough.
 * The engine and its static flags live in this process, so each in-process test starts the game
 * anew.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>
/// The obstacles of the bundled tracks in a run, the rider's outfit and the replay. Without a
/// solver, forces show as velocities and things move only when the test moves them.
/// </summary>
public class ObstacleTests
{
    const string Moto = "Moto(Clone)", Front = Moto + "/TRIAL/Manubrio/FrontWheel", Rear = Moto + "/TRIAL/RearWheel";
    const string Head = Moto + "/Rider/CADERA/TORSO/CUELLO/CABEZA";

    // Loads bundled track n (from 0) in this process; it returns once the track is built, before play.
    static GameRun Load(int track)
    {
        // Steps three frames after the slide and seven after the click; the caller owns the
        // returned GameRun and disposes it.
        GameRun game = new GameRun();
        game.StartInProcess();
        Engine.Slide(15, track);
        game.Frames(3);
        Engine.Click("Game");
        game.Frames(7);
        // The track is built but play has not started, so tests see the state before play.
        Assert.False(GUISettingss.isPlayStarted);
        return game;
    }

    static GameObject Find(string path) { return GameObject.Find(path); }

    static T Get<T>(string path) where T : Component { return (T)Find(path).GetComponent(typeof(T)); }

    /// <summary>
    /// Returns every scene object with that name, unlike Find, which returns one.
    /// </summary>
    static GameObject[] All(string name) { return Engine.SceneObjects().Where(o => o.name == name).ToArray(); }

    // The clips the sound source beside that component played with PlayOneShot.
    static string Shots(Component on)
    {
        // AudioSource keeps PlayOneShot clips in a non-public list. They are read by reflection
        // and joined with commas in order, giving "" when none played.
        FieldInfo shots = typeof(AudioSource).GetField("oneShots", BindingFlags.NonPublic | BindingFlags.Instance);
        return string.Join(",", ((List<AudioClip>)shots.GetValue(on.audio)).Select(c => c.name));
    }

    // The velocity a body gains along y in one frame: the sign of the force on it.
    static float Push(GameRun game, Rigidbody body)
    {
        // The change in y velocity over one frame: negative when pushed down, zero when held.
        float before = body.velocity.y;
        game.Frames(1);
        return body.velocity.y - before;
    }

    // Puts the bike so that the given part of it is at that point.
    static void PutBike(string part, Vector3 at)
    {
        // The whole bike is shifted by the offset, so its parts keep their places relative to each
        // other.
        Find(Moto).transform.position += at - Find(part).transform.position;
    }

    [Fact]
    public void PlainPiecesRestBeforePlayFallInPlayIfDynamicAndTheBusUsesItsOldColliders()
    {
        using (GameRun game = Load(1))
        {
            Rigidbody tire = Get<Rigidbody>("Tire-1/Obstacle"), car = Get<Rigidbody>("Car-2/Obstacle"), bus = Get<Rigidbody>("Bus-3/Obstacle");
            Vector3 place = tire.transform.position;
            // Moved before play, the tire is put back on the next frame.
            tire.transform.position = Vector3.zero;
            game.Frames(1);
            Assert.Equal(place, tire.transform.position);
            Assert.True(tire.isKinematic && car.isKinematic && bus.isKinematic);
            game.Frames(10);
            // In play the tire and car become dynamic, while the bus stays kinematic with only its
            // CollidersOld active.
            Assert.True(!tire.isKinematic && tire.useGravity && !car.isKinematic && bus.isKinematic);
            Assert.True(bus.transform.Find("CollidersOld/Col2").gameObject.active);
            Assert.False(bus.transform.Find("CollidersNew").gameObject.active);
        }
    }

    [Fact]
    public void RocksTakeARandomClosedShapeAndTheLandscapesMaterial()
    {
        using (GameRun game = Load(0))
        {
            Vector3[][] rocks = All("Rock-0").Select(r => r.transform.Find("Obstacle").GetComponent<MeshFilter>().sharedMesh.vertices).ToArray();
            // Each rock gets its own random shape.
            Assert.NotEqual(rocks[0], rocks[1]);
            // Each corner of the unit cube moves out by 0.75 to 1.3, the same for the faces sharing it.
            foreach (Vector3[] rock in rocks)
            {
                // There are eight distinct vertices, because shared corners keep one position
                // however often the mesh repeats them.
                Assert.Equal(8, rock.Distinct().Count());
                foreach (Vector3 v in rock)
                {
                    // A unit cube corner sits 0.5 out, so 2·|x| is the factor, 0.75 to 1.3 with a
                    // little slack; |x| = |y| means each corner moves out equally along x and y.
                    Assert.InRange(Mathf.Abs(v.x) * 2, 0.74f, 1.31f);
                    Assert.Equal(Mathf.Abs(v.x), Mathf.Abs(v.y), 4);
                }
            }
            Assert.Equal("RockSpring", Get<Renderer>("Rock-0/Obstacle").material.name);
            // The collider uses the very same mesh object as the renderer.
            Assert.Same(Get<MeshFilter>("Rock-0/Obstacle").sharedMesh, Get<MeshCollider>("Rock-0/Obstacle").sharedMesh);
        }
    }

    [Fact]
    public void ExplosiveBarGoesOffOnlyUnderBothWheelsCrashesTheRiderAndIsReArmedForTheNextAttempt()
    {
        using (GameRun game = new GameRun())
        {
            string bar = "ExplosiveBar-4/Obstacle";
            // Track 03, bike at x 1160. Positions print in this order: the bar, the bar after the
            // front wheel alone, the bar after the rear wheel, the hips, the bike at 2.5 and at
            // 3.5 seconds, then the bar again.
            string output = game.Run(GameRun.ToSettings, "slide #15 2", "frames 2", "click Game", "wait 1", "move " + Moto + " 1160 20 0",
                "show " + bar, "collide " + bar + " " + Front + " 5", "show " + bar, "collide " + bar + " " + Rear + " 5", "show " + bar,
                "show " + Moto + "/Rider/CADERA", "wait 2.5", "show " + Moto, "wait 1", "show " + Moto, "show " + bar);
            string[] shown = Regex.Matches(output, @"position \((\S+ \S+ \S+)\)").Select(m => m.Groups[1].Value).ToArray();
            // The front wheel alone leaves the bar in place; with both wheels the bar moves to z
            // -100.
            Assert.Equal(shown[0], shown[1]);
            Assert.Equal("1160.9, 36.6, -100.0", shown[2]);
            // The blast under the bike pushes the rider's hips up.
            Assert.True(float.Parse(Regex.Match(output, @"CADERA position (?:.*\n)*?  velocity \(\S+ (\S+),").Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture) > 0);
            Assert.Equal("1160.0, 20.0, 0.0", shown[4]);
            // The bike is back at the start 3.5 seconds after the blast, and the bar is back where
            // it began.
            Assert.Equal("-2100.0, -58.0, 0.0", shown[5]);
            Assert.Equal(shown[0], shown[6]);
        }
    }

    [Fact]
    public void MinesAndExplosivesGoOffOnceInPlayPushAwayAndCrashOnlyARiderInReach()
    {
        using (GameRun game = Load(2))
        {
            GameObject mine = Find("Mine-5/Obstacle"), explosive = Find("Explosive-6/Obstacle");
            Engine.Trigger(mine, Find(Front));
            // Before play the mine ignores the wheel, and no clip has played after eleven frames.
            game.Frames(11);
            Assert.Equal("", Shots(mine.transform));
            Assert.True(mine.transform.GetComponent<Collider>().isTrigger && !explosive.transform.GetComponent<Collider>().isTrigger);
            // The explosive is hit by a rock far from the bike.
            Engine.Collide(explosive, Find("Rock-0/Obstacle"), 5);
            game.Frames(1);
            // The explosive plays its clip and hides, but the rider is out of reach and does not
            // crash.
            Assert.Equal("Explosion", Shots(explosive.transform));
            Assert.False(explosive.renderer.enabled);
            RiderAnimControl rider = Get<RiderAnimControl>(Moto + "/Rider");
            Assert.False(rider.isCrashed);
            // The front wheel is put 40 units left of and 10 above the mine, then both wheels
            // trigger it. The result is one Explosion, a push to the left and a crash.
            PutBike(Front, mine.transform.position + new Vector3(-40, 10, 0));
            Engine.Trigger(mine, Find(Front));
            Engine.Trigger(mine, Find(Rear));
            game.Frames(1);
            Assert.Equal("Explosion", Shots(mine.transform));
            Assert.True(Get<Rigidbody>(Moto).velocity.x < 0);
            Assert.True(rider.isCrashed);
            // The bike comes back three seconds later, and the mine is shown again meanwhile.
            game.Frames(100);
            Assert.True(mine.renderer.enabled);
        }
    }

    [Fact]
    public void BridgeBuildsItsPlanksAcrossTheSpanAndPutsThemBackWhileNotPlaying()
    {
        using (GameRun game = new GameRun())
        {
            string pointA = "show Bridge-7*-113.4*16.73*0*0/Hinge/PointA";
            // Track 05. PointA's children are printed right after loading and again 2.5 seconds
            // later, then a plank is moved to 0, then the planks are shown after r.
            string output = game.Run(GameRun.ToSettings, "slide #15 4", "frames 2", "click Game", "frames 5", pointA,
                "wait 2.5", pointA, "show Plank(Clone)", "move Plank(Clone) 0 0 0", "show Plank(Clone)", "key r", "frames 1", "show Plank(Clone)");
            string[] children = Regex.Matches(output, @"PointA.*\n  children: (.*)").Select(m => m.Groups[1].Value).ToArray();
            Assert.Equal("", children[0]);
            // 288 units from end to end: five steps of 51.5, six planks.
            Assert.Equal(string.Join(", ", Enumerable.Repeat("Plank(Clone)", 6)), children[1]);
            string[] planks = Regex.Matches(output, @"Plank\(Clone\) position (\S+ \S+ \S+)").Select(m => m.Groups[1].Value).ToArray();
            Assert.NotEqual(planks[0], planks[1]);
            // r puts the moved plank back where it was.
            Assert.Equal(planks[0], planks[2]);
        }
        // The host shows only the first plank: all of them run in a chain from PointA at x -400
        // towards PointB at x -113.4, in the track's plane.
        using (GameRun game = Load(4))
        {
            game.Frames(75);
            Vector3[] planks = All("Plank(Clone)").Select(p => p.transform.position).ToArray();
            Assert.Equal(-400, planks[0].x, 1);
            // Each plank lies more than 20 units right of the one before, short of -113.4 and
            // within 1 of z 0.
            for (int i = 1; i < planks.Length; i++)
                Assert.True(planks[i].x - planks[i - 1].x > 20 && planks[i].x < -113.4f && Mathf.Abs(planks[i].z) < 1, planks[i].ToString());
            // Built again, it takes its old planks away.
            Get<BridgeBuilder>("Bridge-7*-113.4*16.73*0*0").ForceBuild();
            game.Frames(1);
            // The count stays the same after a second build.
            Assert.Equal(planks.Length, All("Plank(Clone)").Length);
        }
    }

    [Fact]
    public void FlipperIsHeldBeforePlayAndSwingsUpAMomentAfterAHit()
    {
        using (GameRun game = Load(3))
        {
            Rigidbody paddle = Get<Rigidbody>("Flipper-8/Obstacle/Paddle");
            Assert.True(paddle.isKinematic);
            // The paddle is held kinematic until play, then set free.
            game.Frames(10);
            Assert.False(paddle.isKinematic);
            PutBike(Front, paddle.transform.position);
            Engine.Collide(paddle.gameObject, Find(Front), 5);
            // No swing for twelve frames after the hit. Within six more frames it turns with
            // negative z, and the Flip clip has played 30 frames after that.
            game.Frames(12);
            Assert.Equal(Vector3.zero, paddle.angularVelocity);
            game.Frames(6);
            Assert.True(paddle.angularVelocity.z < 0);
            game.Frames(30);
            Assert.Equal("Flip", Shots(paddle));
        }
    }

    [Fact]
    public void GuillotineIsPutBackBeforePlayThenFallsStopsOnAHitWaitsAndRises()
    {
        using (GameRun game = Load(5))
        {
            Rigidbody blade = Get<Rigidbody>("Guillotine-9/Obstacle/Blade");
            // Moved down before play, the blade is put back on the next frame.
            blade.transform.localPosition = new Vector3(0, -2, 0);
            game.Frames(1);
            Assert.Equal(Vector3.zero, blade.transform.localPosition);
            Assert.True(blade.isKinematic);
            // In play it waits a second at the top, then falls.
            game.Frames(45);
            Assert.True(Push(game, blade) < 0);
            // Set low again and hit by the wheel, the blade stops at once and plays its clip. 85
            // frames on it still holds, and 5 frames later it rises with BladeUp.
            blade.transform.localPosition = new Vector3(0, -2, 0);
            Engine.Collide(blade.gameObject, Find(Front), 5);
            Assert.Equal(0, Push(game, blade));
            Assert.Equal("ObstacleSummer", Shots(blade));
            game.Frames(85);
            Assert.Equal(0, Push(game, blade));
            game.Frames(5);
            Assert.True(Push(game, blade) > 0);
            Assert.Equal("ObstacleSummer,BladeUp", Shots(blade));
        }
    }

    [Fact]
    public void LiftIsHeldDownUntilSomethingLandsThenRisesAfterItsDelayAndComesDown()
    {
        using (GameRun game = Load(3))
        {
            Rigidbody platform = Get<Rigidbody>("Lift-10/Obstacle/Platform");
            Assert.True(platform.isKinematic);
            game.Frames(10);
            Assert.True(Push(game, platform) < 0);
            PutBike(Rear, platform.transform.position + new Vector3(0, 20, 0));
            // Once the wheel lands, the platform holds still for 20 frames, then rises with
            // LiftUp, and 90 frames later comes down with LiftDown.
            Engine.Collide(platform.gameObject, Find(Rear), 5);
            game.Frames(20);
            Assert.Equal(0, Push(game, platform));
            game.Frames(20);
            Assert.True(Push(game, platform) > 0);
            Assert.Equal("LiftUp", Shots(platform));
            game.Frames(90);
            Assert.True(Push(game, platform) < 0);
            Assert.Equal("LiftUp,LiftDown", Shots(platform));
        }
    }

    [Fact]
    public void TeslaCoilChargesThenZapsABikeInReachAndSwitchesItsEngine()
    {
        using (GameRun game = Load(6))
        {
            // The coils are sorted by x, so tops[0] is the leftmost and tops[1] the next.
            Transform[] tops = All("TeslaCoil-11").OrderBy(c => c.transform.position.x).Select(c => c.transform.Find("Obstacle/Top")).ToArray();
            TeslaCoil coil = (TeslaCoil)tops[0].GetComponent(typeof(TeslaCoil));
            ParticleEmitter arc = (ParticleEmitter)tops[0].GetComponent(typeof(ParticleEmitter));
            // Before play the end light is on and the sound plays, but the arc has no energy.
            Assert.True(coil.endLight.enabled && coil.audio.isPlaying);
            Assert.All(arc.particles, p => Assert.Equal(0, p.energy));
            game.Frames(10);
            Transform com = Find(Moto + "/COM").transform;
            // With the centre of mass 300 right of the first coil, the engine is still on 75
            // frames later. After 20 more frames the zap has switched it off.
            PutBike(Moto + "/COM", tops[0].position + new Vector3(300, 0, 0));
            game.Frames(75);
            Assert.True(Moto2.engineOn);
            // Charged three seconds into play, it fires for one and a half.
            game.Frames(20);
            Assert.False(Moto2.engineOn);
            Assert.Equal("Zap", Shots(coil));
            Assert.All(arc.particles, p => Assert.Equal(1, p.energy));
            // The end light is moved to within 40 of the bike's centre of mass.
            Assert.InRange(Vector3.Distance(coil.endLight.transform.position, com.position), 0, 40);
            game.Frames(46);
            // 46 frames later the light, sound and arc are all off again.
            Assert.False(coil.endLight.enabled || coil.audio.isPlaying);
            Assert.All(arc.particles, p => Assert.Equal(0, p.energy));
            // The other coil, charged too, waits for the bike to come within its reach.
            Assert.False(Moto2.engineOn);
            PutBike(Moto + "/COM", tops[1].position + new Vector3(-300, 0, 0));
            game.Frames(1);
            // One frame after the bike is put 300 left of the second coil, engineOn reads true
            // again.
            Assert.True(Moto2.engineOn);
        }
    }

    [Fact]
    public void TreadmillRunsOnlyInPlayAndDrivesWhatStandsOnIt()
    {
        using (GameRun game = Load(3))
        {
            string t = "Treadmill-12/Obstacle/";
            Rigidbody roller = Get<Rigidbody>(t + "Rollers/Roller1"), wheel = Get<Rigidbody>(Rear);
            Transform gear = Find(t + "Rollers/Gear").transform, belt = Find(t + "Belt").transform;
            AudioSource sound = Get<AudioSource>(t + "Belt/Rodillo 2");
            Quaternion rest = gear.rotation;
            // Before play the gear does not turn, and the roller is kinematic and silent.
            game.Frames(1);
            Assert.Equal(rest, gear.rotation);
            Assert.True(roller.isKinematic && !sound.isPlaying);
            game.Frames(10);
            // In play the roller spins at 6.1 about z, and the hinge sound's pitch matches that
            // speed.
            Assert.Equal(6.1f, roller.angularVelocity.z, 3);
            Assert.NotEqual(rest, gear.rotation);
            Assert.True(sound.isPlaying);
            Assert.Equal(6.1f, Get<AudioSource>(t + "Rollers/Roller1/Hinge").pitch, 3);
            // A light touch of the belt drives the wheel against belt.right.
            Engine.Collide(belt.gameObject, wheel.gameObject, 1);
            Assert.True(Vector3.Dot(wheel.velocity, belt.right) < 0);
            // A roller hit of 35 sets the wheel's angular drag to 1 and plays RollerHit; three
            // frames later the drag is 0 again.
            Engine.Collide(roller.gameObject, wheel.gameObject, 35);
            Assert.Equal(1, wheel.angularDrag);
            Assert.Equal("RollerHit", Shots(Find("Treadmill-12/Obstacle").transform));
            game.Frames(3);
            Assert.Equal(0, wheel.angularDrag);
            // The gear, turned without a body, takes a hit too.
            Engine.Out = new System.IO.StringWriter();
            Engine.Collide(gear.gameObject, wheel.gameObject, 35);
            // Nothing printed means the hit on the gear raised no error.
            Assert.Equal("", Engine.Out.ToString());
        }
    }

    [Fact]
    public void SpikesPopEachTyreOnce()
    {
        using (GameRun game = Load(5))
        {
            game.Frames(10);
            // Whole tyres: a little over the popped radii in the wheels' own units, 15 in the world.
            float whole = Get<SphereCollider>(Front).radius;
            // Whole radii are between 0.82 and 0.9 and the same on both wheels, which is 15 world
            // units at the wheel's scale.
            Assert.True(whole > 0.82f && whole < 0.9f && Get<CapsuleCollider>(Rear).radius == whole);
            Assert.Equal(15, whole * Find(Front).transform.localScale.x, 3);
            GameObject points = Find("Spikes-13/Obstacle/Points");
            Engine.Trigger(points, Find(Front));
            // The second trigger by the front wheel does nothing more: one Pop, radius 0.8, drag
            // 500.
            Engine.Trigger(points, Find(Front));
            Assert.Equal(0.8f, Get<SphereCollider>(Front).radius);
            Assert.Equal(500, Get<Rigidbody>(Front).angularDrag);
            Assert.Equal("Pop", Shots(points.transform));
            Engine.Trigger(points, Find(Rear));
            // The rear tyre pops to 0.82 with drag 10.
            Assert.Equal(0.82f, Get<CapsuleCollider>(Rear).radius);
            Assert.Equal(10, Get<Rigidbody>(Rear).angularDrag);
            Assert.Equal("Pop,Pop", Shots(points.transform));
        }
    }

    [Fact]
    public void GasFlowsInPlayTheEmittersGasParalysesTheRiderForItsTimeAndTheCloudKillsHim()
    {
        using (GameRun game = Load(7))
        {
            GasControl killer = Get<GasControl>("Gas-14/Obstacle/Cloud");
            GasEmitterController stunner = Get<GasEmitterController>("GasEmitter-15/Obstacle/Cloud");
            // Emitters and sounds are off before play and on within ten frames.
            Assert.False(killer.gasEmiters[0].emit || killer.audio.isPlaying || stunner.gasEmiters[1].emit || stunner.audio.isPlaying);
            game.Frames(10);
            Assert.True(killer.gasEmiters[1].emit && killer.audio.isPlaying && stunner.gasEmiters[0].emit && stunner.audio.isPlaying);
            Transform head = Find(Head).transform;
            // The emitter's gas causes a cough, then paralysis by 62 frames with a twist limit of
            // 30. The rider is still paralysed at 662 frames and free by 692, after a second
            // cough.
            Engine.Trigger(stunner.gameObject, head.gameObject);
            Assert.Equal("Cough", Shots(head));
            game.Frames(62);
            Assert.True(PilotHead.isParalized);
            Assert.Equal(30, Get<CharacterJoint>(Head).lowTwistLimit.limit);
            game.Frames(600);
            Assert.True(PilotHead.isParalized);
            game.Frames(30);
            Assert.False(PilotHead.isParalized);
            Assert.Equal("Cough,Cough", Shots(head));
            // The cloud crashes the rider between 58 and 62 frames after the trigger.
            Engine.Trigger(killer.gameObject, head.gameObject);
            game.Frames(58);
            Assert.False(GUISettingss.isPilotCrashed);
            game.Frames(4);
            Assert.True(GUISettingss.isPilotCrashed);
            Assert.Equal("Cough,Cough,Cough", Shots(head));
        }
    }

    [Fact]
    public void TheEmittersGasLetsARiderGoWhoseFormerHeadWasGone()
    {
        using (GameRun game = Load(7))
        {
            game.Frames(10);
            Engine.Trigger(Find("GasEmitter-15/Obstacle/Cloud"), Find(Head));
            game.Frames(30);
            // r brings a new bike while the old head still coughs.
            Engine.Key("r");
            // r comes 30 frames after the trigger, then 700 more frames pass: 730 in all, past the
            // 692 frames after which paralysis ends in the test above.
            game.Frames(700);
            Assert.False(PilotHead.isParalized);
        }
    }

    [Fact]
    public void FireworkFiresOnceItsTimeIsUp()
    {
        using (GameRun game = Load(6))
        {
            ParticleEmitter rocket = Get<ParticleEmitter>("Firework-16/Obstacle/Rocket");
            // Not fired after 260 frames, fired by 300.
            game.Frames(260);
            Assert.False(rocket.emit || rocket.audio.isPlaying);
            game.Frames(40);
            Assert.True(rocket.emit && rocket.audio.isPlaying);
        }
    }

    [Fact]
    public void CheckpointLightsWhenPassedAndTheBikeComesBackThereAfterACrashUntilARestart()
    {
        using (GameRun game = Load(0))
        {
            Checkpoint gate = Get<Checkpoint>("Checkpoint-17");
            // The material is read once, so each check below sees the same instance.
            Material look = gate.obstacleRenderer.material;
            Vector3 start = Find(Moto).transform.position;
            game.Frames(10);
            Assert.Same(gate.offTexture, look.mainTexture);
            Engine.Trigger(gate.gameObject, Find(Moto));
            Assert.Same(gate.onTexture, look.mainTexture);
            Assert.Equal("Check", Shots(gate));
            // Marking the rider crashed brings the bike back to the lit checkpoint within 100
            // frames; r then clears it and sends the bike to the start.
            Get<RiderAnimControl>(Moto + "/Rider").isCrashed = true;
            game.Frames(100);
            Assert.Equal(gate.transform.position, Find(Moto).transform.position);
            Assert.Same(gate.onTexture, look.mainTexture);
            Engine.Key("r");
            game.Frames(2);
            Assert.Same(gate.offTexture, look.mainTexture);
            Assert.Equal(start, Find(Moto).transform.position);
        }
    }

    [Fact]
    public void StrobeLightFlickersBetweenAFifthAndFullBrightness()
    {
        using (GameRun game = Load(6))
        {
            Light lamp = Get<Light>("StrobeLight-18/Obstacle/Lamp");
            HashSet<float> seen = new HashSet<float>();
            for (int i = 0; i < 10; i++)
            {
                game.Frames(1);
                // Each frame the intensity lies between 0.2 and 1 and the lamp's x scale follows
                // it; more than five distinct values in ten frames show that it changes.
                Assert.InRange(lamp.intensity, 0.2f, 1f);
                Assert.Equal(lamp.intensity, lamp.transform.localScale.x);
                seen.Add(lamp.intensity);
            }
            Assert.True(seen.Count > 5);
        }
    }

    [Fact]
    public void TheRiderWearsTheOutfitChosenInSettings()
    {
        using (GameRun game = new GameRun())
        {
            game.StartInProcess();
            // Two Outfit clicks from 0 give style 2, worn by every rider renderer, with Trim2 on
            // the torso.
            Engine.Click("Outfit");
            game.Frames(1);
            Engine.Click("Outfit");
            game.Frames(1);
            Engine.Click("Game");
            game.Frames(8);
            Renderer[] looks = Find(Moto + "/Rider").GetComponentsInChildren(typeof(Renderer)).Cast<Renderer>().ToArray();
            Assert.All(looks, r => Assert.EndsWith("Style2", r.materials[0].name));
            Assert.EndsWith("Trim2", Get<Renderer>(Moto + "/Rider/CADERA/TORSO").materials[1].name);
        }
    }

    [Fact]
    public void StopPlayReplaysTheLastRunItsPosesCheckpointsAndTreadmillSounds()
    {
        using (GameRun game = Load(3))
        {
            game.Frames(10);
            Transform bike = Find(Moto).transform, cam = Camera.main.transform;
            Checkpoint gate = Get<Checkpoint>("Checkpoint-17");
            Transform treadmill = Find("Treadmill-12/Obstacle").transform;
            List<string> run = new List<string>(), replay = new List<string>();
            for (int i = 0; i < 60; i++)
            {
                // Before each frame the bike moves by (20, 1, 0); the gate is triggered before
                // frame 20 and the roller is hit before frame 40.
                bike.position += new Vector3(20, 1, 0);
                if (i == 20) Engine.Trigger(gate.gameObject, bike.gameObject);
                if (i == 40) Engine.Collide(treadmill.Find("Rollers/Roller1").gameObject, Find(Rear), 35);
                game.Frames(1);
                run.Add(bike.position + " " + cam.position);
            }
            GameGUI gui = Get<GameGUI>("Manager");
            // StopPlay runs as a coroutine; after 25 frames, 120 frames are recorded.
            gui.StartCoroutine(gui.StopPlay());
            game.Frames(25);
            string lights = "";
            int sounded = -1;
            for (int i = 0; i < 120; i++)
            {
                game.Frames(1);
                replay.Add(bike.position + " " + cam.position);
                lights += gate.obstacleRenderer.material.mainTexture == gate.onTexture ? "1" : "0";
                // The first frame at which RollerHit has played twice: once live and once in the
                // replay.
                if (sounded < 0 && Shots(treadmill) == "RollerHit,RollerHit") sounded = i;
            }
            // The replay is located where the first recorded pose appears, and from there it must
            // repeat all 60 poses.
            int from = replay.IndexOf(run[0]);
            Assert.Equal(run, replay.GetRange(from, 60));
            // The contacts came between two frames, at the time of the one before.
            Assert.Equal(new string('0', 19) + new string('1', 40), lights.Substring(from, 59));
            // The roller hit before run frame 40 sounds at replay frame from + 39, one frame
            // early, just as the gate lit from from + 19 rather than from + 20.
            Assert.Equal(from + 39, sounded);
        }
    }
}
