/*
 * Builds a small level and checks the section logic on it. When activated, a pooled section places
 * pooled coins at its item locators. Once the player is far enough ahead, the section deactivates
 * and returns its coins. Coins spin and hide their visual when hit. A last test covers pattern
 * cell names, the item locator's prefab name and the level's visibility event.
 */
using UnityEngine;
using Xunit;

public class SectionTests : EngineTest
{
    /// <summary>A coin prefab, an item pool, the player, and a pooled section with two coin locators and one empty.</summary>
    static GameObject Level()
    {
        Engine.AddPrefab("Item/Coin", () =>
        {
            var coin = new GameObject("Coin", typeof(Coin));
            new GameObject("Vis").transform.parent = coin.transform;
            new GameObject("Trigger", typeof(TriggerType)).transform.parent = coin.transform;
            return coin;
        });
        Engine.AddPrefab("Section/Straight", () =>
        {
            // The section prefab carries item locators at (0,1,10) and (1,1,10) plus an empty
            // child without a locator, which gets no coin.
            var section = new GameObject("Straight", typeof(Section), typeof(SectionItems), typeof(SectionDeactivate));
            for (int i = 0; i < 2; i++)
            {
                var locator = new GameObject("Coin" + i, typeof(ItemLocator));
                locator.transform.parent = section.transform;
                locator.transform.position = new Vector3(i, 1, 10);
            }
            new GameObject("Empty").transform.parent = section.transform;
            return section;
        });
        new GameObject("Player");
        Create<ItemPool>("Items");
        var sections = Create<NoPool>("Sections");
        // Init fills this pool from the Section resource folder, so Straight can be fetched by
        // name.
        sections.Init("Section");
        GameObject straight = sections.GetGameObject("Straight");
        straight.SetActive(true);
        return straight;
    }

    [Fact]
    public void AnActiveSectionPlacesItemsAtItsLocatorsAndReturnsThemWhenLeftBehind()
    {
        GameObject section = Level();
        section.GetComponent<Section>().FireActivate();
        Coin[] coins = Object.FindObjectsOfType<Coin>();
        Assert.Equal(2, coins.Length);
        Assert.Equal(new Vector3(1, 1, 10), coins[1].transform.position);

        // With the player at z 49 the section stays active after more than a second. At z 50 it
        // deactivates within a second and its coins leave the scene.
        GameObject.Find("Player").transform.position = new Vector3(0, 0, 49);
        Engine.Run(1.1f);
        Assert.True(section.activeSelf);
        GameObject.Find("Player").transform.position = new Vector3(0, 0, 50);
        Engine.Run(1f);
        Assert.False(section.activeSelf);
        Assert.Empty(Object.FindObjectsOfType<Coin>());

        // Reactivating the section and firing activate again places two coins once more.
        section.SetActive(true);
        section.GetComponent<Section>().FireActivate();
        Assert.Equal(2, Object.FindObjectsOfType<Coin>().Length);
    }

    [Fact]
    public void CoinsSpinAndHideWhenHitUntilEnabledAgain()
    {
        Level().GetComponent<Section>().FireActivate();
        Coin coin = Object.FindObjectOfType<Coin>();
        Transform vis = coin.transform.Find("Vis");
        // Fifteen frames of 1/30 s make half a second, and the visual turns 180 degrees, so it
        // spins 360 degrees per second.
        Frames(15);
        Assert.Equal(180f, vis.localEulerAngles.y, 1);
        // A hit hides the Vis child, and disabling and re-enabling the coin object shows it again.
        coin.transform.Find("Trigger").GetComponent<TriggerType>().FireHit();
        Assert.False(vis.gameObject.activeSelf);
        coin.gameObject.SetActive(false);
        coin.gameObject.SetActive(true);
        Assert.True(vis.gameObject.activeSelf);
    }

    [Fact]
    public void PatternsNameTheirCellsByTypeIndex()
    {
        var pattern = Create<LevelPattern>("Pattern");
        // The same row gives different names under LevelPattern and under the plain NoPattern
        // below.
        pattern.mRows = new[] { new NoPattern.Row { mTypeIndexes = new[] { 0, 1 } } };
        Assert.Equal("Block", pattern.GetTypeName(0, 1));
        Assert.Equal("BlockStart", pattern.GetTypeName(0, 0));
        var plain = Create<NoPattern>("Plain");
        plain.mRows = pattern.mRows;
        Assert.Equal("Prefab0", plain.GetTypeName(0, 1));
        Assert.Equal(3, plain.GetTypeColors().Length);
        // An item locator with nothing set names the Coin prefab.
        Assert.Equal("Coin", Create<ItemLocator>("Locator").GetPrefabName());

        float seen = 0;
        var level = Create<Level>("Level");
        level.HandleChangeVis += z => seen = z;
        // FireChangeVis hands its value to HandleChangeVis listeners.
        level.FireChangeVis(12);
        Assert.Equal(12, seen);
    }
}
