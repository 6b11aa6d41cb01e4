/*
 * Checks particle emitters, skid marks, wheel surface data, brake lights and the steering wheel
 * with only the player's car on track. StartRace builds the scene and hangs emitters off the
 * skidmarks object's surface materials. It also adds a steering wheel and brake lights to the
 * loaded car prefab before play, so the spawned car carries them. Its optional setup callback runs
 * last, so it can replace those defaults. The tests force the car's velocity with Slide, then read
 * the skid mark mesh, emit counts and sizes, wheel materials, renderer and flare states. Each test
 * calls Host.Reset before starting a race.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 16: car visuals and skid marks, in the example's race with the player's car alone.
public class SkidmarksTests
{
    // The example's race with the player's car alone, on the keyboard; the surfaces get emitters (legacy smoke on
    // the track, with a tyre emitter that legacy smoke leaves unused, shuriken grass on the grass) and the car prefab a
    // steering wheel and two brake lights, with one and two lens flares. setup may change the scene; plays to the start.
    static IRDSCarControllInput StartRace(System.Action setup = null)
    {
        Input.Clear();
        RaceScene.Build(new RaceScene.Options { aiCars = 0, aiDemo = false });
        // Keyboard control makes the arrow and space keys used by the tests drive the car.
        RaceScene.LevelLoad.controlAsigments.controlType = IRDSPlayerControls.ControlType.Keyboard;
        Transform skidmarks = RaceScene.Skidmarks.transform;
        // Each emitter is parented under the skidmarks object.
        ParticleEmitter smoke = new GameObject("TyreSmoke").AddComponent<ParticleEmitter>();
        smoke.transform.parent = skidmarks;
        ParticleSystem tyreSmoke = new GameObject("TyreSmokeOnTyre").AddComponent<ParticleSystem>();
        tyreSmoke.transform.parent = skidmarks;
        // The track material gets one entry: a legacy emitter plus a shuriken tyre emitter.
        RaceScene.Skidmarks.trackPhysicMaterial.newParticlesEmitters = new List<IRDSSkidmarks.IRDSParticlesEmitter> { new IRDSSkidmarks.IRDSParticlesEmitter { useLegacy = true, emitter = smoke, shurikenTire = tyreSmoke } };
        ParticleSystem grass = new GameObject("GrassParticles").AddComponent<ParticleSystem>();
        grass.transform.parent = skidmarks;
        RaceScene.Skidmarks.grassPhysicMaterial.newParticlesEmitters = new List<IRDSSkidmarks.IRDSParticlesEmitter> { new IRDSSkidmarks.IRDSParticlesEmitter { shuriken = grass } };

        // The edits go onto the loaded prefab before Play, so the car spawned from it has them.
        GameObject prefab = (GameObject)Resources.Load("Cars/Coupe");
        IRDSCarVisuals visuals = prefab.GetComponent<IRDSCarVisuals>();
        GameObject steeringWheel = new GameObject("SteeringWheel");
        steeringWheel.transform.parent = prefab.transform;
        visuals.SteeringWheel = steeringWheel;
        GameObject brakeLight = new GameObject("BrakeLight");
        brakeLight.transform.parent = prefab.transform;
        brakeLight.AddComponent<MeshRenderer>();
        // One flare on the first light and two on the second make the three flares the brake light
        // test counts. Only the first light has a renderer.
        new GameObject("Flare").AddComponent<LensFlare>().transform.parent = brakeLight.transform;
        GameObject brakeLight2 = new GameObject("BrakeLight2");
        brakeLight2.transform.parent = prefab.transform;
        for (int i = 0; i < 2; i++)
            new GameObject("Flare" + i).AddComponent<LensFlare>().transform.parent = brakeLight2.transform;
        visuals.BrakeLightTransforms = new[] { brakeLight.transform, brakeLight2.transform };
        visuals.onOffBrakeLightsRenderers = true;
        // Runs after the defaults, so it can overwrite the emitter lists and the surface table.
        if (setup != null)
            setup();

        Random.InitState(1);
        Host.Play();
        // Capped at 500 frames; the assertion then reports a race that never became ready.
        for (int i = 0; i < 500 && !IRDSStatistics.GetCanRace(); i++)
            Host.Frame();
        Assert.True(IRDSStatistics.GetCanRace());
        // The player's car is the only entry in the opponents list.
        return RaceScene.Manager.OpponentsVar[0].GetComponent<IRDSCarControllInput>();
    }

    /// <summary>
    /// Maps 0–360 degrees to a signed angle: 350 becomes -10, and 10 stays 10.
    /// </summary>
    static float Signed(float angle) { return angle > 180 ? angle - 360 : angle; }

    /// <summary>
    /// Returns the first emitter of each list, whichever of StartRace or setup put it there.
    /// </summary>
    static ParticleEmitter Smoke() { return RaceScene.Skidmarks.trackPhysicMaterial.newParticlesEmitters[0].emitter; }
    static ParticleSystem Grass() { return RaceScene.Skidmarks.grassPhysicMaterial.newParticlesEmitters[0].shuriken; }

    // Holds the car's velocity for some frames, as a slide would.
    static void Slide(IRDSCarControllInput car, Vector3 velocity, int frames)
    {
        Rigidbody body = car.GetComponent<Rigidbody>();
        for (int i = 0; i < frames; i++)
        {
            // Only the horizontal velocity is forced. The vertical part comes from physics, so the
            // car can still settle on the road.
            body.velocity = velocity + Vector3.up * body.velocity.y;
            Host.Frame();
        }
    }

    [Fact]
    public void SlidingSidewaysOnTheTrackLeavesJoinedSkidMarksAlongThePathAndSmoke()
    {
        Host.Reset();
        IRDSCarControllInput car = StartRace();
        Mesh marks = RaceScene.Skidmarks.GetComponent<MeshFilter>().mesh;
        // No marks exist before the slide.
        Assert.Equal(0, marks.vertexCount);
        Vector3 start = car.transform.position, side = car.transform.right, forward = car.transform.forward;

        // 20 m/s sideways for 15 frames.
        Slide(car, side * 20, 15);

        float slid = Vector3.Dot(car.transform.position - start, side);
        Assert.True(slid > 4, "slid " + slid);
        Vector3[] vertices = marks.vertices;
        Assert.True(vertices.Length >= 4 * 4 * 3, "vertices " + vertices.Length);//each wheel's mark has joined sections
        // Each section is a quad of 4 vertices and 6 triangle indices: 48 vertices give 72
        // indices.
        Assert.Equal(vertices.Length / 4 * 6, marks.triangles.Length);
        for (int q = 0; q < vertices.Length; q += 4)
        {
            Assert.InRange(Vector3.Distance(vertices[q], vertices[q + 2]), 0.1f, 1.2f);//joined to the same wheel's last section
            Assert.True(Vector3.Distance(vertices[q + 2], vertices[q + 3]) > 0.05f);//as wide as the tyre's mark
        }
        float farthest = 0;
        foreach (Vector3 local in vertices)
        {
            // Converts mesh-local vertices to world space, relative to where the car started.
            Vector3 v = RaceScene.Skidmarks.transform.TransformPoint(local) - start;
            Assert.InRange(Vector3.Dot(v, side), -1f, slid + 1);//across the track, where the car slid
            Assert.InRange(Vector3.Dot(v, forward), -2f, 2f);//under its wheels
            // Adding start.y back gives world height, which must be within a few centimetres of
            // the road.
            Assert.InRange(v.y + start.y, -0.1f, 0.2f);//on the road
            farthest = Mathf.Max(farthest, Vector3.Dot(v, side));
        }
        // The marks must cover more than half the sliding distance, not only its start.
        Assert.True(farthest > slid / 2, "marks reach " + farthest);
        Assert.True(Smoke().emitCount > 0);
        // The smoke emitter must have been moved to the car.
        Assert.True(Vector3.Distance(Smoke().transform.position, car.transform.position) < 3);
    }

    [Fact]
    public void OnGrassTheCarThrowsGrassAndItsWheelsTakeTheGrassFriction()
    {
        Host.Reset();
        IRDSCarControllInput car = StartRace();
        Transform waypoint = RaceScene.WaypointManager.racingLine.transform.GetChild(0);
        // 10 m beyond the track's half width, on the grass, lowered 5 cm so the wheels are in
        // contact.
        car.transform.position = waypoint.position + waypoint.right * (RaceScene.HalfWidth + 10) - Vector3.up * 0.05f;
        car.transform.rotation = waypoint.rotation;

        // 10 m/s forward for 50 frames.
        Slide(car, waypoint.forward * 10, 50);

        foreach (IRDSWheel wheel in car.GetIRDSWheels())
        {
            // On grass each wheel reports material index -2 and the grass material's dynamic
            // friction.
            Assert.Equal(-2, wheel.materialIndex);
            Assert.Equal(RaceScene.GrassMaterial.dynamicFriction, wheel.materialFriction);
        }
        Assert.True(Grass().emitCount > 0);
        Assert.True(Vector3.Distance(Grass().transform.position, car.transform.position) < 3);
        // Driving on grass leaves no skid marks.
        Assert.Equal(0, RaceScene.Skidmarks.GetComponent<MeshFilter>().mesh.vertexCount);
    }

    // The table's second surface (the grass here) has an emitter, its first none.
    [Fact]
    public void OnASurfaceOfTheTableTheCarThrowsThatSurfacesParticles()
    {
        Host.Reset();
        ParticleSystem dirt = null;
        IRDSCarControllInput car = StartRace(() =>
        {
            dirt = new GameObject("Dirt").AddComponent<ParticleSystem>();
            dirt.transform.parent = RaceScene.Skidmarks.transform;
            // This replaces the surface table: index 0 is gravel without emitters, and index 1 is
            // grass with the dirt emitter.
            RaceScene.Skidmarks.physicsMaterials = new List<IRDSSkidmarks.IRDSPhysicMaterial> {
                new IRDSSkidmarks.IRDSPhysicMaterial { physicsMaterials = new PhysicMaterial { name = "Gravel" } },//no emitters
                new IRDSSkidmarks.IRDSPhysicMaterial { physicsMaterials = RaceScene.GrassMaterial, newParticlesEmitters = new List<IRDSSkidmarks.IRDSParticlesEmitter> { new IRDSSkidmarks.IRDSParticlesEmitter { shuriken = dirt } } } };
        });
        Transform waypoint = RaceScene.WaypointManager.racingLine.transform.GetChild(0);
        car.transform.position = waypoint.position + waypoint.right * (RaceScene.HalfWidth + 10) - Vector3.up * 0.05f;
        car.transform.rotation = waypoint.rotation;

        Slide(car, waypoint.forward * 10, 50);

        // Every wheel must pick the table's index 1 rather than the grass material's own entry.
        Assert.All(car.GetIRDSWheels(), w => Assert.Equal(1, w.materialIndex));
        Assert.True(dirt.emitCount > 0);
        // The table entry's emitter is used, and the grass material's own emitter stays silent.
        Assert.Equal(0, Grass().emitCount);
    }

    // Shuriken smoke on the track, without and with a tyre emitter, while the car slides on locked wheels.
    [Fact]
    public void SmokeOnTheTyreComesFromTheTyreEmitterAsWideAsTheTyre()
    {
        // Two passes, first without and then with a tyre emitter, each in a fresh race.
        foreach (bool onTyre in new[] { false, true })
        {
            Host.Reset();
            ParticleSystem smoke = null, tyreSmoke = null;
            IRDSCarControllInput car = StartRace(() =>
            {
                smoke = new GameObject("Smoke").AddComponent<ParticleSystem>();
                // Null on the first pass, so only the main smoke emitter exists.
                tyreSmoke = onTyre ? new GameObject("SmokeOnTyre").AddComponent<ParticleSystem>() : null;
                RaceScene.Skidmarks.trackPhysicMaterial.newParticlesEmitters = new List<IRDSSkidmarks.IRDSParticlesEmitter> { new IRDSSkidmarks.IRDSParticlesEmitter { shuriken = smoke, shurikenTire = tyreSmoke } };
            });
            Input.SetKey(KeyCode.Space, true);//hand brake
            Host.RunFrames(50);//pulled fully before the slide: it keeps a rear wheel locked, smoking
            Input.SetKey(KeyCode.DownArrow, true);

            // 20 m/s forward for 15 frames, with the hand brake and foot brake held.
            Slide(car, car.transform.forward * 20, 15);

            float radius = car.GetIRDSWheels()[0].Radius;
            Assert.True(smoke.emitCount > 0);
            // The main smoke is set to the tyre's diameter (twice the radius), and the tyre smoke
            // to one radius, each to three decimal places.
            Assert.Equal(2 * radius, smoke.startSize, 3);
            if (onTyre)
            {
                Assert.True(tyreSmoke.emitCount > 0);
                Assert.Equal(radius, tyreSmoke.startSize, 3);
                Assert.True(Vector3.Distance(tyreSmoke.transform.position, car.transform.position) < 3);
            }
        }
    }

    [Fact]
    public void TheBrakeLightsComeOnWithTheBrake()
    {
        Host.Reset();
        IRDSCarControllInput car = StartRace();
        Renderer brakeLight = car.GetComponent<IRDSCarVisuals>().BrakeLightTransforms[0].GetComponent<Renderer>();
        LensFlare[] flares = car.GetComponentsInChildren<LensFlare>();
        // The three flares are the ones StartRace added to the two brake lights.
        Assert.Equal(3, flares.Length);
        Assert.False(brakeLight.enabled);
        Assert.All(flares, f => Assert.False(f.enabled));

        Input.SetKey(KeyCode.DownArrow, true);
        // After 5 frames with the brake key held, the brake input is above zero and the lights are
        // on.
        Host.RunFrames(5);
        Assert.True(car.GetBrakeInput() > 0);
        Assert.True(brakeLight.enabled);
        Assert.All(flares, f => Assert.True(f.enabled));

        Input.SetKey(KeyCode.DownArrow, false);
        // 50 frames after release, all lights and flares must be off again.
        Host.RunFrames(50);
        Assert.False(brakeLight.enabled);
        Assert.All(flares, f => Assert.False(f.enabled));
    }

    [Fact]
    public void TheSteeringWheelTurnsWithTheSteering()
    {
        Host.Reset();
        IRDSCarControllInput car = StartRace();
        Transform steeringWheel = car.GetComponent<IRDSCarVisuals>().SteeringWheel.transform;

        // The steering wheel starts centred.
        Assert.Equal(0, Signed(steeringWheel.localEulerAngles.z));
        Input.SetKey(KeyCode.LeftArrow, true);
        Host.RunFrames(10);
        // With the left arrow held, steerInput goes negative and the wheel's z angle goes
        // positive.
        Assert.True(car.steerInput < 0);
        float left = Signed(steeringWheel.localEulerAngles.z);
        Input.SetKey(KeyCode.LeftArrow, false);
        Input.SetKey(KeyCode.RightArrow, true);
        // Twenty frames, longer than the ten for the left turn, give the steering time to swing
        // back through centre.
        Host.RunFrames(20);
        Assert.True(car.steerInput > 0);
        float right = Signed(steeringWheel.localEulerAngles.z);

        // Each side must turn the wheel by more than 10° in the opposite sign.
        Assert.True(left > 10, "left " + left);
        Assert.True(right < -10, "right " + right);
    }
}
