/*
 * Stores a large set of public race configuration values, most with defaults, that Unity
 * serializes and the Inspector can edit. The only behavior is in Awake, which reads destroy once.
 * When destroy is false, Awake marks the whole GameObject to survive scene loads, so the values
 * set in one scene stay available in the next.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class IRDSLevelLoadVariables : MonoBehaviour
{
    public string[] driversNames;
    public string playerName;
    public int numberOfAiCars;
    public int levelOfAICarsMin;
    public int levelOfAICarsMax;
    /// <summary>
    /// Color32 stores each channel as a byte from 0 to 255.
    /// </summary>
    public Color32[] selectedCarColor;
    public Color32[] carAiColors;
    public bool threeWideStyle;
    public int laps;
    public bool controlDigital;
    public bool initialPreviewOnRace = true;
    public string trackToRace = "";
    public string selectedCar = "";
    public bool automaticGearShifting;
    public bool pitsAutoPilot;
    public bool disableDamage;
    public bool autoSteering;
    public bool autoBrake;
    public bool autoThrottle;
    public bool AIcarDemo;
    public bool respwanActive = true;
    public bool respawnAtWP = true;
    public float respawnTime = 3f;
    public float unstuckTime = 2f;
    public bool automaticClutch = true;
    public bool startEngineOnStart = true;
    public int fuelComsumptionMultiplier = 1;
    public string preferredCameraView = "";
    /// <summary>
    /// Only Awake reads this, so changing it at runtime neither keeps nor releases the object; the
    /// default true leaves the object tied to its scene.
    /// </summary>
    public bool destroy = true;
    public bool randomAIDrivers = true;
    public bool activateNitroForAI = true;
    public bool activateNitroForPlayers = true;
    public float agresivenessMultiplier = 1f;
    public Shader[] carShader;
    public string[] shaderColorPropertyName;
    public float copBrakeRange = 10f;
    public float copLockOnDistance = 5f;
    public float copPatrolSpeed = 27f;
    public bool dontAddCops = true;
    public bool randomGrid = true;
    public bool randomGridAI = true;
    public float initialViewSpeed = 50f;
    public float lastManStandingCounterTime = 25f;
    void Awake()
    {
        // Awake runs before any Start in the scene, so the persistence choice is made before other
        // components' Start methods run.
        setDestroyOnLoad(destroy);
    }

    /// <summary>
    /// A true argument does nothing, which leaves Unity's normal unloading with the scene in place.
    /// </summary>
    private void setDestroyOnLoad(bool destroyOnLoad)
    {
        if (!destroyOnLoad)
        {
            // This applies to the whole GameObject and every component on it; Unity only honours
            // it for root objects, so a child object would still be unloaded with its scene.
            DontDestroyOnLoad(transform.gameObject);
        }
    }

    public string[] carsFolders;
    public bool activateNitro;
    public bool activateCopMode;
    public int numberOfCops;
    public string[] copCarsFolders;
    public bool useRandomCopCarsColors;
    public bool spawnCopsAtRandomPos;
    /// <summary>
    /// Identity means no rotation until a value is set.
    /// </summary>
    public Quaternion flagRotation = Quaternion.identity;
    public int gridPosNumber;
    public bool imACop;

    /// <summary>
    /// Serializable so Unity saves the entries of the two lists below and shows their fields in the
    /// Inspector.
    /// </summary>
    [Serializable]
    public class IRDSCarsPaths
    {
        public string folderName;
        /// <summary>
        /// Initialized so a new entry starts with an empty list rather than null.
        /// </summary>
        public List<string> preloadedCarsPath = new List<string>();
        public bool enabled = true;
        public bool enabledForAI = true;
        public bool enabledForPlayers = true;
    }

    [SerializeField]
    public List<IRDSCarsPaths> preloadedCarsPath = new List<IRDSCarsPaths>();
    [SerializeField]
    public List<IRDSCarsPaths> preloadedCopsCarsPath = new List<IRDSCarsPaths>();

    [SerializeField]public DriversSettings[] driverSettings;
    public bool assignCarsToAIDrivers;
    [SerializeField] public List<AICarsDrivers> carsDrivers;
    [SerializeField]
    public IRDSControlAsigment controlAsigments;
    [SerializeField]
    public IRDSOtherPlayers[] otherPlayers;
    //raceMode
    public IRDSManager.RaceModes raceModes;
    public bool lastManStandingIsByTime;
    public GameObject flag;
    public bool flagByWaypoint = true;
    public Vector3 flagInitialPosition = new Vector3(0,0,0);
    public int flagInitialWaypoint = 10;
    public GameObject[] CarsForRace;
    public GameObject[] copsForRace;
    public bool enableTCL = true;
    public float TractionControlStrength = 0.45f;
    public float tclMinSpd = 1f;
    public bool enableABS = true;
    public float abs = 0.4f;
    public bool enableESC = true;
    public float StabilityControlStrength = 1f;
    public bool enableSteerHelp = true;
    public float steerHelp = 0.01f;
    public bool enableDAC = false;
    public bool addDriverNamesOnTopOfCars = false;
    public GameObject driverNameslabel;
    public Vector3 labelOffset = new Vector3(0,0.2f,0);
    public bool uniquePlayersCars = false;
    public bool uniqueAICars = false;
    public bool alwaysRespawnPlayers = false;
    public bool alwaysRespawnAI = false;
    public float lapCounterWidth = 50f;
    public bool overrideNitroInputPlayer = false;
    public bool overrideNitroInputAI = false;
    public bool dnfCarsOnOtherLayer = false;
    public float respawnSpeed = 15f;
    /// <summary>
    /// A mask of 0 selects no layers until one is chosen.
    /// </summary>
    public LayerMask dnfLayer = 0;
    public bool instantiateCarsManually = false;
    public bool preloadCarsEnabled = false;
    public bool startRaceManually = false;
    public bool disableRacingLine = false;
    public float captureTheFlagHitStrength = 1f;
    public float respawnHeight = 0.5f;
}
