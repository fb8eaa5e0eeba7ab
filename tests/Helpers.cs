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

static class Inspector
{
    /// <summary>Sets a serialized field, private or not, as the Inspector does.</summary>
    public static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>Adds a component to an inactive object, lets the caller set its fields, then wakes it.</summary>
    public static T AddAsleep<T>(string name, System.Action<T> setup) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        T component = go.AddComponent<T>();
        setup(component);
        go.SetActive(true);
        return component;
    }
}
