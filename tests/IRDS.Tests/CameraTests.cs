using UnityEngine;
using Xunit;

// Job 19: the race camera (IRDSCarCamera with the cars' IRDSCameraPosition views) in the example's race with the
// player racing (AI demo off).
public class CameraTests
{
    static IRDSCarCamera StartRace(bool flyOver)
    {
        Input.Clear();
        RaceScene.Build(new RaceScene.Options { aiDemo = false });
        RaceScene.LevelLoad.initialPreviewOnRace = flyOver;
        Random.InitState(1);
        Host.Play();
        return RaceScene.Camera;
    }

    static IRDSCarControllerAI Player { get { return RaceScene.Manager.OpponentsVar[0]; } }

    static IRDSCarControllerAI Car(IRDSCarCamera camera) { return camera.Target.root.GetComponent<IRDSCarControllerAI>(); }

    static Vector3 Flat(Vector3 v) { return new Vector3(v.x, 0, v.z); }

    [Fact]
    public void FliesOverTheTrackUntilAKeyThenFollowsThePlayersCarWithDamping()
    {
        IRDSCarCamera camera = StartRace(true);
        Host.RunFrames(50);
        Vector3 flying = camera.transform.position;
        Host.RunFrames(50);
        Assert.True(IRDSCarCamera.InitialView);
        Assert.Null(Car(camera));
        Assert.True((camera.transform.position - flying).magnitude > 1);
        Assert.False(camera.HintText.enabled);//no countdown yet
        Assert.False(IRDSStatistics.GetCanRace());

        Input.SetKey(KeyCode.Space, true);
        Host.Frame();
        Input.SetKey(KeyCode.Space, false);
        Host.RunFrames(5);
        Assert.False(IRDSCarCamera.InitialView);
        Assert.Same(Player, Car(camera));
        Assert.Same(Player, IRDSStatistics.CurrentCar);
        float height = camera.transform.position.y - camera.Target.position.y;
        Assert.True(height > camera.Height + 5);//still coming down from the fly-over
        Host.RunFrames(10);
        float lower = camera.transform.position.y - camera.Target.position.y;
        Assert.True(lower < height && lower > camera.Height);//damped
        Host.RunFrames(100);
        Vector3 behind = Flat(camera.Target.position - camera.transform.position);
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
        Assert.True((camera.transform.position - other.transform.position).magnitude < 10);
        camera.ChangeToPlayerCar();
        Host.Frame();
        Assert.Same(Player, IRDSStatistics.CurrentCar);

        IRDSCarControllerAI[] standings = stats.GetAllDrivers();
        int position = stats.GetCurrentCarPosition();
        camera.changeTargetbyPosition();
        Host.Frame();
        Assert.Same(standings[position % standings.Length], IRDSStatistics.CurrentCar);//the car behind, or the leader after the last
        camera.changeTargetbyPositionBackwards();
        Host.Frame();
        Assert.Same(Player, IRDSStatistics.CurrentCar);//back to the car ahead of that one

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
        wall.transform.position = car.position - car.forward * 4 + Vector3.up * 2;
        wall.transform.rotation = car.rotation;
        wall.AddComponent<BoxCollider>().size = new Vector3(6, 4, 0.5f);
        Host.Frame();
        Assert.True((camera.transform.position - camera.Target.position).magnitude < distance - 1);
        Assert.True(Vector3.Dot(camera.transform.position - wall.transform.position, car.forward) > 0);//in front of the wall
        Object.Destroy(wall);

        camera.ActivateRoadCamera();
        Transform waypoint = RaceScene.WaypointManager.waypointsSerialized[11];
        car.position = waypoint.position + Vector3.up * 0.2f;
        car.rotation = waypoint.rotation;
        Host.RunFrames(2);
        Transform roadPoint = GameObject.Find("RoadCamera_Pos").transform.GetChild(1);//beside waypoint 10
        Assert.Equal(roadPoint.position, camera.transform.position);
        Assert.True(Vector3.Angle(camera.transform.forward, car.position - camera.transform.position) < 1);
        Assert.True(camera.GetComponent<Camera>().fieldOfView < 25);//zoomed in on the car
    }
}
