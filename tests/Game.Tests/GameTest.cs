// The shared fixture: an empty engine before each test, and the host example's start (its
// prefabs, track scenes and main scene builders) for the tests that play the game.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        EngineHost.Reset();
        Resources.Folder = Program.FindResources();
        Shader.Register("Standard");
        // No config server unless a test starts one: the address is a file that is not there.
        Verify.ConfigsUrl = Path.Combine(Resources.Folder, "no-config-server");
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
    }

    // The host's start, then a second of frames (the energy is read once a second).
    protected static void Start(Action beforeFrames = null, int frames = 60)
    {
        Program.Build();
        beforeFrames?.Invoke();
        Frames(frames);
    }

    // An offline race (the PlayOffline button), run to the end of its countdown; the player's tank.
    protected static TankMain Race()
    {
        Start();
        Get<TCPConnect>("TCPConnect").StartRaceOffline();
        Frames(340);
        return Tanks()[0];
    }

    // The live tanks by server id (the player's 11 first offline).
    protected static TankMain[] Tanks()
    {
        TankMain[] tanks = UnityEngine.Object.FindObjectsOfType<TankMain>();
        Array.Sort(tanks, (a, b) => a.GetServerID().CompareTo(b.GetServerID()));
        return tanks;
    }

    // Puts a tank somewhere, as driving there would, and lets the triggers fire.
    protected static void Carry(TankMain tank, Vector3 position, int frames = 2)
    {
        Rigidbody rb = tank.GetRigidBody();
        rb.position = position;
        rb.velocity = Vector3.zero;
        Frames(frames);
    }

    protected static void Frames(int n)
    {
        EngineHost.RunFrames(n);
    }

    // Frames until the condition holds, for work that other threads finish (sockets, HTTP).
    protected static bool Until(Func<bool> done, double seconds = 10)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done() && watch.Elapsed.TotalSeconds < seconds)
        {
            EngineHost.RunFrame();
            Thread.Sleep(1);
        }
        return done();
    }

    protected static GameObject Find(string name)
    {
        return Host.Find(name);
    }

    protected static T Get<T>(string name)
    {
        return Host.Find(name).GetComponent<T>();
    }

    protected static bool On(string name)
    {
        return Host.Find(name).activeSelf;
    }

    protected static string Text(string name)
    {
        return Get<Text>(name).text;
    }
}
