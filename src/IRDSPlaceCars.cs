using System.Collections.Generic;
using UnityEngine;
using System;

/// <summary>
/// Spawns the player, AI and cop cars on the grid when the scene loads, and adds or removes cars
/// later. It keeps usedGridPosition, lastGridPosition, pitNumber and the race manager's car lists
/// in step.
/// </summary>
public class IRDSPlaceCars : MonoBehaviour
{

    public Transform GridRoot; /*Transform which parent have the grip positions*/
    public int maxCars = 100; /*this variable is going to change automatically, it is just for sabing other var internally*/
    private IRDSLevelLoadVariables myLevelLoadVariables; /*this level load variable is automatically find on the heirarchy*/
    private List<string> driversNamesList = new List<string>(); /*internal list with the driver names from Level Load Variables*/
    public int pitNumber; /*current pit number, this number is added to the variable removed from IRDSCarControllerAI*/
    public int lastGridPosition; /*for grid position in numbers, this is the last pos that were used, some stuff calls it position 0 is for the playe car and position 1 is the first car for AI cars, this could changes from one chunk of code to another one, be aware of this*/
    public int playerCounts; /*how many players has been placed*/
    public bool[] usedGridPosition; /*a bool array to know in what index position some car is being placed, so that the next car would be placed on the next VALID position for the race*/


    /*Get the transform with the grid positions*/
    public Transform GetGridPositions()
    {
        return GridRoot;
    }

