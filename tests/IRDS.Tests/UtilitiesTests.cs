using App.Core;
using UnityEngine;
using Xunit;

public class UtilitiesTests
{
    [Fact]
    public void KalmanFilterConvergesToAConstantMeasurement()
    {
        KalmanFilter filter = new KalmanFilter();
        float estimate = 0;
        for (int i = 0; i < 200; i++)
            estimate = filter.Update(10f, 0f, 0.02f);
        Assert.InRange(estimate, 9.9f, 10.1f);
    }

    [Fact]
    public void GetAllComponentsFindsComponentsThroughTheHierarchy()
    {
        Host.Reset();
        GameObject root = new GameObject("root");
        GameObject child = new GameObject("child");
        GameObject grandChild = new GameObject("grandChild");
        child.transform.parent = root.transform;
        grandChild.transform.parent = child.transform;
        root.AddComponent<AudioSource>();
        grandChild.AddComponent<AudioSource>();

        AudioSource[] found = root.GetAllComponents<AudioSource>();

        Assert.Equal(2, found.Length);
        Assert.Same(grandChild.GetComponent<AudioSource>(), found[1]);
    }
}
