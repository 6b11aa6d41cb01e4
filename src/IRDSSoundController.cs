/*
 * Drives all audio for one car. Start creates child AudioSources for the fixed sounds and for each
 * entry of extraAudioClips. Then Update, on every frame where time is not paused, derives pitch
 * and volume from the car input and the drivetrain and fires one-shot effects. Looping sources are
 * created already playing at zero volume, so later code only changes their volume and pitch. Crash
 * and BackFire are public entry points that play rate-limited one-shots. Per-frame status flags
 * feed ProcessExtraAudioClips, which maps them to events on the extra clips and then clears most
 * of them for the next frame.
 */
using System.Collections.Generic;
using UnityEngine;

//We first check for Script dependency to avoid errors
[RequireComponent(typeof(IRDSCarControllInput))]
public class IRDSSoundController : MonoBehaviour
{
    /// <summary>
    /// Triggers an extra clip can list in its events. ProcessExtraAudioClips tests each one against
    /// a status flag, a drivetrain signal or the race result. None is the entry used for
    /// button-controlled clips when onOffManualCtrl is set.
    /// </summary>
    public enum IRDSAudioEvents { None, Overtake, OvertakeLeft, OvertakeRight, Braking, Avoiding, AvoidingLeft, AvoidingRight, Backfire, Scratch, TurboBlowoff, StartEngine, Physic_Material, Crash, Shifting, WinningRace, LossingRace,PlaceOnRace, Nitro, shiftingUp, shiftingDown };
    /// <summary>
    /// Sets how ProcessExtraAudioClips computes an extra clip's pitch each frame. RpmDependent,
    /// SpeedDependent and ThrottleDependent compute minPitch plus maxPitch times a ratio.
    /// Randomized picks a value between the two, and Tire_Grip_n_Force averages two curves.
    /// </summary>
    public enum IRDSAudioPitchOptions { None, RpmDependent, SpeedDependent, ThrottleDependent, Randomized, Tire_Grip_n_Force };
    /// <summary>
    /// Sets how an extra clip's volume is computed each frame. There is no Randomized option here,
    /// and None uses the clip's fixed volume scaled by masterVolume.
    /// </summary>
    public enum IRDSAudioVolumeOptions { None, RpmDependent, SpeedDependent, ThrottleDependent, Tire_Grip_n_Force };
    /// <summary>
    /// Selects which Input button query drives a manually controlled extra clip: held, pressed this
    /// frame, or released this frame.
    /// </summary>
    public enum IRDSButtonEvents { GetButtonUp, GetButton, GetButtonDown };
    /// <summary>
    /// Inspector-editable settings and runtime state for one extra sound. Start copies the spatial
    /// settings into a new AudioSource stored in source. ProcessExtraAudioClips and
    /// PlaySoundByEvent read and update the counters and timestamps here every frame.
    /// </summary>
    [System.Serializable]
    public class IRDSAudioClips
    {
        public AudioClip audio;
        public AudioSource source;
        /// <summary>
        /// Fixed volume used only by the None volume option, multiplied by masterVolume.
        /// </summary>
        public float volume = 1;
        /// <summary>
        /// Multiplier applied only by the Tire_Grip_n_Force volume option.
        /// </summary>
        public float volumeMultiplier = 1;
        /// <summary>
        /// SpeedDependent volume stays at zero until car speed exceeds this value.
        /// </summary>
        public float volMinSpeed;
        public float pitch = 1;
        /// <summary>
        /// In the ratio-based pitch options the result is minPitch + maxPitch * ratio, so maxPitch
        /// is the amount added at full ratio, not a ceiling. With 1 and 1 the pitch runs from 1 to
        /// 2. Randomized uses the two values as the bounds of Random.Range.
        /// </summary>
        public float minPitch = 1;
        public float maxPitch = 1;
        public float pitchMinSpeed;
        /// <summary>
        /// Volume options compute minVol + maxVol * ratio the same way, then scale the result by
        /// masterVolume.
        /// </summary>
        public float minVol = 1;
        public float maxVol = 1;
        /// <summary>
        /// Speed that gives a ratio of 1 for SpeedDependent volume; above it the ratio exceeds 1.
        /// </summary>
        public float volMaxSpeed = 100;
        public float pitchMaxSpeed = 100;
        /// <summary>
        /// The values from priority down to rolloffMode are copied into the AudioSource once, in
        /// Start, so later edits here do not reach the source. panLevel is written to spatialBlend.
        /// </summary>
        public int priority = 128;
        /// <summary>
        /// PlaySoundByEvent never fires looping clips. They sound through play, playOnAwake, manual
        /// control or curves instead.
        /// </summary>
        public bool loop;
        public bool play;
        public bool playOnAwake;
        public bool bypassEffects;
        public float dopplerLevel = 1;
        public float maxDistance = 500;
        public float minDistance = 1;
        public float pan;
        public float panLevel = 1;
        public float spread;
        public AudioRolloffMode rolloffMode;
        /// <summary>
        /// Suffix of the child GameObject's name, which becomes "audio" followed by this text.
        /// </summary>
        public string audioName = "audioClip";
        /// <summary>
        /// When set, a None event lets the button named by onOffInput start and stop the clip.
        /// </summary>
        public bool onOffManualCtrl = false;
        public string onOffInput = "";
        /// <summary>
        /// Switch mode toggles between Play and Stop on each qualifying input, with at least 0.2 s
        /// between toggles. Otherwise the clip sounds only while the input is true.
        /// </summary>
        public bool isSwitch = false;
        /// <summary>
        /// Counts plays during one continuous event. ProcessExtraAudioClips resets it to 0 in any
        /// frame where its event condition is false. PlaySoundByEvent refuses further plays once it
        /// reaches numberOfPlaysPerEvent.
        /// </summary>
        public int numberOfTimesPlayed = 0;
        public int numberOfPlaysPerEvent = 1;
        /// <summary>
        /// Finishing position that a PlaceOnRace event waits for.
        /// </summary>
        public int endRacePlaceNumber = 0;
        /// <summary>
        /// Time.time of the last interval-limited play.
        /// </summary>
        public float lastTimePlayed = 0;
        /// <summary>
        /// Both limits can be enabled together. In that case, a frame blocked by the interval still
        /// uses up one of the allowed plays, because the counter advances first.
        /// </summary>
        public bool isTimeInterval = false;
        public bool isPerNumberOfPlays = false;
        public float timeInterval = 0;
        /// <summary>
        /// Each listed event is tested every frame. A clip with several events whose conditions
        /// hold at once can be fired more than once in the same frame.
        /// </summary>
        public List<IRDSAudioEvents> events;
        public IRDSAudioPitchOptions pitchOpt;
        public IRDSAudioVolumeOptions volOpt;
        /// <summary>
        /// PhysicMaterial compared by reference with the sharedMaterial of whatever collider each
        /// wheel is touching.
        /// </summary>
        public PhysicMaterial materialName;
        /// <summary>
        /// Set by UpdateTireBumpSound when any wheel touches materialName. The Physic_Material
        /// event consumes and clears it later in the same frame.
        /// </summary>
        public bool isTouchingMaterial = false;
        /// <summary>
        /// For a manually controlled non-switch clip, fires PlayOneShot repeatedly while the input
        /// holds, at most once per rate seconds, instead of calling Play.
        /// </summary>
        public bool playOneShot;
        public float rate = 0.2f;
        /// <summary>
        /// Only consulted when useCurves is set. Then rpmVol and throttleVol scale the already
        /// computed volume, rpmPitch replaces the pitch, and the source is stopped whenever Rpm is
        /// exactly 0.
        /// </summary>
        public bool engineDependent = false;
        public bool useCurves = false;
        /// <summary>
        /// rpmPitch, rpmVol and throttleVol are evaluated with raw Rpm and throttleInput values, so
        /// their time axes must be in those units.
        /// </summary>
        public AnimationCurve rpmPitch;
        public AnimationCurve rpmVol;
        public AnimationCurve throttleVol;
        /// <summary>
        /// The grip curves take the absolute slip velocity divided by 20. The force curves take
        /// tiresForce, which lies between 0 and 1.
        /// </summary>
        public AnimationCurve gripSpeedVol;
        public AnimationCurve gripSpeedPitch;
        public AnimationCurve tireForceVol;
        public AnimationCurve tireForcePitch;
        /// <summary>
        /// When set, the clip's events are ignored unless currentCar is true this frame. currentCar
        /// is cleared after each pass.
        /// </summary>
        public bool playIfImCurrentCar;
        /// <summary>
        /// Defaults to the held-button query.
        /// </summary>
        public IRDSButtonEvents buttonEvents = IRDSButtonEvents.GetButton;
        /// <summary>
        /// Time.time of the last accepted button action, shared by the switch debounce and the
        /// one-shot rate limit.
        /// </summary>
        public float lastimeButtonPress = 0;
    }



