/*
 * Checks two helpers: the KalmanFilter from App.Core, fed fixed-seed noisy samples to measure how
 * closely it settles, and the GetAllComponents extension on a three-level hierarchy.
 */
using App.Core;
using UnityEngine;
using Xunit;

public class UtilitiesTests
{
    [Fact]
    public void KalmanFilterSettlesNearerANoisyConstantThanItsSamplesAndGivesTheInnovation()
    {
        KalmanFilter filter = new KalmanFilter();
        filter.SetStateDecay(0.001f);
        filter.SetProcessNoise(0.003f);
        filter.SetMeasurementNoise(0.3f);//about the variance of the samples' noise
        // A fixed seed repeats the same samples on every run.
        Random.InitState(1);
        float estimate = 0, sampleError = 0, estimateError = 0;
        for (int i = 0; i < 500; i++)
        {
            float sample = 10 + Random.Range(-1f, 1f);
            estimate = filter.Update(sample, 0f, 0.02f);
            // Only the last 100 samples count, after the filter has settled.
            if (i >= 400)
            {
                sampleError += Mathf.Abs(sample - 10);
                estimateError += Mathf.Abs(estimate - 10);
            }
        }
        Assert.True(estimateError < sampleError / 3);

        // A sample 10 above the settled estimate gives an innovation of about 10.
        filter.Update(estimate + 10, 0f, 0.02f);
        Assert.InRange(filter.GetInnovation(), 9.5f, 10.5f);

        //with its own defaults it learns the rate's bias (here 1, the angle stays put): what it foresees is off by
        //about the samples' own jitter (2/3 of their range), no more
        filter = new KalmanFilter();
        float innovation = 0;
        for (int i = 0; i < 500; i++)
        {
            filter.Update(Random.Range(-0.01f, 0.01f), 1f, 0.02f);
            if (i >= 400)
                innovation += Mathf.Abs(filter.GetInnovation());
        }
        // The mean of the last 100 innovations stays under 0.008.
        Assert.True(innovation / 100 < 0.008f);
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
        // The grandchild's source comes second, after the root's own source.
        Assert.Same(grandChild.GetComponent<AudioSource>(), found[1]);
    }
}
