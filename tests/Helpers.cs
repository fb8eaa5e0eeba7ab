using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets a fresh engine and its own save folder (PERSISTENT_DATA_PATH), and the output
/// that Debug.Log prints.
/// </summary>
public abstract class EngineTest : IDisposable
{
    protected readonly string mDataPath = Path.Combine(Path.GetTempPath(), "arcade-tests", Guid.NewGuid().ToString("N"));
    readonly StringWriter mLog = new StringWriter();
    readonly TextWriter mOut = Console.Out;

    protected EngineTest()
    {
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", mDataPath);
        Engine.Reset();
        Console.SetOut(mLog);
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(mOut);
        if (Directory.Exists(mDataPath)) Directory.Delete(mDataPath, true);
    }

    protected string log => mLog.ToString();

    protected static void Frames(int count) { for (int i = 0; i < count; i++) Engine.Frame(); }

    protected static T Create<T>(string name = "Test") where T : Component => new GameObject(name).AddComponent<T>();
}