    /**********************
	* Variable declaration
	***********************/
    //Audios Clips
    public AudioClip engineClip;
    /// <summary>
    /// Update tests each clip before calling its update method, so leaving a clip unassigned turns
    /// that sound off.
    /// </summary>
    public AudioClip skidClip;
    public AudioClip turboClip;
    public AudioClip blowOffValveClip;
    public AudioClip gearsClip; //Gear shifting
    public AudioClip gravelClip;
    public AudioClip crashClip;
    public AudioClip crashHardClip;
    public AudioClip backFireClip;

    //Audiosources
    private AudioSource crashSource;
    /// <summary>
    /// Sources are created in Start as children of this object. turboSource and blowOffValveSource
    /// exist only for drivetrains with a nonzero TurboPsi, so any code touching them must allow
    /// null.
    /// </summary>
    private AudioSource engineSource;
    private AudioSource skidSource;
    private AudioSource turboSource;
    private AudioSource blowOffValveSource;
    private AudioSource gearsSource;
    private AudioSource gravelSource;
    private AudioSource backFireSource;

    //Time Delay
    private float lastCrashTime;
    /// <summary>
    /// Minimum seconds between backfires, set in Start to the backfire clip's length; it stays 0
    /// when no clip is assigned.
    /// </summary>
    private float backFireDelay;
    private float lastBackFireTime;
    /// <summary>
    /// Latch that allows one blow-off per lift of the throttle. It is re-armed when the throttle
    /// plate opens to 0.5 or more.
    /// </summary>
    private bool blowOffValveTriggered;

    public AudioClip startEngine;
    public AudioSource startEngineSource;
    /// <summary>
    /// Edge detector for drivetrain.startEngine, so the start sound plays once per start rather
    /// than every frame.
    /// </summary>
    public bool startedEngine = false;

    public AudioClip tireBump;
    public AudioSource[] tireBumpSource;
    /// <summary>
    /// Per-wheel Time.time of the last bump sound, indexed like carInput.Wheels.
    /// </summary>
    private float[] lastTireBumpTime;
    /// <summary>
    /// Minimum seconds between two bump sounds from the same wheel.
    /// </summary>
    public float timeBetweenBumps = 0.1f;
    public AudioClip wind;
    public AudioSource windSource;
    public AudioClip breakSound;
    public AudioSource breakSoundSource;
    public AudioClip grass;
    public AudioSource grassSource;
    public AudioClip scratch;
    public AudioSource scratchSource;
    /// <summary>
    /// Public scratch strength. This class only resets it in Start and clamps it to 0–1 in
    /// ScratchUpdate.
    /// </summary>
    public float scratchVolume=0;
    /// <summary>
    /// Current speed divided by top speed. It is recomputed at the top of each unpaused Update and
    /// shared by the wind, brake, grass, gravel and scratch updates.
    /// </summary>
    public float speedRatio;
    public AudioClip policeSiren;
    public AudioSource policeSirenSource;



    //Components
    private IRDSCarControllInput carInput;
    private IRDSDrivetrain drivetrain;
    public float softCrashVolumeMultiplier = 1;
    public float hardCrashVolumeMultiplier = 1;
    /// <summary>
    /// Cooldown between crash sounds. When both crash clips are assigned, Start raises it to the
    /// length of the longer one.
    /// </summary>
    private float crashDelay = 0.2f;
    public float startEngineVolume = 1;
    public float engineVolumeMultiplier = 1;
    public float skidVolumeMultiplier = 1;
    public float turboVolumeMultiplier = 1;
    public float blowOffValveVolumeMultiplier = 1;
    public float gearsVolumeMultiplier = 1;
    public float gravelVolumeMultiplier = 1;
    public float backFireVolumeMultiplier = 1;
    public float tireBumpVolumeMultiplier = 1;
    public float tireBumpSensitivity = 10;
    public float windPitchRatio = 1;
    public float windVolume = 1;
    public float breakSoundVolume = 1;
    public float grassVolume = 1;
    public float grassMinPitch =0.5f;
    public float grassMaxPitch = 1;
    public float grassMinVol = 0.5f;
    public float grassMaxVol = 1;
    public float gravelMinPitch = 0.5f;
    public float gravelMaxPitch = 1;
    public float gravelMinVol = 0.5f;
    public float gravelMaxVol = 1;
    public float skidMinPitch = 0.8f;
    public float skidMaxPitch = 1.1f;
    /// <summary>
    /// Engine pitch is engineMinPitch + engineMaxPitch * Rpm / MaxRpm. With 0.5 and 1.3 it runs
    /// from 0.5 at zero rpm to 1.8 at MaxRpm.
    /// </summary>
    public float engineMinPitch = 0.5f;
    public float engineMaxPitch = 1.3f;
    public float turboMinPitch = 0.5f;
    public float turboMaxPitch = 0.5f;
    public float turboMinVol = 0.3f;
    public float turboMaxVol = 0.6f;
    public float scratchVolumeMultiplier = 1;
    public float scratchMinPitch = 0.8f;
    public float scratchMaxPitch = 1.1f;
    public float policeSirenVolume = 1;
    /// <summary>
    /// Global scale applied to most of the volumes computed in this class.
    /// </summary>
    public float  masterVolume = 1;
    public float backFireDopplerLevel = 1;
    public float gearsDopplerLevel = 1;
    public float tireBumpsDopplerLevel = 1;
    public float blowOffDopplerLevel = 1;

