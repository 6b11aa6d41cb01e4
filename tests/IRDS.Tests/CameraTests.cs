/*
 * Tests the race camera in the example's race with the player driving. It covers the fly-over
 * preview, damped following of the player's car, switching targets and views, pulling in near a
 * wall, the roadside camera, and a car left without views. StartRace rebuilds the scene, seeds
 * Random so runs repeat, and plays. Car maps the camera's target to the car at its root, or null
 * when the target is on no car. Flat drops the height so that angles and distances are compared on
 * the ground. Each target change is checked against IRDSStatistics.CurrentCar as well, since that
 * follows the camera.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// Job 19: the race camera (IRDSCarCamera with the cars' IRDSCameraPosition views) in the example's race with the
// player racing (AI demo off).
public class CameraTests
{
    /// <summary>
    /// flyOver sets initialPreviewOnRace, which decides whether the race opens with the fly-over.
    /// </summary>
    static IRDSCarCamera StartRace(bool flyOver)
    {
        Input.Clear();
        RaceScene.Build(new RaceScene.Options { aiDemo = false });
        RaceScene.LevelLoad.initialPreviewOnRace = flyOver;
        Random.InitState(1);
        Host.Play();
        return RaceScene.Camera;
    }

    /// <summary>
    /// With AI demo off, the player's car is the first entry in the manager's list.
    /// </summary>
    static IRDSCarControllerAI Player { get { return RaceScene.Manager.OpponentsVar[0]; } }

    /// <summary>
    /// Returns null when the target's root has no IRDSCarControllerAI, as during the fly-over.
    /// </summary>
    static IRDSCarControllerAI Car(IRDSCarCamera camera) { return camera.Target.root.GetComponent<IRDSCarControllerAI>(); }

    static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0, v.z); }

    [Fact]
    public void FliesOverTheTrackUntilAKeyThenFollowsThePlayersCarWithDamping()
    {
        IRDSCarCamera camera = StartRace(true);
        List<Transform> waypoints = IRDSWPManager.mainWaypoints;
        int waypoint = 0, passed = 0;
        for (int step = 0; step < 22; step++)//the fly-over goes on along the track, waypoint after waypoint, for 11 s
        {
            Host.RunFrames(25);
            // A linear search for the waypoint nearest the camera's target.
            int nearest = 0;
            for (int i = 1; i < waypoints.Count; i++)
                if ((waypoints[i].position - camera.Target.position).magnitude < (waypoints[nearest].position - camera.Target.position).magnitude)
                    nearest = i;
            // The fly-over target stays within 8 m of some waypoint, so it follows the track.
            Assert.True((waypoints[nearest].position - camera.Target.position).magnitude < 8);
            // Counts forward steps round the loop: with 40 waypoints, going from 38 to 2 gives (2
            // - 38 + 40) % 40 = 4.
            int ahead = (nearest - waypoint + waypoints.Count) % waypoints.Count;
            // Every half second the target must move on by 1 to 12 waypoints: it moves forward and
            // skips no stretch.
            Assert.InRange(ahead, 1, 12);
            passed += ahead;
            waypoint = nearest;
        }
        Assert.True(passed > waypoints.Count);//more than a lap
        Assert.True(IRDSCarCamera.InitialView);
        Assert.Null(Car(camera));
        Assert.False(camera.HintText.enabled);//no countdown yet
        Assert.False(IRDSStatistics.GetCanRace());

        // Space is held for one frame and released; five frames later the camera has left the
        // fly-over.
        Input.SetKey(KeyCode.Space, true);
        Host.Frame();
        Input.SetKey(KeyCode.Space, false);
        Host.RunFrames(5);
        Assert.False(IRDSCarCamera.InitialView);
        Assert.Same(Player, Car(camera));
        Assert.Same(Player, IRDSStatistics.CurrentCar);
        // The angle between the camera's line of sight to the car and the car's heading, both
        // measured on the ground.
        float turned = Vector3.Angle(Flat(camera.Target.position - camera.transform.position), Flat(Player.transform.forward));
        Assert.True(turned > 30);//still turning from the fly-over's heading, in the wide bend
        Host.RunFrames(10);
        float less = Vector3.Angle(Flat(camera.Target.position - camera.transform.position), Flat(Player.transform.forward));
        Assert.True(less < turned && less > 5);//damped
        Host.RunFrames(100);
        Vector3 behind = Flat(camera.Target.position - camera.transform.position);
        // After 100 more frames the ground distance and the height match Distance and Height to
        // one decimal place.
        Assert.Equal(camera.Distance, behind.magnitude, 1);
        Assert.Equal(camera.Height, camera.transform.position.y - camera.Target.position.y, 1);
        Assert.True(Vector3.Angle(behind, Flat(Player.transform.forward)) < 10);
        Assert.True(camera.HintText.enabled);//the countdown runs
    }

    [Fact]
    public void ChangingTargetAndViewMovesTheCameraAndTheCurrentCarFollows()
    {
        IRDSCarCamera camera = StartRace(false);
        Host.RunFrames(20);
        IRDSStatistics stats = RaceScene.Statistics;
        Assert.Same(Player, IRDSStatistics.CurrentCar);

        camera.changeTarget();
        Host.Frame();
        IRDSCarControllerAI other = Car(camera);
        Assert.NotSame(Player, other);
        Assert.Same(other, IRDSStatistics.CurrentCar);
        // Changing target moves the camera to the new car at once: it sits within 10 m of it after
        // one frame.
        Assert.True((camera.transform.position - other.transform.position).magnitude < 10);
        camera.ChangeToPlayerCar();
        Host.Frame();
        Assert.Same(Player, IRDSStatistics.CurrentCar);

        IRDSCarControllerAI[] standings = stats.GetAllDrivers();
        // Indexing standings with position as an index gives the car after the current one: with 3
        // cars and the player third, 3 % 3 = 0 gives the leader.
        int position = stats.GetCurrentCarPosition();
        camera.changeTargetbyPosition();
        Host.Frame();
        Assert.Same(standings[position % standings.Length], IRDSStatistics.CurrentCar);//the car behind, or the leader after the last
        camera.changeTargetbyPositionBackwards();
        Host.Frame();
        Assert.Same(Player, IRDSStatistics.CurrentCar);//back to the car ahead of that one

        // The cycle runs near exterior, hood, driver, far exterior; each call returns the view's
        // transform.
        Assert.Equal("Coupe(Clone)", camera.changeView().name);//ExteriorViewNear follows the car itself
        Assert.Equal(1.7f, camera.Height);
        Assert.Equal("Hood", camera.changeView().name);
        Host.Frame();
        Assert.Equal(camera.Target.position, camera.transform.position);//no distance: the camera sits at the view
        Assert.Equal("Driver", camera.changeView().name);
        Assert.Equal("Coupe(Clone)", camera.changeView().name);//round to ExteriorViewFar
        Assert.Equal(6.5f, camera.Distance);
        Assert.Equal("Hood", camera.changeView("Hood").name);
        Assert.Same(Player, IRDSStatistics.CurrentCar);
    }

    [Fact]
    public void TheRoadCameraWatchesFromTheNearestRoadPointAndAWallPullsTheChaseCameraIn()
    {
        IRDSCarCamera camera = StartRace(false);
        Host.RunFrames(100);
        Transform car = Player.transform;
        float distance = (camera.transform.position - camera.Target.position).magnitude;
        GameObject wall = new GameObject("Wall");
        // A 6 × 4 m box stands 4 m behind the car, facing the same way, between the car and the
        // chase camera.
        wall.transform.position = car.position - car.forward * 4 + Vector3.up * 2;
        wall.transform.rotation = car.rotation;
        wall.AddComponent<BoxCollider>().size = new Vector3(6, 4, 0.5f);
        Host.Frame();
        // The wall pulls the camera more than 1 m closer than its free distance, and it stays on
        // the car's side of the wall.
        Assert.True((camera.transform.position - camera.Target.position).magnitude < distance - 1);
        Assert.True(Vector3.Dot(camera.transform.position - wall.transform.position, car.forward) > 0);//in front of the wall
        // The wall is removed before the road camera test so that it cannot affect it.
        Object.Destroy(wall);

        camera.ActivateRoadCamera();
        Transform waypoint = RaceScene.WaypointManager.waypointsSerialized[11];
        // The car is placed at waypoint 11, 0.2 m above it, with the waypoint's heading.
        car.position = waypoint.position + Vector3.up * 0.2f;
        car.rotation = waypoint.rotation;
        Host.RunFrames(2);
        Transform roadPoint = GameObject.Find("RoadCamera_Pos").transform.GetChild(1);//beside waypoint 10
        // The road camera sits exactly on the road point and looks straight at the car.
        Assert.Equal(roadPoint.position, camera.transform.position);
        Assert.True(Vector3.Angle(camera.transform.forward, car.position - camera.transform.position) < 1);
        Assert.True(camera.GetComponent<Camera>().fieldOfView < 25);//zoomed in on the car
    }

    [Fact]
    public void APlainCarWithAnEngineIsNoTargetAndChangingToACarWithoutViewsEnds()
    {
        Input.Clear();
        RaceScene.Build(new RaceScene.Options { aiDemo = false });
        // A coupe placed 500 m away with its AI and navigation removed: it keeps an engine but has
        // no controller to target.
        GameObject parked = (GameObject)Object.Instantiate(Resources.Load("Cars/Coupe"), new Vector3(0, 0, -500), Quaternion.identity);
        foreach (System.Type ai in new[] { typeof(IRDSCarControllerAI), typeof(IRDSNavigateTWaypoints) })
            Object.Destroy(parked.GetComponent(ai));//a car with an engine and no AI
        Host.Play();
        Host.RunFrames(5);
        IRDSCarCamera camera = RaceScene.Camera;
        // The camera still targets the player, so the parked car was not taken as a target.
        Assert.Same(Player, Car(camera));

        //a car's views are gone: going round the cars to it ends (the camera has no view of it to show)
        IRDSCarControllerAI viewless = RaceScene.Manager.OpponentsVar[1];
        // Removes every IRDSCameraPosition under the second car.
        foreach (IRDSCameraPosition view in viewless.GetComponentsInChildren<IRDSCameraPosition>())
            Object.Destroy(view);
        Host.Frame();
        // The viewless car is added back through its inputs, so it joins the round of targets.
        camera.AddOpponent(viewless.GetCarInputs());
        // The round runs on a worker task, one changeTarget per car, so that the test can time it.
        Task round = Task.Run(() => { for (int i = 0; i < RaceScene.Manager.OpponentsVar.Count; i++) camera.changeTarget(); });
        // WaitAny returns 0 if the round finishes within 10 s and -1 if it times out; the
        // assertion needs 0.
        Assert.Equal(0, Task.WaitAny(new Task[] { round }, 10000));
    }
}
