/*
 * Drives the per-frame visuals of one car: steering wheel turn, brake lights, wheel and caliper
 * placement, skid marks, tire smoke and surface particles, and exhaust backfire and nitro flames
 * with their lights. Awake finds the scene's IRDSSkidmarks and picks legacy or Shuriken particles
 * for the track, grass and sand slots. Start spawns the exhaust effects, sizes the per-wheel state
 * arrays, builds tire smoke and looks up brake-light renderers and flares. Update then runs four
 * steps in a fixed order each frame unless time is paused. Per-wheel state such as the last skid
 * mark index and last emission positions is passed into IRDSSkidmarks and replaced by what it
 * returns, and the surface-sound flags on IRDSCarControllInput are rewritten on every frame.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Start reads IRDSCarControllInput, IRDSSoundController and IRDSDrivetrain from this same
/// GameObject, and places one exhaust effect at each child that carries an IRDSBackFireFinder.
/// </summary>
public class IRDSCarVisuals : MonoBehaviour
{
    public GameObject SteeringWheel;
    public UnityEngine.ParticleSystem backfireSystem;
    public UnityEngine.ParticleSystem nitroParticleSystem;
    public UnityEngine.Light[] backFireLights;

    public Light[] nitroLights;
    /// <summary>
    /// Indexed as [physics material][emitter][wheel]; holds the last position handed back by
    /// addParticle for each combination. Start sizes it to match the skid mark manager's material
    /// and emitter counts.
    /// </summary>
    public List<List<Vector3[]>> lastPosition;
    public ParticleSystem[] tireSmoke;
    public bool useTireSmoke;
    /// <summary>
    /// VisualSteeringMaxAngle is the steering wheel roll in degrees at full lock. Tire widths and
    /// wheel offsets are multiplied by the car's lossyScale.x wherever they are used.
    /// </summary>
    public float VisualSteeringMaxAngle, FrontTireWidth = 0.275f, RearTireWidth = 0.275f, FrontWheelOffset, RearWheelOffset;
    public IRDSWheel[] wheels;
    /// <summary>
    /// When true, brake lights are shown by turning their renderers on and off; when false, the
    /// renderers stay on and a float shader property carries the brightness.
    /// </summary>
    public bool onOffBrakeLightsRenderers;
    public Renderer[] brakeLightRenderers;
    /// <summary>
    /// Parallel to brakeLightRenderers and brakeLightMaterialIndices: slot i in each belongs to the
    /// same light.
    /// </summary>
    public Transform[] BrakeLightTransforms;
    /// <summary>
    /// Element 0 holds the backfire systems, one per exhaust finder; element 1 exists only when
    /// nitro has its own systems.
    /// </summary>
    private List<ParticleSystem[]> backFireParticleSystems;
    private LensFlare[] brakeLensFlares;
    private LensFlare[] extraLensFlares;
    /// <summary>
    /// Replaced in Start by an array with one sideways offset per wheel.
    /// </summary>
    private float[] wheelOffsets = new float[4];
    private IRDSCarControllInput carInput;
    private IRDSDrivetrain drivetrain;
    /// <summary>
    /// -1 means the wheel has no skid mark strip in progress, so the next mark starts a new strip
    /// instead of joining the last one.
    /// </summary>
    private int[] lastSkidMarkIndex;
    /// <summary>
    /// Last emission positions for each wheel, fed back into the matching IRDSSkidmarks call so it
    /// can continue from where it stopped.
    /// </summary>
    private Vector3[] lastSmokePosition, lastGrassPosition, lastPowderPosition;
    private float[] lastSkidMarkTime;
    /// <summary>
    /// lastParticleTime is set to -1 while a wheel off the track is nearly still.
    /// </summary>
    private float[] lastSmokeTime, lastParticleTime;
    private IRDSSkidmarks skidmarks;
    /// <summary>
    /// For each brake light, the index of the material whose intensity property is driven; 0 when
    /// no matching material was found.
    /// </summary>
    private int[] brakeLightMaterialIndices;
    private IRDSSoundController soundController;
    /// <summary>
    /// Skid intensity is the scaled slip speed minus skidEffectsThreshold; skidMarkThreshold and
    /// skidSmokeThreshold are then subtracted again from it for the mark and the smoke.
    /// </summary>
    public float skidSmokeThreshold = 0.15f;
    public float skidMarkThreshold = 0.1f;
    public float skidEffectsThreshold = 0.5f;
    public bool useBackFireLight = true;
    public float particleMultiplier = 1f;
    public float lightMultiplier = 1f;
    public float lightRange = 3.6f;
    public Color backFireLightColor = new Color32((byte)255, (byte)177, (byte)0, (byte)255);
    /// <summary>
    /// Added or subtracted once per Update call rather than per second, so the fade speed follows
    /// the frame rate.
    /// </summary>
    public float brakeIntensityRate = .2f;
    public bool useBackFireForNitro = true;
    public bool useNitroLight = true;
    public float nitroParticleMultiplier = 1f;
    public float nitroLightMultiplier = 1f;
    public float nitroLightRange = 3.6f;
    public Color nitroLightColor = new Color32((byte)255, (byte)177, (byte)0, (byte)255);
    public bool activateNitroEffect = true;
    public bool activateBackFireEffect = true;
    /// <summary>
    /// Name of the float shader property that carries the brake light brightness.
    /// </summary>
    public string propertyName = "_Intensity";
    /// <summary>
    /// Shared by the backfire and the separate nitro effect, so a burst from either one resets the
    /// timer for both.
    /// </summary>
    private float lastBackFireTime;
    /// <summary>
    /// Kept within 0 to 5 by brakeLight.
    /// </summary>
    private float brakeLightIntensity;
    /// <summary>
    /// Slots 0, 1 and 2 stand for the track, grass and sand emitters; true selects the legacy
    /// particle path.
    /// </summary>
    public bool[] useLegacyParticle = new bool[3];
    /// <summary>
    /// Smoothed steering value in -1..1 that the steering wheel model follows.
    /// </summary>
    private float visualSteer;
    private Camera mainCamera;


    /// <summary>
    /// Returns the manager found in Awake; this is null when the scene has none.
    /// </summary>
    public IRDSSkidmarks GetSkidmarks()
    {
        return this.skidmarks;
    }

    /// <summary>
    /// Getter and setter for the steering wheel's full-lock angle.
    /// </summary>
    public float GetVisualSteeringMaxAngle()
    {
        return this.VisualSteeringMaxAngle;
    }

    public void SetVisualSteeringMaxAngle(float newVal)
    {
        this.VisualSteeringMaxAngle = newVal;
    }

    /// <summary>
    /// Runs before Start, so the particle kind per slot is decided before any effect is spawned.
    /// </summary>
    void Awake()
    {
        // FindObjectOfType returns the first active instance it finds, or null; every skid and
        // particle path below checks for null before use.
        this.skidmarks = (IRDSSkidmarks)GameObject.FindObjectOfType(typeof(IRDSSkidmarks));
        // Guards against a serialized array that is missing or empty, since the three slots are
        // written right below.
        if (this.useLegacyParticle == null || this.useLegacyParticle.Length == 0)
        {
            this.useLegacyParticle = new bool[3];
        }
        if (this.skidmarks != null)
        {
            // Shuriken is chosen only when the first emitter exists, is not flagged legacy and has
            // a Shuriken system; any other case falls back to legacy. The grass and sand slots
            // below follow the same rule.
            if (this.skidmarks.trackPhysicMaterial.newParticlesEmitters.Count != 0 && this.skidmarks.trackPhysicMaterial.newParticlesEmitters[0].useLegacy == false && this.skidmarks.trackPhysicMaterial.newParticlesEmitters[0].shuriken != null)
            {

                this.useLegacyParticle[0] = false;
            }
            else
            {
                this.useLegacyParticle[0] = true;
            }
            if (this.skidmarks.grassPhysicMaterial.newParticlesEmitters.Count != 0 && this.skidmarks.grassPhysicMaterial.newParticlesEmitters[0].useLegacy == false && this.skidmarks.grassPhysicMaterial.newParticlesEmitters[0].shuriken != null)
            {

                this.useLegacyParticle[1] = false;
            }
            else
            {
                this.useLegacyParticle[1] = true;
            }
            if (this.skidmarks.sandPhysicMaterial.newParticlesEmitters.Count != 0 && this.skidmarks.sandPhysicMaterial.newParticlesEmitters[0].useLegacy == false && this.skidmarks.sandPhysicMaterial.newParticlesEmitters[0].shuriken != null)
            {

                this.useLegacyParticle[2] = false;
            }
            else
            {
                this.useLegacyParticle[2] = true;
            }
        }
    }

    void Start()
    {
        // Restores the default property name when the inspector field was cleared.
        if (this.propertyName == "")
        {
            this.propertyName = "_Intensity";
        }
        // Each finder marks one exhaust outlet; the number of finders sets the size of every
        // exhaust array below.
        IRDSBackFireFinder[] components = transform.GetComponentsInChildren<IRDSBackFireFinder>();
        this.backFireParticleSystems = new List<ParticleSystem[]>();
        // The backfire array is always added; a second array for nitro is added only when nitro
        // does not reuse the backfire flames.
        this.backFireParticleSystems.Add(new ParticleSystem[components.Length]);
        if (!this.useBackFireForNitro)
        {
            this.backFireParticleSystems.Add(new ParticleSystem[components.Length]);
        }
        // Both light arrays get one slot per finder, but slots are filled only when the matching
        // light option is on.
        this.backFireLights = new Light[components.Length];
        this.nitroLights = new Light[components.Length];
        int index = 0;
        GameObject obj;
        GameObject lightObject, nobj,nitroLightObject;
        if (this.backFireParticleSystems.Count != 0)
        {
            foreach (IRDSBackFireFinder finder in components)
            {
                // Without an assigned prefab, a particle prefab loaded from Resources is used
                // instead.
                if (this.backfireSystem == null)
                {
                    obj = Instantiate(Resources.Load("Efectos/BackFireParticles"), finder.transform.position,finder.transform.rotation) as GameObject;
                }
                else
                {
                    obj = Instantiate(this.backfireSystem.transform.gameObject, finder.transform.position, finder.transform.rotation) as GameObject;
                }
                if (this.useBackFireLight)
                {
                    // The light is parented to the particle object and sits 0.2 units forward
                    // along its local z. It starts disabled at zero intensity, and BackFireVisual
                    // switches it on during bursts.
                    lightObject = new GameObject();
                    lightObject.AddComponent<Light>();
                    lightObject.transform.parent = obj.transform;
                    lightObject.transform.localPosition = new Vector3(0f, 0f, .2f);
                    lightObject.transform.localEulerAngles = Vector3.zero;
                    this.backFireLights[index] = lightObject.GetComponent<Light>();
                    this.backFireLights[index].type = LightType.Point;
                    this.backFireLights[index].range = this.lightRange;
                    this.backFireLights[index].color = this.backFireLightColor;
                    this.backFireLights[index].intensity = 0f;
                    this.backFireLights[index].enabled = false;
                }
                // Reparenting to the car keeps the flame moving with the car after it was spawned
                // at the finder's world pose.
                this.backFireParticleSystems[0][index] = obj.GetComponent<ParticleSystem>();
                this.backFireParticleSystems[0][index].transform.parent = transform;
                index++;
            }
            if (!this.useBackFireForNitro)
            {
                // The index restarts so nitro slots line up one-to-one with the backfire slots of
                // the same finder.
                index = 0;
                foreach (IRDSBackFireFinder finder in components)
                {
                    if (this.nitroParticleSystem == null)
                    {
                        nobj = Instantiate(Resources.Load("Efectos/BackFireParticles"), finder.transform.position, finder.transform.rotation) as GameObject;
                    }
                    else
                    {
                        nobj = Instantiate(this.nitroParticleSystem.transform.gameObject, finder.transform.position, finder.transform.rotation) as GameObject;
                    }
                    
                    if (this.useNitroLight)
                    {
                        nitroLightObject = new GameObject();
                        nitroLightObject.AddComponent<Light>();
                        nitroLightObject.transform.parent = nobj.transform;
                        nitroLightObject.transform.localPosition = new Vector3(0f, 0f, .2f);
                        nitroLightObject.transform.localEulerAngles = Vector3.zero;
                        this.nitroLights[index] = nitroLightObject.GetComponent<Light>();
                        this.nitroLights[index].type = LightType.Point;
                        this.nitroLights[index].range = this.nitroLightRange;
                        this.nitroLights[index].color = this.nitroLightColor;
                        this.nitroLights[index].intensity = 0f;
                        this.nitroLights[index].enabled = false;
                    }

                    this.backFireParticleSystems[1][index] = nobj.GetComponent<ParticleSystem>();
                    this.backFireParticleSystems[1][index].transform.parent = transform;
                    index++;
                }
            }
        }
        this.carInput = (IRDSCarControllInput)GetComponent(typeof(IRDSCarControllInput));
        // Every per-wheel array is sized from carInput.Wheels, so all of them share the same wheel
        // index.
        this.wheelOffsets = new float[this.carInput.Wheels.Length];
        this.soundController = (IRDSSoundController)GetComponent(typeof(IRDSSoundController));
        this.drivetrain = (IRDSDrivetrain)GetComponent(typeof(IRDSDrivetrain));
        this.lastSkidMarkIndex = new int[this.carInput.Wheels.Length];
        this.lastSmokePosition = new Vector3[this.carInput.Wheels.Length];
        this.lastGrassPosition = new Vector3[this.carInput.Wheels.Length];
        this.lastPowderPosition = new Vector3[this.carInput.Wheels.Length];
        this.lastSkidMarkTime = new float[this.carInput.Wheels.Length];
        this.lastParticleTime = new float[this.carInput.Wheels.Length];
        this.lastSmokeTime = new float[this.carInput.Wheels.Length];
        // Stays empty when there is no skid mark manager; the code that reads it only runs when
        // the manager exists.
        this.lastPosition = new List<List<Vector3[]>>();
        if (this.skidmarks != null)
        {
            for (int j = 0; j < this.skidmarks.physicsMaterials.Count; j++)
            {
                this.lastPosition.Add(new List<Vector3[]>());
                for (int k = 0; k < this.skidmarks.physicsMaterials[j].newParticlesEmitters.Count; k++)
                {
                    this.lastPosition[j].Add(new Vector3[this.carInput.Wheels.Length]);
                }
            }
        }
        // Starts every wheel with no open strip and zeroed positions and times.
        for (int l = 0; l < this.carInput.Wheels.Length; l++)
        {
            this.lastSkidMarkIndex[l] = -1;
            this.lastSmokePosition[l] = Vector3.zero;
            this.lastGrassPosition[l] = Vector3.zero;
            this.lastPowderPosition[l] = Vector3.zero;
            this.lastSkidMarkTime[l] = 0f;
            this.lastParticleTime[l] = 0f;
            this.lastSmokeTime[l] = 0f;
        }
        // Must run before the first Update because it fills brakeLightRenderers and
        // brakeLensFlares, which brakeLight reads every frame.
        this.brakeLightMaterialIndices = this.getBrakeLights();
        index = 0;
        // Tire smoke and wheel offsets are only set up when the manager has at least one track
        // emitter.
        if (this.skidmarks != null && this.skidmarks.trackPhysicMaterial != null && this.skidmarks.trackPhysicMaterial.newParticlesEmitters != null && this.skidmarks.trackPhysicMaterial.newParticlesEmitters.Count > 0)
        {
            // A per-wheel smoke array is made only when the first track emitter has a Shuriken
            // tire system and is not legacy.
            if (this.skidmarks.trackPhysicMaterial.newParticlesEmitters[0].shurikenTire != null && !this.skidmarks.trackPhysicMaterial.newParticlesEmitters[0].useLegacy)
            {
                this.tireSmoke = new UnityEngine.ParticleSystem[this.carInput.Wheels.Length];
            }
            // When no array was created above, this checks whatever array the inspector assigned.
            if (this.tireSmoke.Length > 0)
            {
                this.useTireSmoke = true;
            }
            else
            {
                this.useTireSmoke = false;
            }
            foreach (IRDSWheel wheel in this.carInput.GetIRDSWheels())
            {
                // Right-side wheels get the positive offset and left-side wheels the negative one,
                // front and rear each using their own value. Example: FrontWheelOffset 0.05 at
                // scale 1 gives -0.05 for front-left and +0.05 for front-right.
                this.wheelOffsets[index] = (!wheel.isLeft && wheel.isFront) ? (this.FrontWheelOffset * transform.lossyScale.x) : ((wheel.isLeft && wheel.isFront) ? (this.FrontWheelOffset * -1f * transform.lossyScale.x) : ((wheel.isLeft && !wheel.isFront) ? (this.RearWheelOffset * -1f * transform.lossyScale.x) : (this.RearWheelOffset * transform.lossyScale.x)));
                if (this.skidmarks.trackPhysicMaterial.newParticlesEmitters[0].shurikenTire != null && !this.skidmarks.trackPhysicMaterial.newParticlesEmitters[0].useLegacy)
                {
                    // Each wheel gets its own smoke instance, parented beside the tire model so it
                    // follows the wheel's steering.
                    this.tireSmoke[index] = Instantiate(this.skidmarks.trackPhysicMaterial.newParticlesEmitters[0].shurikenTire);
                    this.tireSmoke[index].transform.parent = wheel.TireModel.transform.parent;
                    float tireWidth = (wheel.isFront) ? (this.FrontTireWidth * transform.lossyScale.x) : (this.RearTireWidth * transform.lossyScale.x);
                    // Left wheels face -90 degrees and sit half a tire width toward +x; right
                    // wheels mirror this. Example: width 0.275 gives ±0.1375.
                    if (wheel.isLeft)
                    {
                        this.tireSmoke[index].transform.localEulerAngles = new Vector3(0f, -90f, 0f);
                        this.tireSmoke[index].transform.localPosition = new Vector3(tireWidth / 2f, 0f, 0f);
                    }
                    else
                    {
                        this.tireSmoke[index].transform.localEulerAngles = new Vector3(0f, 90f, 0f);
                        this.tireSmoke[index].transform.localPosition = new Vector3(-(tireWidth / 2f), 0f, 0f);
                    }
                    // Scaled to the tire: radius on x and y, width on z.
                    this.tireSmoke[index].transform.localScale = new Vector3(wheel.Radius, wheel.Radius, tireWidth);
                }
                index++;
            }
        }
        // Wheels are read again here because tireModelVisuals loops over this array.
        this.wheels = GetComponent<IRDSCarControllInput>().GetIRDSWheels();
    }

    void Update()
    {
        // With time scale at zero nothing updates, so the per-frame brake fade and steering easing
        // stop while paused.
        if (Time.timeScale != 0f)
        {
            this.steeringWheelRotation();
            this.brakeLight(this.carInput.GetBrakeInput());
            this.tireModelVisuals();
            this.BackFireVisual();
        }
    }

    private void steeringWheelRotation()
    {
        if (this.SteeringWheel != null)
        {
            // Human driving eases the wheel toward the input; the pilot branch follows the first
            // wheel's actual steer instead.
            if (!this.carInput.carPilot)
            {
                // The step is the gap times 0.999, capped at 0.03 per frame. Example: from 0 to
                // input 1 the step is 0.03, so full lock takes about 34 frames; with a gap of 0.01
                // the step is 0.00999.
                if (this.carInput.steerInput > this.visualSteer)
                {
                    this.visualSteer += Mathf.Clamp(Mathf.Abs(this.visualSteer - this.carInput.steerInput) * 0.999f, 0f, 0.03f);
                }
                else if (this.carInput.steerInput < this.visualSteer)
                {
                    this.visualSteer -= Mathf.Clamp(Mathf.Abs(this.visualSteer - this.carInput.steerInput) * 0.999f, 0f, 0.03f);
                }
                else if (this.carInput.steerInput == 0f)
                {
                    this.visualSteer = 0f;
                }
                this.visualSteer = Mathf.Clamp(this.visualSteer, -1f, 1f);
                // Only the z rotation is written; x and y keep the model's current angles. The
                // sign is negated so positive steer rolls the wheel the opposite way on z.
                this.SteeringWheel.transform.localEulerAngles = new Vector3(this.SteeringWheel.transform.localEulerAngles.x, this.SteeringWheel.transform.localEulerAngles.y, -(this.visualSteer * this.VisualSteeringMaxAngle));
            }
            else
            {
                // Lerps from the last shown angle toward the first wheel's steer with t =
                // fixedDeltaTime × 40; for example, a 0.02 step gives t 0.8. The steer is stored
                // afterwards, so the next frame starts from it.
                this.SteeringWheel.transform.localEulerAngles = new Vector3(this.SteeringWheel.transform.localEulerAngles.x, this.SteeringWheel.transform.localEulerAngles.y, Mathf.Lerp(-this.visualSteer * this.VisualSteeringMaxAngle, -this.carInput.GetIRDSWheels()[0].AccumulatedSteer * this.VisualSteeringMaxAngle, Time.fixedDeltaTime * 40f));
                this.visualSteer = this.carInput.GetIRDSWheels()[0].AccumulatedSteer;
            }
        }
    }

    /// <summary>
    /// Ramps a brightness value up while braking and down when the input is zero; a negative input
    /// leaves it unchanged. At the default rate of 0.2 it takes 25 calls to reach the cap of 5.
    /// </summary>
    public void brakeLight(float brakeInput)
    {
        int materialSlot = 0;
        if (brakeInput > 0f)
        {
            this.brakeLightIntensity += this.brakeIntensityRate;
        }
        else if (brakeInput == 0f)
        {
            this.brakeLightIntensity -= this.brakeIntensityRate;
        }
        this.brakeLightIntensity = Mathf.Clamp(this.brakeLightIntensity, 0f, 5f);
        // Lights are shown at any brightness above zero. They are hidden only once the value is
        // exactly zero, which the clamp reaches on the way down.
        if (this.brakeLightIntensity > 0f && this.BrakeLightTransforms.Length != 0)
        {
            for (int i = 0; i < this.BrakeLightTransforms.Length; i++)
            {
                // materialSlot steps together with i, so light i uses its own material index from
                // getBrakeLights.
                if (this.onOffBrakeLightsRenderers)
                {
                    if (this.brakeLightRenderers[i])
                    {
                        this.brakeLightRenderers[i].enabled = true;
                    }
                }
                else if (this.brakeLightRenderers[i] && this.brakeLightRenderers[i].materials.Length != 0 && this.brakeLightRenderers[i].materials[this.brakeLightMaterialIndices[materialSlot]])
                {
                    this.brakeLightRenderers[i].materials[this.brakeLightMaterialIndices[materialSlot]].SetFloat(this.propertyName, this.brakeLightIntensity);
                }
                materialSlot++;
            }
            // Flares are switched on only when off, so repeated frames do not write the flag
            // again.
            if (this.brakeLensFlares.Length != 0)
            {
                for (int j = 0; j < this.brakeLensFlares.Length; j++)
                {
                    if (!this.brakeLensFlares[j].enabled)
                    {
                        this.brakeLensFlares[j].enabled = true;
                    }
                }
            }
        }
        else if (this.brakeLightIntensity == 0f)
        {
            // Same walk as above, but hiding renderers and writing the zero brightness to the
            // material.
            materialSlot = 0;
            if (this.BrakeLightTransforms.Length != 0)
            {
                for (int k = 0; k < this.BrakeLightTransforms.Length; k++)
                {
                    if (this.onOffBrakeLightsRenderers)
                    {
                        if (this.brakeLightRenderers[k])
                        {
                            this.brakeLightRenderers[k].enabled = false;
                        }
                    }
                    else if (this.brakeLightRenderers[k] && this.brakeLightRenderers[k].materials.Length != 0 && this.brakeLightRenderers[k].materials[this.brakeLightMaterialIndices[materialSlot]])
                    {
                        this.brakeLightRenderers[k].materials[this.brakeLightMaterialIndices[materialSlot]].SetFloat(this.propertyName, this.brakeLightIntensity);
                    }
                    materialSlot++;
                }
                if (this.brakeLensFlares.Length != 0)
                {
                    for (int l = 0; l < this.brakeLensFlares.Length; l++)
                    {
                        if (this.brakeLensFlares[l].enabled)
                        {
                            this.brakeLensFlares[l].enabled = false;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles ground effects, then places the tire, smoke and caliper models for each wheel from
    /// its physics state.
    /// </summary>
    private void tireModelVisuals()
    {
        // Cleared for all wheels first; any wheel on grass or gravel sets them again below, so
        // each flag is true when at least one wheel is on that surface.
        this.carInput.grassSound = false;
        this.carInput.gravelSound = false;
        for (int i = 0; i < this.wheels.Length; i++)
        {
            bool smokeActive = false;
            // Compression 0 is treated as the wheel being off the ground: no marks or particles
            // are made, and the strip is closed.
            if (this.skidmarks && this.wheels[i].Compression != 0f)
            {
                float elapsed = 0f;
                // A strip in progress measures time since its last mark; a new strip uses one
                // frame's delta.
                if (this.lastSkidMarkIndex[i] != -1)
                {
                    elapsed = Time.time - this.lastSkidMarkTime[i];
                }
                else
                {
                    elapsed = Time.deltaTime;
                }
                // The mark is pushed ahead along the wheel's velocity for the elapsed time, to
                // match where the wheel has moved since the hit was taken.
                Vector3 skidOffset = this.wheels[i].WheelVelocity * elapsed;
                Vector3 hitPoint = Vector3.zero;
                Vector3 normal = Vector3.zero;
                Collider collider = this.wheels[i].GetHit().collider;
                hitPoint = this.wheels[i].GetHit().point;
                normal = this.wheels[i].GetHit().normal;

                if (collider)
                {
                    float tireWidth = (this.wheels[i].isFront) ? (this.FrontTireWidth * transform.lossyScale.x) : (this.RearTireWidth * transform.lossyScale.x);
                    // Counts as track when the collider has no physic material and the default
                    // settings use track particles, or when its material's dynamic friction is
                    // exactly 1.
                    if(collider.sharedMaterial == null && this.skidmarks.defaulNoPhysicMaterial.useTrackParticles ||
                        collider.sharedMaterial != null && collider.sharedMaterial.dynamicFriction == 1f)
                    {
                        // The first track material seen is stored in the manager's track slot. The
                        // return leaves the whole method, so the other wheels and all model
                        // placement skip that frame.
                        if(this.skidmarks.trackPhysicMaterial.physicsMaterials == null && collider.sharedMaterial != null && collider.sharedMaterial.dynamicFriction == 1f)
                        {
                            this.skidmarks.trackPhysicMaterial.physicsMaterials = collider.sharedMaterial;
                            return;
                        }
                        // Wheel slip as a fraction of its maximum; smoke from the tire needs more
                        // than 0.8.
                        float slipRatio = Mathf.Abs(this.wheels[i].CurrentSlipRatio / this.wheels[i].MaxSlipRatio);
                        // Example: slip velocity 10 gives 0.7 − 0.5 = 0.2 with the default
                        // threshold, so a mark of strength 0.2 − 0.1 = 0.1 and smoke of 0.2 − 0.15
                        // = 0.05 follow.
                        float skidIntensity = Mathf.Abs(this.wheels[i].SlipVelocity) * 0.07f - this.skidEffectsThreshold;
                        if (skidIntensity > 0f)
                        {
                            // Marks are added at most once per fixed step, apart from the first
                            // mark of a new strip.
                            if (this.lastSkidMarkIndex[i] == -1 || elapsed > Time.fixedDeltaTime)
                            {
                                // The alignment of velocity with the wheel's forward axis narrows
                                // the mark when sliding sideways, down to 35% of the tire width.
                                float directionFactor = Mathf.Clamp(Mathf.Abs(Vector3.Dot(this.wheels[i].WheelVelocity.normalized, this.wheels[i].GetIRDSWheelTransform().forward)), 0.35f, 1f);
                                // The previous index is passed in, and the returned index is kept
                                // so the next mark joins the same strip.
                                this.lastSkidMarkIndex[i] = this.skidmarks.AddSkidMark(hitPoint + skidOffset + this.wheels[i].transform.right * this.wheelOffsets[i],normal, skidIntensity - this.skidMarkThreshold, this.lastSkidMarkIndex[i], tireWidth * directionFactor);
                                this.lastSkidMarkTime[i] = Time.time;
                            }
                            Vector3 smokePosition;
                            if (slipRatio > 0.8f)
                            {
                                smokeActive = true;
                                // Smoke starts at the tire's bottom, at a random point across its
                                // width.
                                smokePosition = this.wheels[i].TireModel.transform.position - this.wheels[i].TireModel.transform.up * this.wheels[i].Radius + this.wheels[i].TireModel.transform.right * UnityEngine.Random.Range(-tireWidth / 2f, tireWidth / 2f);
                                if (this.useLegacyParticle[0])
                                {
                                this.lastSmokePosition[i] = this.skidmarks.addSmoke(smokePosition, normal, skidIntensity - this.skidSmokeThreshold, this.wheels[i].WheelVelocity, this.wheels[i], this.lastSmokePosition[i], this.lastSmokeTime[i], this.wheels[i].Radius, true, false);
                                }
                                else
                                {
                                    // The Shuriken tire smoke starts only if it is stopped, the
                                    // surface slip offset is positive and the car speed is at most
                                    // 12. The placement code below stops it above that speed.
                                    if (this.useTireSmoke && this.tireSmoke[i].isStopped && this.wheels[i].MaterialSlipOffset > 0f && this.carInput.GetCarSpeed() <= 12f)
                                    {
                                        
                                        this.tireSmoke[i].Play();
                                    }
                                    this.lastSmokePosition[i] = this.skidmarks.addSmoke(smokePosition, normal, skidIntensity - this.skidSmokeThreshold, this.wheels[i].WheelVelocity, this.wheels[i], this.lastSmokePosition[i], this.lastSmokeTime[i], this.wheels[i].Radius, true, true);
                                }
                            }
                            // A second smoke puff is emitted at the contact point on every
                            // skidding frame, whether or not the 0.8 slip ratio was reached.
                            smokePosition = hitPoint + this.wheels[i].TireModel.transform.right * UnityEngine.Random.Range(-tireWidth / 2f, tireWidth / 2f);
                            if (this.useLegacyParticle[0])
                            {
                                this.lastSmokePosition[i] = this.skidmarks.addSmoke(smokePosition, normal, skidIntensity - this.skidSmokeThreshold, this.wheels[i].WheelVelocity, this.wheels[i], this.lastSmokePosition[i], this.lastSmokeTime[i], this.wheels[i].Radius, false, false);
                            }
                            else
                            {
                                this.lastSmokePosition[i] = this.skidmarks.addSmoke(smokePosition, normal, skidIntensity - this.skidSmokeThreshold, this.wheels[i].WheelVelocity, this.wheels[i], this.lastSmokePosition[i], this.lastSmokeTime[i], this.wheels[i].Radius, false, true);
                            }
                            this.lastSmokeTime[i] = Time.time;
                        }
                        else
                        {
                            // Slip below the threshold closes the strip, so the next skid starts a
                            // new one.
                            this.lastSkidMarkIndex[i] = -1;
                        }
                    }
                    else
                    {
                        // Off the track no marks are drawn, so any strip in progress is closed.
                        this.lastSkidMarkIndex[i] = -1;
                        if (Mathf.Abs(this.wheels[i].AngularVelocity) > 0.1f)
                        {
                            // Example: slip velocity 0 gives |0 − 0.7| = 0.7, slip velocity 10
                            // gives 0, and slip velocity 20 gives 0.7 again.
                            float particleIntensity = Mathf.Abs(this.wheels[i].SlipVelocity * 0.07f - 0.7f);
                            // Shifted sideways by the wheel offset and by a random spot across the
                            // tire width.
                            Vector3 particlePosition = hitPoint + this.wheels[i].transform.right * this.wheelOffsets[i] + this.wheels[i].TireModel.transform.right * UnityEngine.Random.Range(-tireWidth / 2f, tireWidth / 2f);
                            // The negative codes select the built-in surfaces, -1 emits nothing,
                            // and any other value indexes the manager's physicsMaterials list.
                            switch (this.wheels[i].materialIndex)
                            {
                                case -5:
                                    // A collider with no physic material uses the default
                                    // settings' grass and sand flags.
                                    if (collider.sharedMaterial == null)
                                    {
                                        if (this.skidmarks.defaulNoPhysicMaterial.useGrassParticles)
                                        {
                                            this.carInput.grassSound = true;
                                            if (this.useLegacyParticle[1])
                                            {
                                                this.lastGrassPosition[i] = this.skidmarks.addGrass(particlePosition, normal, particleIntensity, this.wheels[i].WheelVelocity, this.wheels[i].GetIRDSWheelTransform(), this.lastGrassPosition[i], this.lastParticleTime[i], false);
                                            }
                                            else
                                            {
                                                this.lastGrassPosition[i] = this.skidmarks.addGrass(particlePosition, normal, particleIntensity, this.wheels[i].WheelVelocity, this.wheels[i].GetIRDSWheelTransform(), this.lastGrassPosition[i], this.lastParticleTime[i], true);
                                            }
                                        }
                                        if (this.skidmarks.defaulNoPhysicMaterial.useSandParticles)
                                        {
                                            this.carInput.gravelSound = true;
                                            if (this.useLegacyParticle[2])
                                            {
                                                this.lastPowderPosition[i] = this.skidmarks.addPowder(particlePosition, normal, particleIntensity, this.wheels[i].WheelVelocity, this.wheels[i].GetIRDSWheelTransform(), this.lastPowderPosition[i], this.lastParticleTime[i], false);
                                            }
                                            else
                                            {
                                                this.lastPowderPosition[i] = this.skidmarks.addPowder(particlePosition, normal, particleIntensity, this.wheels[i].WheelVelocity, this.wheels[i].GetIRDSWheelTransform(), this.lastPowderPosition[i], this.lastParticleTime[i], true);
                                            }
                                        }
                                        break;
                                    }
                                    else
                                    {
                                        // A named material is stored in the grass-and-sand, grass
                                        // or sand slot by whether its lower-cased name contains
                                        // those words, and only while that slot is empty. No
                                        // particles are emitted for this wheel on that frame.
                                        if (this.skidmarks.grassSandPhysicMaterial.physicsMaterials == null && collider.sharedMaterial.name.ToLower().Contains("grass") && collider.sharedMaterial.name.ToLower().Contains("sand"))
                                        {
                                            this.skidmarks.grassSandPhysicMaterial.physicsMaterials = collider.sharedMaterial;
                                        }
                                        else if (this.skidmarks.grassPhysicMaterial.physicsMaterials == null && collider.sharedMaterial.name.ToLower().Contains("grass") && !collider.sharedMaterial.name.ToLower().Contains("sand"))
                                        {
                                            this.skidmarks.grassPhysicMaterial.physicsMaterials = collider.sharedMaterial;
                                        }
                                        if (this.skidmarks.sandPhysicMaterial.physicsMaterials == null && collider.sharedMaterial.name.ToLower().Contains("sand") && !collider.sharedMaterial.name.ToLower().Contains("grass"))
                                        {
                                            this.skidmarks.sandPhysicMaterial.physicsMaterials = collider.sharedMaterial;
                                        }
                                    }
                                    break;
                                // This code makes both grass and powder particles and sets both
                                // surface sounds.
                                case -4:
                                    this.carInput.grassSound = true;
                                    if (this.useLegacyParticle[1])
                                    {
                                        this.lastGrassPosition[i] = this.skidmarks.addGrass(particlePosition, normal, particleIntensity, this.wheels[i].WheelVelocity, this.wheels[i].GetIRDSWheelTransform(), this.lastGrassPosition[i], this.lastParticleTime[i], false);
                                    }
                                    else
                                    {
                                        this.lastGrassPosition[i] = this.skidmarks.addGrass(particlePosition, normal, particleIntensity, this.wheels[i].WheelVelocity, this.wheels[i].GetIRDSWheelTransform(), this.lastGrassPosition[i], this.lastParticleTime[i], true);
                                    }
                                    this.carInput.gravelSound = true;
                                    if (this.useLegacyParticle[2])
                                    {
                                        this.lastPowderPosition[i] = this.skidmarks.addPowder(particlePosition, normal, particleIntensity, this.wheels[i].WheelVelocity, this.wheels[i].GetIRDSWheelTransform(), this.lastPowderPosition[i], this.lastParticleTime[i], false);
                                    }
                                    else
                                    {
                                        this.lastPowderPosition[i] = this.skidmarks.addPowder(particlePosition, normal, particleIntensity, this.wheels[i].WheelVelocity, this.wheels[i].GetIRDSWheelTransform(), this.lastPowderPosition[i], this.lastParticleTime[i], true);
                                    }
                                    break;
                                case -3:
                                    this.carInput.gravelSound = true;
                                    if (this.useLegacyParticle[2])
                                    {
                                        this.lastPowderPosition[i] = this.skidmarks.addPowder(particlePosition, normal, particleIntensity, this.wheels[i].WheelVelocity, this.wheels[i].GetIRDSWheelTransform(), this.lastPowderPosition[i], this.lastParticleTime[i], false);
                                    }
                                    else
                                    {
                                        this.lastPowderPosition[i] = this.skidmarks.addPowder(particlePosition, normal, particleIntensity, this.wheels[i].WheelVelocity, this.wheels[i].GetIRDSWheelTransform(), this.lastPowderPosition[i], this.lastParticleTime[i], true);
                                    }
                                    break;
                                case -2:
                                    this.carInput.grassSound = true;
                                    if (this.useLegacyParticle[1])
                                    {
                                        this.lastGrassPosition[i] = this.skidmarks.addGrass(particlePosition, normal, particleIntensity, this.wheels[i].WheelVelocity, this.wheels[i].GetIRDSWheelTransform(), this.lastGrassPosition[i], this.lastParticleTime[i], false);
                                    }
                                    else
                                    {
                                        this.lastGrassPosition[i] = this.skidmarks.addGrass(particlePosition, normal, particleIntensity, this.wheels[i].WheelVelocity, this.wheels[i].GetIRDSWheelTransform(), this.lastGrassPosition[i], this.lastParticleTime[i], true);
                                    }
                                    break;
                                default:
                                    // Every emitter of the surface is tried; legacy emitters need
                                    // an emitter object, and others need a Shuriken system. The
                                    // result is stored per surface, emitter and wheel.
                                    for (int j = 0; j < this.skidmarks.physicsMaterials[this.wheels[i].materialIndex].newParticlesEmitters.Count; j++)
                                    {
                                        if (this.skidmarks.physicsMaterials[this.wheels[i].materialIndex].newParticlesEmitters[j].useLegacy && this.skidmarks.physicsMaterials[this.wheels[i].materialIndex].newParticlesEmitters[j].emitter != null)
                                        {
                                            this.lastPosition[this.wheels[i].materialIndex][j][i] = this.skidmarks.addParticle(particlePosition, normal, particleIntensity, this.wheels[i].WheelVelocity, this.wheels[i], this.lastPosition[this.wheels[i].materialIndex][j][i], this.lastParticleTime[i], this.wheels[i].materialIndex, j, false);
                                        }
                                        else if (this.skidmarks.physicsMaterials[this.wheels[i].materialIndex].newParticlesEmitters[j].shuriken != null)
                                        {
                                            this.lastPosition[this.wheels[i].materialIndex][j][i] = this.skidmarks.addParticle(particlePosition, normal, particleIntensity, this.wheels[i].WheelVelocity, this.wheels[i], this.lastPosition[this.wheels[i].materialIndex][j][i], this.lastParticleTime[i], this.wheels[i].materialIndex, j,true);
                                        }
                                    }
                                    break;
                                case -1:
                                    break;
                            }
                            // Marks the time of this emission for the wheel, which the next
                            // particle calls receive.
                            this.lastParticleTime[i] = Time.time;
                            this.lastSkidMarkIndex[i] = -1;
                        }
                        else
                        {
                            // A wheel that is nearly still (|angular velocity| ≤ 0.1) emits
                            // nothing, and -1 marks it as idle.
                            this.lastParticleTime[i] = -1f;
                            this.lastSkidMarkIndex[i] = -1;
                        }
                    }
                }
            }
            else
            {
                // Also reached when there is no skid mark manager.
                this.lastSkidMarkIndex[i] = -1;
            }
            Vector3 localPosition = Vector3.zero;
            bool isLeft = this.wheels[i].isLeft;
            // The camber sign is flipped for right wheels so both sides tilt in mirror image.
            float camberAngle = (!isLeft) ? (-this.wheels[i].CurrentCamberAngle) : this.wheels[i].CurrentCamberAngle;
            if (this.wheels[i].TireModel != null)
            {
                if(this.useTireSmoke)
                {
                    // The smoke follows the tire's current height, and each frame its z angle
                    // turns 4 degrees. The direction of turn is set by the wheel's side and its
                    // spin direction.
                    tireSmoke[i].transform.localPosition = new Vector3(tireSmoke[i].transform.localPosition.x, this.wheels[i].TireModel.transform.localPosition.y , tireSmoke[i].transform.localPosition.z);
                    tireSmoke[i].transform.localEulerAngles = new Vector3(0f, tireSmoke[i].transform.localEulerAngles.y, tireSmoke[i].transform.localEulerAngles.z + 4f * ((isLeft)? -1 : 1) * Mathf.Sign(this.wheels[i].AngularVelocity));
                    
                    // Smoke that was not fed this frame, or that runs at a speed above 12, is
                    // stopped.
                    if (!smokeActive || (this.carInput.GetCarSpeed() > 12f))
                    {
                        if(this.tireSmoke[i].isPlaying)
                        {
                            this.tireSmoke[i].Stop();
                        }
                    }
                }

                // Spin comes from the accumulated rotation in radians, and steer from the maximum
                // steer angle times the accumulated steer.
                this.wheels[i].TireModel.transform.localEulerAngles = new Vector3(Mathf.Rad2Deg * this.wheels[i].AccumulatedRotation, this.wheels[i].MaxSteeringAngle * this.wheels[i].AccumulatedSteer, 0f);
                switch (this.wheels[i].suspensionType)
                {
                    case IRDSWheel.SuspensionType.Old:
                        // The tire eases toward (Compression − 1) × travel at rate deltaTime × 35.
                        // Example: compression 1 rests at 0 and compression 0 drops to −travel.
                        localPosition = (this.wheels[i].TireModel.transform.localPosition = Vector3.up * Mathf.Lerp(this.wheels[i].TireModel.transform.localPosition.y, (this.wheels[i].Compression - 1f) * this.wheels[i].SuspensionTravel, Time.deltaTime * 35f));
                        this.wheels[i].GetCamberTransform().localEulerAngles = new Vector3(this.wheels[i].tireAngles.x, this.wheels[i].tireAngles.y, this.wheels[i].tireAngles.z + camberAngle);
                        break;
                    case IRDSWheel.SuspensionType.Basic:
                        Vector3 wheelPosition = this.wheels[i].basicSuspension.GetWheelPosition(this.wheels[i].Compression, this.wheels[i].SuspensionTravel);
                        // Height comes from the basic suspension geometry, measured from the
                        // wheel's rest position minus the travel.
                        localPosition = (this.wheels[i].TireModel.transform.localPosition = new Vector3(0f, wheelPosition.y - this.wheels[i].wheelLocalPosition.y - this.wheels[i].SuspensionTravel, 0f));
                        this.wheels[i].GetIRDSWheelTransform().localEulerAngles = new Vector3(this.wheels[i].tireAngles.x, this.wheels[i].tireAngles.y, this.wheels[i].tireAngles.z + camberAngle);
                        break;
                    case IRDSWheel.SuspensionType.MacPherson:
                        // The rotation is reset to pure camber before the mount rotation is
                        // multiplied in, so the mount rotation does not build up from frame to
                        // frame.
                        this.wheels[i].GetIRDSWheelTransform().localEulerAngles = new Vector3(0f, 0f, camberAngle);
                        Vector3 wheelPosition2 = this.wheels[i].macPhersonSuspension.GetWheelPosition(this.wheels[i].Compression, this.wheels[i].SuspensionTravel, this.wheels[i].wheelLocalPosition, this.wheels[i].isLeft);
                        // Only x and z are measured from the wheel's rest position; y is used as
                        // returned.
                        localPosition = (this.wheels[i].TireModel.transform.localPosition = new Vector3(wheelPosition2.x - this.wheels[i].wheelLocalPosition.x, wheelPosition2.y, wheelPosition2.z - this.wheels[i].wheelLocalPosition.z));
                        this.wheels[i].GetIRDSWheelTransform().localRotation *= this.wheels[i].macPhersonSuspension.mountrot;
                        break;

                    case IRDSWheel.SuspensionType.Double_Whishbone:
                        this.wheels[i].GetIRDSWheelTransform().localEulerAngles = new Vector3(0, 0, camberAngle);
                        Vector3 tvec = this.wheels[i].wishBoneSuspension.GetWheelPosition(this.wheels[i].Compression, this.wheels[i].wheelLocalPosition , this.wheels[i].SuspensionTravel, this.wheels[i].isLeft);
                        localPosition = this.wheels[i].TireModel.transform.localPosition = new Vector3(tvec.x - this.wheels[i].wheelLocalPosition.x, tvec.y, tvec.z - this.wheels[i].wheelLocalPosition.z);
                        this.wheels[i].GetIRDSWheelTransform().localRotation *= this.wheels[i].wishBoneSuspension.mountrot;
                        break;
                }
            }
            // The caliper copies the tire's position, steer and camber but not its spin. When
            // there is no tire model, it goes to the local origin.
            if (this.wheels[i].CaliperModel != null)
            {
                this.wheels[i].CaliperModel.transform.localPosition = localPosition;
                this.wheels[i].CaliperModel.transform.localEulerAngles = new Vector3(this.wheels[i].CaliperModel.transform.localEulerAngles.x, this.wheels[i].MaxSteeringAngle * this.wheels[i].AccumulatedSteer, camberAngle);
            }
        }
    }

    /// <summary>
    /// Fills brakeLightRenderers and brakeLensFlares, and returns the material index to drive for
    /// each brake light. Null transforms leave an empty renderer slot and index 0.
    /// </summary>
    private int[] getBrakeLights()
    {
        int[] materialIndices = new int[this.BrakeLightTransforms.Length];
        int flareIndex = 0;
        int lightIndex = 0;
        int flareCount = 0;
        this.brakeLightRenderers = new Renderer[this.BrakeLightTransforms.Length];
        if (this.BrakeLightTransforms.Length == 0)
        {
            // With no brake lights the flare array stays unset; brakeLight checks the transform
            // count before touching it.
            return materialIndices;
        }
        LensFlare[] flares;
        LensFlare[,] flareGrid;
        int flareWidth = 0;
        foreach (Transform lightTransform in this.BrakeLightTransforms)
        {
            if (lightTransform != null)
            {
                // The largest flare count under any one light sets the grid width.
                flareWidth = Mathf.Max(flareWidth, lightTransform.GetComponentsInChildren<LensFlare>().Length);
            }
        }
        // One row per light and one column per flare; rows with fewer flares leave null cells.
        flareGrid = new LensFlare[this.BrakeLightTransforms.Length, flareWidth];
        foreach (Transform lightTransform in this.BrakeLightTransforms)
        {
            if (lightTransform != null)
            {
                this.brakeLightRenderers[lightIndex] = lightTransform.GetComponent<Renderer>();
                flares = lightTransform.GetComponentsInChildren<LensFlare>();
                flareCount += flares.Length;
                for (int j = 0; j < flares.Length; j++)
                {
                    flareGrid[lightIndex, flareIndex] = flares[j];
                    flareIndex++;
                }
            }
            flareIndex = 0;
            lightIndex++;
        }
        // Flattening in row order groups the flares by light. Null cells are skipped, so the array
        // holds exactly flareCount entries.
        this.brakeLensFlares = new LensFlare[flareCount];
        int flatIndex = 0;
        for (int k = 0; k < this.BrakeLightTransforms.Length; k++)
        {
            for (int l = 0; l < flareWidth; l++)
            {
                if (flareGrid[k, l] != null)
                {
                    this.brakeLensFlares[flatIndex] = flareGrid[k, l];
                    flatIndex++;
                }
            }
        }
        flareIndex = 0;
        lightIndex = 0;
        if (this.BrakeLightTransforms.Length != 0)
        {
            for (int m = 0; m < this.BrakeLightTransforms.Length; m++)
            {
                if (this.BrakeLightTransforms[m] != null && this.BrakeLightTransforms[m].GetComponent<Renderer>())
                {
                    // If several materials use the emissive light shader, the last one wins; if
                    // none do, the index stays 0.
                    for (int n = 0; n < this.BrakeLightTransforms[m].GetComponent<Renderer>().materials.Length; n++)
                    {
                        if (this.BrakeLightTransforms[m].GetComponent<Renderer>().materials[n] && this.BrakeLightTransforms[m].GetComponent<Renderer>().materials[n].shader.name == "Car/LightsEmmissive")
                        {
                            materialIndices[lightIndex] = n;
                        }
                    }
                }
                lightIndex++;
            }
        }
        return materialIndices;
    }

    /// <summary>
    /// Fires backfire and nitro flames in random bursts. Between bursts the lights flicker, and the
    /// effects are switched off when their conditions end.
    /// </summary>
    private void BackFireVisual()
    {
        if (this.backFireParticleSystems.Count != 0)
        {
            if (this.carInput.GetDrivetrain())
            {
                // The && operators bind first: backfire needs the effect enabled, RPM above
                // MaxRpm/1.2 and throttle under 0.25. Shared nitro needs nitro enabled, fuel above
                // zero and useNitro set. Example: MaxRpm 7200 gives a 6000 threshold.
                if (this.activateBackFireEffect && this.drivetrain.Rpm > this.drivetrain.MaxRpm / 1.2f && this.drivetrain.throttleInput < 0.25f || (this.activateNitroEffect && this.drivetrain.nitroFuel > 0f && this.drivetrain.useNitro && this.useBackFireForNitro))
                {
                    float backFireSize = 0f;
                    if (this.backFireParticleSystems[0].Length != 0)
                    {
                        // Size scales with current power relative to original power; zero power
                        // counts as 0.2% of the original. Example: full power gives 0.2 × 745.6999
                        // ≈ 149.1, and zero power about 0.298.
                        backFireSize = ((this.drivetrain.currentPower == 0f) ? (this.drivetrain.OriginalPower) * 0.002f : this.drivetrain.currentPower) / this.drivetrain.OriginalPower * 0.2f * 745.6999f;
                    }
                    float lightIntensity = backFireSize * this.lightMultiplier;
                    // A burst fires once the time since the last burst exceeds a random 0.001–1
                    // second, so the gap between bursts is uneven.
                    if (Time.time - Random.Range(0.001f, 1f) > this.lastBackFireTime)
                    {
                        for (int i = 0; i < this.backFireParticleSystems[0].Length; i++)
                        {
                            this.backFireParticleSystems[0][i].startSize = backFireSize * this.particleMultiplier;
                            this.backFireParticleSystems[0][i].enableEmission = true;
                            this.backFireParticleSystems[0][i].Play();
                            
                        }
                        if (this.useBackFireLight)
                        {
                            for (int j = 0; j < this.backFireLights.Length; j++)
                            {
                                this.backFireLights[j].enabled = true;
                                this.backFireLights[j].intensity = lightIntensity * 2f;
                            }
                        }
                        // The sound plays only on backfire bursts; the separate nitro burst below
                        // plays none.
                        this.soundController.BackFire();
                        this.lastBackFireTime = Time.time;
                    }
                    else if (this.useBackFireLight)
                    {
                        // Between bursts each light alternates between off and full every frame,
                        // which makes the flicker.
                        for (int k = 0; k < this.backFireLights.Length; k++)
                        {
                            if (this.backFireLights[k].intensity == 0f)
                            {
                                this.backFireLights[k].intensity = lightIntensity * 2f;
                            }
                            else
                            {
                                this.backFireLights[k].intensity = 0f;
                            }
                        }
                    }
                }
                else
                {
                    // Stopping emission lets flames already out finish, while the lights are
                    // cleared at once.
                    for (int l = 0; l < this.backFireParticleSystems[0].Length; l++)
                    {
                        this.backFireParticleSystems[0][l].enableEmission = false;
                    }
                    if (this.useBackFireLight)
                    {
                        for (int m = 0; m < this.backFireLights.Length; m++)
                        {
                            this.backFireLights[m].intensity = 0f;
                            this.backFireLights[m].enabled = false;
                        }
                    }
                }
                // The separate nitro effect uses the same size formula and burst timer as the
                // backfire, with its own multipliers.
                if (this.activateNitroEffect && this.drivetrain.nitroFuel > 0f && this.drivetrain.useNitro && !this.useBackFireForNitro)
                {
                    float nitroSize = ((this.drivetrain.currentPower == 0f) ? (this.drivetrain.OriginalPower) * 0.002f : this.drivetrain.currentPower) / this.drivetrain.OriginalPower * 0.2f * 745.6999f;
                    float nitroIntensity = nitroSize * this.nitroLightMultiplier;
                    if (Time.time - Random.Range(0.001f, 1f) > this.lastBackFireTime)
                    {
                        for (int i = 0; i < this.backFireParticleSystems[1].Length; i++)
                        {
                            this.backFireParticleSystems[1][i].startSize = nitroSize * this.nitroParticleMultiplier;
                            this.backFireParticleSystems[1][i].enableEmission = true;
                            this.backFireParticleSystems[1][i].Play();
                        }
                        if (this.useNitroLight)
                        {
                            for (int j = 0; j < this.nitroLights.Length; j++)
                            {
                                this.nitroLights[j].enabled = true;
                                this.nitroLights[j].intensity = nitroIntensity * 2f;
                            }
                        }
                        this.lastBackFireTime = Time.time;
                    }
                    else if (this.useNitroLight)
                    {
                        for (int j = 0; j < this.nitroLights.Length; j++)
                        {
                            if (this.nitroLights[j].intensity == 0f)
                            {
                                this.nitroLights[j].intensity = nitroIntensity * 2f;
                            }
                            else
                            {
                                this.nitroLights[j].intensity = 0f;
                            }
                        }
                    }
                }
                else if (!this.useBackFireForNitro)
                {
                    for (int k = 0; k < this.backFireParticleSystems[1].Length; k++)
                    {
                        this.backFireParticleSystems[1][k].enableEmission = false;
                    }
                    if (this.useNitroLight)
                    {
                        for (int l = 0; l < this.nitroLights.Length; l++)
                        {
                            this.nitroLights[l].intensity = 0f;
                            this.nitroLights[l].enabled = false;
                        }
                    }
                }
            }
        }
    }
}
