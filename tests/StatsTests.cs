/*
 * Checks the stat system from start to finish: four stat prefabs (int, float, string and bool) are
 * registered, the NoStats singleton is fetched, and values are read, set, saved, reset and
 * reloaded. Restart clears the engine and registers the prefabs again, so the reads after it
 * depend on what was stored. The last test calls NoMathEncryption directly against PlayerPrefs.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class StatsTests : EngineTest
{
    /// <summary>
    /// Each factory builds a GameObject with one stat component and fills in its key, initial value
    /// and encryption flag, so the same tests can run on plain and encrypted storage.
    /// </summary>
    static void AddStats(bool encrypted)
    {
        Engine.AddPrefab("Stats/Coins", () => new GameObject("Coins").AddComponent<NoStatInt>().Also(s => { s.mKey = "Coins"; s.mInitialInt = 5; s.mIsEncrypted = encrypted; }).gameObject);
        Engine.AddPrefab("Stats/Volume", () => new GameObject("Volume").AddComponent<NoStatFloat>().Also(s => { s.mKey = "Volume"; s.mInitialFloat = 0.5f; s.mIsEncrypted = encrypted; }).gameObject);
        Engine.AddPrefab("Stats/Name", () => new GameObject("Name").AddComponent<NoStatString>().Also(s => { s.mKey = "Name"; s.mInitialString = "sun"; s.mIsEncrypted = encrypted; }).gameObject);
        Engine.AddPrefab("Stats/Sound", () => new GameObject("Sound").AddComponent<NoStatBool>().Also(s => { s.mKey = "Sound"; s.mInitialBool = true; s.mIsEncrypted = encrypted; }).gameObject);
    }

    /// <summary>
    /// Clears the engine before registering again, so the NoStats fetched afterwards starts over.
    /// </summary>
    static void Restart(bool encrypted)
    {
        Engine.Reset();
        AddStats(encrypted);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void StatsLoadFromResourcesAndSurviveARestart(bool encrypted)
    {
        AddStats(encrypted);
        NoStats stats = NoStats.Instance();
        Assert.Equal(5, stats.GetIntStat("Coins").value);
        Assert.Equal(0.5f, stats.GetFloatStat("Volume").value);
        Assert.Equal("sun", stats.GetStringStat("Name").value);
        Assert.True(stats.GetBoolStat("Sound").value);

        stats.GetIntStat("Coins").SetStat(1234, true);
        stats.GetFloatStat("Volume").SetStat(0.25f);
        stats.GetStringStat("Name").SetStat("moon");
        stats.GetBoolStat("Sound").SetStat(false);
        // 1234 appears in the saved file as readable text only when encryption is off.
        string saved = File.ReadAllText(Path.Combine(mDataPath, "PlayerPrefs.json"));
        Assert.Equal(!encrypted, saved.Contains("1234"));

        Restart(encrypted);
        stats = NoStats.Instance();
        // Every changed value comes back after the restart, including values set without the save
        // flag.
        Assert.Equal(1234, stats.GetIntStat("Coins").value);
        Assert.Equal(0.25f, stats.GetFloatStat("Volume").value);
        Assert.Equal("moon", stats.GetStringStat("Name").value);
        Assert.False(stats.GetBoolStat("Sound").value);
        Assert.Equal(!encrypted, File.ReadAllText(Path.Combine(mDataPath, "PlayerPrefs.json")).Contains("moon"));
    }

    [Fact]
    public void StatsAreFoundByKeyAndAMissingKeyLogsAndGivesNull()
    {
        AddStats(false);
        NoStats stats = NoStats.Instance();
        // The singleton lookup and the static Find return the same component for a key.
        Assert.Same(stats.GetBoolStat("Sound"), NoStatBool.Find("Sound"));
        Assert.Same(stats.GetIntStat("Coins"), NoStatInt.Find("Coins"));
        // A missing key gives null from both lookups, and the singleton lookup also logs the key.
        Assert.Null(stats.GetIntStat("Gems"));
        Assert.Null(NoStatInt.Find("Gems"));
        Assert.Contains("NoStats: GetIntStat: Gems Not Found", log);
        Assert.Same(stats, NoStats.Instance());
    }

    [Fact]
    public void SettingRaisesChangeEventsSavingRaisesSaveEventsAndResetRestoresTheInitialValues()
    {
        AddStats(false);
        NoStats stats = NoStats.Instance();
        NoStatInt coins = stats.GetIntStat("Coins");
        var changed = new List<int>();
        var saved = new List<int>();
        coins.HandleStatChanged += changed.Add;
        coins.HandleSaveStat += saved.Add;

        // Without the flag, SetStat raises only the change event. With true it also raises the
        // save event and writes PlayerPrefs, so changed is 8, 9 and saved is only 9.
        coins.SetStat(8);
        coins.SetStat(9, true);
        Assert.Equal(new[] { 8, 9 }, changed);
        Assert.Equal(new[] { 9 }, saved);
        Assert.Equal(9, PlayerPrefs.GetInt("Coins"));

        stats.GetStringStat("Name").SetStat("moon");
        // Resetting restores 5 and sun, and raises one more change event for coins, with 5.
        stats.ResetAllStats();
        Assert.Equal(5, coins.value);
        Assert.Equal("sun", stats.GetStringStat("Name").value);
        Assert.Equal(new[] { 8, 9, 5 }, changed);
    }

    [Fact]
    public void OverrideInitialAppliesOnlyToAStatNeverSavedAndAConstantNeverChanges()
    {
        AddStats(false);
        NoStatInt coins = NoStats.Instance().GetIntStat("Coins");
        // The first override, on a stat with nothing saved, sets 50. A second override to 70
        // leaves 50.
        coins.OverrideInitial(50);
        Assert.Equal(50, coins.value);
        coins.OverrideInitial(70);
        Assert.Equal(50, coins.value);

        // Once Init has read a stored 5, an override to 70 is ignored.
        PlayerPrefs.SetInt("Coins", 5);
        coins.Init();
        coins.OverrideInitial(70);
        Assert.Equal(5, coins.value);

        // A constant stat keeps 5 even when set with the save flag.
        coins.mIsConstant = true;
        coins.SetStat(99, true);
        Assert.Equal(5, coins.value);
    }

    [Fact]
    public void EncryptedValuesReadBackOnlyAsTheTypeTheyWereWrittenAs()
    {
        NoMathEncryption.SetInt("a", -42);
        NoMathEncryption.SetFloat("b", 0.1f);
        NoMathEncryption.SetString("c", "é\n\"x\"");
        Assert.Equal(-42, NoMathEncryption.GetInt("a", 0));
        Assert.Equal(0.1f, NoMathEncryption.GetFloat("b", 0));
        Assert.Equal("é\n\"x\"", NoMathEncryption.GetString("c", ""));
        // A key read as a different type, a missing key and a plain PlayerPrefs string each return
        // the default that was passed in.
        Assert.Equal(7, NoMathEncryption.GetInt("b", 7));
        Assert.Equal("d", NoMathEncryption.GetString("missing", "d"));
        PlayerPrefs.SetString("plain", "not encrypted");
        Assert.Equal(3, NoMathEncryption.GetInt("plain", 3));
        NoMathEncryption.SetInt("a2", -42);
        // The same value, -42, is stored as different strings under two keys.
        Assert.NotEqual(PlayerPrefs.GetString("a"), PlayerPrefs.GetString("a2"));
    }
}

static class TestExtensions
{
    /// <summary>
    /// Runs the action on the value and returns that value, so a new component can be set up inside
    /// one expression.
    /// </summary>
    public static T Also<T>(this T value, System.Action<T> action) { action(value); return value; }
}