    [SerializeField]
    public List<IRDSAudioClips> extraAudioClips;
    /// <summary>
    /// One-frame event flags. Each is set true by the method that plays the matching fixed sound
    /// and cleared at the end of ProcessExtraAudioClips.
    /// </summary>
    public bool backfire;
    public bool startingEngine;

    //Sounds status info
    public bool avoiding;
    public bool avoidingLeft;
    public bool avoidingRight;
    public bool overtaking;
    public bool overtakingLeft;
    public bool overtakingRight;
    /// <summary>
    /// shifting, like the drivetrain's shiftingSoundSignal, is cleared at the end of every Update,
    /// so it is true only during the frame of a shift.
    /// </summary>
    public bool shifting;
    public bool braking;
    public bool scratching;
    public bool turboBlowingOff;
    /// <summary>
    /// Set by Crash when a crash sound is accepted.
    /// </summary>
    public bool collision;
    /// <summary>
    /// raceEnded and racePosition pick the race-result event: WinningRace at position 1,
    /// LossingRace at any other position, and PlaceOnRace when the position matches
    /// endRacePlaceNumber.
    /// </summary>
    public bool raceEnded;
    /// <summary>
    /// Must be set every frame for playIfImCurrentCar clips to sound, because
    /// ProcessExtraAudioClips clears it after each pass.
    /// </summary>
    public bool currentCar;
    public int racePosition;
    /// <summary>
    /// Indices into extraAudioClips of the entries listing Physic_Material. It is built once in
    /// Start so the per-wheel check can skip all other entries.
    /// </summary>
    public List<int> audioWithMaterialsIndex;
    /// <summary>
    /// The skid sound is audible only while this flag is true; this class never sets it.
    /// </summary>
    public bool isSkid;
    
    /**********************
	* Expose variables
	***********************/

	//This function simply returns the sound out source so other scrips communicate to it.
	public AudioSource GetCrashSource()
    {
        // These getters expose the sources created in Start. They return null before Start has
        // run, and the turbo ones stay null for cars without a turbo.
        return crashSource;
    }
    public AudioSource GetEngineSource()
    {
        return engineSource;
    }
    public AudioSource GetSkidSource()
    {
        return skidSource;
    }
    public AudioSource GetTurboSource()
    {
        return turboSource;
    }
    public AudioSource GetBlowOffValveSource()
    {
        return blowOffValveSource;
    }  
    public AudioSource GetGearsSource()
    {
        return gearsSource;
    }
    public AudioSource GetGravelSource()
    {
        return gravelSource;
    }
    public AudioSource GetBackFireSource()
    {
        return backFireSource;
    }
    public AudioSource GetStartEngineSource()
    {
        return startEngineSource;
    }

    public AudioSource[] GetTireBumpSource()
    {
        return tireBumpSource;
    }

    //Get the Tires Forces individual values
    float _tiresForce;
    /// <summary>
    /// Average tire force ratio across all wheels, recomputed by UpdateTireBumpSound each unpaused
    /// frame. It is clamped to 0–1 and set to 0 when the sum is NaN.
    /// </summary>
    public float tiresForce
    {
        get { return _tiresForce; }
    }
    //function to make code clean
    AudioSource CreateAudioSource(AudioClip clip, bool loop, float volume, bool play, bool playOnAwake, bool noAudioClip, string nameAudio)
    {
        // Places the source at this object's origin with no rotation.
        return CreateAudioSource(clip, loop, volume, play, playOnAwake, noAudioClip, nameAudio, Vector3.zero, Quaternion.identity);
    }
    AudioSource CreateAudioSource(AudioClip clip, bool loop, float volume, bool play, bool playOnAwake, bool noAudioClip, string nameAudio, Vector3 pos, Quaternion rot)
    {
        // Each sound gets its own child GameObject, so it can have its own position and
        // AudioSource settings. Tire bump sources use pos to sit at their wheels.
        GameObject audioObject = new GameObject("audio" + nameAudio);
        audioObject.transform.parent = transform;
        audioObject.transform.localPosition = pos;
        audioObject.transform.localRotation = rot;
        audioObject.AddComponent(typeof(AudioSource));

        // noAudioClip leaves the clip unset; every call in this class passes false.
        if (!noAudioClip)
        {
            audioObject.GetComponent<AudioSource>().clip = clip;
        }
        audioObject.GetComponent<AudioSource>().loop = loop;
        audioObject.GetComponent<AudioSource>().volume = volume;
       
        // Looping sounds are started immediately at the given volume (0 in every call here).
        // One-shot sources are stopped and only used through PlayOneShot.
        if (play)
        {
            audioObject.GetComponent<AudioSource>().Play();
        }
        else
        {
            audioObject.GetComponent<AudioSource>().Stop();
        }
        if (playOnAwake)
        {
            audioObject.GetComponent<AudioSource>().playOnAwake = true;
        }
        else
        {
            audioObject.GetComponent<AudioSource>().playOnAwake = false;
        }

        return audioObject.GetComponent<AudioSource>();
    }

