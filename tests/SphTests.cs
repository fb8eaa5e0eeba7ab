/*
 * Checks the particle fluid code through the wire spheres it draws as gizmos, one per particle. It
 * covers an emitting source, a bounded simulation that saves, loads and bakes its state to files,
 * and a player that steps through baked frames. File work runs under InAssets so that relative
 * Assets paths land in the test's data folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SphTests : EngineTest
{
    static Vector3[] Particles()
    {
        Engine.DrawGizmos();
        // Each call redraws the gizmos first, so the positions read back are current.
        return Gizmos.drawings.Where(d => d.kind == "wiresphere").Select(d => d.from).ToArray();
    }

    /// <summary>Runs the body with the working folder at the test's own folder, where Assets/ lives.</summary>
    void InAssets(Action body)
    {
        string cwd = Environment.CurrentDirectory;
        // Creates the Bake folder before the body runs, because baking and playback both use
        // Assets/SaveDir/Bake.
        Directory.CreateDirectory(Path.Combine(mDataPath, "Assets", "SaveDir", "Bake"));
        Environment.CurrentDirectory = mDataPath;
        try { body(); }
        finally { Environment.CurrentDirectory = cwd; }
    }

    [Fact]
    public void ASourceEmitsParticlesThatFallAndStayInsideTheBox()
    {
        var source = Create<NoSphSource>("Source");
        source.transform.position = new Vector3(1, 1, 0);
        source.Init(4, 4);
        Frames(1);
        // Launched along the unit direction at speed 5, the first rows travel under 0.5 in a frame.
        Assert.InRange(Particles().Max(p => p.x), 0f, 0.5f);
        Frames(19);
        Vector3[] early = Particles();
        Assert.NotEmpty(early);
        Frames(40);
        Vector3[] late = Particles();
        Assert.True(late.Length > early.Length);
        // The particles stay within -1.2 to 3.2 on both axes, and their mean height drops below
        // zero.
        Assert.All(late, p => { Assert.InRange(p.x, -1.2f, 3.2f); Assert.InRange(p.y, -1.2f, 3.2f); });
        Assert.True(late.Average(p => p.y) < 0);
    }

    [Fact]
    public void ASimulationKeepsItsParticlesInTheBoxAndSavesAndLoadsItsInitialState()
    {
        var sim = Create<NoSphSimulation>("Simulation");
        sim.mUpperRightBounds = new Vector2(3, 3);
        // Step before Init and AddParticles draws nothing.
        sim.Step();
        Assert.Empty(Particles());
        sim.Init();
        sim.AddParticles();
        Vector3[] start = Particles();
        // One AddParticles call adds a batch of 500.
        Assert.Equal(500, start.Length);
        InAssets(sim.SaveInitialState);

        for (int i = 0; i < 20; i++) sim.Step();
        Vector3[] moved = Particles();
        Assert.True(moved.Average(p => p.y) < start.Average(p => p.y));
        Assert.All(moved, p => { Assert.InRange(p.x, -0.3f, 3.3f); Assert.InRange(p.y, -0.3f, 3.3f); });

        // After 20 steps, LoadInitialState puts the particles back within 1e-4 of where
        // SaveInitialState stored them.
        InAssets(sim.LoadInitialState);
        Vector3[] loaded = Particles();
        for (int i = 0; i < start.Length; i++) Assert.True(Vector3.Distance(start[i], loaded[i]) < 1e-4f);
        // Batches stop at the 5000 slots.
        for (int i = 0; i < 10; i++) sim.AddParticles();
        Assert.Equal(5000, Particles().Length);
    }

    [Fact]
    public void BakedFramesArePlayedBackInTurnAndWrapAround()
    {
        var sim = Create<NoSphSimulation>("Simulation");
        sim.Init();
        sim.AddParticles();
        Vector3[] first = Particles();
        InAssets(() =>
        {
            // Two baked frames: the starting state, then the state after one step.
            sim.BakeFrame();
            sim.Step();
            sim.BakeFrame();
        });
        Vector3[] second = Particles();
        UnityEngine.Object.DestroyImmediate(sim.gameObject);

        var player = Create<NoSphPlayer>("Player");
        // The player reads the bake folder. Step shows the first bake. With mIsPlaying set, four
        // frames later it shows the second bake, and four more wrap it back to the first.
        player.mDir = "/SaveDir/Bake/";
        InAssets(() =>
        {
            player.Step();
            Assert.Equal(first[7].x, Particles()[7].x, 3);
            player.mIsPlaying = true;
            Frames(4);
            Assert.Equal(second[7].x, Particles()[7].x, 3);
            Frames(4);
            Assert.Equal(first[7].x, Particles()[7].x, 3);
        });
        // The second bake is in the file Bake1.
        Assert.True(File.Exists(Path.Combine(mDataPath, "Assets", "SaveDir", "Bake", "Bake1")));
    }
}
