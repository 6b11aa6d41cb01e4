using UnityEngine;
using Xunit;

// Job 18: damage (IRDSCarDamage) of the example's car, hit from behind; its exhaust (turned on its length past 180
// degrees) is the part that moves, and its body has a mesh collider as well.
public class DamageTests
{
    [Fact]
    public void AHardHitDentsTheBodyMovesNearPartsAndSoundsTheCrashUntilRepaired()
    {
        // The prefab's damage is made to count even small forces: minForce 1 puts the totalDamage
        // threshold checked below at 1 × 1 = 1.
        IRDSCarControllInput car = CarControlTests.PlaceCar(prefab =>
        {
            IRDSCarDamage damage = prefab.GetComponent<IRDSCarDamage>();
            damage.minForce = 1;
            // The exhaust is the only part listed, so it alone should move, and only when within
            // reach of the hit.
            damage.optionalTransforms = new[] { prefab.transform.Find("Exhaust") };
            prefab.transform.Find("Exhaust").localEulerAngles = new Vector3(0, 0, 270);
            Transform shell = prefab.transform.Find("Body");
            // The body's own mesh goes to the collider, so a dent must replace the collider mesh
            // too.
            shell.gameObject.AddComponent<MeshCollider>().sharedMesh = shell.GetComponent<MeshFilter>().sharedMesh;
        });
        IRDSCarDamage carDamage = car.GetCarDamage();
        Mesh body = car.transform.Find("Body").GetComponent<MeshFilter>().mesh;
        Transform exhaust = car.transform.Find("Exhaust");
        // The reference vertices and exhaust pose are taken only after twenty frames.
        Host.RunFrames(20);
        Vector3[] original = body.vertices;
        Vector3 exhaustAt = exhaust.localPosition;
        Vector3 exhaustUp = exhaust.localRotation * Vector3.up;
        MeshCollider bodyCollider = car.transform.Find("Body").GetComponent<MeshCollider>();
        // The prefab's shared mesh, kept to prove the repair destroys only the collider meshes
        // made from it.
        Mesh sharedShell = ((GameObject)Resources.Load("Cars/Coupe")).transform.Find("Body").GetComponent<MeshFilter>().sharedMesh;

        //another car runs into the right rear corner at 12 m/s
        Collider wall = new GameObject("OtherCar").AddComponent<BoxCollider>();
        // The corner is in the car's local space. A forward normal and a 12 m/s forward velocity
        // make a hit from behind, so dents go towards +z.
        Vector3 corner = new Vector3(0.9f, 0.4f, -2.15f);
        Collision hit = new Collision(new[] { new ContactPoint(car.transform.TransformPoint(corner), car.transform.forward, car.GetComponent<BoxCollider>(), wall) }, car.transform.forward * 12, null);

        // With damage disabled the same hit must leave both the vertices and totalDamage
        // untouched.
        carDamage.disableDamage = true;
        carDamage.OnCollisionEnter(hit);
        Assert.Equal(original, body.vertices);
        Assert.Equal(0, carDamage.totalDamage);

        carDamage.disableDamage = false;
        Host.RunFrames(20);
        carDamage.OnCollisionEnter(hit);
        Assert.True(carDamage.totalDamage > carDamage.minForce * carDamage.minForce);
        Vector3[] dented = body.vertices;
        for (int i = 0; i < original.Length; i++)
        {
            Vector3 moved = dented[i] - original[i];
            // Vertices within demolitionRange of the corner move more than 0.5 forward, capped by
            // maxMoveDelta plus maxNoiseDeform; all others stay put.
            if ((original[i] - corner).magnitude < carDamage.demolitionRange)
                Assert.True(moved.z > 0.5f && moved.magnitude <= carDamage.maxMoveDelta + carDamage.maxNoiseDeform);//pushed in, forwards
            else
                Assert.Equal(Vector3.zero, moved);
        }
        Assert.True(exhaust.localPosition.z > exhaustAt.z);
        // Kept so the repair can be seen to destroy the dented collider mesh.
        Mesh dentedCollider = bodyCollider.sharedMesh;
        // The hit made with damage disabled is counted here as well.
        Assert.Equal(2, car.GetSoundController().GetCrashSource().oneShots.Count);//both hits sound

        carDamage.repairNeeded = true;
        // The repair clears repairNeeded itself once it is done.
        Host.RunFrames(100);
        Assert.False(carDamage.repairNeeded);
        Assert.Equal(0, carDamage.totalDamage);
        Assert.Equal(original, body.vertices);
        Assert.Equal(exhaustAt, exhaust.localPosition);
        // Compared through its up vector with Unity's ==, which allows a small tolerance.
        Assert.True(exhaust.localRotation * Vector3.up == exhaustUp);
        Assert.True(dentedCollider == null && sharedShell != null);//the collider meshes it replaced are destroyed, not the prefab's

        //a part with no room to move (bounds of zero) keeps its place
        carDamage.boundsX = carDamage.boundsY = carDamage.boundsZ = 0;
        carDamage.OnCollisionEnter(hit);
        Assert.Equal(exhaustAt, exhaust.localPosition);
    }
}
