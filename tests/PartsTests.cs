/*
 * Exercises a set of small components one at a time: a material offset scroller, an animation
 * event relay, a collider contact watcher, a joint keyframe recorder that writes and reads a text
 * file, a two-step scene loader, a weighted name picker, platform-based activation, the
 * Android-only exit key and a single-instance network hub. Each test sets fields directly or
 * through Inspector.AddAsleep before the component wakes. It then drives the component with
 * frames, SendMessage or context menu calls and checks the visible result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PartsTests : EngineTest
{
    [Fact]
    public void AMaterialScrollMovesItsOwnMaterialsOffset()
    {
        var shared = new Material(Shader.Find("Unlit")) { name = "Shared" };
        var renderer = new GameObject("Scroll").AddComponent<MeshRenderer>();
        renderer.sharedMaterial = shared;
        var scroll = renderer.gameObject.AddComponent<NoMaterialScroll>();
        scroll.mVel = new Vector2(3, 0);
        scroll.mAccel = new Vector2(0, 30);
        // Thirty frames of 1/30 s make one second. At constant velocity x moves 3. Accelerating at
        // 30, y reaches 15.5 rather than 15, because velocity rises before each frame's step: the
        // sum of n/30 for n from 1 to 30.
        Frames(30);
        Vector2 offset = renderer.sharedMaterial.GetTextureOffset("_MainTex");
        Assert.Equal(3f, offset.x, 3);
        Assert.Equal(15.5f, offset.y, 2);
        // The renderer ends up with a different material from the one assigned, and the assigned
        // one keeps a zero offset.
        Assert.Equal(Vector2.zero, shared.mainTextureOffset);
    }

    [Fact]
    public void AnAnimationListenerPassesEventsOnOrLooksTheirValuesUp()
    {
        var listener = Create<NoAnimationListener>("Listener");
        var seen = new List<object>();
        listener.HandleAnimEvent += () => seen.Add("event");
        listener.HandleAnimEventInt += i => seen.Add(i);
        listener.HandleAnimEventFloat += f => seen.Add(f);
        listener.HandleAnimEventString += s => seen.Add(s);
        listener.HandleAnimEventObject += o => seen.Add(o);
        GameObject go = listener.gameObject;
        // With no override type, each message is passed on with its own argument.
        go.SendMessage("OnAnimationEvent");
        go.SendMessage("OnAnimationEventInt", 1);
        go.SendMessage("OnAnimationEventFloat", 0.5f);
        go.SendMessage("OnAnimationEventString", "s");
        go.SendMessage("OnAnimationEventObject", go);
        // With kInt, the int argument 1 indexes mInt, so the int event carries 9.
        listener.mType = NoAnimationListener.OverrideType.kInt;
        listener.mInt = new[] { 5, 9 };
        go.SendMessage("OnAnimationEventInt", 1);
        // With kString, index 0 picks "a" from mString and raises the string event instead of the
        // int one.
        listener.mType = NoAnimationListener.OverrideType.kString;
        listener.mString = new[] { "a", "b" };
        go.SendMessage("OnAnimationEventInt", 0);
        Assert.Equal(new object[] { "event", 1, 0.5f, "s", go, 9, "a" }, seen);

        // A table whose own event has no listener raises nothing.
        var intOnly = Create<NoAnimationListener>("IntOnly");
        intOnly.HandleAnimEventInt += i => seen.Add(i);
        intOnly.mType = NoAnimationListener.OverrideType.kFloat;
        intOnly.mFloat = new[] { 0.25f };
        intOnly.gameObject.SendMessage("OnAnimationEventInt", 0);
        Assert.Equal(7, seen.Count);
    }

    [Fact]
    public void TriggerAndCollisionEventsFollowTheSphereCollidersContacts()
    {
        var events = new List<string>();
        var watcher = Create<NoPhysicsCollisionEvent>("Watcher");
        // The watcher's sphere sits at the origin. With the default radius of 0.5 on both spheres,
        // the zone at x 0.9 overlaps it.
        watcher.gameObject.AddComponent<SphereCollider>();
        watcher.HandleTriggerEnter += (g, c) => events.Add("trigger enter " + c.name);
        watcher.HandleTriggerStay += (g, c) => events.Add("trigger stay");
        watcher.HandleTriggerExit += (g, c) => events.Add("trigger exit");
        watcher.HandleCollisionEnter += (g, c) => events.Add("collision enter " + c.gameObject.name);
        watcher.HandleCollisionExit += (g, c) => events.Add("collision exit");

        var zone = new GameObject("Zone").AddComponent<SphereCollider>();
        zone.isTrigger = true;
        zone.transform.position = new Vector3(0.9f, 0, 0);
        // Two overlapping frames give enter and then stay. Moving the zone to x 5 ends the contact
        // and gives exit.
        Frames(2);
        zone.transform.position = new Vector3(5, 0, 0);
        Frames(1);
        // A non-trigger rock of radius 2 at the origin produces a collision enter, and disabling
        // it produces a collision exit.
        var rock = new GameObject("Rock").AddComponent<SphereCollider>();
        rock.radius = 2;
        Frames(1);
        rock.enabled = false;
        Frames(1);
        Assert.Equal(new[] { "trigger enter Zone", "trigger stay", "trigger exit", "collision enter Rock", "collision exit" }, events);
    }

    [Fact]
    public void AJointAnimationRecordsKeysPlaysThemBackAndSavesThemToAFile()
    {
        Transform arm = new GameObject("Arm").transform;
        // AddAsleep lets the fields be set before the component starts. On start, the directory
        // gains a trailing slash and the name a .txt extension.
        var anim = Inspector.AddAsleep<NoPhysicsJointAnimation>("Rig", a => { a.mControls = new[] { arm }; a.mDir = "Animations"; a.mName = "Wave"; });
        Assert.Equal("Animations/", anim.mDir);
        Assert.Equal("Wave.txt", anim.mName);

        // Keys are added out of order, t 1 before t 0; the keys loaded from the saved file come
        // back ordered 0 then 1.
        anim.mIsRecording = true;
        anim.mT = 1;
        arm.rotation = Quaternion.Euler(0, 90, 0);
        anim.AddKey();
        anim.mT = 0;
        arm.rotation = Quaternion.identity;
        anim.AddKey();
        anim.mIsRecording = false;
        // With recording off, a frame at t 0.5 poses the arm halfway between the keys at 45
        // degrees. At t 2, past the last key, the arm holds the final 90 degrees.
        anim.mT = 0.5f;
        Frames(1);
        Assert.Equal(45f, arm.eulerAngles.y, 2);
        anim.mT = 2;
        Frames(1);
        Assert.Equal(90f, arm.eulerAngles.y, 2);

        // Save is run with the working folder set to the test's data folder, where
        // Assets/Animations is created first. The folder is restored in finally even if saving
        // throws.
        string cwd = Environment.CurrentDirectory;
        Directory.CreateDirectory(Path.Combine(mDataPath, "Assets", "Animations"));
        Environment.CurrentDirectory = mDataPath;
        try { Engine.ContextMenu(anim, "Save"); }
        finally { Environment.CurrentDirectory = cwd; }
        var file = new TextAsset(File.ReadAllText(Path.Combine(mDataPath, "Assets", "Animations", "Wave.txt")));

        Transform leg = new GameObject("Leg").transform;
        // A second animator plays the saved file on a different transform, so the keys are not
        // tied to the arm they were recorded from.
        var played = Inspector.AddAsleep<NoPhysicsJointAnimation>("Copy", a => { a.mControls = new[] { leg }; a.mAnimationFiles = new[] { file }; });
        played.mT = 0.5f;
        Frames(1);
        Assert.Equal(45f, leg.eulerAngles.y, 2);
        List<NoPhysicsJointAnimation.NoJointAnimationKey> keys = played.LoadKeys(file);
        Assert.Equal(new[] { 0f, 1f }, keys.ConvertAll(k => k.mT));
    }

    [Fact]
    public void ASceneLoaderGoesThroughItsLoaderSceneToTheLevel()
    {
        // Each scene is registered with a builder. The loading scene contains the NoSceneLoader
        // that carries on to the target.
        Engine.AddScene("Loading", () => new GameObject("Loader", typeof(NoSceneLoader)));
        Engine.AddScene("Level", () => new GameObject("Level"));
        NoSceneLoader.Load("Level", "Loading");
        // The first frame switches to the loader scene and the next frame to the level.
        Frames(1);
        Assert.Equal("Loading", SceneManager.GetActiveScene().name);
        Frames(1);
        Assert.Equal("Level", SceneManager.GetActiveScene().name);
        // An unknown scene is reported in the log after a frame.
        NoSceneLoader.Load("Nowhere");
        Frames(1);
        Assert.Contains("Scene 'Nowhere' couldn't be loaded", log);
    }

    [Fact]
    public void ALocatorNamesItselfOrDrawsANameByWeight()
    {
        var locator = Create<NoSceneLocator>("Tree");
        Assert.Equal("Tree", locator.GetName());
        // A zero-probability entry is never drawn, so all ten draws give Pine. Before any entries
        // are set, the locator gives its own name.
        locator.mRandomInfos = new[] { new NoSceneLocator.PrefabInfo { mName = "Oak", mProbability = 0 }, new NoSceneLocator.PrefabInfo { mName = "Pine" } };
        for (int i = 0; i < 10; i++) Assert.Equal("Pine", locator.GetName());
    }

    [Theory]
    [InlineData(NoPlatformSetActive.Type.kPlatform, RuntimePlatform.LinuxEditor, true)]
    [InlineData(NoPlatformSetActive.Type.kPlatform, RuntimePlatform.Android, false)]
    [InlineData(NoPlatformSetActive.Type.kNotPlatform, RuntimePlatform.Android, true)]
    [InlineData(NoPlatformSetActive.Type.kNotPlatform, RuntimePlatform.LinuxEditor, false)]
    public void PlatformRulesSetTheObjectActiveOrNot(NoPlatformSetActive.Type type, RuntimePlatform platform, bool active)
    {
        // The test platform reports LinuxEditor. kPlatform keeps the object active when mPlatform
        // matches it, and kNotPlatform when mPlatform does not.
        var rule = Inspector.AddAsleep<NoPlatformSetActive>("Rule", r => { r.mType = type; r.mPlatform = platform; });
        Assert.Equal(active, rule.gameObject.activeSelf);
    }

    [Fact]
    public void EscapeOnlyQuitsOnAndroidAndTheNetworkHubStaysSingle()
    {
        Create<NoPlatformExit>("Exit");
        // Escape held for two frames does not quit, because the platform here is not Android.
        Input.SetKey(KeyCode.Escape, true);
        Frames(2);
        Assert.False(Engine.hasQuit);

        Engine.AddScene("Next", () => { });
        var network = Create<NoNetwork>("Network");
        var second = Create<NoNetwork>("Network2");
        // A second NoNetwork does not survive creation. Unity's overloaded == reports the
        // destroyed object as null.
        Assert.True(second == null);
        var started = new List<string>();
        network.HandleStartServer += (type, name, connections, port) => started.Add(type + name + connections + port);
        network.HandleStartClient += started.Add;
        network.HandleServerStarted += () => started.Add("up");
        network.HandleClientConnected += () => started.Add("joined");
        // After a scene change, the first hub is still reachable through sInstance and keeps its
        // handlers.
        Engine.LoadSceneNow("Next");
        NoNetwork.sInstance.FireStartServer("race", "room", 4, 7777);
        NoNetwork.sInstance.FireServerStarted();
        NoNetwork.sInstance.FireStartClient("race");
        NoNetwork.sInstance.FireClientConnected();
        // The server handler receives type, name, connection count and port, which are
        // concatenated here as raceroom47777.
        Assert.Equal(new[] { "raceroom47777", "up", "race", "joined" }, started);
        Assert.NotNull(Create<NoNetworkClient>("Client"));
        Assert.NotNull(Create<NoNetworkServer>("Server"));
    }
}