    void Start()
    {
        // Records where each Physic_Material entry sits in extraAudioClips, so UpdateTireBumpSound
        // only scans those entries.
        int count = 0;
        //At start we create the audiosources for each sound, also get the components we need

        foreach (IRDSAudioClips audioClip in extraAudioClips)
        {
            if (audioClip.events.Contains(IRDSAudioEvents.Physic_Material))
            {
                audioWithMaterialsIndex.Add(count);
            }
            count++;
        }

        scratchVolume = 0;
        // Continuous sounds are created looping and playing at volume 0; their update methods
        // raise the volume when needed.
        engineSource = CreateAudioSource(engineClip, true, 0, true, true, false, "Engine");
        windSource = CreateAudioSource(wind, true, 0, true, true, false, "Wind");
        breakSoundSource = CreateAudioSource(breakSound, true, 0, true, true, false,"BreakSound");
        grassSource = CreateAudioSource(grass, true, 0, true, true, false, "Grass Sound");
        scratchSource = CreateAudioSource(scratch, true, 0, true, true, false, "ScratchSound");
        skidSource = CreateAudioSource(skidClip, true, 0, true, true, false, "Skid");
        gravelSource = CreateAudioSource(gravelClip, true, 0, true, true, false, "Gravel");
        // Event sounds are created stopped and later fired with PlayOneShot, whose loudness
        // follows the source volume set just before each play.
        backFireSource = CreateAudioSource(backFireClip, false, 0, false, false, false, "BackFire");
        backFireSource.dopplerLevel = backFireDopplerLevel;
        crashSource = CreateAudioSource(crashClip, false, 0, false, false, false, "Crash");
        startEngineSource = CreateAudioSource(startEngine, false, 0, false, false, false, "Start Engine");
        policeSirenSource = CreateAudioSource(policeSiren, true, 0, true, true, false, "Police Siren");


        // The crash cooldown uses the longer of the two crash clips. With only one clip assigned,
        // the 0.2 s default stays.
        if (crashClip && crashHardClip)
        {
            crashDelay = Mathf.Max(crashClip.length, crashHardClip.length);
        }
        if (backFireClip)
        {
            backFireDelay = backFireClip.length;
        }

        gearsSource = CreateAudioSource(gearsClip, false, 0, false, false, false, "gears");
        gearsSource.dopplerLevel = gearsDopplerLevel;
        //We get the car components
        carInput = GetComponent<IRDSCarControllInput>();
        // drivetrain may be missing, so several updates test it before use. carInput is guaranteed
        // by RequireComponent.
        drivetrain = GetComponent<IRDSDrivetrain>();

        // Must run after carInput is fetched, because it reads carInput.Wheels.
        CreateTireBumpSound();

        //this statment if is necesary because there are some vehicles
        //that dont have turbo and we so we need a hack to avoid unity
        //jumping a null reference error
        if (drivetrain != null && drivetrain.TurboPsi != 0)
        {
            //If the vehicle have a turbo engine the script will add an extra audiosource per vehicle
            turboSource = CreateAudioSource(turboClip, true, 0, true, true, false, "Turbo");
            blowOffValveSource = CreateAudioSource(blowOffValveClip, false, 0, false, false, false, "BlowoffValve");
            blowOffValveSource.dopplerLevel = blowOffDopplerLevel;
        }

        if(extraAudioClips.Count != 0)
        {
            foreach(IRDSAudioClips ac in extraAudioClips)
            {
                // Extra sources start at volume 0. ProcessExtraAudioClips sets their real volume
                // from the first unpaused frame.
                ac.source = CreateAudioSource(ac.audio,ac.loop,0,ac.play,ac.playOnAwake, false,ac.audioName);
                ac.source.bypassEffects = ac.bypassEffects;
                ac.source.priority = ac.priority;
                ac.source.dopplerLevel = ac.dopplerLevel;
                ac.source.maxDistance = ac.maxDistance;
                ac.source.minDistance= ac.minDistance;
                ac.source.panStereo = ac.pan;
                ac.source.spatialBlend = ac.panLevel;
                ac.source.spread = ac.spread;
                ac.source.rolloffMode = ac.rolloffMode;
            }
        }
    }

    void Update()
    {
        //If time is paused then no sound
        if (Time.timeScale != 0)
        {
            // For example, a speed of 30 with a top speed of 60 gives 0.5. Speeds of 0.1 or less
            // give 0.
            speedRatio = carInput.GetCarSpeed() > 0.1f ? carInput.GetCarSpeed() / carInput.GetTopSpeed() : 0;

            // The engine, skid, gravel and grass updates run only when their clip is assigned,
            // leaving the source at volume 0 otherwise.
            if (drivetrain && engineClip)
            {
                engineSoundUpdate();
            }

            if (skidClip)
            {
                skidSoundUpdate();
            }
            if (gravelClip)
            {
                gravelSoundUpdate();
            }
            if (grass)
            {
                GrassSoundUpdate();
            }

            // Runs before ProcessExtraAudioClips, so the shifting flag it sets is visible to
            // Shifting events in the same frame.
            GearShiftUpdate();

            if (scratch)
            {
                ScratchUpdate();
            }

            if (drivetrain != null)
            {
                //Also if there's a gettubo sound and  gutrbo then update the pitch and volume variables
                if (drivetrain.TurboPsi != 0)
                {
                    if (turboClip != null && turboSource != null)
                    {
                        turboSoundUpdate();
                    }

                    if (blowOffValveClip !=null)
                    {
                        //Also BlowOffValve sound if available
                        blowOffValveSoundUpdate();
                    }                    
                }

                // On the rising edge of startEngine, the start sound plays once. startedEngine
                // blocks repeats, and startingEngine marks this frame for StartEngine events.
                // startedEngine is re-armed when startEngine drops.
                if (drivetrain.startEngine && !startedEngine)
                {
                    if (startEngine)
                    {
                        StartEngineSound();
                    }
                    startedEngine = startingEngine = true;

                }else if(!drivetrain.startEngine)
                {
                    startedEngine = false;
                }
            }
            // Must run before ProcessExtraAudioClips. It sets the isTouchingMaterial flags that
            // Physic_Material events read this frame, and it refreshes tiresForce.
            UpdateTireBumpSound();

            if (wind)
            {
                WindSoundUpdate();
            }
            if (breakSound)
            {
                BreakSoundUpdate();
            }

            if (policeSiren)
            {
                PoliceSirenSoundUpdate();
            }

            // Clearing the one-frame flags also happens inside this call, so with an empty list
            // those flags keep their last value.
            if (extraAudioClips.Count != 0)
            {
                ProcessExtraAudioClips();
            }
        }
        else
        {
            // Sources keep playing at volume 0, and the next unpaused frame recomputes volumes for
            // every sound whose update runs.
            silence();
        }

        // Clears the drivetrain's shift signal every frame, paused or not, so one signal drives
        // one gear sound.
        if (carInput.GetDrivetrain() != null)
        {
            carInput.GetDrivetrain().shiftingSoundSignal = shifting = false;
        }
    }

    //If timeScale is 0 there is no sound
    void silence()
    {
        // Zeroes volumes instead of stopping sources, so looping sounds resume in place when time
        // runs again. The turbo sources are tested because they exist only for turbo cars.
        engineSource.volume = 0;
        crashSource.volume = 0;
        engineSource.volume = 0;
        skidSource.volume = 0;
        if (turboSource)
        {
            turboSource.volume = 0;
        }
        if (blowOffValveSource)
        {
            blowOffValveSource.volume = 0;
        }
        gearsSource.volume = 0;
        gravelSource.volume = 0;
        backFireSource.volume = 0;
        breakSoundSource.volume = 0;
        grassSource.volume = 0;
        windSource.volume = 0;
        scratchSource.volume = 0;
        policeSirenSource.volume = 0;
        foreach (IRDSAudioClips ac in extraAudioClips)
        {
            ac.source.volume = 0;
        }
    }

