using BoxSimulator;
using ElneLia;

namespace Velrivel.Tests.Device;

/// <summary>One stand-in box for the test run, on a free port, with the app's device linked to it.</summary>
public static class SimBox
{
    static readonly Lazy<Box> box = new(() =>
    {
        // The box shares this process: its timed replies must not wait for pool threads the jobs sleep on.
        ThreadPool.SetMinThreads(16, 16);
        var b = new Box();
        b.Start(0);
        Environment.SetEnvironmentVariable("VELRIVEL_BOX", $"127.0.0.1:{b.Port}");
        BSTDevice.GetSingleton().opendevice(true, 0);
        return b;
    });

    public static Box Box => box.Value;
}
