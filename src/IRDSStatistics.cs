/*
 * Runs a race HUD on Unity's legacy GUIText and GUITexture elements. It collects the racing cars
 * from the root IRDSManager and runs the start countdown. Every frame it re-sorts the drivers with
 * a race-mode-specific comparison, then writes the results into the position, lap and lap-time
 * texts, the minimap icons, a standings list and optional extra textures and labels. Static fields
 * (RaceStarted, CurrentCar, TotalLaps, countdownStartTime, mainInstance) share state with other
 * scripts. Awake runs before Start, which builds one HUD object per driver and hides the HUD.
 * Update shows the HUD once the camera has a target.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// StartTheRace looks for the camera under this object's parent, while Start finds any
/// IRDSCarCamera in the scene; the last instance to run Awake becomes mainInstance.
/// </summary>
public class IRDSStatistics : MonoBehaviour
{
    public bool PlayerStatsActive = true;
    public bool PositionActive = true;
    public bool LapActive = true;
    public bool LapTimesActive = true;
    public bool MiniMapsActive = true;
    /// <summary>
    /// Multiplier applied to minimapX to get the minimap's left pixel edge; MinimapTopScale does
    /// the same for the vertical edge through minimapY.
    /// </summary>
    public float MinimapLeftScale = 762f;
    public float MinimapTopScale = 510f;
    /// <summary>
    /// Minimap size in reference pixels for a 1500-pixel-wide screen; every use multiplies it by
    /// screenScale.
    /// </summary>
    public float MinimapWidth = 200f;
    public float MinimapHeight = 200f;
    public float MapIconsWidth = 500f;
    public float MapIconsHeight = 500f;
    /// <summary>
    /// Reference icon size; Start halves it into halfIconSize, which drawPlayersStats subtracts so
    /// an icon is centred on its map point.
    /// </summary>
    public float IconSize = 10f;
    /// <summary>
    /// Multipliers on statsX and statsY that place the in-race standings list; the end-of-race list
    /// uses statsEndOffSetX and statsEndOffSetY instead.
    /// </summary>
    public float StatsEndScaleX = 762f;
    public float StatsEndScaleY = 510f;
    public Color StatsColor = Color.white;
    public Color StatsHighlightColor = Color.yellow;
    public float StatsEndWidth = 200f;
    public float StatsEndHeight = 200f;
    public bool ShowDriverNameStats = true;
    /// <summary>
    /// Copied into the static TotalLaps in Start and raised to at least 1, so 0 or a negative value
    /// becomes 1.
    /// </summary>
    public int DefaultTotalLaps = 5;
    /// <summary>
    /// Static so GetTotalLaps and the lap texts can read it without an instance; every instance
    /// shares it.
    /// </summary>
    public static int TotalLaps = 5;
    /// <summary>
    /// Sorted in place by compareOppPosition on every active Update, so a driver's index plus one
    /// is its standing; Awake replaces it with a fresh list.
    /// </summary>
    private List<IRDSCarControllerAI> drivers = new List<IRDSCarControllerAI>();
    /// <summary>
    /// Time.time that the countdown seconds are measured from; Start sets it and StartTheRace
    /// resets it.
    /// </summary>
    public static float countdownStartTime = 0f;
    /// <summary>
    /// Seconds since statsTimer, compared with StatsRefreshInterval to throttle redraws.
    /// </summary>
    public static float statsElapsed = 0f;
    /// <summary>
    /// One GameObject per driver, holding a GUITexture for its minimap icon and a GUIText for its
    /// standings line; element j always draws whichever car is drivers[j] at refresh time, so both
    /// lists must stay the same length.
    /// </summary>
    private List<GameObject> driverObjects = new List<GameObject>();
    public AudioClip CountdownClip;
    public AudioClip StartClip;
    private AudioSource countdownAudio;
    private AudioSource startAudio;
    /// <summary>
    /// Standings lines, minimap icons and the lap text are redrawn at most once per interval (0.2 s
    /// gives about five redraws a second); position and lap time update every frame.
    /// </summary>
    public float StatsRefreshInterval = 0.2f;
    public Font StatsFont;
    public int StatsFontSize;
    public GUITexture MinimapTexture;
    public Transform MinimapRoot;
    public Texture2D AlternateIconTexture;
    public Texture2D DefaultIconTexture;
    private float halfIconSize;
    public bool ShowCarNameStats;
    public bool ShowDriverLapTimeStats;
    public bool ShowDriverLapsStats;
    public bool ShowDriverPositionStats;
    /// <summary>
    /// Time.time of the last stats redraw.
    /// </summary>
    private float statsTimer;
    private int timeDays;
    private int timeHours;
    private int timeMinutes;
    private int timeSeconds;
    private int timeMilliseconds;
    private string formattedTime;
    /// <summary>
    /// Screen size minus the scaled minimap size, set in Start and EditorUpdate; statsX and statsY
    /// below do the same with StatsEndWidth and StatsEndHeight.
    /// </summary>
    private float minimapX;
    private float minimapY;
    private float statsX;
    private float statsY;
    public Vector2 PositionValueOffset;
    public Vector2 PositionLabelOffset;
    public GUIText PositionValueText;
    public GUIText PositionLabelText;
    public Font PositionValueFont;
    public int PositionValueFontSize;
    public Font PositionLabelFont;
    public int PositionLabelFontSize;
    public Color PositionValueColor = Color.white;
    public Vector2 LapValueOffset;
    public Vector2 LapLabelOffset;
    public GUIText LapValueText;
    public Color LapValueColor;
    public Color PositionLabelColor = Color.white;
    public Color LapLabelColor = Color.white;
    public Color LapTimeColor = Color.white;
    public GUIText LapLabelText;
    public Font LapValueFont;
    public int LapValueFontSize;
    public Font LapLabelFont;
    public int LapLabelFontSize;
    /// <summary>
    /// 1-based standing of CurrentCar in the sorted list; 0 until searchMyPosition first finds it.
    /// </summary>
    private int currentPosition;
    public GUIText LapTimeText;
    public int LapTimeFontSize;
    public Font LapTimeFont;
    public Vector2 LapTimeOffset;
    /// <summary>
    /// The car the HUD follows; each per-car text reads it, and Update skips per-car work while it
    /// is null.
    /// </summary>
    public static IRDSCarControllerAI CurrentCar = null;
    public IRDSCarCamera CarCamera;
    /// <summary>
    /// Whole seconds since countdownStartTime, rounded and taken modulo 60.
    /// </summary>
    private int countdownSecond;
    public string GoText = "Race!";
    /// <summary>
    /// Screen.width divided by 1500, so a 1920-pixel-wide screen gives 1.28; every size and font in
    /// this class is authored for a 1500-pixel-wide screen and multiplied by it.
    /// </summary>
    private float screenScale = 0f;
    private float screenWidth = 0f;
    private float screenHeight = 0f;
    /// <summary>
    /// Set false in Awake and true by startRace on the go second; Update stops calling startRace
    /// once it is true.
    /// </summary>
    public static bool RaceStarted = false;
    /// <summary>
    /// Makes activateGUI run only once, on the first frame the camera has a target.
    /// </summary>
    private bool guiActivated = false;
    /// <summary>
    /// Countdown second seen on the previous startRace call, so the countdown clip plays once per
    /// change of second.
    /// </summary>
    private int lastCount;
    /// <summary>
    /// World extent (x, z) mapped onto the minimap when non-zero; the zero vector means the active
    /// Terrain's size is used.
    /// </summary>
    public Vector2 terrainSize = new Vector2(0f, 0f);
    public bool reverseCountDown = true;
    public int startCounterTime = 3;
    public string laptimeText = "Lap time: ";
    /// <summary>
    /// Per-element layout flags: index 0 lap label, 1 lap value, 2 position label, 3 position
    /// value, 4 lap time, 5 standings list, 6 minimap. When a flag is set, the element's vertical
    /// offset becomes offset × screenScale × 1000 instead of offset × available height, so it
    /// follows screen width rather than height.
    /// </summary>
    public bool[] stickTogether = new bool[9];
    /// <summary>
    /// In line mode one component is the fixed coordinate of every icon; in terrain mode both are
    /// scaled by screenScale and subtracted from the mapped position.
    /// </summary>
    public Vector2 mapIconsOffset = Vector2.zero;
    public Color statsEndColor = Color.white;
    public Color statsEndHighlightColor = Color.yellow;
    /// <summary>
    /// When true, Start skips cars in copMode unless they are a player car (carPilot).
    /// </summary>
    public bool dontAddCops = true;
    public float statsEndOffSetX = 0.5f;
    public float statsEndOffSetY = 0.5f;
    public bool showDriverNameEndStats = true;
    public bool newLabAndTexturesInitialized = false;
    public bool showCarNameEndStats = false;
    public bool showDriverLapTimeEndStats = false;
    public bool showDriverLapsEndStats = false;
    public bool showDriverTotalTimeEndStats = false;
    /// <summary>
    /// Extra pixels between end-of-race standings lines; statsLineSpace plays the same role for the
    /// in-race list.
    /// </summary>
    public int statsEndLineSpace = 32;
    public int statsLineSpace = 0;
    public Font statsEndFonts;
    public int statsEndFontSize = 10;
    /// <summary>
    /// lineMinimap places icons along a single line by waypoint progress instead of by world
    /// position; verticalMinimap chooses whether that line runs up or across.
    /// </summary>
    public bool lineMinimap = true;
    public bool verticalMinimap = false;
    /// <summary>
    /// One builder reused for every standings line; each line clears it by setting Length to 0
    /// before filling it.
    /// </summary>
    public StringBuilder displayedText = new StringBuilder(50);
    public bool enableEndRaceStandings = true;
    /// <summary>
    /// Update redraws the lap text on a refresh only when CurrentCar's lap differs from this value.
    /// </summary>
    public int currentCarLastLap;
    public IRDSManager manager;
    public float currentCarIconSize = 20f;
    public bool showDriverSpeed = false;
    public bool showDriverSpeedEndStats = false;
    public bool showSpeedInKMH = true;
    public bool showSpeedInKMHEndStats = true;
    /// <summary>
    /// Invoked once by startRace on the go second, after every driver's start time has been set.
    /// </summary>
    public delegate void OnRaceStart();
    public OnRaceStart onRaceStart;
    /// <summary>
    /// While true, Update does not run the countdown; StartTheRace clears it and restarts the
    /// countdown clock.
    /// </summary>
    public bool startRaceManually = false;
    public static float raceStartTime = 0f;
    /// <summary>
    /// 1-based standing of a car that holds the flag in CaptureTheFlag, written during a stats
    /// redraw.
    /// </summary>
    public static int racePositionFlag = 0;
    /// <summary>
    /// Set in Awake; ForceStandingsUpdate calls Update through it.
    /// </summary>
    public static IRDSStatistics mainInstance;

    public static bool GetCanRace()
    {
        return RaceStarted;
    }

    public static void SetCanRace(bool flag)
    {
        RaceStarted = flag;
    }

    public static IRDSCarControllerAI GetCurrentCar()
    {
        return CurrentCar;
    }

    public static void SetCurrentCar(IRDSCarControllerAI car)
    {
        CurrentCar = car;
    }

    public IRDSCarCamera GetCarCamera()
    {
        return CarCamera;
    }

    public static int GetTotalLaps()
    {
        return TotalLaps;
    }

    public bool GetPlayerStatsActive()
    {
        return PlayerStatsActive;
    }

    public bool GetPositionActive()
    {
        return PositionActive;
    }

    public bool GetLapActive()
    {
        return LapActive;
    }

    public bool GetLapTimesActive()
    {
        return LapTimesActive;
    }

    public bool GetMiniMapsActive()
    {
        return MiniMapsActive;
    }

    public void SetPlayerStatsActive(bool active)
    {
        PlayerStatsActive = active;
    }

    public void SetPositionActive(bool active)
    {
        PositionActive = active;
    }

    public void SetLapActive(bool active)
    {
        LapActive = active;
    }

    public void SetLapTimesActive(bool active)
    {
        LapTimesActive = active;
    }

    /// <summary>
    /// The minimap flag is stored only after the two checks below, so both compare the old state
    /// with the request. Turning the minimap on while it is off re-enables the minimap texture and
    /// every driver icon when a texture is assigned, and turning it off hides them.
    /// </summary>
    public void SetMiniMapsActive(bool active)
    {
        if (!MiniMapsActive)
        {
            if (active)
            {
                if (MinimapTexture == null)
                {
                    createMinimap();
                }
                else
                {
                    MinimapTexture.enabled = true;
                    for (int i = 0; i < driverObjects.Count; i++)
                    {
                        driverObjects[i].GetComponent<GUITexture>().enabled = true;
                    }
                }
            }
        }

        if (MiniMapsActive && !active && MinimapTexture != null)
        {
            MinimapTexture.enabled = false;
            for (int i = 0; i < driverObjects.Count; i++)
            {
                driverObjects[i].GetComponent<GUITexture>().enabled = false;
            }
        }

        MiniMapsActive = active;
    }

    /// <summary>
    /// Returns a copy of the drivers list as an array, so a caller cannot change this list through
    /// it.
    /// </summary>
    public IRDSCarControllerAI[] GetAllDrivers()
    {
        return drivers.ToArray();
    }

    /// <summary>
    /// Returns the live list itself; Update re-sorts it in place each active frame, so its order
    /// can change under a caller holding it.
    /// </summary>
    public List<IRDSCarControllerAI> GetAllDriversList()
    {
        return drivers;
    }

    /// <summary>
    /// Only cars whose inputs report a drivetrain are added, duplicates are ignored, and each added
    /// car gets one new HUD object at the end so drivers and driverObjects keep the same count.
    /// Unlike Start, no cop or external-physics test is applied here.
    /// </summary>
    public void AddOpponent(IRDSCarControllerAI newOpp)
    {
        if (newOpp.GetCarInputs().GetDrivetrain() && !drivers.Contains(newOpp))
        {
            drivers.Add(newOpp);
            AddOneOpponentVars();
        }
    }

    /// <summary>
    /// Destroys the last HUD object rather than one tied to this car; that is enough because HUD
    /// objects are matched to drivers by index and all are redrawn on each refresh.
    /// </summary>
    public bool RemoveOpponent(IRDSCarControllerAI Opp)
    {
        bool removed = drivers.Remove(Opp);
        if (removed)
        {
            RemoveOpponentVars();
        }
        return removed;
    }

    /// <summary>
    /// racePosition is written by drawPlayersStats, so the value can lag the live sort by up to
    /// StatsRefreshInterval.
    /// </summary>
    public int GetCarPosition(IRDSCarControllerAI carToFind)
    {
        return carToFind.racePosition;
    }

    /// <summary>
    /// Used when startRaceManually holds the countdown back: it clears the flag and takes the
    /// camera out of free mode, because Update skips all HUD work while the camera is free.
    /// </summary>
    public void StartTheRace()
    {
        startRaceManually = false;
        IRDSCarCamera camera = transform.parent.GetComponentInChildren<IRDSCarCamera>();
        if (camera != null)
        {
            camera.forceFreeCamera = false;
            camera.freeCamera = false;
        }

        // The countdown restarts from now, so with startCounterTime 3 the go second arrives once
        // the rounded elapsed time reaches 4.
        countdownStartTime = Time.time;
    }

    private void Awake()
    {
        IRDSStatistics.mainInstance = this;

        // Guarantees nine flags so indices 0 to 6 used by the layout code exist even when the
        // serialized array is empty.
        if (stickTogether == null || stickTogether.Length == 0)
        {
            stickTogether = new bool[9];
        }

        // The manager on the root object provides OpponentsVar and raceModes; Start and the sort
        // comparison depend on it.
        this.manager = transform.root.GetComponent<IRDSManager>();
        IRDSStatistics.RaceStarted = false;
        this.drivers = new List<IRDSCarControllerAI>();
    }

    /// <summary>
    /// Order matters: screen values first (layout uses them), then drivers, then one HUD object per
    /// driver, then timers, camera and layout, and finally deactivateGUI hides everything until
    /// Update activates it.
    /// </summary>
    private void Start()
    {
        // Example: a 1920×1080 screen gives screenScale 1.28, screenWidth 1920 and screenHeight
        // 1080.
        screenScale = Screen.width / 1500f;
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        IRDSStatistics.TotalLaps = DefaultTotalLaps < 1 ? 1 : DefaultTotalLaps;
        // Both clips get stopped AudioSources on child objects; linear rolloff with the 150000
        // maximum distance set in CreateAudioSource keeps their volume close to full anywhere in
        // the scene.
        startAudio = CreateAudioSource(StartClip, false, 1f, false);
        countdownAudio = CreateAudioSource(CountdownClip, false, 1f, false);
        startAudio.rolloffMode = AudioRolloffMode.Linear;
        countdownAudio.rolloffMode = AudioRolloffMode.Linear;
        // Example at 1920 wide with MinimapWidth 200: minimapX = 1920 − 200 × 1.28 = 1664.
        minimapX = Screen.width - MinimapWidth * screenScale;
        minimapY = Screen.height - MinimapHeight * screenScale;
        statsX = Screen.width - StatsEndWidth * screenScale;
        statsY = Screen.height - StatsEndHeight * screenScale;
        // A car is taken when it is not a hit object, has a drivetrain or external physics, and
        // passes the cop test. By operator precedence that test reads: dontAddCops false, or
        // (dontAddCops and not copMode), or carPilot. A player-driven cop is therefore included
        // even when cops are excluded.
        foreach (IRDSCarControllerAI i in this.manager.OpponentsVar)
        {
            if (!i.hitObject && (i.GetCarInputs().GetDrivetrain() || i.isExternalCarPhysics)
                && (this.dontAddCops == false || (this.dontAddCops == true && i.copMode == false || i.GetCarInputs().carPilot == true)))
            {
                if (!this.drivers.Contains(i))
                {
                    this.drivers.Add(i);
                }
            }
        }

        // Built after the driver list is complete so there is exactly one HUD object per driver.
        this.getOpponentsVars();
        this.statsTimer = this.TimerStart();
        // Both clocks start now; the countdown counts from Start unless StartTheRace resets it
        // later.
        IRDSStatistics.countdownStartTime = this.TimerStart();
        this.CarCamera = (IRDSCarCamera)FindObjectOfType(typeof(IRDSCarCamera));
        // The camera's HintText is the countdown display; it stays hidden until startRace shows
        // it.
        this.CarCamera.HintText.enabled = false;
        this.createMinimap();
        this.createNewTexturesAndLabels();
        this.createPositionGUI();
        this.createLapGUI();
        this.createLapTime();
        this.deactivateGUI();
        // Set last; drawPlayersStats only reads it after Update has started.
        halfIconSize = IconSize / 2f;
    }

    /// <summary>
    /// Runs one Update on mainInstance at once, re-sorting drivers and recomputing the position;
    /// standings lines still redraw only when StatsRefreshInterval has elapsed.
    /// </summary>
    public static void ForceStandingsUpdate()
    {
        IRDSStatistics.mainInstance.Update();
    }

    private void Update()
    {
        // Tells the followed car's sound controller that it is the current car; any null in the
        // chain skips this.
        if (IRDSStatistics.CurrentCar != null && IRDSStatistics.CurrentCar.GetCarInputs() != null && IRDSStatistics.CurrentCar.GetCarInputs().soundController != null)
        {
            IRDSStatistics.CurrentCar.GetCarInputs().soundController.currentCar = true;
        }

        // The HUD freezes while the game is paused (timeScale 0), during the camera's initial view
        // and while the camera is free.
        if (Time.timeScale != 0 && !IRDSCarCamera.InitialView && this.CarCamera.freeCamera == false)
        {
            // Countdown phase: it runs only once the camera has a target and the race is not
            // waiting for StartTheRace.
            if (!RaceStarted && !startRaceManually)
            {
                if (this.CarCamera.Target != null)
                {
                    this.countdownSecond = this.startRace(this.countdownSecond);
                    if (this.CarCamera.Target && !this.guiActivated)
                    {
                        this.guiActivated = true;
                        this.activateGUI();
                    }
                }
            }
            else
            {
                // After the start, the count keeps running from countdownStartTime; with
                // startCounterTime 3 the hint text is hidden from second 5 on, leaving the go text
                // up for about a second.
                this.countdownSecond = Mathf.RoundToInt(this.getEllapsedTime(IRDSStatistics.countdownStartTime)) % 60;
                if (this.countdownSecond > this.startCounterTime + 1)
                {
                    this.CarCamera.HintText.enabled = false;
                }

                CheckOtherTexturesStatus();
            }

            // Seconds since the last stats redraw, checked against StatsRefreshInterval below.
            IRDSStatistics.statsElapsed = this.getEllapsedTime(this.statsTimer);

            // The sort runs every active frame, before and after the start, so the standings
            // always reflect the current comparison.
            this.drivers.Sort(new Comparison<IRDSCarControllerAI>(this.compareOppPosition));

            CheckOtherTexturesStatus();

            if (IRDSStatistics.CurrentCar != null)
            {
                if (IRDSStatistics.statsElapsed > this.StatsRefreshInterval)
                {
                    // The timer restarts before drawing, so redraws are spaced by the interval
                    // plus at most one frame.
                    this.statsTimer = this.TimerStart();
                    if (this.CarCamera.Target && currentCarLastLap != IRDSStatistics.CurrentCar.GetLap())
                    {
                        this.GetLap();
                    }

                    this.drawPlayersStats();
                }

                // Position is re-found every frame from the fresh sort; lap time only counts once
                // the race has started.
                this.GetPosition();
                if (RaceStarted)
                {
                    this.GetLapTime();
                }
            }
        }
    }


    /// <summary>
    /// Each frame, shows or hides the user-defined textures and labels by their flags and
    /// CurrentCar's state.
    /// </summary>
    private void CheckOtherTexturesStatus()
    {

        for (int i = 0; i < newTextures.Length; i++)
        {
            // False when there is no current car, so final-standings textures stay hidden and
            // in-game ones show.
            bool currentCarEnded = IRDSStatistics.GetCurrentCar() && IRDSStatistics.GetCurrentCar().GetEndRace();
            // Final-standings textures are visible only after CurrentCar has finished; the enabled
            // checks avoid setting a value that is already set.
            if (newTextures[i].useForFinalStandings && currentCarEnded != false && newTextures[i].guiTexture.enabled == false)
            {
                newTextures[i].guiTexture.enabled = true;
            }
            else if (newTextures[i].useForFinalStandings && !currentCarEnded && newTextures[i].guiTexture.enabled == true)
            {
                newTextures[i].guiTexture.enabled = false;
            }

            // In-game standings textures are the reverse: visible only while CurrentCar has not
            // finished.
            if (newTextures[i].useForInGameStandings && !currentCarEnded && newTextures[i].guiTexture.enabled == false)
            {
                newTextures[i].guiTexture.enabled = true;
            }
            else if (newTextures[i].useForInGameStandings)
            {
                if (currentCarEnded)
                {
                    if (newTextures[i].guiTexture.enabled == true)
                    {
                        newTextures[i].guiTexture.enabled = false;
                    }
                }
            }

            // Checked last, so for a texture with several flags the wrong-way rule wins: shown
            // every frame while the current car drives the wrong way, hidden otherwise.
            if (newTextures[i].displayOnWrangway && IRDSStatistics.GetCurrentCar() && IRDSStatistics.GetCurrentCar().wrongWay)
            {
                newTextures[i].guiTexture.enabled = true;
            }
            else if (newTextures[i].displayOnWrangway && newTextures[i].guiTexture.enabled)
            {
                newTextures[i].guiTexture.enabled = false;
            }
        }

        // For each label the checks run in priority order: last-man timer, checkpoint timer, wrong
        // way, speed trap. The first one that applies shows the label and skips the rest through
        // continue.
        for (int i = 0; i < newLabels.Length; i++)
        {
            bool hasCurrentCar = IRDSStatistics.GetCurrentCar();


            // Shown only in LastManStanding when elimination is by time, with CurrentCar's
            // remaining time in timeFormat's layout.
            if (this.manager.raceModes == IRDSManager.RaceModes.LastManStanding && newLabels[i].displayLastManTimer && hasCurrentCar != false && this.manager.lastManStandingIsByTime)
            {
                newLabels[i].guitext.enabled = true;
                timeFormat(IRDSStatistics.GetCurrentCar().lastManStandingTimeLeft, out formattedTime);
                newLabels[i].guitext.text = formattedTime;
                continue;
            }
            else if (newLabels[i].displayLastManTimer && newLabels[i].guitext.enabled)
            {
                newLabels[i].guitext.enabled = false;
            }

            // A checkPointStartTime of -1 keeps the checkpoint timer hidden.
            if (this.manager.raceModes == IRDSManager.RaceModes.CheckPoints && newLabels[i].displayCheckPointTimer && hasCurrentCar != false && this.manager.checkPointStartTime != -1)
            {
                newLabels[i].guitext.enabled = true;
                timeFormat(IRDSStatistics.GetCurrentCar().checkPointTimeLeft, out formattedTime);
                newLabels[i].guitext.text = formattedTime;
                continue;
            }
            else if (newLabels[i].displayCheckPointTimer && newLabels[i].guitext.enabled)
            {
                newLabels[i].guitext.enabled = false;
            }


            if (newLabels[i].displayOnWrangway && hasCurrentCar != false && GetCurrentCar().wrongWay)
            {
                newLabels[i].guitext.enabled = true;
                continue;
            }
            else if (newLabels[i].displayOnWrangway && newLabels[i].guitext.enabled)
            {
                newLabels[i].guitext.enabled = false;
            }

            // Shows CurrentCar's speedTrapPoints in SpeedTrap mode; in other modes the label is
            // hidden.
            if (this.manager.raceModes == IRDSManager.RaceModes.SpeedTrap && newLabels[i].displaySpeedTrap
                && hasCurrentCar != false)
            {
                newLabels[i].guitext.enabled = true;

                float speed = IRDSStatistics.GetCurrentCar().speedTrapPoints;

                // Scales by 3.6 for KPH and 2.25 for MPH, so 30 becomes 108 or 67.5; any other
                // DisplaySpeed value leaves it unscaled.
                switch (newLabels[i].DisplaySpeed)
                {
                    case IRDSCarGUI.DigitalOdometerType.KPH:
                        speed *= 3.6f;
                        break;
                    case IRDSCarGUI.DigitalOdometerType.MPH:
                        speed *= 2.25f;
                        break;

                }
                // "{0:0}" rounds to a whole number, so 67.5 shows as "68".
                newLabels[i].guitext.text = String.Format("{0:0}", speed);
            }
            else if (newLabels[i].displaySpeedTrap && this.manager.raceModes != IRDSManager.RaceModes.SpeedTrap && newLabels[i].guitext.enabled)
            {
                newLabels[i].guitext.enabled = false;
            }
        }
    }

    /// <summary>
    /// Called every frame during the countdown; it returns the current countdown second, which
    /// Update stores in countdownSecond.
    /// </summary>
    private int startRace(int sec2)
    {
        this.CarCamera.HintText.enabled = true;

        // Rounded seconds since countdownStartTime modulo 60, e.g. 2.6 s elapsed gives 3.
        int sec = Mathf.RoundToInt(this.getEllapsedTime(IRDSStatistics.countdownStartTime)) % 60;
        if (this.reverseCountDown)
        {
            // With startCounterTime 3 the text reads 4, 3, 2, 1 as sec goes 0 to 3; second 0 is
            // hidden below, so players see 3, 2, 1.
            this.CarCamera.HintText.text = (1 + this.startCounterTime - sec).ToString();
        }
        else
        {
            this.CarCamera.HintText.text = sec.ToString();
        }

        // Go second: plays the start clip, shows GoText, starts the race, and stamps one shared
        // Time.time on every driver and on raceStartTime so all lap times start together.
        if (sec == this.startCounterTime + 1)
        {
            if (this.startAudio.isPlaying == false)
            {
                this.startAudio.Play();
            }

            this.CarCamera.HintText.text = this.GoText;
            IRDSStatistics.RaceStarted = true;
            float time = Time.time;
            IRDSStatistics.raceStartTime = time;
            foreach (IRDSCarControllerAI i in this.drivers)
            {
                i.SetStartTime(time);
            }

            if (this.onRaceStart != null)
            {
                this.onRaceStart();
            }
        }
        else if (sec > this.startCounterTime + 2)
        {
            this.CarCamera.HintText.enabled = true;
        }
        else if (sec < 1)
        {
            this.CarCamera.HintText.enabled = false;
        }
        else if (sec >= 1)
        {
            this.CarCamera.HintText.enabled = true;
        }

        // The countdown clip plays once each time the second changes, except on the go second
        // where the start clip plays instead. With startCounterTime 3 that is seconds 1, 2 and 3;
        // second 0 does not play because lastCount starts at 0.
        if (this.lastCount != sec && (sec != this.startCounterTime + 1))
        {
            this.countdownAudio.Play();
        }

        this.lastCount = sec;

        return sec;
    }

    /// <summary>
    /// Places the minimap texture; with no texture assigned it does nothing.
    /// </summary>
    public void createMinimap()
    {
        if (this.MinimapTexture == null)
        {
            return;
        }

        // Zero position and scale make the legacy GUITexture draw only by its pixelInset; z is
        // kept from the scene.
        this.MinimapTexture.transform.position = new Vector3(0f, 0f, this.MinimapTexture.transform.position.z);
        this.MinimapTexture.transform.localScale = Vector3.zero;
        // Example at 1500×900 (screenScale 1), MinimapHeight 200 and MinimapTopScale 0.5: minimapY
        // is 700, giving a bottom edge of 350; with stickTogether[6] the edge becomes 0.5 × 1000 =
        // 500.
        this.MinimapTexture.pixelInset = new Rect(minimapX * MinimapLeftScale, minimapY * (MinimapTopScale * ((stickTogether[6]) ? screenScale * 1000f / minimapY : 1f)),
            MinimapWidth * screenScale, MinimapHeight * screenScale);
    }

    /// <summary>
    /// Lays out every active extra texture and label for the current screen and disables inactive
    /// ones; CheckOtherTexturesStatus later toggles the flagged ones each frame.
    /// </summary>
    public void createNewTexturesAndLabels()
    {
        if (newTextures.Length != 0)
        {
            foreach (IRDSStatistics.IRDSTextures i in this.newTextures)
            {
                if (i.active == true)
                {
                    i.guiTexture.enabled = true;
                    i.guiTexture.transform.position = new Vector3(0f, 0f, i.guiTexture.transform.position.z);
                    i.guiTexture.transform.localScale = Vector3.zero;

                    // Default placement scales the space left after the texture's size: at 1500
                    // wide, scale 1, width 200 and OffSetX 0.5, x = 1300 × 0.5 = 650; oldPosition
                    // uses the full 1500 instead, giving 750.
                    float x = screenWidth - i.width * screenScale;
                    float y = screenHeight - i.height * screenScale;
                    if (i.oldPosition == true)
                    {
                        x = screenWidth;
                        y = screenHeight;
                    }

                    // stickTogether swaps the height-based vertical offset for OffSetY ×
                    // screenScale × 1000, as in the other layout methods.
                    i.guiTexture.pixelInset = new Rect(x * i.OffSetX, y * (i.OffSetY * ((i.stickTogether) ? screenScale * 1000f / y : 1)), i.width * screenScale, i.height * screenScale);
                }
                else
                {
                    i.guiTexture.enabled = false;
                }
            }
        }

        if (newLabels.Length != 0)
        {
            foreach (IRDSStatistics.IRDSLabels i in this.newLabels)
            {
                if (i.active == true)
                {
                    i.guitext.enabled = true;
                    i.guitext.transform.position = new Vector3(0f, 0f, i.guitext.transform.position.z);
                    i.guitext.transform.localScale = Vector3.zero;

                    // Fonts scale with the screen and round down, e.g. 10 × 1.28 = 12.8 gives 12.
                    i.guitext.fontSize = Mathf.FloorToInt(i.fontSize * screenScale);

                    // Colour is applied only while playing; outside play mode the label keeps its
                    // existing material.
                    if (Application.isPlaying)
                    {
                        i.guitext.material.color = i.color;
                    }
                    // Label positions are fractions of the screen: position (0.1, 0.9) on 1500×900
                    // gives pixel offset (150, 810).
                    i.guitext.pixelOffset = new Vector2(screenWidth * i.position.x, screenHeight * (i.position.y * ((i.stickTogether) ? screenScale * 1000f / screenHeight : 1)));
                }
                else
                {
                    i.guitext.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Lap-time placement uses stickTogether[4]; its vertical offset scales the screen height minus
    /// one scaled line of text.
    /// </summary>
    public void createLapTime()
    {
        this.LapTimeText.transform.position = new Vector3(0f, 0f, this.LapTimeText.transform.position.z);
        this.LapTimeText.transform.localScale = Vector3.zero;
        this.LapTimeText.fontSize = Mathf.FloorToInt(this.LapTimeFontSize * screenScale);
        if (Application.isPlaying)
        {
            this.LapTimeText.GetComponent<GUIText>().material.color = this.LapTimeColor;
        }

        this.LapTimeText.GetComponent<GUIText>().pixelOffset = new Vector2(screenWidth * this.LapTimeOffset.x, (screenHeight - Mathf.FloorToInt(this.LapTimeFontSize * screenScale)) * (this.LapTimeOffset.y * ((this.stickTogether[4]) ? screenScale * 1000f / screenHeight : 1)));
    }

    /// <summary>
    /// Shows the time since CurrentCar's start time, which startRace sets on the go second.
    /// </summary>
    private void GetLapTime()
    {
        this.timeFormat(Time.time - IRDSStatistics.CurrentCar.GetStartTime(), out this.formattedTime);
        this.LapTimeText.GetComponent<GUIText>().text = this.laptimeText + this.formattedTime;
    }

    /// <summary>
    /// The text is rewritten only when the standing changes, e.g. "2/8" for second of eight
    /// drivers; the initial 0 makes the first found position write it.
    /// </summary>
    private void GetPosition()
    {
        int posb4 = this.currentPosition;
        this.searchMyPosition();
        if (posb4 != this.currentPosition)
        {
            this.PositionValueText.text = String.Format("{0:0}/{1:0}", this.currentPosition, this.drivers.Count);
        }
    }

    public int GetCurrentCarPosition()
    {
        return this.currentPosition;
    }

    /// <summary>
    /// Returns 0 when no car is followed.
    /// </summary>
    public float GetCurrentCarTotalTime()
    {
        if (IRDSStatistics.CurrentCar != null)
        {
            return IRDSStatistics.CurrentCar.GetTotalTime();
        }

        return 0f;
    }

    /// <summary>
    /// With no followed car it formats 0, giving "00:00:000".
    /// </summary>
    public string GetCurrentCarTotalTimeString()
    {
        if (IRDSStatistics.CurrentCar != null)
        {
            this.timeFormat(IRDSStatistics.CurrentCar.GetTotalTime(), out this.formattedTime);
            return this.formattedTime;
        }

        this.timeFormat(0f, out this.formattedTime);
        return this.formattedTime;
    }

    public bool GetCurrentCarEndRace()
    {
        return IRDSStatistics.CurrentCar != null && IRDSStatistics.CurrentCar.GetEndRace();
    }

    /// <summary>
    /// Lays out the position label and value with stickTogether[2] and [3]; both vertical offsets
    /// scale the screen height minus one label line.
    /// </summary>
    public void createPositionGUI()
    {
        this.PositionLabelText.transform.position = new Vector3(0f, 0f, this.PositionLabelText.transform.position.z);
        this.PositionLabelText.transform.localScale = Vector3.zero;
        this.PositionLabelText.fontSize = Mathf.FloorToInt(this.PositionLabelFontSize * screenScale);
        this.PositionLabelText.font = this.PositionLabelFont;
        if (Application.isPlaying)
        {
            this.PositionLabelText.material.color = this.PositionLabelColor;
        }

        // Example: PositionLabelOffset.y 0.9 at 900 high with a 20-pixel font and scale 1 gives
        // (900 − 20) × 0.9 = 792.
        this.PositionLabelText.pixelOffset = new Vector2(this.PositionLabelOffset.x * screenWidth, this.PositionLabelOffset.y
            * ((this.stickTogether[2]) ? screenScale * 1000f / screenHeight : 1) * (screenHeight - Mathf.FloorToInt(this.PositionLabelFontSize * screenScale)));
        this.PositionLabelText.alignment = TextAlignment.Left;
        this.PositionValueText.transform.position = new Vector3(0f, 0f, this.PositionValueText.transform.position.z);
        this.PositionValueText.transform.localScale = Vector3.zero;
        this.PositionValueText.fontSize = Mathf.FloorToInt(this.PositionValueFontSize * screenScale);
        if (Application.isPlaying)
        {
            this.PositionValueText.material.color = this.PositionValueColor;
        }
        this.PositionValueText.alignment = TextAlignment.Left;
        this.PositionValueText.pixelOffset = new Vector2(this.PositionValueOffset.x * screenWidth, this.PositionValueOffset.y * ((this.stickTogether[3]) ? screenScale * 1000f / screenHeight : 1) * (screenHeight - Mathf.FloorToInt(this.PositionLabelFontSize * screenScale)));
    }

    /// <summary>
    /// Lap text as current lap over TotalLaps, e.g. "2/5".
    /// </summary>
    private void GetLap()
    {
        this.LapValueText.text = String.Format("{0:0}/{1:0}", IRDSStatistics.CurrentCar.GetLap(), IRDSStatistics.TotalLaps);
    }

    /// <summary>
    /// Lays out the lap label and value, using stickTogether[0] and [1].
    /// </summary>
    public void createLapGUI()
    {
        this.LapLabelText.transform.position = new Vector3(0f, 0f, this.LapLabelText.transform.position.z);
        this.LapLabelText.transform.localScale = Vector3.zero;
        this.LapLabelText.fontSize = Mathf.FloorToInt(this.LapLabelFontSize * screenScale);
        this.LapLabelText.font = this.LapLabelFont;
        if (Application.isPlaying)
        {
            this.LapLabelText.material.color = this.LapLabelColor;
        }

        this.LapLabelText.pixelOffset = new Vector2(this.LapLabelOffset.x * screenWidth, this.LapLabelOffset.y * ((this.stickTogether[0]) ? screenScale * 1000f / screenHeight : 1) * (screenHeight - Mathf.FloorToInt(this.LapLabelFontSize * screenScale)));
        this.LapLabelText.alignment = TextAlignment.Left;
        this.LapValueText.transform.position = new Vector3(0f, 0f, this.LapValueText.transform.position.z);
        this.LapValueText.transform.localScale = Vector3.zero;
        this.LapValueText.fontSize = Mathf.FloorToInt(this.LapValueFontSize * screenScale);
        if (Application.isPlaying)
        {
            this.LapValueText.material.color = this.LapValueColor;
        }

        this.LapValueText.pixelOffset = new Vector2(this.LapValueOffset.x * screenWidth, this.LapValueOffset.y * ((this.stickTogether[1]) ? screenScale * 1000f / screenHeight : 1) * (screenHeight - Mathf.FloorToInt(this.LapLabelFontSize * screenScale)));
        this.LapValueText.alignment = TextAlignment.Left;
    }

    /// <summary>
    /// Linear world-to-map scale: world x 250 on a 1000-unit terrain drawn 200 pixels wide maps to
    /// 50.
    /// </summary>
    private float GetMapPos(float pos, float mapSize, float sceneSize)
    {
        return pos * mapSize / sceneSize;
    }

    /// <summary>
    /// Sort comparison for drivers; a negative result puts x ahead. Some modes decide on their own,
    /// and the rest fall through to the shared rule at the end: finished pairs are ordered by total
    /// time, others by GetPosition ascending.
    /// </summary>
    private int compareOppPosition(IRDSCarControllerAI x, IRDSCarControllerAI y)
    {
        switch (this.manager.raceModes)
        {
            case IRDSManager.RaceModes.LastManStanding:
                // Once both are out, their standings freeze at the racePosition values
                // drawPlayersStats last wrote.
                if (x.GetEndRace() && y.GetEndRace())
                {
                    return x.racePosition.CompareTo(y.racePosition);
                }

                return x.GetPosition().CompareTo(y.GetPosition());

            case IRDSManager.RaceModes.CheckPoints:
                // Finished cars where either one ran out of checkpoint time are ordered by
                // GetPosition; every other checkpoint pair uses the shared rule.
                if (x.GetEndRace() && y.GetEndRace() && (x.checkPointTimeLeft == 0 || y.checkPointTimeLeft == 0))
                {
                    return x.GetPosition().CompareTo(y.GetPosition());
                }
                break;

            case IRDSManager.RaceModes.SpeedTrap:

                // With no speed-trap points on either car the order follows GetPosition; otherwise
                // higher points lead, e.g. 40 before 35.
                if (y.speedTrapPoints == 0 && x.speedTrapPoints == 0)
                {
                    return x.GetPosition().CompareTo(y.GetPosition());
                }
                return y.speedTrapPoints.CompareTo(x.speedTrapPoints);

            case IRDSManager.RaceModes.CaptureTheFlag:
                // A finished car holding the flag sorts ahead; the x != y checks keep a car
                // compared with itself at the shared rule.
                if (x.GetEndRace() && x.haveTheFlag && x != y)
                {

                    return -1;
                }

                if (y.GetEndRace() && y.haveTheFlag && x != y)
                {
                    return 1;
                }
                break;
        }

        if (x.GetEndRace() && y.GetEndRace())
        {
            // Both finished: lower total time ranks higher, e.g. 95.2 s before 97.0 s.
            return x.GetTotalTime().CompareTo(y.GetTotalTime());
        }

        return x.GetPosition().CompareTo(y.GetPosition());
    }

    /// <summary>
    /// Orders two cars by total time, lowest first.
    /// </summary>
    private int compareOppTotalTime(IRDSCarControllerAI x, IRDSCarControllerAI y)
    {
        return (x.GetTotalTime().CompareTo(y.GetTotalTime()));
    }

    /// <summary>
    /// Redraws one line per driver in the sorted list. It writes standings and sound positions,
    /// places and picks each minimap icon, and fills each standings text either with the
    /// end-of-race layout, once CurrentCar has finished, or with the in-race one. Lines stack
    /// downward through lineOffset.
    /// </summary>
    private void drawPlayersStats()
    {
        int lineOffset = 0;
        for (int j = 0; j < drivers.Count; j++)
        {
            // A null entry logs and ends this redraw, leaving that line and all later ones as they
            // were.
            if (drivers[j] == null)
            {
                Debug.Log("NULL CAR REFERENCE!");
                return;
            }

            // Publishes the 1-based standing that GetCarPosition and the LastManStanding
            // comparison read.
            drivers[j].racePosition = j + 1;

            if(this.manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && drivers[j].haveTheFlag) 
            {
                racePositionFlag = (j+1);
            }

            if (drivers[j] != null && drivers[j].GetCarInputs() != null && drivers[j].GetCarInputs().soundController != null)
            {
                drivers[j].GetCarInputs().soundController.racePosition = drivers[j].racePosition;
            }

            float x = 0;
            float y = 0;
            // Icon placement is skipped entirely while the minimap is off.
            if (MiniMapsActive)
            {
                if (lineMinimap)
                {
                    if (verticalMinimap)
                    {
                        x = mapIconsOffset.x;
                        // Progress along the line is the waypoint index over the main waypoint
                        // count: waypoint 50 of 200 on a 200-pixel map at scale 1 gives 50.
                        y = Mathf.Lerp(0, MinimapHeight * screenScale, (float)drivers[j].GetCurrentWaypointS() / (float)IRDSWPManager.mainWaypoints.Count);
                    }
                    else
                    {
                        x = Mathf.Lerp(0, MinimapWidth * screenScale, (float)drivers[j].GetCurrentWaypointS() / (float)IRDSWPManager.mainWaypoints.Count);
                        y = mapIconsOffset.y;
                    }
                }
                else if (terrainSize.magnitude == 0 && Terrain.activeTerrain != null)
                {

                    x = this.GetMapPos(drivers[j].transform.position.x, MinimapWidth * screenScale, Terrain.activeTerrain.terrainData.size.x) - mapIconsOffset.x * screenScale;
                    y = this.GetMapPos(drivers[j].transform.position.z, MinimapHeight * screenScale, Terrain.activeTerrain.terrainData.size.z) - mapIconsOffset.y * screenScale;
                }
                else
                {
                    x = this.GetMapPos(drivers[j].transform.position.x, MinimapWidth * screenScale, terrainSize.x) - mapIconsOffset.x * screenScale;
                    y = this.GetMapPos(drivers[j].transform.position.z, MinimapHeight * screenScale, terrainSize.y) - mapIconsOffset.y * screenScale;
                }
                // Shifts the icon left and down by half an icon so its centre sits on the mapped
                // point, then adds the minimap's own origin, using the same stickTogether[6] rule
                // as createMinimap.
                float iconX = x - halfIconSize * screenScale + minimapX * MinimapLeftScale;
                float iconY = y - halfIconSize * screenScale + minimapY * (MinimapTopScale * ((stickTogether[6]) ? screenScale * 1000f / minimapY : 1f));


                // A car's own icon takes precedence; otherwise non-player cars get
                // DefaultIconTexture and player cars AlternateIconTexture. Each texture is
                // assigned only when it differs.
                if (drivers[j].myIcon != null)
                {
                    if (driverObjects[j].GetComponent<GUITexture>().texture != drivers[j].myIcon)
                    {
                        driverObjects[j].GetComponent<GUITexture>().texture = drivers[j].myIcon;
                    }
                }
                else if (!drivers[j].GetCarInputs().carPilot)
                {
                    if (driverObjects[j].GetComponent<GUITexture>().texture != DefaultIconTexture)
                    {
                        driverObjects[j].GetComponent<GUITexture>().texture = DefaultIconTexture;
                    }
                }
                else if (driverObjects[j].GetComponent<GUITexture>().texture != AlternateIconTexture)
                {
                    driverObjects[j].GetComponent<GUITexture>().texture = AlternateIconTexture;
                }


                // The followed car's icon is drawn at currentCarIconSize, the others at IconSize.
                if (drivers[j] == IRDSStatistics.CurrentCar)
                {
                    driverObjects[j].GetComponent<GUITexture>().pixelInset = new Rect(iconX, iconY, currentCarIconSize * screenScale, currentCarIconSize * screenScale);
                }
                else
                {
                    driverObjects[j].GetComponent<GUITexture>().pixelInset = new Rect(iconX, iconY, IconSize * screenScale, IconSize * screenScale);
                }
            }
            // End-of-race layout is used for every line once the followed car has finished and end
            // standings are enabled.
            if (IRDSStatistics.CurrentCar && IRDSStatistics.CurrentCar.GetEndRace() && this.enableEndRaceStandings)
            {
                this.displayedText.Length = 0;

                // Font and material are swapped only when the font differs, so refreshes avoid
                // redundant assignments.
                if (driverObjects[j].GetComponent<GUIText>().font != this.statsEndFonts)
                {
                    driverObjects[j].GetComponent<GUIText>().material = null;
                    driverObjects[j].GetComponent<GUIText>().font = this.statsEndFonts;
                }

                int temp = Mathf.FloorToInt(this.statsEndFontSize * screenScale);
                if (driverObjects[j].GetComponent<GUIText>().fontSize != temp)
                {
                    driverObjects[j].GetComponent<GUIText>().fontSize = temp;
                }

                // The final flag makes each line show total time, and speed only after that driver
                // has finished.
                this.activateStatsText(ref this.displayedText,drivers[j], this.showDriverNameEndStats, 
                                        this.showCarNameEndStats, this.showDriverLapsEndStats,
                                        this.showDriverLapTimeEndStats, this.showDriverSpeedEndStats, this.showSpeedInKMHEndStats,true);


                // The followed car is found by comparing GameObject instance IDs and drawn in the
                // highlight colour.
                if (IRDSStatistics.CurrentCar && drivers[j] && IRDSStatistics.CurrentCar.gameObject.GetInstanceID() == drivers[j].gameObject.GetInstanceID())
                {
                    driverObjects[j].GetComponent<GUIText>().material.color = statsEndHighlightColor;
                }
                else
                {
                    driverObjects[j].GetComponent<GUIText>().material.color = statsEndColor;
                }

                // End-list x is half of statsX × statsEndOffSetX; y starts from the stats origin
                // and moves down by lineOffset for each line.
                driverObjects[j].GetComponent<GUIText>().pixelOffset = new Vector2(statsX * statsEndOffSetX * 0.5f, statsY * (statsEndOffSetY * ((this.stickTogether[5]) ? screenScale * 1000f / statsY : 1f)) + lineOffset);
                // Prefixes are inserted at index 0 in reverse order, so a car in the pits holding
                // the flag in third reads "FP3.  " before its details, and a disqualified one
                // reads "DQP3.  ".
                if (drivers[j].GetCarInputs().GetGoPits())
                {
                    this.displayedText.Insert(0, ".  ");
                    this.displayedText.Insert(0, j + 1);
                    this.displayedText.Insert(0, "P");

                    // In LastManStanding every finished car except the leader is marked DQ.
                    if (this.manager.raceModes == IRDSManager.RaceModes.LastManStanding && drivers[j].GetEndRace() && drivers[j].racePosition > 1)
                    {
                        this.displayedText.Insert(0, "DQ");
                    }
                    if (this.manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && drivers[j].haveTheFlag)
                    {
                        this.displayedText.Insert(0, "F");
                    }

                    driverObjects[j].GetComponent<GUIText>().text = this.displayedText.ToString();
                }
                else
                {
                    this.displayedText.Insert(0, ".  ");
                    this.displayedText.Insert(0, j + 1);

         

                    if (this.manager.raceModes == IRDSManager.RaceModes.LastManStanding && drivers[j].GetEndRace() && drivers[j].racePosition > 1)
                    {
                        this.displayedText.Insert(0, "DQ");
                    }
                    if (this.manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && drivers[j].haveTheFlag)
                    {
                        this.displayedText.Insert(0, "F");
                    }

                    driverObjects[j].GetComponent<GUIText>().text = this.displayedText.ToString();
                }
                // Each line moves the next one down by one scaled font height plus line spacing:
                // font 10 at scale 1.28 with spacing 32 gives 44 pixels.
                lineOffset -= Mathf.FloorToInt(this.statsEndFontSize * screenScale) + this.statsEndLineSpace;
            }
            else
            {
                // In-race lines are drawn only while player stats are on; otherwise the texts keep
                // their last content.
                if (this.PlayerStatsActive)
                {
                    this.displayedText.Length = 0;

                    this.activateStatsText(ref this.displayedText,drivers[j], 
                        this.ShowDriverNameStats, this.ShowCarNameStats, this.ShowDriverLapsStats, this.ShowDriverLapTimeStats, this.showDriverSpeed, this.showSpeedInKMH, false);

                    if (driverObjects[j].GetComponent<GUIText>().font != StatsFont)
                    {
                        driverObjects[j].GetComponent<GUIText>().material = null;
                        driverObjects[j].GetComponent<GUIText>().font = StatsFont;
                    }

                    int temp = Mathf.FloorToInt(StatsFontSize * screenScale);
                    if (driverObjects[j].GetComponent<GUIText>().fontSize != temp)
                    {
                        driverObjects[j].GetComponent<GUIText>().fontSize = temp;
                    }

                    if (IRDSStatistics.CurrentCar && drivers[j] && IRDSStatistics.CurrentCar.gameObject.GetInstanceID() == drivers[j].gameObject.GetInstanceID())
                    {
                        driverObjects[j].GetComponent<GUIText>().material.color = this.StatsHighlightColor;
                    }
                    else
                    {
                        driverObjects[j].GetComponent<GUIText>().material.color = this.StatsColor;
                    }

                    // In-race list position uses StatsEndScaleX and StatsEndScaleY on statsX and
                    // statsY, plus lineOffset and stickTogether[5].
                    driverObjects[j].GetComponent<GUIText>().pixelOffset = new Vector2(statsX * StatsEndScaleX, statsY * (StatsEndScaleY * ((this.stickTogether[5]) ? screenScale * 1000f / statsY : 1f)) + lineOffset);
                    if (drivers[j].GetCarInputs().GetGoPits())
                    {
                        this.displayedText.Insert(0, ".  ");
                        this.displayedText.Insert(0, j + 1);
                        this.displayedText.Insert(0, "P");

                        if (this.manager.raceModes == IRDSManager.RaceModes.LastManStanding && drivers[j].GetEndRace() && drivers[j].racePosition > 1)
                        {
                            this.displayedText.Insert(0, "DQ");
                        }
                        if (this.manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && drivers[j].haveTheFlag)
                        {
                            this.displayedText.Insert(0, "F");
                        }


                        driverObjects[j].GetComponent<GUIText>().text = this.displayedText.ToString();
                    }
                    else
                    {
                        this.displayedText.Insert(0, ".  ");
                        this.displayedText.Insert(0, j + 1);

                        if (this.manager.raceModes == IRDSManager.RaceModes.LastManStanding && drivers[j].GetEndRace() && drivers[j].racePosition > 1)
                        {
                            this.displayedText.Insert(0, "DQ");
                        }
                        if (this.manager.raceModes == IRDSManager.RaceModes.CaptureTheFlag && drivers[j].haveTheFlag)
                        {
                            this.displayedText.Insert(0, "F");
                        }

                        driverObjects[j].GetComponent<GUIText>().text = this.displayedText.ToString();
                    }
                    // Same downward step as the end list, using the in-race font size and
                    // statsLineSpace.
                    lineOffset -= Mathf.FloorToInt(StatsFontSize * screenScale) + this.statsLineSpace;
                }

            }
        }
    }

    /// <summary>
    /// Appends the enabled fields of one driver to the builder. Each field after the first gets a
    /// separator (" - " before the car name, two spaces otherwise). finalStandings picks total time
    /// over elapsed time and hides unfinished values as "...".
    /// </summary>
    private void activateStatsText(ref StringBuilder displayedText,IRDSCarControllerAI driver, bool showDriverName,bool showCarName ,bool showDriverLaps
        ,bool showDriverLapTime,bool showDriverSpeed,bool showSpeedInKMH, bool finalStandings)
    {
        if (showDriverName)
        {
            displayedText.Append(driver.driverName);

        }

        if (showCarName)
        {
            if (displayedText.Length != 0)
            {
                displayedText.Append(" - ");
                // Replace runs over the whole builder, so "(Clone)" is removed from everything
                // appended so far, not only from the object name.
                displayedText.Append(driver.transform.name).Replace("(Clone)", "");
            }
            else
            {
                displayedText.Append(driver.transform.name).Replace("(Clone)", "");
            }
        }

        if (showDriverLaps)
        {
            if (displayedText.Length != 0)
            {
                // Lap field as "Lap 2/5", using the shared TotalLaps.
                displayedText.Append("  Lap ");
                displayedText.Append(driver.GetLap());
                displayedText.Append("/");
                displayedText.Append(IRDSStatistics.TotalLaps);
            }
            else
            {
                displayedText.Append("Lap ");
                displayedText.Append(driver.GetLap());
                displayedText.Append("/");
                displayedText.Append(IRDSStatistics.TotalLaps);
            }
        }

        if (showDriverLapTime)
        {
            if (finalStandings)
            {
                // Final standings show total time, but only for drivers who have finished; the
                // rest show "...".
                this.timeFormat(driver.GetTotalTime(), out this.formattedTime);
                if (displayedText.Length != 0)
                {
                    displayedText.Append("  ");
                    displayedText.Append((driver.GetEndRace() ? this.formattedTime : "..."));
                }
                else
                {
                    displayedText.Append((driver.GetEndRace() ? this.formattedTime : "..."));
                }

            }
            else
            {
                this.timeFormat(driver.GetEllapsedTime(), out this.formattedTime);
                if (displayedText.Length != 0)
                {
                    displayedText.Append("  ");
                    displayedText.Append(this.formattedTime);

                }
                else
                {
                    this.timeFormat(driver.GetEllapsedTime(), out this.formattedTime);
                    displayedText.Append(this.formattedTime);

                }
            }
        }

        // Speed appears only in SpeedTrap mode, scaled by 3.6 for km/h or 2.25 otherwise.
        if (showDriverSpeed && this.manager.raceModes == IRDSManager.RaceModes.SpeedTrap)
        {
            float speed = driver.speedTrapPoints;
            if (showSpeedInKMH)
            {
                speed = speed * 3.6f;
            }
            else
            {
                speed = speed * 2.25f;
            }
            if (finalStandings)
            {
                if (displayedText.Length != 0)
                {
                    displayedText.Append("  ");
                    displayedText.Append("Speed: ");
                    if (driver.GetEndRace())
                    {
                        // The float is appended without formatting, so fractional digits appear as
                        // the runtime prints them.
                        displayedText.Append(speed);
                    }
                    else
                    {
                        displayedText.Append("...");
                    }

                }
                else
                {
                    displayedText.Append("Speed: ");
                    if (driver.GetEndRace())
                    {
                        displayedText.Append(speed);
                    }
                    else
                    {
                        displayedText.Append("...");
                    }

                }

            }
            else
            {
                if (displayedText.Length != 0)
                {
                    displayedText.Append("  ");
                    displayedText.Append("Speed: ");
                    displayedText.Append(speed);

                }
                else
                {
                    displayedText.Append("Speed: ");
                    displayedText.Append(speed);

                }
            }
        }
    }

    /// <summary>
    /// Splits seconds into hours, minutes, seconds and milliseconds by repeated floor subtraction.
    /// Under an hour, 83.25 gives "01:23:250"; 3725.5 gives hours 1, minutes 2, seconds 5 and 500
    /// milliseconds, printed as "01:02:05:500". The parts are kept in fields as well as returned.
    /// </summary>
    private void timeFormat(float ellapsedTime, out string timeCounter)
    {
        float seconds = ellapsedTime;
        this.timeHours = Mathf.FloorToInt(seconds / 3600f);
        this.timeMinutes = Mathf.FloorToInt((seconds - timeHours * 3600f) / 60f);
        this.timeSeconds = Mathf.FloorToInt(seconds - timeHours * 3600f - timeMinutes * 60);
        this.timeMilliseconds = Mathf.FloorToInt((seconds - timeHours * 3600f - timeMinutes * 60 - timeSeconds) * 1000);

        if (this.timeDays == 0 && this.timeHours != 0)
        {
            timeCounter = String.Format("{0:00}:{1:00}:{2:00}:{3:00}", this.timeHours, this.timeMinutes, this.timeSeconds, this.timeMilliseconds);
        }
        else if (this.timeHours == 0)
        {
            timeCounter = String.Format("{0:00}:{1:00}:{2:000}", this.timeMinutes, this.timeSeconds, this.timeMilliseconds);
        }
        else
        {
            timeCounter = String.Format("{0:00}:{1:00}:{2:00}:{3:00}:{4:000}", this.timeDays, this.timeHours, this.timeMinutes, this.timeSeconds, this.timeMilliseconds);
        }
    }

    /// <summary>
    /// Rebuilds every HUD object: it destroys the old ones and creates one per current driver, each
    /// with an icon texture and a stats text. The zeroed transforms let pixelInset and pixelOffset
    /// alone position them.
    /// </summary>
    private void getOpponentsVars()
    {
        for (int i = 0; i < this.driverObjects.Count; i++)
        {
            Destroy(this.driverObjects[i]);
        }

        this.driverObjects = new List<GameObject>();
        for (int i = 0; i < this.drivers.Count; i++)
        {
            this.driverObjects.Add(new GameObject());
            this.driverObjects[i].transform.position = Vector3.zero;
            this.driverObjects[i].transform.localScale = Vector3.zero;
            this.driverObjects[i].AddComponent<GUITexture>();
            this.driverObjects[i].AddComponent<GUIText>();
            this.driverObjects[i].GetComponent<GUIText>().fontSize = Mathf.FloorToInt(StatsFontSize * screenScale);
            this.driverObjects[i].GetComponent<GUIText>().font = this.StatsFont;
            this.driverObjects[i].name = "Driver#" + i;
            this.driverObjects[i].transform.parent = transform;
        }
    }

    /// <summary>
    /// Appends one HUD object for a newly added driver; its name uses its new index.
    /// </summary>
    private void AddOneOpponentVars()
    {
        this.driverObjects.Add(new GameObject());
        int i = this.driverObjects.Count - 1;
        this.driverObjects[i].transform.position = Vector3.zero;
        this.driverObjects[i].transform.localScale = Vector3.zero;
        this.driverObjects[i].AddComponent<GUITexture>();
        this.driverObjects[i].AddComponent<GUIText>();
        this.driverObjects[i].GetComponent<GUIText>().font = this.StatsFont;
        this.driverObjects[i].GetComponent<GUIText>().fontSize = Mathf.FloorToInt(StatsFontSize * screenScale);
        this.driverObjects[i].name = "Driver#" + i;
        this.driverObjects[i].transform.parent = transform;
    }

    /// <summary>
    /// Removes the last HUD object to keep counts equal; which car it showed does not matter
    /// because lines are reassigned by index on the next refresh.
    /// </summary>
    private void RemoveOpponentVars()
    {
        GameObject obj = this.driverObjects[this.driverObjects.Count - 1];
        this.driverObjects.Remove(obj);
        Destroy(obj);
    }

    private float TimerStart()
    {
        return Time.time;
    }

    /// <summary>
    /// Seconds from startTime to now, with TimerStart supplying the Time.time stamp.
    /// </summary>
    private float getEllapsedTime(float startTime)
    {
        return Time.time - startTime;
    }

    /// <summary>
    /// Finds CurrentCar in the sorted list by transform and stores its 1-based index; when the car
    /// is not found the previous position stays.
    /// </summary>
    private void searchMyPosition()
    {
        for (int i = 0; i < this.drivers.Count; i++)
        {
            if (this.drivers[i] && IRDSStatistics.CurrentCar && this.drivers[i].transform == IRDSStatistics.CurrentCar.transform)
            {
                this.currentPosition = i + 1;
                return;
            }
        }
    }

    /// <summary>
    /// Creates a child "audio" object at this object's local origin with one AudioSource, plays or
    /// stops it as asked, and returns the source.
    /// </summary>
    private AudioSource CreateAudioSource(AudioClip clip, bool loop, float volume, bool play)
    {
        GameObject audioObject = new GameObject("audio");
        audioObject.transform.parent = transform;
        audioObject.transform.localPosition = Vector3.zero;
        audioObject.transform.localRotation = Quaternion.identity;
        audioObject.AddComponent(typeof(AudioSource));
        audioObject.GetComponent<AudioSource>().clip = clip;
        audioObject.GetComponent<AudioSource>().loop = loop;
        audioObject.GetComponent<AudioSource>().volume = volume;
        audioObject.GetComponent<AudioSource>().maxDistance = 150000f;
        if (play)
        {
            audioObject.GetComponent<AudioSource>().Play();
        }
        else
        {
            audioObject.GetComponent<AudioSource>().Stop();
        }
        return audioObject.GetComponent<AudioSource>();
    }

    /// <summary>
    /// Recomputes the screen-dependent layout values with Start's formulas from a supplied size
    /// instead of Screen, so layout can be computed outside play mode.
    /// </summary>
    public void EditorUpdate(Vector2 sceneScreen)
    {
        this.screenScale = sceneScreen.x / 1500f;
        this.screenWidth = sceneScreen.x;
        this.screenHeight = sceneScreen.y;
        this.minimapX = sceneScreen.x - MinimapWidth * screenScale;
        this.minimapY = sceneScreen.y - MinimapHeight * screenScale;
        this.statsX = sceneScreen.x - StatsEndWidth * screenScale;
        this.statsY = sceneScreen.y - StatsEndHeight * screenScale;
    }

    /// <summary>
    /// Shows or hides each HUD element from its flag. Per-driver objects are only touched while
    /// playing, since Start creates them. Extra textures and labels follow their active flag until
    /// CheckOtherTexturesStatus takes over.
    /// </summary>
    public void activateGUI()
    {
        if (this.MiniMapsActive)
        {
            this.MinimapTexture.enabled = true;
            if (Application.isPlaying)
            {
                foreach (GameObject i in this.driverObjects)
                {
                    i.GetComponent<GUITexture>().enabled = true;
                }
            }
        }
        else
        {
            this.MinimapTexture.enabled = false;
            if (Application.isPlaying)
            {
                foreach (GameObject i in this.driverObjects)
                {
                    i.GetComponent<GUITexture>().enabled = false;
                }
            }
        }
        if (this.PlayerStatsActive)
        {
            if (Application.isPlaying)
            {
                foreach (GameObject i in this.driverObjects)
                {
                    i.GetComponent<GUIText>().enabled = true;
                }
            }
        }
        else if (Application.isPlaying)
        {
            foreach (GameObject i in this.driverObjects)
            {
                i.GetComponent<GUIText>().enabled = false;
            }
        }
        if (this.PositionActive)
        {
            this.PositionLabelText.enabled = true;
            this.PositionValueText.enabled = true;
        }
        else
        {
            this.PositionLabelText.enabled = false;
            this.PositionValueText.enabled = false;
        }
        if (this.LapActive)
        {
            this.LapValueText.enabled = true;
            this.LapLabelText.enabled = true;
        }
        else
        {
            this.LapValueText.enabled = false;
            this.LapLabelText.enabled = false;
        }

        if (this.LapTimesActive)
        {
            this.LapTimeText.enabled = true;
        }
        else
        {
            this.LapTimeText.enabled = false;
        }

        if (this.newTextures.Length != 0)
        {
            foreach (IRDSStatistics.IRDSTextures i in this.newTextures)
            {
                if (i.active == true)
                {
                    i.guiTexture.enabled = true;
                }
                else
                {
                    i.guiTexture.enabled = false;
                }
            }
        }

        if (this.newLabels.Length != 0)
        {
            foreach (IRDSStatistics.IRDSLabels i in this.newLabels)
            {
                if (i.active == true)
                {
                    i.guitext.enabled = true;
                }
                else
                {
                    i.guitext.enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Hides every HUD element, including all extra textures and labels regardless of their active
    /// flags; Start calls it so nothing shows before the countdown.
    /// </summary>
    public void deactivateGUI()
    {
        this.MinimapTexture.enabled = false;
        this.PositionLabelText.enabled = false;
        this.PositionValueText.enabled = false;
        this.LapValueText.enabled = false;
        this.LapLabelText.enabled = false;
        this.LapTimeText.enabled = false;
        if (Application.isPlaying)
        {
            foreach (GameObject i in this.driverObjects)
            {
                i.GetComponent<GUITexture>().enabled = false;
            }
        }
        if (Application.isPlaying)
        {
            foreach (GameObject i in this.driverObjects)
            {
                i.GetComponent<GUIText>().enabled = false;
            }
        }
        if (this.newTextures.Length != 0)
        {
            foreach (IRDSStatistics.IRDSTextures i in this.newTextures)
            {
                i.guiTexture.enabled = false;
            }
        }
        if (this.newLabels.Length != 0)
        {
            foreach (IRDSStatistics.IRDSLabels i in this.newLabels)
            {
                i.guitext.enabled = false;
            }
        }
    }

    /// <summary>
    /// A user-defined GUIText and its layout, plus flags that CheckOtherTexturesStatus uses to show
    /// it as a timer, wrong-way warning or speed-trap readout.
    /// </summary>
    [Serializable]
    public class IRDSLabels
    {
        public GUIText guitext;
        /// <summary>
        /// Fractions of screen width and height used as the label's pixel offset; fontSize is in
        /// reference pixels and scaled by screenScale.
        /// </summary>
        public Vector2 position = Vector2.zero;
        public int fontSize = 10;
        public Color color = Color.white;
        public bool stickTogether = false;
        public bool displayCheckPointTimer = false;
        public bool displayOnWrangway = false;
        public bool displayLastManTimer = false;
        public bool displaySpeedTrap = false;
        public IRDSCarGUI.DigitalOdometerType DisplaySpeed = IRDSCarGUI.DigitalOdometerType.KPH;
        public bool active = true;
    }
    /// <summary>
    /// A user-defined GUITexture with its layout and flags that tie its visibility to the followed
    /// car's state.
    /// </summary>
    [Serializable]
    public class IRDSTextures
    {
        public GUITexture guiTexture;
        /// <summary>
        /// Multipliers on the free screen space (or the full screen with oldPosition) giving the
        /// texture's left and vertical pixel edges.
        /// </summary>
        public float OffSetX;
        public float OffSetY;
        public float width = 200f;
        public float height = 200f;
        public bool stickTogether = false;
        public bool active = true;
        /// <summary>
        /// When true, offsets multiply the full screen size instead of the screen size minus this
        /// texture's size.
        /// </summary>
        public bool oldPosition = true;
        public bool useForInGameStandings = false;
        public bool useForFinalStandings = false;
        public bool displayOnWrangway = false;
    }
    /// <summary>
    /// Extra textures and labels from the inspector; the layout and status methods iterate over
    /// them every frame.
    /// </summary>
    [SerializeField]
    public IRDSTextures[] newTextures;
    [SerializeField]
    public IRDSLabels[] newLabels;
}