    void CreateTireBumpSound()
    {
        // One source and one timestamp per wheel; both arrays are indexed like carInput.Wheels.
        tireBumpSource = new AudioSource[carInput.Wheels.Length];
        lastTireBumpTime = new float[carInput.Wheels.Length];
        //Create object children of the tires positons as source of the collision/bump sound
        int count = 0;
        foreach (IRDSWheel wheel in carInput.Wheels)
        {
            // The source is placed at the wheel's position in this object's local space, so each
            // bump comes from its own wheel.
            tireBumpSource[count] = CreateAudioSource(tireBump, false, 0, false, false, false, "TireBump1", transform.InverseTransformPoint(wheel.transform.position), Quaternion.identity);
            tireBumpSource[count].dopplerLevel = tireBumpsDopplerLevel;
            count++;
        }
    }

    void UpdateTireBumpSound()
    {
        int count = 0;
        // tiresForce is rebuilt from zero each frame as a sum and then averaged.
        _tiresForce = 0;

       

        // Each wheel adds the mean of its accumulated longitudinal and lateral force divided by
        // its normal force. For example, 2000 and 1000 over a normal force of 3000 adds 0.5.
        for (int i = 0; i < carInput.Wheels.Length; i++)
        {
            

            //Get the X and Y forces and get the average
             _tiresForce += (carInput.Wheels[i].LongitudinalForceAccum + carInput.Wheels[i].LateralForceAccum) / 2 / carInput.Wheels[i].GetNormalForce();

            //Play the bump sound if the compression is high enough
            if (tireBump && Mathf.Abs(carInput.Wheels[i].compresionRatio) > 2)
            {
                // Per-wheel cooldown: with timeBetweenBumps at 0.1, a wheel can bump at most ten
                // times a second. Volume is compression / 10 clamped, so a ratio of 5 gives half
                // volume.
                if(Time.time - lastTireBumpTime[count] > timeBetweenBumps)
                {
                    lastTireBumpTime[count] = Time.time;
                    tireBumpSource[count].volume = masterVolume *  Mathf.Clamp01(carInput.Wheels[i].compresionRatio / 10) * tireBumpVolumeMultiplier;
                    tireBumpSource[count].PlayOneShot(tireBump);
                }
                
            }

            // Material matching runs only when there are extra clips and the wheel is touching a
            // collider with a shared material. A match sets the clip's flag; the flag is never
            // cleared here.
            if (extraAudioClips.Count != 0)
            {
                if (carInput.Wheels[i].GetHit().collider != null)
                {
                    if (audioWithMaterialsIndex.Count != 0)
                    {
                        WheelHit hit = carInput.Wheels[i].GetHit();
                        if (hit.collider.sharedMaterial != null)
                        {
                            for (int j = 0; j < audioWithMaterialsIndex.Count; j++)
                            {
                                if (extraAudioClips[audioWithMaterialsIndex[j]].materialName == carInput.Wheels[i].GetHit().collider.sharedMaterial)
                                {
                                    extraAudioClips[audioWithMaterialsIndex[j]].isTouchingMaterial = true;
                                }
                            }
                        }
                    }
                }
            }

            count++;
        }
        //Get the average
        _tiresForce /= carInput.Wheels.Length;
        // NaN, for example from a wheel with zero forces and zero normal force, becomes 0.
        // Otherwise the absolute average is clamped to 0–1, so an average of -0.3 becomes 0.3.
        if (float.IsNaN(_tiresForce))
        {
            _tiresForce = 0.0f;
        }
        else
        {
            _tiresForce = Mathf.Clamp01(Mathf.Abs(_tiresForce));
        }
    }

    void engineSoundUpdate()
    {
        //So the sound of the engine from low rpm to high rpm
        engineSource.pitch = engineMinPitch + engineMaxPitch * drivetrain.Rpm / drivetrain.MaxRpm;

        // A MinRpm of 0 is treated as engine off, and the volume then falls by 0.01 per frame.
        // Otherwise volume is 0.4 + 0.6 * Rpm / MaxRpm, e.g. 0.7 at half of MaxRpm before the
        // multipliers.
        if (drivetrain.MinRpm != 0)
        {
            //And also the volume so there are some diff diferentes in the revs
            engineSource.volume = masterVolume * (0.4f + 0.6f * drivetrain.Rpm / drivetrain.MaxRpm) * engineVolumeMultiplier;
        }
        else
        {
            engineSource.volume -= 0.01f;
        }
    }

    void PoliceSirenSoundUpdate()
    {
        // The siren loops from Start; this only switches its volume between full and zero.
        if (carInput.activatePoliceSiren)
        {
            policeSirenSource.volume = masterVolume * policeSirenVolume;
        }
        else
        {
            policeSirenSource.volume = 0;
        }
    }

    void WindSoundUpdate()
    {
        // With windPitchRatio at 1, pitch rises from 0.5 at rest to 1.8 at top speed, while volume
        // follows speedRatio directly.
        windSource.pitch = .5f + 1.3f * speedRatio * windPitchRatio;
        windSource.volume = speedRatio * windVolume * masterVolume;
    }

    void ScratchUpdate()
    {
        // Pitch is drawn anew each frame between the two limits. Volume example: scratchVolume 1
        // at half top speed gives 0.8 before masterVolume and the multiplier, and even at rest the
        // speed factor is 0.3.
        scratchSource.pitch = Random.Range(scratchMinPitch, scratchMaxPitch);
        scratchVolume = Mathf.Clamp01(scratchVolume);
        scratchSource.volume = masterVolume * scratchVolume * scratchVolumeMultiplier * (0.3f+speedRatio);
        // scratching feeds Scratch events and is cleared in ProcessExtraAudioClips.
        if (scratchSource.volume > 0)
        {
            scratching = true;
        }
    }
    void BreakSoundUpdate()
    {
        // braking is set for any brake input, even when stopped. The sound itself needs a speed
        // above 0.2 and otherwise fades by 0.01 per frame. At half top speed with full brake it is
        // 0.6 of breakSoundVolume.
        if (carInput.GetBrakeInput() > 0)
        {
            braking = true;
            if (carInput.GetCarSpeed() > 0.2f)
            {
                breakSoundSource.volume = masterVolume * (0.2f + 0.8f * speedRatio)* breakSoundVolume * carInput.GetBrakeInput();
            }
            else
            {
                breakSoundSource.volume -= 0.01f;
            }
          
        }
        else
            breakSoundSource.volume -= 0.01f;
            
    }

    void GrassSoundUpdate()
    {
        if (carInput.GetOnGround())
        {
            if (carInput.grassSound)
            {
                // Pitch is speed / 20 clamped, so speed 10 gives 0.5 and speed 30 is capped at
                // grassMaxPitch 1. Volume is speedRatio * 10, scaled and clamped, with a floor of
                // grassMinVol once the car moves faster than 0.1. So a speedRatio of 0.02, which
                // gives 0.2, is raised to 0.5.
                grassSource.pitch = Mathf.Clamp(Mathf.Abs(carInput.GetCarSpeed() / 20), grassMinPitch, grassMaxPitch);
                grassSource.volume = masterVolume *  Mathf.Clamp(Mathf.Abs(speedRatio) * 10 * grassVolume, (carInput.GetCarSpeed()>0.1f) ? grassMinVol : 0, grassMaxVol);

            }
            else
            {
                grassSource.volume = 0;
            }
        }
        else
        {
            grassSource.volume = 0;
        }
    }

