/*
 * Checks that the example car's sound controller follows the car: each test places the car through
 * CarControlTests.PlaceCar, drives it with Host frames, then reads the pitch, volume and one-shot
 * lists of its AudioSources. PlaceCar edits the prefab first, adding one extra clip per given
 * event and a turbo, so the controller finds them when it starts. The tests cover the engine,
 * turbo, backfire, gears and siren; then brakes, skids, wind and grass; then tyre bumps, extra
 * clip volumes and a car built with no drivetrain.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 17: the sound of the example's car (IRDSSoundController), its prefab's blank clips.
public class SoundTests
{
    // The car with extra clips played by the given events, and a turbo.
    static IRDSSoundController PlaceCar(params IRDSSoundController.IRDSAudioEvents[] extraEvents)
    {
        // The callback edits the prefab before the car is placed, so the extra clips and the turbo
        // exist when the sound controller starts.
        IRDSCarControllInput car = CarControlTests.PlaceCar(prefab =>
        {
            IRDSSoundController sound = prefab.GetComponent<IRDSSoundController>();
            // Each event gets its own half-second clip named after the event; passing an event
            // twice, as None, None does, gives two separate clips.
            foreach (IRDSSoundController.IRDSAudioEvents e in extraEvents)
                sound.extraAudioClips.Add(new IRDSSoundController.IRDSAudioClips { audio = new AudioClip(0.5f), audioName = e.ToString(), events = new List<IRDSSoundController.IRDSAudioEvents> { e } });
            // A nonzero boost gives the turbo source and the blow-off valve something to follow
            // when the throttle opens and closes.
            prefab.GetComponent<IRDSDrivetrain>().TurboPsi = 10;
        });
        return car.GetComponent<IRDSSoundController>();
    }

    static int PlayedByEvent(IRDSSoundController sound, IRDSSoundController.IRDSAudioEvents e)
    {
        // Find returns the first clip whose events hold e, so the count is for that clip only; an
        // event not passed to PlaceCar finds no clip.
        return sound.extraAudioClips.Find(clip => clip.events.Contains(e)).source.oneShots.Count;
    }

    [Fact]
    public void EngineSoundsFollowRpmAndThrottleAndPlayOnStartBackfireBlowOffAndShifting()
    {
        IRDSSoundController sound = PlaceCar(IRDSSoundController.IRDSAudioEvents.StartEngine, IRDSSoundController.IRDSAudioEvents.Backfire, IRDSSoundController.IRDSAudioEvents.Shifting);
        IRDSCarControllInput car = sound.GetComponent<IRDSCarControllInput>();
        IRDSDrivetrain drivetrain = car.GetDrivetrain();
        AudioSource engine = sound.GetEngineSource(), turbo = sound.GetTurboSource();
        // Sixty frames let the engine start and settle at idle before the idle pitch and volume
        // are read.
        Host.RunFrames(60);
        Assert.Equal(new[] { sound.startEngine }, sound.GetStartEngineSource().oneShots);
        Assert.Equal(1, PlayedByEvent(sound, IRDSSoundController.IRDSAudioEvents.StartEngine));
        // Pitch is engineMinPitch plus engineMaxPitch times the rev fraction; for example a
        // minimum of 0.5, a maximum of 1 and half the maximum revs give 0.5 + 1 * 0.5 = 1,
        // compared to four decimals.
        Assert.Equal(sound.engineMinPitch + sound.engineMaxPitch * drivetrain.Rpm / drivetrain.MaxRpm, engine.pitch, 4);
        float idlePitch = engine.pitch, idleVolume = engine.volume;

        //full throttle in first gear at speed: revs, pitch and volume rise and the turbo spools; lifting off backfires and blows off
        drivetrain.currentGear = drivetrain.gearWanted = 2;
        CarControlTests.Launch(car, 17);
        car.inputTorque = 1;
        // Fourteen frames of full throttle are enough for the revs and the turbo to climb past the
        // idle readings.
        Host.RunFrames(14);
        Assert.True(engine.pitch > idlePitch + 0.5f);
        Assert.True(engine.volume > idleVolume);
        Assert.True(turbo.volume > 0.5f);
        car.inputTorque = 0;
        // The backfire and blow-off clips are only checked as played, not counted, because lifting
        // off may fire them more than once.
        Host.RunFrames(15);
        Assert.True(turbo.volume < 0.5f);
        Assert.Contains(sound.backFireClip, sound.GetBackFireSource().oneShots);
        Assert.True(PlayedByEvent(sound, IRDSSoundController.IRDSAudioEvents.Backfire) > 0);
        Assert.Contains(sound.blowOffValveClip, sound.GetBlowOffValveSource().oneShots);

        // Checking it empty first makes the later Contains show that the shift played the gears
        // clip.
        Assert.Empty(sound.GetGearsSource().oneShots);
        car.shiftUp();
        Host.RunFrames(10);
        Assert.Contains(sound.gearsClip, sound.GetGearsSource().oneShots);
        Assert.True(PlayedByEvent(sound, IRDSSoundController.IRDSAudioEvents.Shifting) > 0);

        car.activatePoliceSiren = true;
        Host.Frame();
        // One frame after the siren is switched on, its source sits at exactly the configured
        // volume.
        Assert.Equal(sound.policeSirenVolume, sound.policeSirenSource.volume);
    }

    [Fact]
    public void BrakesSkidWindAndGrassSoundWithTheCarAndTheBrakingEventPlaysItsClip()
    {
        IRDSSoundController sound = PlaceCar(IRDSSoundController.IRDSAudioEvents.Braking);
        IRDSCarControllInput car = sound.GetComponent<IRDSCarControllInput>();
        // The car settles on its wheels before it is launched.
        Host.RunFrames(20);

        //braking hard on the track without ABS: brakes, skidding tyres and the wind
        car.absEnable = false;
        CarControlTests.Launch(car, 20);
        car.brake = 1;
        Host.RunFrames(10);
        Assert.True(sound.breakSoundSource.volume > 0.2f);
        Assert.True(sound.GetSkidSource().volume > 0.2f);
        Assert.True(sound.windSource.volume > 0);
        Assert.True(PlayedByEvent(sound, IRDSSoundController.IRDSAudioEvents.Braking) > 0);
        // Still on the track surface, the grass source stays at exactly zero.
        Assert.Equal(0, sound.grassSource.volume);

        //rolling on the grass beside the track
        car.brake = 0;
        Vector3 across = car.transform.right * 20;
        // Only x and z of the sideways offset are used, so the car moves level even if its right
        // vector tilts, then drops 5 cm onto the grass.
        car.transform.position += new Vector3(across.x, -0.05f, across.z);//level, onto the grass 5 cm below the track
        CarControlTests.Launch(car, 20);
        float grass = 0;
        for (int i = 0; i < 10; i++)
        {
            Host.Frame();
            // Grass volume can change from frame to frame, so the loudest of ten frames is
            // compared.
            grass = Mathf.Max(grass, sound.grassSource.volume);
        }
        Assert.True(grass > 0.5f);
        // The brake was released, so no tyre skids on the grass.
        Assert.Equal(0, sound.GetSkidSource().volume);
    }

    [Fact]
    public void EachWheelBumpsOnItsOwnExtraClipsKeepToTheMasterVolumeAndACarWithoutEngineHasThem()
    {
        // Clips for None are played by no event, so only their volume option acts on them.
        IRDSSoundController sound = PlaceCar(IRDSSoundController.IRDSAudioEvents.None, IRDSSoundController.IRDSAudioEvents.None);
        IRDSCarControllInput car = sound.GetComponent<IRDSCarControllInput>();
        Host.RunFrames(60);

        //the car drops onto its wheels: each wheel's bump plays from its own place
        AudioSource[] bumps = sound.GetTireBumpSource();
        // Counts are taken per wheel before the drop, so each wheel must add a bump of its own.
        int[] played = System.Array.ConvertAll(bumps, bump => bump.oneShots.Count);
        car.GetComponent<Rigidbody>().velocity = Vector3.down * 3;
        Host.RunFrames(6);
        for (int i = 0; i < bumps.Length; i++)
            Assert.True(bumps[i].oneShots.Count > played[i]);

        //rpm and speed set the extra clips' volume, within the master volume
        sound.extraAudioClips[0].volOpt = IRDSSoundController.IRDSAudioVolumeOptions.RpmDependent;
        sound.extraAudioClips[1].volOpt = IRDSSoundController.IRDSAudioVolumeOptions.SpeedDependent;
        // With the master volume at zero, both clips stay silent whatever the revs and speed.
        sound.masterVolume = 0;
        CarControlTests.Launch(car, 20);
        Host.Frame();
        Assert.Equal(0, sound.extraAudioClips[0].source.volume);
        Assert.Equal(0, sound.extraAudioClips[1].source.volume);

        //a car of another physics, with no drivetrain
        GameObject other = new GameObject("OtherPhysics");
        other.AddComponent<Rigidbody>();
        other.AddComponent<IRDSCarControllInput>();
        IRDSSoundController otherSound = other.AddComponent<IRDSSoundController>();
        // The clip has an empty event list, so it is only ever heard through its volume.
        otherSound.extraAudioClips = new List<IRDSSoundController.IRDSAudioClips> { new IRDSSoundController.IRDSAudioClips { audio = new AudioClip(0.5f), events = new List<IRDSSoundController.IRDSAudioEvents>() } };
        Host.RunFrames(2);
        // With no drivetrain to read, the clip's volume stays at 1.
        Assert.Equal(1, otherSound.extraAudioClips[0].source.volume);
    }
}
