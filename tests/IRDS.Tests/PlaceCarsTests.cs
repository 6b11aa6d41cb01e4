/*
 * Checks how cars reach the grid at race start from the menu's choices, and how cars are added to
 * or removed from a race already running. Each test builds the scene through PlayerRacing and
 * changes the level-load settings or the car prefab. It then calls Play, which seeds the random
 * draw and runs two frames so placement has happened. The spawned cars are read back from the
 * manager's OpponentsVar, the player first. AssertEachCarOnItsOwnRecordedSpot ties each car's
 * myGridPosition both to where it stands and to IRDSPlaceCars.usedGridPosition.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Jobs 1 and 2: the race start places the cars from the menu's choices (IRDSPlaceCars.Awake), and cars join and
// leave the race while it runs, in the example's scene with the player racing (AI demo off).
public class PlaceCarsTests
{
    /// <summary>
    /// Clearing Input first keeps keys or axes set by an earlier test from reaching the player's
    /// car.
    /// </summary>
    static RaceScene.Options PlayerRacing(int aiCars, int gridSpots)
    {
        Input.Clear();
        // With aiDemo off, the first car is the player's. gridSpots sets how many spots the grid
        // has, which limits how many cars can be placed.
        return new RaceScene.Options { aiDemo = false, aiCars = aiCars, gridSpots = gridSpots };
    }

    static void Play()
    {
        // A fixed seed keeps the random draws, such as grid order and driver levels, the same on
        // every run.
        Random.InitState(1);
        Host.Play();
        // Two frames let placement and each car's start run before the cars are read.
        Host.RunFrames(2);
    }

    static IRDSPlaceCars Place { get { return RaceScene.PlaceCars; } }

    static GameObject Prefab { get { return (GameObject)Resources.Load("Cars/Coupe"); } }

    // Each car stands on the grid spot it recorded, no two on one spot, and the used spots are exactly theirs.
    static void AssertEachCarOnItsOwnRecordedSpot(IEnumerable<IRDSCarControllerAI> cars)
    {
        Transform grid = Place.GridRoot;
        bool[] taken = new bool[grid.childCount];
        foreach (IRDSCarControllerAI car in cars)
        {
            Vector3 offset = car.transform.position - grid.GetChild(car.myGridPosition).position;
            // Only the horizontal offset is checked, within 0.3 m, so differences in height don't
            // count.
            Assert.True(new Vector2(offset.x, offset.z).magnitude < 0.3f, car.driverName + " is not on its spot " + car.myGridPosition);
            Assert.False(taken[car.myGridPosition]);
            taken[car.myGridPosition] = true;
        }
        // The flags rebuilt from the cars must equal the placer's array element for element, so a
        // spot marked used with no car on it fails as well.
        Assert.Equal(taken, Place.usedGridPosition);
    }

    [Fact]
    public void TheMenusChoicesReachThePlayersAndTheAICarsOnAFixedGrid()
    {
        RaceScene.Build(PlayerRacing(3, 6));
        IRDSLevelLoadVariables menu = RaceScene.LevelLoad;
        menu.playerName = "Zoe";
        menu.randomGrid = false;
        // With randomGrid off, gridPosNumber is the spot the player is expected to take: 2.
        menu.gridPosNumber = 2;
        menu.controlDigital = true;
        menu.enableABS = false;
        menu.TractionControlStrength = 0.3f;
        menu.autoBrake = true;
        menu.automaticGearShifting = false;
        menu.disableDamage = true;
        // The prefab's Body renderer gets a material with this paint shader, and the car's colour
        // is expected to be written into the _BodyColor property named here.
        Shader paint = new Shader { name = "CarPaint" };
        menu.carShader = new[] { paint };
        menu.shaderColorPropertyName = new[] { "_BodyColor" };
        menu.selectedCarColor = new[] { new Color32(200, 0, 0, 255) };
        menu.carAiColors = new[] { new Color32(0, 200, 0, 255), new Color32(0, 0, 200, 255), new Color32(200, 200, 0, 255) };
        // Setting min and max to the same value fixes the drawn cornering factor at 1.25 for every
        // AI car using these settings.
        menu.driverSettings[0].CorneringSpeedFactorMin = menu.driverSettings[0].CorneringSpeedFactorMax = 1.25f;
        Prefab.transform.Find("Body").gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(paint);
        Play();

        List<IRDSCarControllerAI> cars = RaceScene.Manager.OpponentsVar;
        Assert.Equal(4, cars.Count);
        IRDSCarControllerAI player = cars[0];
        IRDSCarControllInput input = player.GetCarInputs();
        Assert.Equal("Zoe", player.driverName);
        Assert.Equal(2, player.myGridPosition);
        Assert.True(input.carPilot);
        Assert.True(input.digitalControl);
        Assert.False(input.absEnable);
        Assert.Equal(0.3f, input.tclSlip);
        Assert.True(player.autoBrake);
        Assert.False(input.GetDrivetrain().Automatic);
        Assert.True(player.GetComponent<IRDSCarDamage>().disableDamage);
        // The player's body colour comes from selectedCarColor, and each AI car's from carAiColors
        // in spawn order.
        Assert.Equal((Color)menu.selectedCarColor[0], player.GetComponentInChildren<MeshRenderer>().material.GetColor("_BodyColor"));

        for (int i = 1; i < cars.Count; i++)
        {
            Assert.Equal(RaceScene.DriverNames[i - 1], cars[i].driverName);
            Assert.False(cars[i].GetCarInputs().carPilot);
            Assert.Equal(1.25f, cars[i].corneringSpeedFactor);
            Assert.Equal((Color)menu.carAiColors[i - 1], cars[i].GetComponentInChildren<MeshRenderer>().material.GetColor("_BodyColor"));
        }
        AssertEachCarOnItsOwnRecordedSpot(cars);
    }

    [Fact]
    public void OnARandomGridTheCopsAndTheRacersEachGetTheirOwnRecordedSpot()
    {
        RaceScene.Build(PlayerRacing(3, 6));
        // One cop is among the three AI cars. It is expected as the first AI car in OpponentsVar,
        // at index 1, with the menu's patrol speed.
        RaceScene.LevelLoad.activateCopMode = true;
        RaceScene.LevelLoad.numberOfCops = 1;
        RaceScene.LevelLoad.dontAddCops = false;
        RaceScene.LevelLoad.copPatrolSpeed = 20;
        Play();

        List<IRDSCarControllerAI> cars = RaceScene.Manager.OpponentsVar;
        Assert.Equal(4, cars.Count);
        Assert.True(cars[1].copMode);
        Assert.Equal(20, cars[1].copPatrolSpeed);
        Assert.False(cars[2].copMode);
        AssertEachCarOnItsOwnRecordedSpot(cars);
    }

    [Fact]
    public void PreloadedCarsByTheirOwnNameEveryAILevelAndCopsOnTheLineLeaveTheRacersSpotsUsed()
    {
        RaceScene.Options options = PlayerRacing(3, 6);
        // The car list puts CoupeGT first, so picking Coupe shows that the player's car is looked
        // up by name, not by position.
        options.cars = new[] { "CoupeGT", "Coupe" };
        // The added settings have a fixed factor of 0.95, so a racer with that factor shows it was
        // drawn from them.
        options.extraDriversSettings.Add(new DriversSettings { CorneringSpeedFactorMin = 0.95f, CorneringSpeedFactorMax = 0.95f });
        RaceScene.Build(options);
        IRDSLevelLoadVariables menu = RaceScene.LevelLoad;
        menu.selectedCar = "Coupe";
        menu.preloadCarsEnabled = true;
        menu.preloadedCopsCarsPath = menu.preloadedCarsPath;
        menu.levelOfAICarsMax = 1;
        menu.randomGrid = false;
        menu.activateCopMode = true;
        menu.numberOfCops = 1;
        // Cops spawned at random positions are left out of the spot check. Only racers are
        // compared, including the two added after the start, so the used spots must be exactly
        // theirs.
        menu.spawnCopsAtRandomPos = true;
        Play();

        List<IRDSCarControllerAI> racers = RaceScene.Manager.OpponentsVar.FindAll(c => !c.copMode);
        Assert.Equal("Coupe(Clone)", racers[0].name);//not the CoupeGT listed first
        Assert.Contains(racers, c => c.corneringSpeedFactor == 0.95f);//the highest level allowed is drawn too
        racers.Add(Place.AddNewAICar(Prefab, Color.red, "Ivo Petrov"));
        racers.Add(Place.AddNewAICar(Prefab, Color.red, "Jan Kral"));
        AssertEachCarOnItsOwnRecordedSpot(racers);
    }

    [Fact]
    public void CarsAddedDuringTheRaceTakeTheNextFreeSpotsAndJoinTheStandingsAndTheCamera()
    {
        RaceScene.Build(PlayerRacing(2, 6));
        Play();
        List<IRDSCarControllerAI> before = new List<IRDSCarControllerAI>(RaceScene.Manager.OpponentsVar);

        IRDSCarControllerAI ai = Place.AddNewAICar(Prefab, Color.red, "Ivo Petrov");
        IRDSOtherPlayers second = new IRDSOtherPlayers { playerName = "Second", controlDigital = true, controlAsigments = new IRDSControlAsigment() };
        IRDSCarControllerAI player = Place.AddNewPlayerCar(Prefab, second, "Second");
        Host.Frame();

        Assert.Equal("Ivo Petrov", ai.driverName);
        Assert.False(ai.GetCarInputs().carPilot);
        Assert.Equal("Second", player.driverName);
        Assert.True(player.GetCarInputs().carPilot);
        Assert.True(player.GetCarInputs().digitalControl);
        List<IRDSCarControllerAI> all = RaceScene.Manager.OpponentsVar;
        Assert.Equal(5, all.Count);
        AssertEachCarOnItsOwnRecordedSpot(all);
        foreach (IRDSCarControllerAI car in new[] { ai, player })
        {
            Assert.Contains(car, RaceScene.Statistics.GetAllDrivers());
            Assert.All(before, other => Assert.Contains(car, other.opponentCars));
            // Switching the camera to the car's input instance ID must make that car the one
            // IRDSStatistics reports as current.
            RaceScene.Camera.changeTarget(car.GetCarInputs().GetInstanceID());
            Assert.Same(car, IRDSStatistics.CurrentCar);
        }
    }

    [Fact]
    public void RemovingACarTakesItOutOfEveryListAndFreesItsSpotForTheNextCar()
    {
        // The player and three AI cars fill all four spots, so the grid has no free spot left.
        RaceScene.Build(PlayerRacing(3, 4));
        Play();
        IRDSCarControllerAI removed = RaceScene.Manager.OpponentsVar[3];
        IRDSCarControllerAI kept = RaceScene.Manager.OpponentsVar[2];
        int spot = removed.myGridPosition;
        // Pointing the camera at the car about to go checks that removing it moves the camera
        // target to another car.
        RaceScene.Camera.changeTarget(removed.GetCarInputs().GetInstanceID());
        Assert.Null(Place.AddNewAICar(Prefab, Color.red, "Ivo Petrov"));//the grid is full

        Assert.True(Place.RemoveCar(removed));
        // Two frames let the destruction take effect; Unity's overloaded == then compares the
        // destroyed car equal to null.
        Host.RunFrames(2);

        Assert.True(removed == null);//destroyed
        Assert.DoesNotContain(removed, RaceScene.Manager.OpponentsVar);
        Assert.DoesNotContain(removed, RaceScene.Statistics.GetAllDrivers());
        Assert.All(RaceScene.Manager.OpponentsVar, car => Assert.DoesNotContain(removed, car.opponentCars));
        Assert.True(IRDSStatistics.CurrentCar != null);//the camera went on to another car
        // The removed car's spot, saved before removal, must be free again and is the spot the
        // next AI car takes.
        Assert.False(Place.usedGridPosition[spot]);
        Assert.Null(Place.AddNewCar(new GameObject("Crate"), true));//not a car: none placed, the spot stays free
        IRDSCarControllerAI next = Place.AddNewAICar(Prefab, Color.red, "Ivo Petrov");
        Assert.Equal(spot, next.myGridPosition);

        // kept is removed with destruction turned off, in the same frame that next was added,
        // before next's Start runs.
        Assert.True(Place.RemoveCar(kept, false));//in the frame the new car joined, before its Start
        Host.Frame();
        Assert.True(kept != null);//not destroyed when asked not to
        Assert.DoesNotContain(kept, RaceScene.Manager.OpponentsVar);
        // Its recorded spot is still readable on the live object and must be marked free.
        Assert.False(Place.usedGridPosition[kept.myGridPosition]);
    }

    [Fact]
    public void CarsAlreadyOnTheSceneAndObstaclesJoinTheRace()
    {
        RaceScene.Build(PlayerRacing(1, 4));
        Play();
        // The three instantiated cars sit half a metre above waypoint 5, 4 m apart sideways, and
        // the obstacle 30 m ahead, all away from the grid.
        Vector3 ahead = RaceScene.WaypointManager.waypointsSerialized[5].position + Vector3.up * 0.5f;
        IRDSCarControllerAI asPlayer = ((GameObject)Object.Instantiate(Prefab, ahead, Quaternion.identity)).GetComponent<IRDSCarControllerAI>();
        IRDSCarControllerAI asAI = ((GameObject)Object.Instantiate(Prefab, ahead + Vector3.right * 4, Quaternion.identity)).GetComponent<IRDSCarControllerAI>();
        IRDSCarControllerAI network = ((GameObject)Object.Instantiate(Prefab, ahead - Vector3.right * 4, Quaternion.identity)).GetComponent<IRDSCarControllerAI>();

        Place.AddNewPlayerCar(asPlayer, new IRDSOtherPlayers { playerName = "Guest", controlAsigments = new IRDSControlAsigment() }, "Guest");
        Place.AddNewAICar(asAI, Color.blue, "Ivo Petrov");
        Place.RegisterNewCar(network, true);
        IRDSCarControllerAI obstacle = Place.AddNewObstacle(Prefab, true, ahead + Vector3.forward * 30, Quaternion.identity);
        Host.Frame();

        Assert.True(asPlayer.GetCarInputs().carPilot);
        Assert.Equal("Guest", asPlayer.driverName);
        Assert.False(asAI.GetCarInputs().carPilot);
        Assert.Equal("Ivo Petrov", asAI.driverName);
        Assert.True(network.isNetworkCar);
        Assert.True((obstacle.transform.position - (ahead + Vector3.forward * 30)).magnitude < 0.5f);
        foreach (IRDSCarControllerAI car in new[] { asPlayer, asAI, network, obstacle })
            Assert.Contains(car, RaceScene.Manager.OpponentsVar);
        foreach (IRDSCarControllerAI car in new[] { asPlayer, asAI, network })
        {
            Assert.Contains(car, RaceScene.Statistics.GetAllDrivers());
            // Each joined car appears in the standings and among the player's opponents; the
            // obstacle is only required in OpponentsVar.
            Assert.Contains(car, RaceScene.Manager.OpponentsVar[0].opponentCars);
        }
        Assert.Equal(2, System.Array.FindAll(Place.usedGridPosition, used => used).Length);//cars already on the scene take no grid spot
    }
}