    void gravelSoundUpdate()
    {
        if (carInput.GetOnGround())
        {
            // Uses the same model as the grass sound with the gravel limits. It needs both ground
            // contact and the gravel surface flag.
            if (carInput.gravelSound)
            {
                gravelSource.pitch = Mathf.Clamp(Mathf.Abs(carInput.GetCarSpeed() / 20), gravelMinPitch, gravelMaxPitch);
                gravelSource.volume = masterVolume* Mathf.Clamp(Mathf.Abs(speedRatio) * 10 * gravelVolumeMultiplier, (carInput.GetCarSpeed() > 0.1f) ? gravelMinVol : 0, gravelMaxVol);
            }
            else
            {
                gravelSource.volume = 0;
            }
        }
        else
        {
            gravelSource.volume = 0;
        }
    }

    void skidSoundUpdate()
    {
        // Volume is |slip| * 0.07 - 0.3 clamped, so it stays silent up to about 4.3 slip and
        // reaches full at about 18.6; slip 10 gives 0.4. Pitch is |slip| / 20 clamped, so slip 10
        // is raised to skidMinPitch 0.8.
        if (isSkid)
        {
            skidSource.pitch = Mathf.Clamp(Mathf.Abs(carInput.GetSlipVelo()) / 20, skidMinPitch, skidMaxPitch);
            skidSource.volume = masterVolume * Mathf.Clamp01(Mathf.Abs(carInput.GetSlipVelo()) * 0.07f - 0.3f) * skidVolumeMultiplier;
        }
        else
        {
            skidSource.volume = 0;
        }
    }

    void turboSoundUpdate()
    {
        // Turbo volume needs throttle and a nonzero MinRpm; otherwise it fades. The final clamp
        // subtracts 0.1 every frame, so full throttle with the defaults gives 0.3 + 0.6 = 0.9,
        // which ends at 0.8. Without throttle, the fade totals 0.11 per frame.
        turboSource.pitch = turboMinPitch + turboMaxPitch * drivetrain.Rpm / drivetrain.MaxRpm;

        if (drivetrain.throttleInput > 0 && drivetrain.MinRpm != 0)
        {
            turboSource.volume = masterVolume * (turboMinVol + turboMaxVol * drivetrain.throttleInput) * turboVolumeMultiplier;
        }
        else
        {
            turboSource.volume -= 0.01f;
        }
        turboSource.volume = Mathf.Clamp01(turboSource.volume - 0.1f);
    }
    void blowOffValveSoundUpdate()
    {
        //so if the real boost pressure is beyond the boost pressure allowed, and the accelerator pedal is not pressed then 
        if (drivetrain.PeakTurboPressure > drivetrain.TurboAirPressure && drivetrain.throttlePlatePosition < 0.5f && !blowOffValveTriggered)
        {
            // Boost dumps only when the peak pressure exceeds the current pressure by more than 2.
            // Volume is PeakTurboPressure / TurboPsi - 0.7 clamped, so a peak equal to TurboPsi
            // gives 0.3 and any peak up to 70% of TurboPsi is silent.
            if (drivetrain.PeakTurboPressure - drivetrain.TurboAirPressure > 2f)
            {
                //Play the sound
                blowOffValveSource.volume = masterVolume * Mathf.Clamp01(drivetrain.PeakTurboPressure / drivetrain.TurboPsi - 0.7f) * blowOffValveVolumeMultiplier;
                // PlayOneShot's second argument multiplies the volume already set on the source.
                blowOffValveSource.PlayOneShot(blowOffValveClip, masterVolume);
                // Latches until the throttle reopens. It then resets the drivetrain's peak
                // pressure and rpm, so the next blow-off must build up from scratch.
                blowOffValveTriggered = true;
                turboBlowingOff = true;
                //reset the boost pressress so the turbo can start generating boost from atmospheric pressure
                drivetrain.PeakTurboPressure = .0f;
                drivetrain.peakRpm = .0f;
            }
        }
        else if (blowOffValveTriggered && drivetrain.throttlePlatePosition >= 0.5f)
        {
            blowOffValveTriggered = false;
        }
    }

    void GearShiftUpdate()
    {
        // Plays on the drivetrain's shift signal, which Update clears at the end of each frame.
        // shifting is set even without a gears clip, so Shifting events still fire.
        if (carInput.GetDrivetrain() != null && carInput.GetDrivetrain().shiftingSoundSignal)
        {
            if (gearsClip)
            {
                gearsSource.volume = masterVolume * gearsVolumeMultiplier;
                gearsSource.PlayOneShot(gearsClip);
            }
            shifting = true;
        }
    }

    /// <summary>
    /// Public entry point for collisions. A volumeFactor above 0.9 selects the hard clip at (0.5 +
    /// 0.5 * factor), so 1.0 gives full volume. Lower factors play the soft clip at the factor
    /// itself, e.g. 0.6. Calls within crashDelay of the last accepted crash are ignored entirely,
    /// including the collision flag.
    /// </summary>
    public void Crash(float volumeFactor)
    {
        //Play sound only if time has passed from the previous in order to avoid spamming
        if (Time.time - crashDelay > lastCrashTime)
        {

            collision = true;
            //Depending on the force at which the collision occurs we play either slight collision or hard collision sound
            if (volumeFactor > 0.9f)
            {
                crashSource.volume = masterVolume * Mathf.Clamp01((0.5f + volumeFactor * 0.5f) * hardCrashVolumeMultiplier);
                crashSource.PlayOneShot(crashHardClip);
            }
            else
            {
                crashSource.volume = masterVolume * Mathf.Clamp01(volumeFactor * softCrashVolumeMultiplier);
                crashSource.PlayOneShot(crashClip);
            }
            lastCrashTime = Time.time;
        }
    }
    /// <summary>
    /// Needs a drivetrain and waits the backfire clip's length between plays. Volume is 0.5 * Rpm /
    /// MaxRpm plus 0.1 * MaxPower / OriginalPower, so at MaxRpm with unchanged power it is 0.6
    /// before the multipliers.
    /// </summary>
    public void BackFire()
    {
        //If we dont have a drivetrain then we dont want backfire
        if (drivetrain && Time.time - backFireDelay > lastBackFireTime)
        {

            backfire = true;
            backFireSource.volume = masterVolume * (0.5f * drivetrain.Rpm / drivetrain.MaxRpm + 0.1f * drivetrain.MaxPower / drivetrain.OriginalPower) * backFireVolumeMultiplier;
            backFireSource.PlayOneShot(backFireClip);
            lastBackFireTime = Time.time;
        }
    }
    /// <summary>
    /// Called by Update on each rising edge of drivetrain.startEngine, after Update has checked
    /// that the clip is assigned.
    /// </summary>
    public void StartEngineSound()
    {
        startEngineSource.volume = masterVolume * startEngineVolume;
        startEngineSource.PlayOneShot(startEngine);
    }