    /// <summary>
    /// Requires an IRDSWPManager on this object, an IRDSLevelLoadVariables in the scene, an
    /// IRDSManager on the root and a GameObject named "RacingLine"; if any is missing, the first
    /// access throws. The steps are: copy the menu settings, build the car pools, clamp maxCars,
    /// pick the grid slots, then spawn.
    /// </summary>
    private void Awake()
    {
        IRDSWPManager manager = GetComponent<IRDSWPManager>();
        //cars on scene
        IRDSCarControllerAI[] carsOnScene = FindObjectsOfType(typeof(IRDSCarControllerAI)) as IRDSCarControllerAI[];

        //load the variables from the menu
        myLevelLoadVariables = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));

        IRDSCarCamera.SetInitialView(myLevelLoadVariables.initialPreviewOnRace);

        //set the dnf variables
        manager.dnfCarsOnOtherLayer = myLevelLoadVariables.dnfCarsOnOtherLayer;
        manager.dnfLayer = myLevelLoadVariables.dnfLayer;

        //get the object that manages all the cars
        IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();

        raceManager.raceModes = myLevelLoadVariables.raceModes;
        raceManager.lastManStandingIsByTime = myLevelLoadVariables.lastManStandingIsByTime;
        raceManager.lastManStandingCounterTime = myLevelLoadVariables.lastManStandingCounterTime;


        //preloaded cars lists in case that we are going to use it
        List<string> carsCopList = new List<string>();
        CreateCarsList(ref carsCopList, myLevelLoadVariables.preloadedCopsCarsPath, false, false, true);

        List<string> carsPlayerList = new List<string>();
        CreateCarsList(ref carsPlayerList, myLevelLoadVariables.preloadedCarsPath, true, false, false);

        List<string> carsAIList = new List<string>();
        CreateCarsList(ref carsAIList, myLevelLoadVariables.preloadedCarsPath, false, true, false);

        if(myLevelLoadVariables.disableRacingLine)//if the racing line is disabled
        {
            // GetComponentInChildren returns null when no racing line renderer exists. The
            // .gameObject access then throws and the empty catch swallows it. Only the first
            // renderer found is disabled.
            try//sure that it would not give an exception if does not exist any racing line
            {
                transform.root.GetComponentInChildren<IRDSraceLineRenderer>().gameObject.SetActive(false);//disable it
            }
            catch
            {

            }
        }

        //cap the flag
        if(myLevelLoadVariables.raceModes == IRDSManager.RaceModes.CaptureTheFlag)
        {
            myLevelLoadVariables.activateCopMode = true;//activate the cop mode
            myLevelLoadVariables.copCarsFolders = myLevelLoadVariables.carsFolders;//put the car folders as cop cars
            myLevelLoadVariables.copsForRace = myLevelLoadVariables.CarsForRace;
            myLevelLoadVariables.preloadedCopsCarsPath = myLevelLoadVariables.preloadedCarsPath;
            // Cops in this mode get float.MaxValue as their patrol speed.
            myLevelLoadVariables.copPatrolSpeed = float.MaxValue;//dont allow the other cars to patrol, FAST PATROL --DANGER--
            myLevelLoadVariables.dontAddCops = false;//add the cops

            carsCopList = carsAIList;//the cop list is the same as the AI now

            myLevelLoadVariables.spawnCopsAtRandomPos = false;//the cop is hunted the first car in first place

            myLevelLoadVariables.numberOfCops = myLevelLoadVariables.numberOfAiCars;//number of cops is the same as AI

            myLevelLoadVariables.imACop = true;//player is a cop
            for (int i = 0; i < myLevelLoadVariables.otherPlayers.Length; i++)
            {
                myLevelLoadVariables.otherPlayers[i].imACop = true;//other players are cops too
            }

            //create the flag
            GameObject tempFlag = Instantiate(myLevelLoadVariables.flag, manager.waypointsSerialized[myLevelLoadVariables.flagInitialWaypoint].position + (new Vector3(0, ObjectSize(myLevelLoadVariables.flag).y / 2, 0)), manager.waypointsSerialized[myLevelLoadVariables.flagInitialWaypoint].rotation) as GameObject;
            IRDSCarControllerAI tempAI = tempFlag.GetComponent<IRDSCarControllerAI>();//get the AI

            if (tempAI == null)//if the car does not have the AI
            {
                tempAI = tempFlag.AddComponent<IRDSCarControllerAI>();//add the AI
            }

            tempAI.hitObject = true;//so that it cant be hit
            // Added before any car, so the flag is the first entry in OpponentsVar.
            raceManager.OpponentsVar.Add(tempAI);//add the flag to the lis of cars
        }

        for(int i = 0; i < myLevelLoadVariables.driversNames.Length; i++) //transfer the driver names to a list
        {
            driversNamesList.Add(myLevelLoadVariables.driversNames[i]);
        }



        if(myLevelLoadVariables.driversNames == null || (myLevelLoadVariables.driversNames.Length == 0 && myLevelLoadVariables.numberOfAiCars > 0 && !myLevelLoadVariables.assignCarsToAIDrivers))
        {
            Debug.LogWarning("You are trying to spawn " + myLevelLoadVariables.numberOfAiCars + "AI cars, but the drivers names list is empty, no car would be spawned if the drivers names list is empty");
        }

        //get the statistics
        IRDSStatistics statistics = transform.root.GetComponentInChildren<IRDSStatistics>();

        //if found the statistics
        if (statistics != null)
        {
            //start race manually is used for revital mode, so this would not count the number of lpas and wait for the player to hit the button
            statistics.startRaceManually = myLevelLoadVariables.startRaceManually;

            //if this is not a sprint race
            if (myLevelLoadVariables.raceModes != IRDSManager.RaceModes.Sprint && manager.drawSegmentLines)
            {
                //get the number of laps from the menu selection
                statistics.DefaultTotalLaps = myLevelLoadVariables.laps;


                //if it is Last man standing
                if (myLevelLoadVariables.raceModes == IRDSManager.RaceModes.LastManStanding)
                {
                    // Laps equal the racers minus one, so one car drops out per lap until one
                    // remains. The main player is not counted. For example, 5 AI, 2 cops with
                    // dontAddCops and 1 other player give 5 - 2 + 1 = 4 laps for 5 racers.
                    statistics.DefaultTotalLaps = (myLevelLoadVariables.numberOfAiCars - ((myLevelLoadVariables.activateCopMode && myLevelLoadVariables.dontAddCops) ? myLevelLoadVariables.numberOfCops : 0)) + myLevelLoadVariables.otherPlayers.Length;//get one less position for the last place racer
                }
            }
            else//if it is sprint
            {
                if (myLevelLoadVariables.raceModes == IRDSManager.RaceModes.Circuit || myLevelLoadVariables.raceModes == IRDSManager.RaceModes.LastManStanding)//if it is a circuit race or last man standing
                {
                    myLevelLoadVariables.raceModes = IRDSManager.RaceModes.Sprint;//set it to sprint
                }

                // Copies the possibly changed mode again so the race manager sees Sprint.
                raceManager.raceModes = myLevelLoadVariables.raceModes;//set the mode in the race manger, so this change would be used in the IRDSWPManager

                statistics.DefaultTotalLaps = 1;//only one lap
            }

            statistics.dontAddCops = myLevelLoadVariables.dontAddCops;
        }

        List<UnityEngine.Object> allCarsObj = new List<UnityEngine.Object>();//all the cars in the game
        List<UnityEngine.Object> allCopCarsObj = new List<UnityEngine.Object>();//cop cars in the game
        UnityEngine.Object[] rawCars = new UnityEngine.Object[0];//cars in Resources
        // Resources are loaded only when cars are neither instantiated manually nor preloaded;
        // otherwise rawCars stays empty.
        if (myLevelLoadVariables.instantiateCarsManually)//these cannot be preloaded, they woundt be loaded, unless they are part of the preload list
        {
            rawCars = new UnityEngine.Object[0];//no resources allowed
        }
        else if (!myLevelLoadVariables.preloadCarsEnabled)//of course not allowed with preload activated
        {
            // Loads every GameObject prefab under a Resources folder named Cars.
            rawCars = UnityEngine.Resources.LoadAll("Cars", typeof(UnityEngine.GameObject));//get all the cars in the premade cars library

            for (int i = 0; i < rawCars.Length; i++)//add all the cars to the lists
            {
                allCopCarsObj.Add(rawCars[i]);
                allCarsObj.Add(rawCars[i]);
            }
        }

        if (!myLevelLoadVariables.preloadCarsEnabled)
        {
            // Any configured cop folder or cop prefab replaces the default cars, but only for
            // cops. The cop cars are also added to allCarsObj so they can be looked up by name.
            if ((myLevelLoadVariables.copCarsFolders.Length != 0) || (myLevelLoadVariables.copsForRace.Length != 0))//if the cop cars folders has been array has something
            {
                allCopCarsObj.Clear();//clear the list (remove default cars)

                if (myLevelLoadVariables.copCarsFolders.Length != 0)//for each item on the array, add it to the list
                {
                    foreach (string tempArrayCopCarsFolders in myLevelLoadVariables.copCarsFolders)
                    {
                        UnityEngine.Object[] tempRawCopCars = UnityEngine.Resources.LoadAll(tempArrayCopCarsFolders, typeof(UnityEngine.GameObject));

                        for (int i = 0; i < tempRawCopCars.Length; i++)
                        {
                            allCopCarsObj.Add(tempRawCopCars[i]);
                            allCarsObj.Add(tempRawCopCars[i]);
                        }
                    }
                }

                if (myLevelLoadVariables.copsForRace.Length != 0)
                {
                    for (int i = 0; i < myLevelLoadVariables.copsForRace.Length; i++)
                    {
                        allCopCarsObj.Add(myLevelLoadVariables.copsForRace[i]);
                        allCarsObj.Add(myLevelLoadVariables.copsForRace[i]);
                    }
                }
            }
        }

        List<UnityEngine.Object> allAICarsObj = new List<UnityEngine.Object>();//list with the cars for AI on the grid
        if (!myLevelLoadVariables.preloadCarsEnabled)
        {
            for (int i = 0; i < rawCars.Length; i++)
            {
                allAICarsObj.Add(rawCars[i]);
                allCarsObj.Add(rawCars[i]);
            }

            // Same rule for AI cars: a configured folder or prefab replaces the defaults in the AI
            // pool only.
            if ((myLevelLoadVariables.carsFolders.Length != 0) || (myLevelLoadVariables.CarsForRace.Length != 0))//if the other cars folders has been array has something
            {
                allAICarsObj.Clear();//clear the list (remove default cars)

                if (myLevelLoadVariables.carsFolders.Length != 0)//for each item on the array, add it to the list
                {
                    foreach (string tempArrayCarsFolders in myLevelLoadVariables.carsFolders)
                    {
                        UnityEngine.Object[] tempRawCars = UnityEngine.Resources.LoadAll(tempArrayCarsFolders, typeof(UnityEngine.GameObject));

                        for (int i = 0; i < tempRawCars.Length; i++)
                        {
                            allAICarsObj.Add(tempRawCars[i]);
                            allCarsObj.Add(tempRawCars[i]);
                        }
                    }
                }

                if (myLevelLoadVariables.CarsForRace.Length != 0)
                {
                    for (int i = 0; i < myLevelLoadVariables.CarsForRace.Length; i++)
                    {
                        allAICarsObj.Add(myLevelLoadVariables.CarsForRace[i]);
                        allCarsObj.Add(myLevelLoadVariables.CarsForRace[i]);
                    }
                }

            }
        }

        // With manual instantiation all pools are empty, so the placement loop runs only if
        // preloaded paths exist. Otherwise Awake only registers the cars already in the scene.
        if (myLevelLoadVariables.instantiateCarsManually)
        {
            allAICarsObj.Clear();
            allCarsObj.Clear();
            allCopCarsObj.Clear();
        }

        // GetComponentsInChildren includes GridRoot itself at index 0, so grid slot n stands at
        // gridPositions[n + 1] and there are Length - 1 usable slots. Every spawn below adds 1 to
        // a slot number for this reason.
        Transform[] gridPositions = GridRoot.GetComponentsInChildren<Transform>();//grid positions

        int myIndexNumber = 0;//current car registering

        // With assigned cars, every AI needs an entry in carsDrivers. The total is drivers, plus 1
        // for the main player, plus the other players.
        if (myLevelLoadVariables.assignCarsToAIDrivers && maxCars > myLevelLoadVariables.carsDrivers.Count)//if this is activated, ofc all cars has to belong to a driver
        {
            maxCars = myLevelLoadVariables.carsDrivers.Count + 1 + myLevelLoadVariables.otherPlayers.Length;//remove the quantity of cars for AI
        }

        // Each car needs its own pit, numbered from mainTrackStartWaypoint. With start 10 and end
        // 29 there are 29 - 10 + 1 = 20 pits, so at most 20 cars.
        if (manager.hasPitLane)//not allow to use pits that are not in the race
        {
            pitNumber = manager.mainTrackStartWaypoint;//get the number of pits
            if (maxCars > ((manager.mainTrackEndWaypointCount - pitNumber) + 1))//if the maximum number of cars is more than there are pits
            {
                maxCars = (manager.mainTrackEndWaypointCount - pitNumber) + 1;//set the max cars allowed
            }
        }

        manager.copModeActive = myLevelLoadVariables.activateCopMode;//if the cop mode is activated

        // One car per usable slot: a GridRoot with 12 children gives Length 13 and at most 12
        // cars.
        if (maxCars > (gridPositions.Length - 1))//Max cars allowed cant be more than the grid position points
        {
            maxCars = gridPositions.Length - 1;
        }

        // The +1 leaves room for the main player, who does not use a name from the list.
        if (maxCars > (driversNamesList.Count + 1))//Max cars allowed cant be more than the driver names points
        {
            maxCars = driversNamesList.Count + 1 + myLevelLoadVariables.otherPlayers.Length;
        }

        if (myLevelLoadVariables.numberOfAiCars > maxCars)//if the AI cars are more than the max allowed
        {
            if (myLevelLoadVariables.AIcarDemo)//if the player is not racing
            {
                myLevelLoadVariables.numberOfAiCars = maxCars - myLevelLoadVariables.otherPlayers.Length;//set max AI cars as the max allowed
            }
            else//if the player is racing
            {
                myLevelLoadVariables.numberOfAiCars = maxCars - 1 - myLevelLoadVariables.otherPlayers.Length;//substract for the player
            }

        }

        // Shrinks maxCars to the cars actually placed: AI + main player + other players. For
        // example, 3 AI and 1 other player give 5.
        if (myLevelLoadVariables.numberOfAiCars + 1 < maxCars)
        {
            maxCars = myLevelLoadVariables.numberOfAiCars + 1 + myLevelLoadVariables.otherPlayers.Length;
        }

        // Index 0 is the main player, indices 1 to otherPlayers.Length are the other players, and
        // the AI follow in spawn order. Each value is a grid slot number, not an index into
        // gridPositions.
        List<int> randomGridList = new List<int>();//this has the number of grid positions, from gridPosNumber go (up) onwards, this has the number of ALL CARS on the game

        int numberOfPlayersTemp = myLevelLoadVariables.otherPlayers.Length + 1;//number of players
        // numberOfPlayersTemp is at least 1, so one of these calls always runs; randomGrid only
        // chooses the mode.
        if (numberOfPlayersTemp >= 1 && myLevelLoadVariables.randomGrid)//if the racers have random grid mode
        {
            GetOtherPlayersPositions(ref randomGridList, numberOfPlayersTemp, maxCars, true);//get the other players positions randomly
        }
        else if (numberOfPlayersTemp >= 1)//for fixed grid position
        {
            GetOtherPlayersPositions(ref randomGridList, numberOfPlayersTemp, maxCars, false);//get the other players positions in order and fixed
        }

        // One flag per usable slot; the GridRoot entry is left out.
        usedGridPosition = new bool[gridPositions.Length - 1];//array which registers if a grid position has a car or not

        for (int i = 0; i < usedGridPosition.Length; i++) //set all grid positions as not used
        {
            usedGridPosition[i] = false;
        }

        int copIndex = 0;//variable temporally used for indexing the position on the racing line for a cop when it has to respawn ON the track

        // The transforms include the RacingLine root at index 0.
        Transform[] raceLine = GameObject.Find("RacingLine").GetComponentsInChildren<Transform>();//get the racing line positions, this is needed for cops on track
        int aiCarsPlaced = 0;//number of regular AI cars placed, used for the grid positions
        int indexAI = 0;//this variable is just for index, an independent way for every car, in this case is for cop cars

        // Spawning needs either loaded prefabs or preloaded paths.
        if (allCarsObj.Count > 0 || (myLevelLoadVariables.preloadCarsEnabled && myLevelLoadVariables.preloadedCarsPath.Count > 0))//if can place a car, this means if there cars on Resources or preloaded cars yes or not
        {
            for (int i = 0; i < maxCars; i++)//for the number of the car
            {
                // When there are more AI than names, the index stays on the last name and later
                // cars reuse it.
                if (myIndexNumber >= driversNamesList.Count)//if this number is more than the drivers names list, set it to the last available
                {
                    myIndexNumber = driversNamesList.Count - 1;
                }

                if (i == playerCounts) //if this is the first spawn
                {
                    usedGridPosition[randomGridList[playerCounts]] = true;//this position would be marked as used

                    GameObject tempObj = null;
                    if (playerCounts == 0)//if the plaeyr is 1P
                    {
                        if (myLevelLoadVariables.preloadCarsEnabled)//if use preloaded cars for the player
                        {
                            tempObj = Instantiate(GetCar(myLevelLoadVariables.selectedCar, carsPlayerList), gridPositions[randomGridList[playerCounts] + 1].position, gridPositions[randomGridList[playerCounts] + 1].rotation) as GameObject;

                            // Removes the player's car from the AI pool by path. GetCarItem falls
                            // back to the first path when the name is not found, and that path is
                            // the one removed.
                            if (myLevelLoadVariables.uniquePlayersCars)//if use unique player cars
                            {
                                carsAIList.Remove(GetCarItem(myLevelLoadVariables.selectedCar, carsPlayerList));//dont allow the AI to use the same car
                            }
                        }
                        else//if instantiate unpreloaded car
                        {
                            tempObj = Instantiate(GetCar(myLevelLoadVariables.selectedCar, allCarsObj), gridPositions[randomGridList[playerCounts] + 1].position, gridPositions[randomGridList[playerCounts] + 1].rotation) as GameObject;

                            if (myLevelLoadVariables.uniquePlayersCars)
                            {
                                allAICarsObj.Remove(GetCar(myLevelLoadVariables.selectedCar, allCarsObj));//dont allow the AI to use the same car
                            }
                        }
                    }
                    else//instantiate car for other players
                    {
                        if (myLevelLoadVariables.preloadCarsEnabled)
                        {
                            //create the car with preloaded cars
                            tempObj = Instantiate(GetCar(myLevelLoadVariables.otherPlayers[playerCounts - 1].selectedCar, carsPlayerList), gridPositions[randomGridList[playerCounts] + 1].position, gridPositions[randomGridList[playerCounts] + 1].rotation) as GameObject;

                            if (myLevelLoadVariables.uniquePlayersCars)
                            {
                                carsAIList.Remove(GetCarItem(myLevelLoadVariables.otherPlayers[playerCounts - 1].selectedCar, carsPlayerList));//dont allow the AI to use the same car
                            }
                        }
                        else
                        {
                            //create the car with premade cars
                            tempObj = Instantiate(GetCar(myLevelLoadVariables.otherPlayers[playerCounts - 1].selectedCar, allCarsObj), gridPositions[randomGridList[playerCounts] + 1].position, gridPositions[randomGridList[playerCounts] + 1].rotation) as GameObject;

                            if (myLevelLoadVariables.uniquePlayersCars)
                            {
                                allAICarsObj.Remove(GetCar(myLevelLoadVariables.otherPlayers[playerCounts - 1].selectedCar, allCarsObj));//dont allow the AI to use the same car
                            }
                        }
                    }

                    // Activated explicitly because the prefab may be stored inactive.
                    tempObj.SetActive(true);
                    AddDriverNameLabel(tempObj);//add the label with the driver name

                    IRDSCarControllerAI tempAI = tempObj.GetComponent<IRDSCarControllerAI>();//get the IRDSCarControllerAI of the car

                    raceManager.OpponentsVar.Add(tempAI);//add the car to the list of cars

                    IRDSNavigateTWaypoints tempNavigate = tempObj.GetComponent<IRDSNavigateTWaypoints>();//get the waypoint navigation 
                    tempNavigate.enabled = true;//enable the waypoint navigation
                    tempNavigate.SetManager(raceManager);//add the race manajer
                    tempNavigate.lapCounterWidth = myLevelLoadVariables.lapCounterWidth;//count the laps

                    IRDSCarControllInput tempInputs = tempObj.GetComponent<IRDSCarControllInput>();//get the car inputs

                    IRDSPlayerControls tempPlayer = tempObj.GetComponent<IRDSPlayerControls>();//get the player controls


                    tempInputs.carPilot = true;//the player drives this car

                    if (!tempAI.isExternalCarPhysics)//if the car does not have and external physics
                    {
                        // Nitro stays only when both the global and the player flag are on;
                        // otherwise the fuel is zeroed. Cars with external physics have no
                        // drivetrain touched.
                        if (!(myLevelLoadVariables.activateNitro && myLevelLoadVariables.activateNitroForPlayers))//only enable nitro on players if the nitro is activate on both modes
                        {
                            tempInputs.GetDrivetrain().nitroFuel = 0;//remove the nitro
                        }
                    }

                    tempAI.overrideNitroInput = myLevelLoadVariables.overrideNitroInputPlayer;
                    tempAI.myPitNumber = pitNumber;//set the pit number to the player
                    tempAI.respawnHeight = myLevelLoadVariables.respawnHeight;
                    // This is a slot number; the car stands at gridPositions[slot + 1].
                    tempAI.myGridPosition = randomGridList[playerCounts];//the grid position for the player, this number could be random
                    tempAI.playerNumber = playerCounts;
                    tempAI.enabled = true;
                    tempAI.captureTheFlagHitStrength = myLevelLoadVariables.captureTheFlagHitStrength;
                    tempAI.copMode = myLevelLoadVariables.imACop;

                    if (!tempAI.isExternalCarPhysics)
                    {
                        tempInputs.GetDrivetrain().fuelConsumptionMultiplier = myLevelLoadVariables.fuelComsumptionMultiplier;
                    }

                    tempAI.SetRespawnTimer(myLevelLoadVariables.respawnTime);//set the variables for a player car registered
                    tempAI.SetUnstuckTime(myLevelLoadVariables.unstuckTime);

                    if (myLevelLoadVariables.respawnAtWP)//respawn car on waypoint
                    {
                        tempAI.respawnAtWP = true;
                    }
                    else//or not
                    {
                        tempAI.respawnAtWP = false;
                    }

                    if (myLevelLoadVariables.respwanActive)//is the player can be respawned
                    {
                        tempAI.respawn = true;
                    }
                    else
                    {
                        tempAI.respawn = false;
                    }

                    if (myLevelLoadVariables.AIcarDemo)//if the AI is a demo
                    {
                        tempInputs.carPilot = false;//the AI drives the car in demo mode
                    }

                    tempAI.alwaysRespawn = myLevelLoadVariables.alwaysRespawnPlayers;//if the player cars always respawn
                    tempAI.respawnSpeed = myLevelLoadVariables.respawnSpeed;


                    if (playerCounts == 0)//if this is 1P
                    {
                        if (myLevelLoadVariables.controlDigital)//use digital input
                        {
                            tempInputs.digitalControl = true;
                        }
                        else//use analog input
                        {
                            tempInputs.digitalControl = false;
                        }

                        //variables for the car inputs

                        tempInputs.absEnable = myLevelLoadVariables.enableABS;
                        tempInputs.absSlip = myLevelLoadVariables.abs;

                        tempInputs.tclEnable = myLevelLoadVariables.enableTCL;
                        tempInputs.tclSlip = myLevelLoadVariables.TractionControlStrength;
                        tempInputs.tclMinSpeed = myLevelLoadVariables.tclMinSpd;

                        tempInputs.escEnable = myLevelLoadVariables.enableESC;
                        tempInputs.escFactor = myLevelLoadVariables.StabilityControlStrength;

                        tempInputs.steerHelpEnable = myLevelLoadVariables.enableSteerHelp;
                        tempInputs.steerHelpFactor = myLevelLoadVariables.steerHelp;

                        //variables for the car AI

                        tempAI.driverName = myLevelLoadVariables.playerName;

                        tempAI.pitsAutopilot = myLevelLoadVariables.pitsAutoPilot;
                        tempAI.autoBrake = myLevelLoadVariables.autoBrake;
                        tempAI.autoSteering = myLevelLoadVariables.autoSteering;
                        tempAI.autoThrottle = myLevelLoadVariables.autoThrottle;


                        if(!tempAI.isExternalCarPhysics)
                        {
                            //variables for the drivetrain of the car
                            tempObj.GetComponent<IRDSCarDamage>().disableDamage = myLevelLoadVariables.disableDamage;

                            tempInputs.GetDrivetrain().Automatic = myLevelLoadVariables.automaticGearShifting;
                            tempInputs.GetDrivetrain().automaticClucth = myLevelLoadVariables.automaticClutch;
                        }


                        tempInputs.startEngine = myLevelLoadVariables.startEngineOnStart;


                        if (tempPlayer && !myLevelLoadVariables.controlAsigments.useCarInputControls)
                        {
                            PlayerControlsAsigment(ref tempPlayer, myLevelLoadVariables.controlAsigments);
                        }

                        // Player cars get randomized AI driving parameters too. loadAI sets
                        // driverName again from the name passed here.
                        loadAI(ref tempAI, myLevelLoadVariables.playerName, myLevelLoadVariables.driverSettings);


                        //getting all the renderers on the car
                        MeshRenderer[] myRenderers = tempObj.GetComponentsInChildren<MeshRenderer>();

                        // SetColor goes through materials, which gives this renderer its own
                        // material copies, so the prefab's materials are untouched.
                        // sharedMaterials is read only to match shaders, and materialIndex keeps
                        // the two arrays aligned. Only the first selected color is used, for every
                        // listed property.
                        if (myLevelLoadVariables.carShader.Length > 0)
                        {
                            foreach (MeshRenderer tempRenderers in myRenderers)
                            {
                                int materialIndex = 0;
                                foreach (Material tempMaterial in tempRenderers.sharedMaterials)
                                {
                                    foreach (Shader tempShader in myLevelLoadVariables.carShader)
                                    {
                                        if (tempShader != null)
                                        {
                                            if (myLevelLoadVariables.shaderColorPropertyName.Length != 0)
                                            {
                                                foreach (string tempColorPropertyName in myLevelLoadVariables.shaderColorPropertyName)
                                                {
                                                    if ((myLevelLoadVariables.selectedCarColor.Length != 0) && (tempMaterial.shader.name.ToString() == tempShader.name.ToString()))//if the shader is supported, and the array has a color set up, and another to the car color array
                                                    {
                                                        tempRenderers.materials[materialIndex].SetColor(tempColorPropertyName, myLevelLoadVariables.selectedCarColor[0]);//set the color to the car shader
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if ((myLevelLoadVariables.selectedCarColor.Length != 0) && (tempMaterial.shader.name.ToString() == tempShader.name.ToString()))//if the shader is supported, and the array has a color set up, and another to the car color array
                                                {
                                                    tempRenderers.materials[materialIndex].SetColor("_Color", myLevelLoadVariables.selectedCarColor[0]);//set the color to the car shader
                                                }
                                            }
                                        }
                                    }
                                    materialIndex++;
                                }
                            }
                        }
                    }
                    else//if this is for other players
                    {
                        if (myLevelLoadVariables.otherPlayers[playerCounts - 1].controlDigital)//do the same for other players
                        {
                            tempInputs.digitalControl = true;
                        }
                        else
                        {
                            tempInputs.digitalControl = false;
                        }

                        //variables for the car inputs

                        tempInputs.absEnable = myLevelLoadVariables.otherPlayers[playerCounts - 1].enableABS;
                        tempInputs.absSlip = myLevelLoadVariables.otherPlayers[playerCounts - 1].abs;

                        tempInputs.tclEnable = myLevelLoadVariables.otherPlayers[playerCounts - 1].enableTCL;
                        tempInputs.tclSlip = myLevelLoadVariables.otherPlayers[playerCounts - 1].tcl;
                        tempInputs.tclMinSpeed = myLevelLoadVariables.otherPlayers[playerCounts - 1].tclMinSpd;

                        tempInputs.escEnable = myLevelLoadVariables.otherPlayers[playerCounts - 1].enableESC;
                        tempInputs.escFactor = myLevelLoadVariables.otherPlayers[playerCounts - 1].esc;

                        tempInputs.steerHelpEnable = myLevelLoadVariables.otherPlayers[playerCounts - 1].enableSteerHelp;
                        tempInputs.steerHelpFactor = myLevelLoadVariables.otherPlayers[playerCounts - 1].steerHelp;

                        //variables for the car AI

                        tempAI.driverName = myLevelLoadVariables.otherPlayers[playerCounts - 1].playerName;

                        tempAI.pitsAutopilot = myLevelLoadVariables.otherPlayers[playerCounts - 1].pitsAutoPilot;
                        tempAI.autoBrake = myLevelLoadVariables.otherPlayers[playerCounts - 1].autoBrake;
                        tempAI.autoSteering = myLevelLoadVariables.otherPlayers[playerCounts - 1].autoSteering;
                        tempAI.autoThrottle = myLevelLoadVariables.otherPlayers[playerCounts - 1].autoThrottle;
                        tempAI.copMode = myLevelLoadVariables.otherPlayers[playerCounts - 1].imACop;


                        if (!tempAI.isExternalCarPhysics)
                        {
                            //variables for the drivetrain of the car or engine parts
                            tempObj.GetComponent<IRDSCarDamage>().disableDamage = myLevelLoadVariables.disableDamage;

                            tempInputs.GetDrivetrain().Automatic = myLevelLoadVariables.otherPlayers[playerCounts - 1].automaticGearShifting;
                            tempInputs.GetDrivetrain().automaticClucth = myLevelLoadVariables.otherPlayers[playerCounts - 1].automaticClutch;
                        }

                        tempInputs.startEngine = myLevelLoadVariables.otherPlayers[playerCounts - 1].startEngineOnStart;


                        if (tempPlayer && !myLevelLoadVariables.otherPlayers[playerCounts - 1].controlAsigments.useCarInputControls)
                        {
                            PlayerControlsAsigment(ref tempPlayer, myLevelLoadVariables.otherPlayers[playerCounts - 1].controlAsigments);
                        }

                        loadAI(ref tempAI, myLevelLoadVariables.otherPlayers[playerCounts - 1].playerName, myLevelLoadVariables.driverSettings);

                        MeshRenderer[] myRenderers = tempObj.GetComponentsInChildren<MeshRenderer>();

                        if (myLevelLoadVariables.carShader.Length > 0)
                        {
                            foreach (MeshRenderer tempRenderers in myRenderers)
                            {
                                int materialIndex = 0;
                                foreach (Material tempMaterial in tempRenderers.sharedMaterials)
                                {
                                    foreach (Shader tempShader in myLevelLoadVariables.carShader)
                                    {
                                        if (tempShader != null)
                                        {
                                            if (myLevelLoadVariables.shaderColorPropertyName.Length != 0)
                                            {
                                                foreach (string tempColorPropertyName in myLevelLoadVariables.shaderColorPropertyName)
                                                {
                                                    if ((myLevelLoadVariables.otherPlayers[playerCounts - 1].selectedCarColor.Length != 0) && (tempMaterial.shader.name.ToString() == tempShader.name.ToString()))//if the shader is supported, and the array has a color set up, and another to the car color array
                                                    {
                                                        tempRenderers.materials[materialIndex].SetColor(tempColorPropertyName, myLevelLoadVariables.otherPlayers[playerCounts - 1].selectedCarColor[0]);//set the color to the car shader
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if ((myLevelLoadVariables.otherPlayers[playerCounts - 1].selectedCarColor.Length != 0) && (tempMaterial.shader.name.ToString() == tempShader.name.ToString()))//if the shader is supported, and the array has a color set up, and another to the car color array
                                                {
                                                    tempRenderers.materials[materialIndex].SetColor("_Color", myLevelLoadVariables.otherPlayers[playerCounts - 1].selectedCarColor[0]);//set the color to the car shader
                                                }
                                            }
                                        }
                                    }
                                    materialIndex++;
                                }
                            }
                        }
                    }

                    // Called for every placed car, player or AI.
                    createDepthPointForCamera(tempObj.transform);//creates a depth point and transfer it to the camera if allowed

                    playerCounts++;//add player register

                    if (playerCounts >= numberOfPlayersTemp)//if player number is higher than the top, set it to the top
                    {
                        playerCounts = numberOfPlayersTemp - 1;
                    }

                    //finish the registration for other cars
                }
                else
                {
                    // Both indices are drawn every pass even if unused; an empty pool gives 0.
                    int randomCarIndex = UnityEngine.Random.Range(0, allAICarsObj.Count);//random car index
                    int randomCopCarIndex = UnityEngine.Random.Range(0, allCopCarsObj.Count);//random cop car index

                    if (myLevelLoadVariables.preloadCarsEnabled)//random cars if preloaded
                    {
                        randomCopCarIndex = UnityEngine.Random.Range(0, carsCopList.Count);
                        randomCarIndex = UnityEngine.Random.Range(0, carsAIList.Count);
                    }

                    // Cops placed on the racing line take no grid slot; every other car marks its
                    // slot here. Because playerCounts is capped at players - 1, playerCounts + 1
                    // equals otherPlayers.Length + 1, so this is the same index the spawn calls
                    // below use.
                    if (!myLevelLoadVariables.spawnCopsAtRandomPos || !(manager.copModeActive && copIndex < myLevelLoadVariables.numberOfCops))//if the cops are placed on the grid normaly, or this is a regular car
                    {
                        //force used position
                        usedGridPosition[randomGridList[playerCounts + myIndexNumber + 1]] = true;
                    }

                    GameObject tempObj = null;//temp car
                    IRDSCarControllerAI tempAI = null;
                    IRDSCarControllInput tempInputs = null;

                    // The first numberOfCops AI passes spawn cops; copIndex counts them.
                    if (manager.copModeActive && copIndex < myLevelLoadVariables.numberOfCops)//if the cops are activated
                    {
                        copIndex += 1;//increase the cop indexer

                        if (!myLevelLoadVariables.spawnCopsAtRandomPos)//if the cops are placed on the grid normaly
                        {
                            if (myLevelLoadVariables.assignCarsToAIDrivers)//if assigned cars
                            {
                                if (myLevelLoadVariables.preloadCarsEnabled)//if preloaded
                                {
                                    // Looks the car up by the driver's car name; an unknown name
                                    // falls back to the first car in the pool.
                                    tempObj = Instantiate(GetCar(myLevelLoadVariables.carsDrivers[myIndexNumber].car, carsCopList), gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].position, gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].rotation) as GameObject;
                                }
                                else
                                {
                                    tempObj = Instantiate(GetCar(myLevelLoadVariables.carsDrivers[myIndexNumber].car, allCopCarsObj), gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].position, gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].rotation) as GameObject;
                                }

                                // indexAI counts the cops spawned from assigned drivers; the
                                // racing line branch uses it to pick the driver.
                                indexAI++;
                            }
                            else//not assigned
                            {
                                if (myLevelLoadVariables.preloadCarsEnabled)//is theu are preloaded
                                {
                                    tempObj = Instantiate(Resources.Load(carsCopList[randomCopCarIndex].Replace("\\", "/")), gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].position, gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].rotation) as GameObject;//spawn it
                                }
                                else
                                {
                                    tempObj = Instantiate(allCopCarsObj[randomCopCarIndex], gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].position, gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].rotation) as GameObject;//spawn it
                                }
                            }
                        }
                        else//cops on random positions
                        {
                            // Spreads the cops over the first half of the racing line. copIndex
                            // was already incremented, so the first cop never lands on index 0.
                            // With 201 transforms and 4 cops the step is 201 / 8 = 25, which puts
                            // the cops at indices 25, 50, 75 and 100. With fewer transforms than
                            // twice the cops, integer division gives step 0 and every cop uses
                            // index 0, the racing line root.
                            int raceLineIndex = copIndex * (raceLine.Length / (myLevelLoadVariables.numberOfCops * 2));//position on the racing line for the cop
                            if (myLevelLoadVariables.assignCarsToAIDrivers)
                            {
                                if (myLevelLoadVariables.preloadCarsEnabled)//preloaded
                                {
                                    tempObj = Instantiate(GetCar(myLevelLoadVariables.carsDrivers[indexAI].car, carsCopList), raceLine[raceLineIndex].position, raceLine[raceLineIndex].rotation) as GameObject;
                                }
                                else
                                {
                                    tempObj = Instantiate(GetCar(myLevelLoadVariables.carsDrivers[indexAI].car, allCopCarsObj), raceLine[raceLineIndex].position, raceLine[raceLineIndex].rotation) as GameObject;
                                }

                                indexAI++;
                            }
                            else
                            {
                                if (myLevelLoadVariables.preloadCarsEnabled)
                                {
                                    tempObj = Instantiate(Resources.Load(carsCopList[randomCopCarIndex].Replace("\\", "/")), raceLine[raceLineIndex].position, raceLine[raceLineIndex].rotation) as GameObject;//spawn it
                                }
                                else
                                {
                                    tempObj = Instantiate(allCopCarsObj[randomCopCarIndex], raceLine[raceLineIndex].position, raceLine[raceLineIndex].rotation) as GameObject;//spawn it
                                }
                            }
                        }

                        tempObj.SetActive(true);

                        tempAI = tempObj.GetComponent<IRDSCarControllerAI>();
                        tempInputs = tempObj.GetComponent<IRDSCarControllInput>();

                        tempAI.copMode = true;//this car is a cop
                        tempAI.copAgressivenessMultiplier = myLevelLoadVariables.agresivenessMultiplier;//the base agresiveness
                        tempAI.copBrakeRange = myLevelLoadVariables.copBrakeRange;
                        tempAI.copPatrolSpeed = myLevelLoadVariables.copPatrolSpeed;
                        tempAI.copLockOnDistance = myLevelLoadVariables.copLockOnDistance;
                    }
                    else//these are regular cars
                    {
                        aiCarsPlaced += 1;//increase the placed AI cars

                        if (myLevelLoadVariables.assignCarsToAIDrivers)//if assigned
                        {
                            if (myLevelLoadVariables.preloadCarsEnabled)//if preloaded
                            {
                                tempObj = Instantiate(GetCar(myLevelLoadVariables.carsDrivers[myIndexNumber].car, carsAIList), gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].position, gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].rotation) as GameObject;//instantiate it
                            }
                            else
                            {
                                tempObj = Instantiate(GetCar(myLevelLoadVariables.carsDrivers[myIndexNumber].car, allAICarsObj), gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].position, gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].rotation) as GameObject;//instantiate it
                            }
                        }
                        else//not assigned
                        {
                            // With unique AI cars the pool can run dry. break then ends placement
                            // early, and lastGridPosition and pitNumber are not updated for this
                            // pass.
                            if (allAICarsObj.Count > 0 || (myLevelLoadVariables.preloadCarsEnabled && carsAIList.Count > 0))//you cant place a car if there are not cars in Resources or in the preloaded list
                            {
                                if (myLevelLoadVariables.preloadCarsEnabled)//preloaded if enabled
                                {
                                    tempObj = Instantiate(Resources.Load(carsAIList[randomCarIndex].Replace("\\", "/")), gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].position, gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].rotation) as GameObject;//instantiate it

                                    if (myLevelLoadVariables.uniqueAICars)//if uique cars for AI
                                    {
                                        // Removes the first path equal to the drawn one, so the
                                        // next draw cannot repeat it.
                                        carsAIList.Remove(carsAIList[randomCarIndex]);//dont allow to use the same car
                                    }
                                }
                                else
                                {
                                    tempObj = Instantiate(allAICarsObj[randomCarIndex], gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].position, gridPositions[randomGridList[myLevelLoadVariables.otherPlayers.Length + 1 + myIndexNumber] + 1].rotation) as GameObject;//instantiate it

                                    if (myLevelLoadVariables.uniqueAICars)//if uique cars for AI
                                    {
                                        allAICarsObj.Remove(allAICarsObj[randomCarIndex]);//dont allow to use the same car
                                    }
                                }
                            }
                            else
                            {
                                break;//no car left to place
                            }
                        }

                        tempObj.SetActive(true);

                        tempAI = tempObj.GetComponent<IRDSCarControllerAI>();
                        tempInputs = tempObj.GetComponent<IRDSCarControllInput>();

                        //copMode is a bool exclusive for cars on the race
                        tempAI.copMode = false;
                    }

                    AddDriverNameLabel(tempObj);//add the driver name on top of the car

                    // A second activation after the label is attached.
                    tempObj.SetActive(true);

                    //register the car on the manager and on the waypoints navigation
                    IRDSNavigateTWaypoints tempNavigate = tempObj.GetComponent<IRDSNavigateTWaypoints>();
                    tempNavigate.enabled = true;
                    tempNavigate.SetManager(raceManager);
                    tempNavigate.lapCounterWidth = myLevelLoadVariables.lapCounterWidth;

                    // AI and cop cars never take manual input.
                    tempInputs.carPilot = false;//this car cannot be controlled manually
                    if (!tempAI.isExternalCarPhysics)
                    {
                        if (!(myLevelLoadVariables.activateNitro && myLevelLoadVariables.activateNitroForAI))//if nitro is activated for AI
                        {
                            tempInputs.GetDrivetrain().nitroFuel = 0;//no nitro for AI
                        }
                    }

                    tempAI.overrideNitroInput = myLevelLoadVariables.overrideNitroInputAI;
                    tempAI.respawnHeight = myLevelLoadVariables.respawnHeight;

                    tempAI.enabled = true;//enable the IA and the damage stats
                    tempAI.myPitNumber = pitNumber;//according to the class, set the pit number on all the other cars
                    // This is the same slot that was marked or used for the spawn above.
                    tempAI.myGridPosition = randomGridList[(playerCounts + myIndexNumber + 1 < 0) ? 0 : playerCounts + myIndexNumber + 1];//the next grid position
                    tempAI.threeWideStyle = myLevelLoadVariables.threeWideStyle;
                    tempAI.captureTheFlagHitStrength = myLevelLoadVariables.captureTheFlagHitStrength;

                    tempAI.pitsAutopilot = false;
                    tempInputs.digitalControl = false;
                    if (!tempAI.isExternalCarPhysics)
                    {
                        tempInputs.GetDrivetrain().fuelConsumptionMultiplier = myLevelLoadVariables.fuelComsumptionMultiplier;

                        //variables for the drivetrain of the car or engine parts
                        tempObj.GetComponent<IRDSCarDamage>().disableDamage = myLevelLoadVariables.disableDamage;
                    }


                    //get the respawn time
                    tempAI.SetRespawnTimer(myLevelLoadVariables.respawnTime);
                    tempAI.SetUnstuckTime(myLevelLoadVariables.unstuckTime);
                    tempAI.alwaysRespawn = myLevelLoadVariables.alwaysRespawnAI;
                    tempAI.respawnSpeed = myLevelLoadVariables.respawnSpeed;


                    raceManager.OpponentsVar.Add(tempAI);//add the car to the list for the race manager

                    if (myLevelLoadVariables.respawnAtWP)//respawn car on waypoint
                    {
                        tempAI.respawnAtWP = true;
                    }
                    else
                    {
                        tempAI.respawnAtWP = false;
                    }
                    if (myLevelLoadVariables.respwanActive)//is the car can be respawned
                    {
                        tempAI.respawn = true;
                    }
                    else
                    {
                        tempAI.respawn = false;
                    }


                    if (myLevelLoadVariables.assignCarsToAIDrivers)
                    {
                        if (myLevelLoadVariables.carsDrivers[myIndexNumber].useOwnSettings)
                        {
                            loadAI(ref tempAI, myLevelLoadVariables.carsDrivers[myIndexNumber].driverName, myLevelLoadVariables.carsDrivers[myIndexNumber].driverSettings);
                        }
                        else
                        {
                            loadAI(ref tempAI, myLevelLoadVariables.carsDrivers[myIndexNumber].driverName, myLevelLoadVariables.driverSettings);
                        }
                    }
                    else
                    {
                        loadAI(ref tempAI, driversNamesList[myIndexNumber], myLevelLoadVariables.driverSettings);
                    }

                    createDepthPointForCamera(tempObj.transform);


                    // Colors always apply to regular AI cars, and to cops only with
                    // useRandomCopCarsColors. copIndex here has already been incremented for the
                    // current cop.
                    if (!manager.copModeActive || (manager.copModeActive && copIndex >= myLevelLoadVariables.numberOfCops) || manager.copModeActive && copIndex < myLevelLoadVariables.numberOfCops && myLevelLoadVariables.useRandomCopCarsColors)
                    {
                        //get ALL the mesh renderers from the car
                        MeshRenderer[] myRenderers = tempObj.GetComponentsInChildren<MeshRenderer>();

                        if (myLevelLoadVariables.carShader.Length > 0)
                        {
                            foreach (MeshRenderer tempRenderers in myRenderers)
                            {
                                int materialIndex = 0;
                                foreach (Material tempMaterial in tempRenderers.sharedMaterials)
                                {
                                    foreach (Shader tempShader in myLevelLoadVariables.carShader)
                                    {
                                        if ((tempShader != null) && (tempMaterial.shader.name.ToString() == tempShader.name.ToString()))//if the shader is supported, and the array has a color set up, and another to the car color array
                                        {
                                            if (myLevelLoadVariables.shaderColorPropertyName.Length != 0)
                                            {
                                                foreach (string tempColorPropertyName in myLevelLoadVariables.shaderColorPropertyName)
                                                {
                                                    if (myLevelLoadVariables.assignCarsToAIDrivers)//if car for AI are assigned
                                                    {
                                                        // Assigned drivers use their own color. Otherwise
                                                        // carAiColors is read by index, and past its end the
                                                        // material keeps its color.
                                                        tempRenderers.materials[materialIndex].SetColor(tempColorPropertyName, myLevelLoadVariables.carsDrivers[myIndexNumber].carColor);//set the color to the car shader
                                                    }
                                                    else if (myIndexNumber < myLevelLoadVariables.carAiColors.Length)
                                                    {
                                                        tempRenderers.materials[materialIndex].SetColor(tempColorPropertyName, myLevelLoadVariables.carAiColors[myIndexNumber]);//set the color to the car shader
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                if (myLevelLoadVariables.assignCarsToAIDrivers)
                                                {
                                                    tempRenderers.materials[materialIndex].SetColor("_Color", myLevelLoadVariables.carsDrivers[myIndexNumber].carColor);//set the color to the car shader
                                                }
                                                else if (myIndexNumber < myLevelLoadVariables.carAiColors.Length)
                                                {
                                                    tempRenderers.materials[materialIndex].SetColor("_Color", myLevelLoadVariables.carAiColors[myIndexNumber]);//set the color to the car shader
                                                }
                                            }
                                        }
                                    }
                                    materialIndex++;
                                }
                            }
                        }
                    }

                    // Advances only for non-player cars, so it indexes names, drivers and colors
                    // of AI only.
                    myIndexNumber += 1;//increase the index
                }

                // Stores the loop count of the last car placed, not its grid slot. pitNumber
                // advances once per car, players included, so every car gets a consecutive pit.
                lastGridPosition = i;//set the last grid position as the current one
                pitNumber += 1;
            }
        }

        // Scene cars come after all spawned cars in the list.
        for (int i = 0; i < carsOnScene.Length; i++)//for all the cars on the scen
        {
            manager.manager.OpponentsVar.Add(carsOnScene[i]);//set the cars on the scene to the car lists
        }

        // Frees the prefabs loaded by LoadAll that were not instantiated.
        Resources.UnloadUnusedAssets();
    }

    /*Get object sizes in 3D, same way compared to 2D, total width, total height and total depth*/
    private Vector3 ObjectSize(GameObject obj)
    {
        // This permanently moves obj to the origin with zero rotation. Callers that need the car's
        // pose must save and restore it, as AddDriverNameLabel does.
        obj.transform.rotation = Quaternion.Euler(Vector3.zero);
        obj.transform.position = Vector3.zero;

        // The bounds start as a zero-size box at the pivot, so the pivot is always inside them.
        // Renderers spanning y 0.2 to 1.5 above the pivot give a height of 1.5, not 1.3. With no
        // renderers the result is zero.
        Bounds bound = new Bounds(obj.transform.position, Vector3.zero);
        Renderer[] renders = obj.GetComponentsInChildren<Renderer>();
        foreach (Renderer render in renders)
        {
            bound.Encapsulate(render.bounds);
        }

        return bound.size;
    }

    /// <summary>
    /// Saves the pose because ObjectSize resets it to the origin. The label becomes a child at the
    /// car's height plus labelOffset, in the car's local space.
    /// </summary>
    private void AddDriverNameLabel(GameObject tempObj)
    {
        Vector3 tempPosition = tempObj.transform.position;
        Quaternion tempRotation = tempObj.transform.rotation;

        if (myLevelLoadVariables.addDriverNamesOnTopOfCars && myLevelLoadVariables.driverNameslabel != null)
        {
            GameObject tempDriverName = Instantiate(myLevelLoadVariables.driverNameslabel, Vector3.zero, tempObj.transform.rotation) as GameObject;
            float heightOfCar = ObjectSize(tempObj).y;

            tempDriverName.transform.parent = tempObj.transform;
            // Set after parenting, so the offset is relative to the car.
            tempDriverName.transform.localPosition = new Vector3(0, heightOfCar, 0) + myLevelLoadVariables.labelOffset;
            tempDriverName.transform.localRotation = Quaternion.identity;
        }

        // Restores the pose whether or not a label was created.
        tempObj.transform.position = tempPosition;
        tempObj.transform.rotation = tempRotation;
    }


    /*Get the grid positions of the players and the AI cars*/
    private void GetOtherPlayersPositions(ref List<int> carGridPositions, int numberOfPlayers, int maxCars, bool randomGrid)//add the index for the other players
    {
        int carsAIForRace = 0;

        // AI for the race is the smaller of numberOfAiCars and the seats left: maxCars 8, 2
        // players and 10 AI give 6.
        if (myLevelLoadVariables.numberOfAiCars <= maxCars - numberOfPlayers)
        {
            carsAIForRace = myLevelLoadVariables.numberOfAiCars;
        }
        else
        {
            carsAIForRace = maxCars - numberOfPlayers;//get the AI cars for the race
        }

        int numberOfPlayersAdded = numberOfPlayers;//store the data for number of players
        // From here numberOfPlayers means all cars, players plus AI.
        numberOfPlayers += carsAIForRace;//this is for the maximum number

        int maxPosNumberTemp = numberOfPlayers;//get the top number of this value


        int[] positionArray = new int[numberOfPlayers];//position of player left

        bool spawnCopsAtRandomPosTemp = myLevelLoadVariables.activateCopMode && myLevelLoadVariables.spawnCopsAtRandomPos;

        // Cops spawned at random racing line positions take no grid slot, so the slot range
        // shrinks by numberOfCops. For example, 8 cars with 3 such cops use slots 0 to 4. This
        // applies only when there are more AI cars than cops.
        if (spawnCopsAtRandomPosTemp && myLevelLoadVariables.numberOfAiCars > 0 && myLevelLoadVariables.numberOfAiCars > myLevelLoadVariables.numberOfCops)
        {
            maxPosNumberTemp -= myLevelLoadVariables.numberOfCops;
        }

        if (randomGrid == true)
        {
            int j = 0;
            bool[] usedPositions = new bool[(maxPosNumberTemp)];
            int copsPositionsTemp = 0;
            // Starts the carsDrivers index at numberOfCops when cops take no slot, so the fixed AI
            // positions are read past the cop entries.
            if (spawnCopsAtRandomPosTemp)//positions for the copsS so that the AI car wont use it
            {
                copsPositionsTemp = myLevelLoadVariables.numberOfCops;
            }

            // This first pass fills only AI entries (i > limit); the player entries 0 to
            // numberOfPlayersAdded - 1 are drawn afterwards from the remaining slots. A taken
            // random slot repeats the same i until a free one is drawn.
            for (int i = 0; i < numberOfPlayers; i++)
            {
                int limit = myLevelLoadVariables.otherPlayers.Length;
                if (myLevelLoadVariables.activateCopMode && spawnCopsAtRandomPosTemp)
                {
                    limit = myLevelLoadVariables.otherPlayers.Length + myLevelLoadVariables.numberOfCops;
                }

                if (i > limit)
                {
                    if (myLevelLoadVariables.randomGridAI == false && myLevelLoadVariables.assignCarsToAIDrivers)//if this is set up for AI cars
                    {
                        usedPositions[myLevelLoadVariables.carsDrivers[copsPositionsTemp].gridPosNumber] = true;
                        positionArray[i] = myLevelLoadVariables.carsDrivers[copsPositionsTemp].gridPosNumber;//get the position number
                        copsPositionsTemp += 1;
                    }
                    else//if this is random positions in the grid
                    {
                        int random = UnityEngine.Random.Range(0, maxPosNumberTemp);

                        if (!usedPositions[random])
                        {
                            positionArray[i] = random;
                            usedPositions[random] = true;
                            copsPositionsTemp += 1;
                        }
                        else
                        {
                            i -= 1;//retry the car
                        }
                    }
                }
            }

            // Ends only once numberOfPlayersAdded unused slots have been drawn, so usedPositions
            // must still hold at least that many free entries.
            while (j < numberOfPlayersAdded)
            {
                int random = UnityEngine.Random.Range(0, maxPosNumberTemp);
                if (!usedPositions[random])
                {
                    positionArray[j] = random;
                    usedPositions[random] = true;
                    j++;
                }
            }

            // Entries between the players and limit stay 0. Those belong to cops that spawn on the
            // racing line instead of a grid slot.
            foreach (int randomPos in positionArray)
            {
                carGridPositions.Add(randomPos);
            }
        }
        else
        {
            int j = 0;
            int aiIndex = 0;

            bool[] usedPositions = new bool[maxPosNumberTemp];

            // An out-of-range main player slot resets to slot 0.
            if (myLevelLoadVariables.gridPosNumber >= maxPosNumberTemp)
            {
                myLevelLoadVariables.gridPosNumber = 0;
            }

            usedPositions[myLevelLoadVariables.gridPosNumber] = true;
            carGridPositions.Add(myLevelLoadVariables.gridPosNumber);

            // The main player's entry is already added, so numberOfPlayers - 1 entries remain.
            while (j < numberOfPlayers - 1)
            {
                // Other players use their configured slot as it is, with no range check here.
                if (j < myLevelLoadVariables.otherPlayers.Length)
                {
                    carGridPositions.Add(myLevelLoadVariables.otherPlayers[j].gridPosNumber);
                    usedPositions[myLevelLoadVariables.otherPlayers[j].gridPosNumber] = true;
                    j++;
                }
                else if (myLevelLoadVariables.randomGridAI || (aiIndex >= myLevelLoadVariables.carsDrivers.Count))
                {
                    int random = UnityEngine.Random.Range(0, maxPosNumberTemp);
                    if (!usedPositions[random])
                    {
                        if (myLevelLoadVariables.activateCopMode && !myLevelLoadVariables.dontAddCops)
                        {
                            usedPositions[random] = true;
                        }
                        else if (j >= ((!spawnCopsAtRandomPosTemp) ? numberOfPlayersAdded : maxPosNumberTemp) - 1)
                        {
                            usedPositions[random] = true;//mark the position as used
                        }

                        carGridPositions.Add(random);
                        j++;
                    }
                }
                else
                {
                    // Assigned drivers take their configured slots in carsDrivers order; these are
                    // not marked in usedPositions.
                    if (aiIndex < myLevelLoadVariables.carsDrivers.Count)
                    {
                        carGridPositions.Add(myLevelLoadVariables.carsDrivers[aiIndex].gridPosNumber);
                    }

                    aiIndex++;//new position has been taken, aka, a car has been placed
                    j++;
                }
            }
        }
    }

    /*Get cars from generic list with name, from premade prefabs, or instantiate cars*/
    private UnityEngine.Object GetCar(string carName, List<UnityEngine.Object> cars)//get car from List looking for its name
    {
        for (int i = 0; i < cars.Count; i++)
        {
            if (cars[i].name == carName)
            {
                return cars[i];
            }
        }

        if (cars != null && cars.Count > 0)
        {
            return cars[0];
        }

        return null;
    }

    /// <summary>
    /// Matches on the file name part after turning backslashes into slashes, so "Cars/Sport/GT1"
    /// matches "GT1". Loads the stored path through Resources; it uses the same fallback as the
    /// object overload.
    /// </summary>
    private UnityEngine.Object GetCar(string carName, List<string> cars)
    {
        for (int i = 0; i < cars.Count; i++)
        {
            if (System.IO.Path.GetFileName(cars[i].Replace("\\", "/")) == carName)
            {
                return Resources.Load(cars[i].Replace("\\", "/"));
            }
        }

        if (cars != null && cars.Count > 0)
        {
            return Resources.Load(cars[0].Replace("\\", "/"));
        }

        return null;
    }

    /// <summary>
    /// Returns the matching path string, with the same fallback, so the caller can remove exactly
    /// that entry from a path list.
    /// </summary>
    private string GetCarItem(string carName, List<string> cars)
    {
        for (int i = 0; i < cars.Count; i++)
        {
            if (System.IO.Path.GetFileName(cars[i].Replace("\\", "/")) == carName)
            {
                return cars[i];
            }
        }

        if (cars != null && cars.Count > 0)
        {
            return cars[0];
        }

        return null;
    }

    /*Create a list with the car names*/
    private void CreateCarsList(ref List<string> carList, List<IRDSLevelLoadVariables.IRDSCarsPaths> list, bool isForPlayer, bool isForAI, bool isForCops)//create the list of cars
    {
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].enabled)
            {
                if ((isForPlayer && list[i].enabledForPlayers) || (isForCops || (isForAI && list[i].enabledForAI)))//if the car list is enabled for players, and this is for players, or if the car list is enabled for ai, and this is for AI
                {
                    for (int j = 0; j < list[i].preloadedCarsPath.Count; j++)
                    {
                        carList.Add(list[i].preloadedCarsPath[j]);
                    }
                }
            }
        }
    }

    /*Create a point where the depth perception camera is targeting to*/
    private void createDepthPointForCamera(Transform myTransform)
    {
        GameObject tempDepthPoint = new GameObject();//create the new depth point

        tempDepthPoint.transform.parent = myTransform;//set it as child of this object
        tempDepthPoint.transform.localPosition = new Vector3(0, 2, 25);//set the right position
        tempDepthPoint.transform.localEulerAngles = Vector3.zero;//just in case it has an invalid rotation

        tempDepthPoint.transform.name = "Depth";//rename

        tempDepthPoint.AddComponent<IRDSObjectDepthPointFinder>();//add the depth point finder
    }

    /*Set the values for each car AI, this is so that every car has an different style of driving*/
    private void loadAI(ref IRDSCarControllerAI AIDriver, string driverName, DriversSettings driverSettings)
    {
        DriversSettings[] tempDriverSettings = new DriversSettings[1];
        tempDriverSettings[0] = driverSettings;

        loadAI(ref AIDriver, driverName, tempDriverSettings);
    }

    private void loadAI(ref IRDSCarControllerAI AIDriver, string driverName, DriversSettings[] driverSettings)
    {
        //ONLY THE NAME

        AIDriver.driverName = driverName;

        //RANDOM SELECTION

        if (myLevelLoadVariables.levelOfAICarsMin > (driverSettings.Length - 1))
        {
            myLevelLoadVariables.levelOfAICarsMin = 0;
        }

        if (myLevelLoadVariables.levelOfAICarsMax > (driverSettings.Length - 1))
        {
            myLevelLoadVariables.levelOfAICarsMax = driverSettings.Length - 1;
        }

        // The int overload of Random.Range excludes its max, so +1 makes levelOfAICarsMax
        // selectable. With min 1 and max 3 the selector is 1, 2 or 3.
        int selector = UnityEngine.Random.Range(myLevelLoadVariables.levelOfAICarsMin, myLevelLoadVariables.levelOfAICarsMax + 1);


        //SETTINGS

        AIDriver.aggressivenessOnBrake = UnityEngine.Random.Range(driverSettings[selector].AggressivenessOnBrakeMin, driverSettings[selector].AggressivenessOnBrakeMax);
        AIDriver.speedSteeringFactor = UnityEngine.Random.Range(driverSettings[selector].speedSteeringFactorMin, driverSettings[selector].speedSteeringFactorMax);
        AIDriver.lookAheadFactor = UnityEngine.Random.Range(driverSettings[selector].LOOKAHEAD_FACTORMin, driverSettings[selector].LOOKAHEAD_FACTORMax);
        AIDriver.corneringSpeedFactor = UnityEngine.Random.Range(driverSettings[selector].CorneringSpeedFactorMin, driverSettings[selector].CorneringSpeedFactorMax);

        // Only warns; the zero value is still applied.
        if (AIDriver.corneringSpeedFactor == 0)
        {
            Debug.LogWarning("The cornering speed factor on the AI settings is 0, this makes the AI cars to not move, please use a higher value that zero");
        }

        AIDriver.maxDriftAngle = UnityEngine.Random.Range(driverSettings[selector].maxDriftAngleMin, driverSettings[selector].maxDriftAngleMax);
        AIDriver.steeringDriftFactor = UnityEngine.Random.Range(driverSettings[selector].steeringDriftFactorMin, driverSettings[selector].steeringDriftFactorMax);

        AIDriver.sideAvoidingFactor = UnityEngine.Random.Range(driverSettings[selector].sideAvoidingFactorMin, driverSettings[selector].sideAvoidingFactorMax);
        AIDriver.collisionSideFactor = UnityEngine.Random.Range(driverSettings[selector].collisionSideFactorMin, driverSettings[selector].collisionSideFactorMax);
        AIDriver.overtakeFactor = UnityEngine.Random.Range(driverSettings[selector].overtakeFactorMin, driverSettings[selector].overtakeFactorMax);

        AIDriver.humanError = UnityEngine.Random.Range(driverSettings[selector].humanErrorMin, driverSettings[selector].humanErrorMax);

        AIDriver.overtakeSpeedDifference = UnityEngine.Random.Range(driverSettings[selector].overtakeSpeedDiferenceMin, driverSettings[selector].overtakeSpeedDiferenceMax);

        AIDriver.overtakeOffsetIncrementMax = UnityEngine.Random.Range(driverSettings[selector].overtakeOffsetIncrementMaxMin, driverSettings[selector].overtakeOffsetIncrementMaxMax);
        AIDriver.overtakeOffsetIncrementMin = UnityEngine.Random.Range(driverSettings[selector].overtakeOffsetIncrementMinMin, driverSettings[selector].overtakeOffsetIncrementMinMax);

        AIDriver.shiftFactor = UnityEngine.Random.Range(driverSettings[selector].shifFactorMin, driverSettings[selector].shifFactorMax);
        AIDriver.shiftUpFactor = UnityEngine.Random.Range(driverSettings[selector].shiftUpFactorMin, driverSettings[selector].shiftUpFactorMax);

        AIDriver.tyreChangePercentage = UnityEngine.Random.Range(driverSettings[selector].tyrechangePorcentageMin, driverSettings[selector].tyrechangePorcentageMax);
        AIDriver.fuelLoadPercentage = UnityEngine.Random.Range(driverSettings[selector].fuelloadPorcentageMin, driverSettings[selector].fuelloadPorcentageMax);

        AIDriver.fullAccelMargin = UnityEngine.Random.Range(driverSettings[selector].FullAccelMaringMin, driverSettings[selector].FullAccelMaringMax);

        AIDriver.frontCollisionDistance = UnityEngine.Random.Range(driverSettings[selector].frontCollDistMin, driverSettings[selector].frontCollDistMax);
        AIDriver.backCollisionDistance = UnityEngine.Random.Range(driverSettings[selector].backCollDistMin, driverSettings[selector].backCollDistMax);

        AIDriver.sideMargin = UnityEngine.Random.Range(driverSettings[selector].sideMarginMin, driverSettings[selector].sideMarginMax);
        AIDriver.heightMargin = UnityEngine.Random.Range(driverSettings[selector].heightMarginMin, driverSettings[selector].heightMarginMax);
        AIDriver.lengthMargin = UnityEngine.Random.Range(driverSettings[selector].LENGTH_MARGINMin, driverSettings[selector].LENGTH_MARGINMax);
        AIDriver.sideMarginLimit = UnityEngine.Random.Range(driverSettings[selector].SIDE_MARGINMin, driverSettings[selector].SIDE_MARGINMax);

        AIDriver.driftingThrottleFactor = UnityEngine.Random.Range(driverSettings[selector].driftingThrotleFactorMin, driverSettings[selector].driftingThrotleFactorMax);

        AIDriver.backToLineIncrement = UnityEngine.Random.Range(driverSettings[selector].backToLineIncrementMin, driverSettings[selector].backToLineIncrementMax);

        // These two are copied, not randomized.
        AIDriver.subTrackChoosedMode = driverSettings[selector].subTrackChoosedMode;
        AIDriver.LookAheadConst = driverSettings[selector].LookAheadConst;

        AIDriver.offTrackThrottleMulpilier = UnityEngine.Random.Range(driverSettings[selector].offTrackThrottleMulpilierMin, driverSettings[selector].offTrackThrottleMulpilierMax);

        AIDriver.jumpThrottleMulpilier = UnityEngine.Random.Range(driverSettings[selector].jumpThrottleMulpilierMin, driverSettings[selector].jumpThrottleMulpilierMax);
        AIDriver.jumpThrottleTime = UnityEngine.Random.Range(driverSettings[selector].jumpThrottleTimeMin, driverSettings[selector].jumpThrottleTimeMax);

        AIDriver.targetDistanceFromPlayer = UnityEngine.Random.Range(driverSettings[selector].trgtDistFromPlayerMin, driverSettings[selector].trgtDistFromPlayerMax);
        AIDriver.targetDistanceFromPlayerThreshold = UnityEngine.Random.Range(driverSettings[selector].trgtDistPlayerThresholdMin, driverSettings[selector].trgtDistPlayerThresholdMax);

        AIDriver.maxAgressivenesOnBrakeDAC = UnityEngine.Random.Range(driverSettings[selector].maxAgressOnBrkDACMin, driverSettings[selector].maxAgressOnBrkDACMax);
        AIDriver.minAgressivenesOnBrakeDAC = UnityEngine.Random.Range(driverSettings[selector].minAgressOnBrkDACMin, driverSettings[selector].minAgressOnBrkDACMax);

        AIDriver.maxCorneringSpeedFactorDAC = UnityEngine.Random.Range(driverSettings[selector].maxCornerSpdFctrDACMin, driverSettings[selector].maxCornerSpdFctrDACMax);
        AIDriver.minCorneringSpeedFactorDAC = UnityEngine.Random.Range(driverSettings[selector].minCornerSpdFctrDACMin, driverSettings[selector].minCornerSpdFctrDACMax);

        AIDriver.enableDAC = myLevelLoadVariables.enableDAC;
    }

    /*Add a new player car to the race*/
    public IRDSCarControllerAI AddNewPlayerCar(UnityEngine.Object car, IRDSOtherPlayers controls, string driverName)//add new player car
    {
        if (myLevelLoadVariables == null)
        {
            myLevelLoadVariables = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));//get the variables set on the menu
        }

        IRDSCarControllerAI tempPlayer = AddNewCar(car, false);//add a new car, the ai for the car

        if (tempPlayer == null)//if the plyer is null
        {
            return null;
        }

        IRDSCarControllInput tempPlayerInput = tempPlayer.GetComponent<IRDSCarControllInput>();//get the inputs for the car

        IRDSPlayerControls tempPlayerControls = tempPlayer.GetComponent<IRDSPlayerControls>();

        tempPlayerInput.carPilot = true;//the player drives this car

        tempPlayer.playerNumber = playerCounts;
        tempPlayer.respawnHeight = myLevelLoadVariables.respawnHeight;
        // Numbers players in the order they join; the value is shared with Awake's count.
        playerCounts += 1;

        tempPlayer.enabled = true;//enable the IA and the damage stats

        if (!tempPlayer.isExternalCarPhysics)
        {
            tempPlayerInput.GetDrivetrain().fuelConsumptionMultiplier = myLevelLoadVariables.fuelComsumptionMultiplier;

            //variables for the drivetrain of the car or engine parts
            tempPlayer.GetComponent<IRDSCarDamage>().disableDamage = myLevelLoadVariables.disableDamage;

            tempPlayerInput.GetDrivetrain().Automatic = controls.automaticGearShifting;
            tempPlayerInput.GetDrivetrain().automaticClucth = controls.automaticClutch;
        }

        tempPlayer.SetRespawnTimer(myLevelLoadVariables.respawnTime);//set the variables for a player car registered
        tempPlayer.SetUnstuckTime(myLevelLoadVariables.unstuckTime);

        if (myLevelLoadVariables.respawnAtWP)//respawn car on waypoint
        {
            tempPlayer.respawnAtWP = true;
        }
        else//or not
        {
            tempPlayer.respawnAtWP = false;
        }

        if (myLevelLoadVariables.respwanActive)//is the player can be respawned
        {
            tempPlayer.respawn = true;
        }
        else
        {
            tempPlayer.respawn = false;
        }

        if (controls.controlDigital)//use digital input
        {
            tempPlayerInput.digitalControl = true;
        }
        else//use analog input
        {
            tempPlayerInput.digitalControl = false;
        }

        //variables for the car AI

        tempPlayer.driverName = controls.playerName;

        tempPlayer.pitsAutopilot = controls.pitsAutoPilot;
        tempPlayer.autoBrake = controls.autoBrake;
        tempPlayer.autoSteering = controls.autoSteering;
        tempPlayer.autoThrottle = controls.autoThrottle;
        tempPlayer.overrideNitroInput = myLevelLoadVariables.overrideNitroInputPlayer;

        tempPlayerInput.startEngine = controls.startEngineOnStart;

        if (tempPlayerControls && !controls.controlAsigments.useCarInputControls)
        {
            PlayerControlsAsigment(ref tempPlayerControls, controls.controlAsigments);
        }

        loadAI(ref tempPlayer, driverName, myLevelLoadVariables.driverSettings);


        //getting all the renderers on the car
        MeshRenderer[] myRenderers = tempPlayer.GetComponentsInChildren<MeshRenderer>();

        // materials gives this renderer its own copies, so coloring affects only this car.
        foreach (MeshRenderer tempRenderers in myRenderers)
        {
            foreach (Material tempMaterial in tempRenderers.materials)
            {
                foreach (Shader tempShader in myLevelLoadVariables.carShader)
                {
                    if (tempShader != null)
                    {
                        if (myLevelLoadVariables.shaderColorPropertyName.Length != 0)
                        {
                            foreach (string tempColorPropertyName in myLevelLoadVariables.shaderColorPropertyName)
                            {
                                if ((controls.selectedCarColor.Length != 0) && (tempMaterial.shader.name.ToString() == tempShader.name.ToString()))//if the shader is supported, and the array has a color set up, and another to the car color array
                                {
                                    tempMaterial.SetColor(tempColorPropertyName, controls.selectedCarColor[0]);//set the color to the car shader
                                }
                            }
                        }
                        else
                        {
                            if ((controls.selectedCarColor.Length != 0) && (tempMaterial.shader.name.ToString() == tempShader.name.ToString()))//if the shader is supported, and the array has a color set up, and another to the car color array
                            {
                                tempMaterial.SetColor("_Color", controls.selectedCarColor[0]);//set the color to the car shader
                            }
                        }
                    }
                }
            }
        }

        IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();//get the race manager

        IRDSNavigateTWaypoints tempNavigate = tempPlayer.GetComponent<IRDSNavigateTWaypoints>();//get the racing line navigation
        tempNavigate.enabled = true;//enable the navigation
        tempNavigate.SetManager(raceManager);//add the new car to the manager
        tempNavigate.lapCounterWidth = myLevelLoadVariables.lapCounterWidth;//the width of the lap counter lines

        return tempPlayer;
    }

    /*Turn a car that is already on the scene into a player car and register it for the race*/
    public IRDSCarControllerAI AddNewPlayerCar(IRDSCarControllerAI player, IRDSOtherPlayers controls, string driverName)
    {
        if (myLevelLoadVariables == null)
        {
            myLevelLoadVariables = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));//get the variables set on the menu
        }

        if (player == null)//if the player is null
        {
            return null;
        }

        IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();//get the race manager


        // Snapshot taken before adding, so the new car is not added to its own opponentCars. Its
        // own opponentCars is not filled here.
        IRDSCarControllerAI[] tempAIArray = raceManager.OpponentsVar.ToArray();//get the car array information

        // The Contains guard keeps repeated calls from listing the car twice.
        if (!raceManager.OpponentsVar.Contains(player))//if this was not already added
        {
            raceManager.OpponentsVar.Add(player);//add the car to the manager
        }

        foreach (IRDSCarControllerAI data in tempAIArray)//get all the race manager cars
        {
            if (!data.opponentCars.Contains(player))//if the car race manager has the new one
            {
                data.opponentCars.Add(player);//add the new one
                data.UpdateOppQuantity();//update the racing line for the cars, so they know about the new neighbors
            }
        }

        IRDSStatistics statistics = transform.root.GetComponentInChildren<IRDSStatistics>();//get the statistics of the race

        IRDSCarCamera cameraSwitch = transform.root.GetComponentInChildren<IRDSCarCamera>();//get the camera control

        IRDSCarControllInput tempPlayerInput = player.GetComponent<IRDSCarControllInput>();//get the inputs for the car

        tempPlayerInput.carPilot = true;//the player drives this car

        if (statistics)//if found the statitistics panel
        {
            statistics.AddOpponent(player);//add the opponent ot the race statistics
        }

        if (cameraSwitch)//if found the camera controller
        {
            cameraSwitch.AddOpponent(player.GetComponent<IRDSCarControllInput>());//add the car to the camera controller so that it could be viewed
        }


        player.respawnHeight = myLevelLoadVariables.respawnHeight;

        player.myPitNumber = pitNumber;//set the pit number to the player
        pitNumber += 1;

        // Aligns the joining car's timing with the race's shared start time.
        player.SetStartTime(IRDSStatistics.raceStartTime);

        IRDSPlayerControls tempPlayerControls = player.GetComponent<IRDSPlayerControls>();

        player.playerNumber = playerCounts;
        playerCounts += 1;


        player.enabled = true;//enable the IA and the damage stats

        if (!player.isExternalCarPhysics)
        {

            tempPlayerInput.GetDrivetrain().fuelConsumptionMultiplier = myLevelLoadVariables.fuelComsumptionMultiplier;

            //variables for the drivetrain of the car or engine parts
            player.GetComponent<IRDSCarDamage>().disableDamage = myLevelLoadVariables.disableDamage;

            tempPlayerInput.GetDrivetrain().Automatic = controls.automaticGearShifting;
            tempPlayerInput.GetDrivetrain().automaticClucth = controls.automaticClutch;
        }

        player.SetRespawnTimer(myLevelLoadVariables.respawnTime);//set the variables for a player car registered
        player.SetUnstuckTime(myLevelLoadVariables.unstuckTime);

        if (myLevelLoadVariables.respawnAtWP)//respawn car on waypoint
        {
            player.respawnAtWP = true;
        }
        else//or not
        {
            player.respawnAtWP = false;
        }

        if (myLevelLoadVariables.respwanActive)//is the player can be respawned
        {
            player.respawn = true;
        }
        else
        {
            player.respawn = false;
        }

        if (controls.controlDigital)//use digital input
        {
            tempPlayerInput.digitalControl = true;
        }
        else//use analog input
        {
            tempPlayerInput.digitalControl = false;
        }

        //variables for the car AI

        player.driverName = controls.playerName;

        player.pitsAutopilot = controls.pitsAutoPilot;
        player.autoBrake = controls.autoBrake;
        player.autoSteering = controls.autoSteering;
        player.autoThrottle = controls.autoThrottle;
        player.overrideNitroInput = myLevelLoadVariables.overrideNitroInputPlayer;

        //variables for the car inputs

        tempPlayerInput.startEngine = controls.startEngineOnStart;

        if (tempPlayerControls && !controls.controlAsigments.useCarInputControls)
        {
            PlayerControlsAsigment(ref tempPlayerControls, controls.controlAsigments);
        }

        loadAI(ref player, driverName, myLevelLoadVariables.driverSettings);


        //getting all the renderers on the car
        MeshRenderer[] myRenderers = player.GetComponentsInChildren<MeshRenderer>();

        foreach (MeshRenderer tempRenderers in myRenderers)
        {
            foreach (Material tempMaterial in tempRenderers.materials)
            {
                foreach (Shader tempShader in myLevelLoadVariables.carShader)
                {
                    if (tempShader != null)
                    {
                        if (myLevelLoadVariables.shaderColorPropertyName.Length != 0)
                        {
                            foreach (string tempColorPropertyName in myLevelLoadVariables.shaderColorPropertyName)
                            {
                                if ((controls.selectedCarColor.Length != 0) && (tempMaterial.shader.name.ToString() == tempShader.name.ToString()))//if the shader is supported, and the array has a color set up, and another to the car color array
                                {
                                    tempMaterial.SetColor(tempColorPropertyName, controls.selectedCarColor[0]);//set the color to the car shader
                                }
                            }
                        }
                        else
                        {
                            if ((controls.selectedCarColor.Length != 0) && (tempMaterial.shader.name.ToString() == tempShader.name.ToString()))//if the shader is supported, and the array has a color set up, and another to the car color array
                            {
                                tempMaterial.SetColor("_Color", controls.selectedCarColor[0]);//set the color to the car shader
                            }
                        }
                    }
                }
            }
        }

        IRDSNavigateTWaypoints tempNavigate = player.GetComponent<IRDSNavigateTWaypoints>();//get the racing line navigation
        tempNavigate.enabled = true;//enable the navigation
        tempNavigate.SetManager(raceManager);//add the new car to the manager
        tempNavigate.lapCounterWidth = myLevelLoadVariables.lapCounterWidth;//the width of the lap counter lines

        return player;
    }

    /*This function is used to setup control asignments*/
    public static void PlayerControlsAsigment(ref IRDSPlayerControls playercontrols, IRDSControlAsigment controlAsigments)
    {
        //controls
        playercontrols.steeringAxis = controlAsigments.steeringAxis;
        playercontrols.throttleAxis = controlAsigments.throttleAxis;
        playercontrols.brakeAxis = controlAsigments.brakeAxis;
        playercontrols.overrideBrakeAxis = controlAsigments.overrideBrakeAxis;
        playercontrols.overrideThrottleAxis = controlAsigments.overrideThrottleAxis;

        //buttons
        playercontrols.steeringButtonLeft = controlAsigments.steeringButtonLeft;
        playercontrols.steeringButtonRight = controlAsigments.steeringButtonRight;
        playercontrols.throttleButton = controlAsigments.throttleButton;
        playercontrols.brakeButton = controlAsigments.brakeButton;
        playercontrols.shiftUpButton = controlAsigments.shiftUpButton;
        playercontrols.shiftDownButton = controlAsigments.shiftDownButton;
        playercontrols.handbrakeButton = controlAsigments.handbrakeButton;
        playercontrols.clutchAxis = controlAsigments.clutchAxis;
        playercontrols.startEngineButton = controlAsigments.startEngineButton;
        playercontrols.nitroButton = controlAsigments.nitroButton;
        playercontrols.activateSirenButton = controlAsigments.activateSirenButton;

        //keys

        playercontrols.activateSirenKey = controlAsigments.activateSirenKey;
        playercontrols.nitroKey = controlAsigments.nitroKey;
        playercontrols.throttleKey = controlAsigments.throttleKey;
        playercontrols.altThrottleKey = controlAsigments.altThrottleKey;
        playercontrols.brakesKey = controlAsigments.brakesKey;
        playercontrols.leftKey = controlAsigments.leftKey;
        playercontrols.rightKey = controlAsigments.rightKey;
        playercontrols.handbrakeKey = controlAsigments.handbrakeKey;
        playercontrols.shiftUpKey = controlAsigments.shiftUpKey;
        playercontrols.shiftDownKey = controlAsigments.shiftDownKey;
        playercontrols.clutchKey = controlAsigments.clutchKey;
        playercontrols.startEngineKey = controlAsigments.startEngineKey;

        //RAW INPUT
        playercontrols.brakeRawInput = controlAsigments.brakeRawInput;
        playercontrols.steerRawInput = controlAsigments.steerRawInput;
        playercontrols.throttleRawInput = controlAsigments.throttleRawInput;
        playercontrols.clutchRawInput = controlAsigments.clutchRawInput;


        //other settings
        playercontrols.SteerCorrectionFactor = controlAsigments.steerCorrectionFactor;
        playercontrols.SteerReleaseTime = controlAsigments.steerReleaseTime;
        playercontrols.SteerTime = controlAsigments.steerTime;
        playercontrols.VeloSteerReleaseTime = controlAsigments.veloSteerReleaseTime;
        playercontrols.VeloSteerTime = controlAsigments.veloSteerTime;
        playercontrols.ThrottleReleaseTime = controlAsigments.throttleReleaseTime;
        playercontrols.ThrottleTime = controlAsigments.throttleTime;
        playercontrols.ThrottleTimeTraction = controlAsigments.throttleTimeTraction;
        playercontrols.ThrottleReleaseTimeTraction = controlAsigments.throttleReleaseTimeTraction;

        playercontrols.clutchTime = controlAsigments.clutchTime;
        playercontrols.clutchReleaseTime = controlAsigments.clutchReleaseTime;
        playercontrols.handbrakeTime = controlAsigments.handbrakeTime;
        playercontrols.handbrakeReleaseTime = controlAsigments.handbrakeReleaseTime;

        playercontrols.controlType = controlAsigments.controlType;
        playercontrols.mobileControls = controlAsigments.mobileControls;
        playercontrols.mobileControlSelected = controlAsigments.mobileControlSelected;
        playercontrols.gearShifterButtons = controlAsigments.gearShifterButtons;
        playercontrols.useGearShifter = controlAsigments.useGearShifter;
    }

    /*Add a new AI cat to the race, this obstacles that you could hit and that act like an enemy AI*/
    public IRDSCarControllerAI AddNewAICar(UnityEngine.Object car, Color carColor, string driverName)
    {
        if (myLevelLoadVariables == null)
        {
            myLevelLoadVariables = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));//get the variables set on the menu
        }

        IRDSCarControllerAI tempAI = AddNewCar(car, true);//add the new car

        if (tempAI == null)//if the car is null
        {
            return null;
        }

        IRDSCarControllInput tempInput = tempAI.GetComponent<IRDSCarControllInput>();//get the car inputs

        tempInput.carPilot = false;//you cannot use this to control the car
        tempAI.GetComponent<IRDSCarDamage>().disableDamage = myLevelLoadVariables.disableDamage;
        tempAI.enabled = true;//enable the IA and the damage stats
        tempAI.threeWideStyle = myLevelLoadVariables.threeWideStyle;
        tempAI.pitsAutopilot = false;
        tempAI.respawnHeight = myLevelLoadVariables.respawnHeight;

        tempInput.digitalControl = false;//dont user input asigned to the car

        if (!tempAI.isExternalCarPhysics)
        {
            tempInput.GetDrivetrain().fuelConsumptionMultiplier = myLevelLoadVariables.fuelComsumptionMultiplier;

            tempInput.GetDrivetrain().SetGear(2);//set the gear to be neutral
            tempInput.GetDrivetrain().gearWanted = 2;//set the gear to be neutral
        }

        tempAI.SetRespawnTimer(myLevelLoadVariables.respawnTime);//set the variables for a player car registered
        tempAI.SetUnstuckTime(myLevelLoadVariables.unstuckTime);
        tempAI.overrideNitroInput = myLevelLoadVariables.overrideNitroInputAI;

        if (myLevelLoadVariables.respawnAtWP)//respawn car on waypoint
        {
            tempAI.respawnAtWP = true;
        }
        else//or not
        {
            tempAI.respawnAtWP = false;
        }

        if (myLevelLoadVariables.respwanActive)//is the player can be respawned
        {
            tempAI.respawn = true;
        }
        else
        {
            tempAI.respawn = false;
        }

        //get the renderer from the car
        MeshRenderer[] myRenderers = tempAI.GetComponentsInChildren<MeshRenderer>();

        loadAI(ref tempAI, driverName, myLevelLoadVariables.driverSettings);//apply settings from driver

        createDepthPointForCamera(tempAI.transform);//set the depth point
        foreach (MeshRenderer tempRenderers in myRenderers)
        {
            foreach (Material tempMaterial in tempRenderers.materials)
            {
                foreach (Shader tempShader in myLevelLoadVariables.carShader)
                {
                    if ((tempShader != null) && (tempMaterial.shader.name.ToString() == tempShader.name.ToString()))//if the shader is supported, and the array has a color set up, and another to the car color array
                    {
                        if (myLevelLoadVariables.shaderColorPropertyName.Length != 0)
                        {
                            foreach (string tempColorPropertyName in myLevelLoadVariables.shaderColorPropertyName)
                            {
                                tempMaterial.SetColor(tempColorPropertyName, carColor);//set the color to the car shader
                            }
                        }
                        else
                        {
                            tempMaterial.SetColor("_Color", carColor);//set the color to the car shader
                        }
                    }
                }
            }
        }

        IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();//get the race manager

        IRDSNavigateTWaypoints tempNavigate = tempAI.GetComponent<IRDSNavigateTWaypoints>();//get the racing line navigation
        tempNavigate.enabled = true;//enable the navigation
        tempNavigate.SetManager(raceManager);//add the new car to the manager
        tempNavigate.lapCounterWidth = myLevelLoadVariables.lapCounterWidth;//the width of the lap counter lines

        return tempAI;
    }

    /*Turn a car that is already on the scene into an AI car and register it for the race*/
    public IRDSCarControllerAI AddNewAICar(IRDSCarControllerAI AI, Color carColor, string driverName)
    {
        if (myLevelLoadVariables == null)
        {
            myLevelLoadVariables = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));//get the variables set on the menu
        }

        if (AI == null)//if the car is null
        {
            return null;
        }

        // Snapshot before adding, so the new car is not added to its own opponentCars.
        IRDSCarControllerAI[] tempAIArray = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();//get the car array information

        IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();//get the race manager

        if (!raceManager.OpponentsVar.Contains(AI))//if this was not already added
        {
            raceManager.OpponentsVar.Add(AI);//add the car to the manager
        }

        foreach (IRDSCarControllerAI data in tempAIArray)//get all the race manager cars
        {
            if (!data.opponentCars.Contains(AI))//if the car race manager has the new one
            {
                data.opponentCars.Add(AI);//add the new one
                data.UpdateOppQuantity();//update the racing line for the cars, so they know about the new neighbors
            }
        }


        IRDSStatistics statistics = transform.root.GetComponentInChildren<IRDSStatistics>();//get the statistics of the race

        IRDSCarCamera cameraSwitch = transform.root.GetComponentInChildren<IRDSCarCamera>();//get the camera control

        IRDSCarControllInput tempInput = AI.GetComponent<IRDSCarControllInput>();//get the car inputs

        tempInput.carPilot = false;//you cannot use this to control the car

        if (statistics)//if found the statitistics panel
        {
            statistics.AddOpponent(AI);//add the opponent ot the race statistics
        }

        if (cameraSwitch)//if found the camera controller
        {
            cameraSwitch.AddOpponent(AI.GetComponent<IRDSCarControllInput>());//add the car to the camera controller so that it could be viewed
        }

        AI.respawnHeight = myLevelLoadVariables.respawnHeight;

        AI.myPitNumber = pitNumber;//set the pit number to the player
        pitNumber += 1;

        AI.SetStartTime(IRDSStatistics.raceStartTime);
        AI.overrideNitroInput = myLevelLoadVariables.overrideNitroInputAI;

        if (!AI.isExternalCarPhysics)
        {
            tempInput.GetDrivetrain().SetGear(2);//set the gear to be neutral
            tempInput.GetDrivetrain().gearWanted = 2;//set the gear to be neutral
            AI.GetComponent<IRDSCarDamage>().disableDamage = myLevelLoadVariables.disableDamage;
            tempInput.GetDrivetrain().fuelConsumptionMultiplier = myLevelLoadVariables.fuelComsumptionMultiplier;
        }

        AI.enabled = true;//enable the IA and the damage stats
        AI.threeWideStyle = myLevelLoadVariables.threeWideStyle;
        AI.pitsAutopilot = false;
        tempInput.digitalControl = false;//dont user input asigned to the car

        AI.SetRespawnTimer(myLevelLoadVariables.respawnTime);//set the variables for a player car registered
        AI.SetUnstuckTime(myLevelLoadVariables.unstuckTime);

        if (myLevelLoadVariables.respawnAtWP)//respawn car on waypoint
        {
            AI.respawnAtWP = true;
        }
        else//or not
        {
            AI.respawnAtWP = false;
        }

        if (myLevelLoadVariables.respwanActive)//is the player can be respawned
        {
            AI.respawn = true;
        }
        else
        {
            AI.respawn = false;
        }

        //get the renderer from the car
        MeshRenderer[] myRenderers = AI.GetComponentsInChildren<MeshRenderer>();

        loadAI(ref AI, driverName, myLevelLoadVariables.driverSettings);
        createDepthPointForCamera(AI.transform);

        foreach (MeshRenderer tempRenderers in myRenderers)
        {
            foreach (Material tempMaterial in tempRenderers.materials)
            {
                foreach (Shader tempShader in myLevelLoadVariables.carShader)
                {
                    if ((tempShader != null) && (tempMaterial.shader.name.ToString() == tempShader.name.ToString()))//if the shader is supported, and the array has a color set up, and another to the car color array
                    {
                        if (myLevelLoadVariables.shaderColorPropertyName.Length != 0)
                        {
                            foreach (string tempColorPropertyName in myLevelLoadVariables.shaderColorPropertyName)
                            {
                                tempMaterial.SetColor(tempColorPropertyName, carColor);//set the color to the car shader
                            }
                        }
                        else
                        {
                            tempMaterial.SetColor("_Color", carColor);//set the color to the car shader
                        }
                    }
                }
            }
        }

        IRDSNavigateTWaypoints tempNavigate = AI.GetComponent<IRDSNavigateTWaypoints>();//get the racing line navigation
        tempNavigate.enabled = true;//enable the navigation
        tempNavigate.SetManager(raceManager);//add the new car to the manager
        tempNavigate.lapCounterWidth = myLevelLoadVariables.lapCounterWidth;//the width of the lap counter lines

        return AI;
    }

    /*Add a new obstacle to the scene*/
    public IRDSCarControllerAI AddNewObstacle(UnityEngine.Object car, bool hitMe, Vector3 position, Quaternion rotation)
    {
        return AddNewObstacle(car, hitMe, position, rotation.eulerAngles);
    }

    public IRDSCarControllerAI AddNewObstacle(UnityEngine.Object car, bool hitMe, Vector3 position, Vector3 rotation)
    {
        if (myLevelLoadVariables == null)
        {
            myLevelLoadVariables = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));//get the variables set on the menu
        }

        // Obstacles get no grid slot and no pit number.
        IRDSCarControllerAI tempAI = AddObstacle(car, position, rotation);//add the new car

        if (tempAI == null)//if the car is null
        {
            return null;
        }

        IRDSCarControllInput tempInput = tempAI.GetComponent<IRDSCarControllInput>();//get the car inputs

        IRDSNavigateTWaypoints tempNavigate = tempAI.GetComponent<IRDSNavigateTWaypoints>();//get the waypoint navigation
        tempNavigate.enabled = true;//enable the waypoint navigation

        tempInput.carPilot = false;//you cannot use this to control the car
        tempAI.enabled = true;//enable the IA and the damage stats

        IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();//get the race manager
        raceManager.OpponentsVar.Add(tempAI);//add the car to the manager

        IRDSNavigateTWaypoints tempNavigateAI = tempAI.GetComponent<IRDSNavigateTWaypoints>();//the waypoints navigation
        tempNavigateAI.enabled = true;//enable the navigation
        tempNavigateAI.SetManager(raceManager);//add the new car to the manager

        return tempAI;
    }

    /*Creates an obstacle, registers it on the waypoint manager and updates the other cars AI*/
    private IRDSCarControllerAI AddObstacle(UnityEngine.Object car, Vector3 position, Vector3 rotation)
    {
        if (myLevelLoadVariables == null)
        {
            myLevelLoadVariables = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));//get the variables set on the menu
        }

        GameObject tempObj = Instantiate(car, position, Quaternion.Euler(rotation)) as GameObject;//create the obstacle
        // Snapshot before the obstacle is added. Existing cars only refresh through
        // UpdateOppQuantity; their opponentCars lists are not extended here.
        IRDSCarControllerAI[] tempAIArray = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();//the AI array to get all the cars

        tempObj.SetActive(true);

        IRDSCarControllerAI tempAI = tempObj.GetComponent<IRDSCarControllerAI>();

        if (!tempAI) //if this does not have the AI,i strongly recomend that all the cars has the IRDSCarcontrollerAI component
        {
            tempAI = tempObj.AddComponent<IRDSCarControllerAI>();//add it then
        }

        transform.root.GetComponentInChildren<IRDSWPManager>().manager.OpponentsVar.Add(tempAI);//add the ai

        foreach (IRDSCarControllerAI data in tempAIArray)//reload the destination of the cars
        {
            data.UpdateOppQuantity();
        }

        return tempAI;
    }

    /*Add a new car on the next free grid position after the race has been set up*/
    public IRDSCarControllerAI AddNewCar(UnityEngine.Object car, bool isAI)
    {
        if (myLevelLoadVariables == null)
        {
            myLevelLoadVariables = (IRDSLevelLoadVariables)FindObjectOfType(typeof(IRDSLevelLoadVariables));//get the variables set on the menu
        }

        Transform[] gridPositions = GridRoot.GetComponentsInChildren<Transform>();//grid positions
        IRDSCarControllerAI[] tempAIArray = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();//get the car array information

        IRDSWPManager manager = transform.root.GetComponentInChildren<IRDSWPManager>();//get the race manager

        //next free position
        lastGridPosition = gridPositions.Length - 1;//out of range unless a free grid position is found
        for (int i = 0; i < usedGridPosition.Length; i++)
        {
            if (usedGridPosition[i] == false)
            {
                lastGridPosition = i;
                break;
            }
        }

        if (lastGridPosition + 1 < gridPositions.Length)//if the last grid position is in range
        {
            // With a pit lane, a car is added only while a pit number up to
            // mainTrackEndWaypointCount is left.
            if ((manager.hasPitLane) ? pitNumber <= manager.mainTrackEndWaypointCount : true)//carefull car and pit numbers behaviour
            {
                //intantiate a new car object
                GameObject tempObj = Instantiate(car, gridPositions[lastGridPosition + 1].position, gridPositions[lastGridPosition + 1].rotation) as GameObject;
                tempObj.SetActive(true);

                IRDSCarControllerAI tempAI = tempObj.GetComponent<IRDSCarControllerAI>();
                if (tempAI)//get the ai
                {
                    IRDSManager raceManager = transform.root.GetComponentInChildren<IRDSManager>();//get the race manager

                    if (!raceManager.OpponentsVar.Contains(tempAI))//if this was not already added
                    {
                        raceManager.OpponentsVar.Add(tempAI);//add the car to the manager
                    }

                    foreach (IRDSCarControllerAI data in tempAIArray)//get all the race manager cars
                    {
                        if (!data.opponentCars.Contains(tempAI))//if the car race manager has the new one
                        {
                            data.opponentCars.Add(tempAI);//add the new one
                            data.UpdateOppQuantity();//update the racing line for the cars, so they know about the new neighbors
                        }
                    }

                    IRDSStatistics statistics = transform.root.GetComponentInChildren<IRDSStatistics>();//get the statistics of the race

                    IRDSCarCamera cameraSwitch = transform.root.GetComponentInChildren<IRDSCarCamera>();//get the camera control

                    tempAI.GetCarInputs().carPilot = !isAI;//enable manual control for player cars

                    if (statistics)//if found the statitistics panel
                    {
                        statistics.AddOpponent(tempAI);//add the opponent ot the race statistics
                    }

                    if (cameraSwitch)//if found the camera controller
                    {
                        cameraSwitch.AddOpponent(tempAI.GetComponent<IRDSCarControllInput>());//add the car to the camera controller so that it could be viewed
                    }

                    tempAI.myPitNumber = pitNumber;//set the pit number to the player
                    tempAI.myGridPosition = lastGridPosition;
                    usedGridPosition[lastGridPosition] = true;//this position would be marked as used
                    // Next call searches again from slot 0, so this value is informational.
                    lastGridPosition += 1;//increment the last grid position used
                    pitNumber += 1;

                    tempAI.SetStartTime(IRDSStatistics.raceStartTime);
                    return tempAI;
                }

                // A prefab without IRDSCarControllerAI is discarded without taking a slot or a
                // pit.
                Destroy(tempObj);//not needed, destroy the car
                return null;
            }
        }

        return null;
    }

    /*Remove a car*/
    public bool RemoveCar(IRDSCarControllerAI car)
    {
        IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();//get the race manager

        raceManager.OpponentsVar.Remove(car);//remove the car from the manager

        IRDSCarControllerAI[] tempAIArray = raceManager.OpponentsVar.ToArray();//get all the cari inside the array

        bool removedFromOpponents = false;

        foreach (IRDSCarControllerAI data in tempAIArray)//get all the race manager cars and remove the neighbor
        {
            // Skips the removed car itself by instance id.
            if (car.GetInstanceID() != data.GetInstanceID())
            {
                removedFromOpponents |= data.opponentCars.Remove(car);
                data.UpdateOppQuantity();//update the racing line for the cars, so they know about the removed neighbors
            }
        }

        IRDSCarCamera cameraSwitch = transform.root.GetComponentInChildren<IRDSCarCamera>();//get the camera control

        if (cameraSwitch)//if found the camera controller
        {
            cameraSwitch.RemoveOpponent(car.GetComponent<IRDSCarControllInput>());//remove the opponr so this cannot be keep seen
        }

        IRDSStatistics statistics = transform.root.GetComponentInChildren<IRDSStatistics>();//get the statistics of the race

        if (statistics)//if found the statitistics panel
        {
            statistics.RemoveOpponent(car);//remove the opponent from the statistics
        }

        // This is true only if some remaining car had this one in opponentCars. Otherwise the slot
        // and pit are not released and the object is not destroyed, even though it has already
        // left OpponentsVar, the camera and the statistics.
        if (removedFromOpponents)//if the car has been removed
        {
            lastGridPosition -= 1;//remove a grid position from the last grid position registered
            // Hands back the highest pit number, not necessarily the removed car's own, so the
            // next added car reuses the last pit.
            pitNumber -= 1;//remove a pot slot from the ones used

            // Frees the car's slot so AddNewCar can reuse it. myGridPosition must index
            // usedGridPosition; cars registered without a slot keep whatever value they had.
            usedGridPosition[car.myGridPosition] = false;//set the position as not used

            Destroy(car.gameObject);//destroy the car
            return true;
        }

        return false;
    }

    /*Remove a car, but this time, give  options*/
    public bool RemoveCar(IRDSCarControllerAI car, bool destroy)
    {
        IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();//get the race manager

        raceManager.OpponentsVar.Remove(car);//remove the car from the manager

        IRDSCarControllerAI[] tempAIArray = raceManager.OpponentsVar.ToArray();//get all the cari inside the array

        bool removedFromOpponents = false;

        foreach (IRDSCarControllerAI data in tempAIArray)//get all the race manager cars and remove the neighbor
        {
            if (car.GetInstanceID() != data.GetInstanceID())
            {
                removedFromOpponents |= data.opponentCars.Remove(car);
                data.UpdateOppQuantity();//update the racing line for the cars, so they know about the removed neighbors
            }
        }

        IRDSCarCamera cameraSwitch = transform.root.GetComponentInChildren<IRDSCarCamera>();//get the camera control

        if (cameraSwitch)//if found the camera controller
        {
            cameraSwitch.RemoveOpponent(car.GetComponent<IRDSCarControllInput>());//remove the opponr so this cannot be keep seen
        }

        IRDSStatistics statistics = transform.root.GetComponentInChildren<IRDSStatistics>();//get the statistics of the race

        if (statistics)//if found the statitistics panel
        {
            statistics.RemoveOpponent(car);//remove the opponent from the statistics
        }

        if (removedFromOpponents)//if the car has been removed
        {
            lastGridPosition -= 1;//remove a grid position from the last grid position registered
            pitNumber -= 1;//remove a pot slot from the ones used

            usedGridPosition[car.myGridPosition] = false;//set the position as not used

            if (destroy)//if the player wants to destroy the object
            {
                Destroy(car.gameObject);//destroy the car
            }
            return true;
        }

        return false;
    }

    /*Register a car that is already on the scene, for example a network car*/
    public void RegisterNewCar(IRDSCarControllerAI car, bool isNetworkCar)
    {
        if (car == null)
        {
            return;
        }

        // Set before registration so the flag is already in place when the lists pick the car up.
        car.isNetworkCar = isNetworkCar;
        IRDSCarControllerAI[] tempAIArray = transform.root.GetComponent<IRDSManager>().OpponentsVar.ToArray();//get the car array information

        IRDSManager raceManager = transform.root.GetComponent<IRDSManager>();//get the race manager

        if (!raceManager.OpponentsVar.Contains(car))//if this was not already added
        {
            raceManager.OpponentsVar.Add(car);//add the car to the manager
        }

        foreach (IRDSCarControllerAI data in tempAIArray)//get all the race manager cars
        {
            if (!data.opponentCars.Contains(car))//if the car race manager has the new one
            {
                data.opponentCars.Add(car);//add the new one
                data.UpdateOppQuantity();//update the racing line for the cars, so they know about the new neighbors
            }
        }

        IRDSStatistics statistics = transform.root.GetComponentInChildren<IRDSStatistics>();//get the statistics of the race

        IRDSCarCamera cameraSwitch = transform.root.GetComponentInChildren<IRDSCarCamera>();//get the camera control

        if (statistics)//if found the statitistics panel
        {
            statistics.AddOpponent(car);//add the opponent ot the race statistics
        }

        if (cameraSwitch)//if found the camera controller
        {
            cameraSwitch.AddOpponent(car.GetComponent<IRDSCarControllInput>());//add the car to the camera controller so that it could be viewed
        }
    }
}