    /// <summary>
    /// Runs once per unpaused frame, after the fixed sounds have set their flags. For each extra
    /// clip, pitch and volume are set first, then its events are checked, then the optional curves
    /// scale the result. The one-frame flags are cleared at the end.
    /// </summary>
    void ProcessExtraAudioClips()
    {
        //Process Sounds Audio Clips
        for (int i = 0; i < extraAudioClips.Count; i++)
        {

            //Pitch Options
            switch (extraAudioClips[i].pitchOpt)
            {
                case IRDSAudioPitchOptions.None:
                    extraAudioClips[i].source.pitch = extraAudioClips[i].pitch;
                    break;
                // Without a drivetrain the pitch is left unchanged from the previous frame.
                case IRDSAudioPitchOptions.RpmDependent:
                    if (drivetrain)
                    {
                        extraAudioClips[i].source.pitch = extraAudioClips[i].minPitch + extraAudioClips[i].maxPitch * drivetrain.Rpm / drivetrain.MaxRpm;
                    }
                    break;
                case IRDSAudioPitchOptions.SpeedDependent:
                    // At top speed the pitch is minPitch + maxPitch. speedRatio is not used here,
                    // so low speeds are not forced to 0.
                    extraAudioClips[i].source.pitch = extraAudioClips[i].minPitch + extraAudioClips[i].maxPitch * carInput.GetCarSpeed() / (carInput.GetTopSpeed());
                    break;
                case IRDSAudioPitchOptions.ThrottleDependent:
                    
                    // inputTorque is taken directly as the ratio.
                    extraAudioClips[i].source.pitch = extraAudioClips[i].minPitch + extraAudioClips[i].maxPitch * carInput.inputTorque;
                    break;
                case IRDSAudioPitchOptions.Randomized:
                    extraAudioClips[i].source.pitch = Random.Range(extraAudioClips[i].minPitch, extraAudioClips[i].maxPitch);
                    break;
                // Mean of the grip curve at |slip| / 20 and the force curve at tiresForce; if each
                // curve returns 1, the pitch is 1.
                case IRDSAudioPitchOptions.Tire_Grip_n_Force:
                    
                    extraAudioClips[i].source.pitch = extraAudioClips[i].gripSpeedPitch.Evaluate(Mathf.Abs(carInput.GetSlipVelo()) / 20);
                    extraAudioClips[i].source.pitch += extraAudioClips[i].tireForcePitch.Evaluate(_tiresForce);
                    extraAudioClips[i].source.pitch /= 2;
                    break;
            }

            //Volume Options
            switch (extraAudioClips[i].volOpt)
            {
                case IRDSAudioVolumeOptions.None:
                    extraAudioClips[i].source.volume = masterVolume * extraAudioClips[i].volume;
                    break;
                case IRDSAudioVolumeOptions.RpmDependent:
                    if (drivetrain)
                    {
                        extraAudioClips[i].source.volume = masterVolume * (extraAudioClips[i].minVol + extraAudioClips[i].maxVol * drivetrain.Rpm / drivetrain.MaxRpm);
                    }
                    break;

                case IRDSAudioVolumeOptions.SpeedDependent:
                    // Example: minVol 0.2, maxVol 0.8, volMaxSpeed 100 and a speed of 50 give 0.6
                    // times masterVolume. At or below volMinSpeed the volume is 0.
                    if (carInput.GetCarSpeed() > extraAudioClips[i].volMinSpeed)
                    {
                        extraAudioClips[i].source.volume = masterVolume * (extraAudioClips[i].minVol + extraAudioClips[i].maxVol * carInput.GetCarSpeed() /extraAudioClips[i].volMaxSpeed);
                    }
                    else
                    {
                        extraAudioClips[i].source.volume = 0;
                    }

                    break;
                case IRDSAudioVolumeOptions.ThrottleDependent:

                    extraAudioClips[i].source.volume = masterVolume * (extraAudioClips[i].minVol + extraAudioClips[i].maxVol * carInput.inputTorque);
                    break;

                case IRDSAudioVolumeOptions.Tire_Grip_n_Force:

                    // Grip curve value times force curve value times volumeMultiplier.
                    extraAudioClips[i].source.volume = extraAudioClips[i].gripSpeedVol.Evaluate(Mathf.Abs(carInput.GetSlipVelo()) / 20);
                    extraAudioClips[i].source.volume *= extraAudioClips[i].tireForceVol.Evaluate(_tiresForce) * extraAudioClips[i].volumeMultiplier;
                    break;
            }

            //Events Options
            for (int j = 0; j < extraAudioClips[i].events.Count; j++)
            {
                // All events of a clip are skipped on frames where playIfImCurrentCar is set and
                // currentCar is false.
                if ((extraAudioClips[i].playIfImCurrentCar && currentCar) || (!extraAudioClips[i].playIfImCurrentCar))
                {
                    switch (extraAudioClips[i].events[j])
                    {
                        // Every flag-driven case follows the same rule. While its condition holds,
                        // the clip is offered to PlaySoundByEvent each frame. Any frame where the
                        // condition fails resets the play counter, so the next occurrence may play
                        // again.
                        case IRDSAudioEvents.Avoiding:
                            if (avoiding)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.AvoidingLeft:
                            if (avoidingLeft)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.AvoidingRight:
                            if (avoidingRight)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.Backfire:
                            if (backfire)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.Braking:
                            if (braking)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.Crash:
                            if (collision)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        // Material clips are never fired; their source is only muted or unmuted,
                        // so they need a looping, already playing source to be heard. The flag is
                        // consumed here and set again by UpdateTireBumpSound on the next frame
                        // while contact lasts.
                        case IRDSAudioEvents.Physic_Material:
                            bool playPhysicSound = false;
                            if (extraAudioClips[i].isTouchingMaterial)
                            {
                                playPhysicSound = true;
                                extraAudioClips[i].isTouchingMaterial = false;
                            }
                            if (playPhysicSound)
                            {
                                extraAudioClips[i].source.mute = false;
                            }
                            else
                            {
                                extraAudioClips[i].source.mute = true;
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.Overtake:
                            if (overtaking)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.OvertakeLeft:
                            if (overtakingLeft)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.OvertakeRight:
                            if (overtakingRight)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.PlaceOnRace:
                            // Needs the exact finishing position. The counter stops a one-play
                            // limit from repeating while raceEnded stays true.
                            if (raceEnded && racePosition == extraAudioClips[i].endRacePlaceNumber)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.Scratch:
                            if (scratching)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.Shifting:
                            if (shifting)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        // The up and down shift signals are read straight from the drivetrain and
                        // cleared at the end of this method.
                        case IRDSAudioEvents.shiftingUp:
                            if (carInput.GetDrivetrain().shiftingUpSoundSignal)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                                break;
                        case IRDSAudioEvents.shiftingDown:
                            if (carInput.GetDrivetrain().shiftingDownSoundSignal)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.StartEngine:
                            if (startingEngine)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.TurboBlowoff:
                            if (turboBlowingOff)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.WinningRace:
                            // WinningRace and LossingRace split on position 1.
                            if (raceEnded && racePosition == 1)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.LossingRace:
                            if (raceEnded && racePosition != 1)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;
                        case IRDSAudioEvents.Nitro:
                            if (carInput.activateNitro)
                            {
                                PlaySoundByEvent(extraAudioClips[i]);
                            }
                            else
                            {
                                extraAudioClips[i].numberOfTimesPlayed = 0;
                            }
                            break;

                        // With manual control, the button chosen by buttonEvents and onOffInput
                        // drives the source directly, bypassing PlaySoundByEvent and its limits.
                        case IRDSAudioEvents.None:

                            if (extraAudioClips[i].onOffManualCtrl)
                            {
                                bool inputAction = false;
                                switch (extraAudioClips[i].buttonEvents)
                                {
                                    case IRDSButtonEvents.GetButton:
                                        inputAction = Input.GetButton(extraAudioClips[i].onOffInput);
                                        break;
                                    case IRDSButtonEvents.GetButtonDown:
                                        inputAction = Input.GetButtonDown(extraAudioClips[i].onOffInput);
                                        break;
                                    case IRDSButtonEvents.GetButtonUp:
                                        inputAction = Input.GetButtonUp(extraAudioClips[i].onOffInput);
                                        break;
                                }

                                // Switch mode: each accepted press toggles between Play and Stop,
                                // and presses within 0.2 s of the last one are ignored.
                                if (extraAudioClips[i].isSwitch && inputAction && Time.time - extraAudioClips[i].lastimeButtonPress > 0.2f)
                                {
                                    extraAudioClips[i].lastimeButtonPress = Time.time;
                                    if (extraAudioClips[i].source.isPlaying)
                                    {
                                        extraAudioClips[i].source.Stop();
                                    }
                                    else
                                    {
                                        extraAudioClips[i].source.Play();
                                    }
                                }
                                else if (!extraAudioClips[i].isSwitch && inputAction)
                                {
                                    // Hold mode: a normal clip is started if idle. A one-shot clip
                                    // is fired again once rate seconds have passed, e.g. every 0.2
                                    // s by default.
                                    if (!extraAudioClips[i].source.isPlaying && !extraAudioClips[i].playOneShot)
                                    {
                                        extraAudioClips[i].source.Play();
                                    }
                                    if (extraAudioClips[i].playOneShot && Time.time - extraAudioClips[i].lastimeButtonPress > extraAudioClips[i].rate)
                                    {

                                        extraAudioClips[i].source.PlayOneShot(extraAudioClips[i].audio);
                                        extraAudioClips[i].lastimeButtonPress = Time.time;
                                    }

                                }
                                else if (!extraAudioClips[i].isSwitch && !extraAudioClips[i].playOneShot)
                                {
                                    // With no input, a held non-one-shot clip stops; one-shot
                                    // plays are left to finish.
                                    extraAudioClips[i].source.Stop();
                                }
                            }


                            break;
                    }
                }
            }

            // Curves apply after the options above, multiplying the volume and replacing the
            // pitch. They read the drivetrain, so they require one.
            if (extraAudioClips[i].useCurves)
            {
                if (extraAudioClips[i].engineDependent)
                {
                    extraAudioClips[i].source.volume *= extraAudioClips[i].rpmVol.Evaluate(drivetrain.Rpm) * extraAudioClips[i].throttleVol.Evaluate(drivetrain.throttleInput);
                    extraAudioClips[i].source.pitch = extraAudioClips[i].rpmPitch.Evaluate(drivetrain.Rpm);

                    // Rpm of exactly 0 stops the source. Otherwise it restarts when idle and the
                    // computed volume is not 0.
                    if (drivetrain.Rpm == 0)
                    {
                        extraAudioClips[i].source.Stop();
                    }
                    else if (!extraAudioClips[i].source.isPlaying && extraAudioClips[i].source.volume != 0)
                    {
                        extraAudioClips[i].source.Play();
                    }
                }
            }

        }

        // Clears the one-frame flags after every clip has seen them. avoiding, overtaking,
        // raceEnded and racePosition are left as they are.
        backfire = false;
        braking = false;
        collision = false;
        scratching = false;
        startingEngine = false;
        turboBlowingOff = false;
        currentCar = false;
        if (carInput.GetDrivetrain() != null)
        {
            // The drivetrain's up and down shift signals are cleared here, so they reach only this
            // frame's events.
            carInput.GetDrivetrain().shiftingDownSoundSignal = carInput.GetDrivetrain().shiftingUpSoundSignal = false;
        }

    }

    /// <summary>
    /// Fires a non-looping clip with PlayOneShot at the source's current volume and pitch. It
    /// honours the per-event play count and the time interval, and ignores looping clips.
    /// </summary>
    void PlaySoundByEvent(IRDSAudioClips audioClip)
    {
        bool playLimitReached = false;
        if (!audioClip.loop)
        {
            // The counter rises with every offered frame until it equals numberOfPlaysPerEvent.
            // For example, with 2 the first two frames of an event play, and later frames wait
            // until the caller resets the counter.
            if (audioClip.isPerNumberOfPlays)
            {
                if (audioClip.numberOfTimesPlayed < audioClip.numberOfPlaysPerEvent)
                {
                    audioClip.numberOfTimesPlayed++;
                }
                else
                {
                    playLimitReached = true;
                }
            }

            // Interval mode plays only when more than timeInterval seconds have passed since
            // lastTimePlayed. For example, with the count limit off and an interval of 1 s, a
            // condition held for 3 s plays about three times.
            if (audioClip.isTimeInterval && Time.time - audioClip.timeInterval > audioClip.lastTimePlayed && !playLimitReached)
            {
                audioClip.lastTimePlayed = Time.time;
                audioClip.source.volume = audioClip.source.volume;
                audioClip.source.pitch = audioClip.source.pitch;
                // Doppler is set to 0 on every event play, which overrides the dopplerLevel copied
                // in Start.
                audioClip.source.dopplerLevel = 0;
                audioClip.source.PlayOneShot(audioClip.audio);
            }
            else if (!playLimitReached && !audioClip.isTimeInterval)
            {
                audioClip.source.volume = audioClip.source.volume;
                audioClip.source.pitch = audioClip.source.pitch;
                audioClip.source.dopplerLevel = 0;
                audioClip.source.PlayOneShot(audioClip.audio);
            }
        }
    }
}
