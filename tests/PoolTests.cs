/*
 * Checks the prefab pool. It loads every prefab under a resource folder, preloads as many clones
 * as a prefab's NoPoolInstance asks for, hands out inactive clones, builds more when allowed, and
 * takes back returned ones. ItemPool is checked as a single-instance pool for item prefabs. Both
 * tests register a coin that asks for two preloaded copies and a plain gem.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PoolTests : EngineTest
{
    static void AddItems()
    {
        Engine.AddPrefab("Item/Coin", () => { var go = new GameObject("Coin"); go.AddComponent<NoPoolInstance>().mInstanceCount = 2; return go; });
        Engine.AddPrefab("Item/Gem", () => new GameObject("Gem"));
    }

    [Fact]
    public void APoolPreloadsClonesHandsThemOutAndTakesThemBack()
    {
        AddItems();
        NoPool pool = Inspector.AddAsleep<NoPool>("Pool", p => p.mResourceDir = "Item");
        Assert.Equal(new[] { "Coin", "Gem" }, pool.GetPrefabNames().OrderBy(n => n));

        // Two coins were preloaded; the third is built on demand.
        GameObject coin = pool.GetGameObject("Coin", false);
        Assert.Equal("Coin", coin.name);
        Assert.False(coin.activeSelf);
        coin.SetActive(true);
        Assert.Equal(1, pool.GetActiveCount("Coin"));
        Assert.Same(coin, pool.GetActiveGameObject(0, "Coin"));
        GameObject second = pool.GetGameObject("Coin", false);
        // With both preloaded coins handed out, passing false gets null. Without that argument, a
        // third coin is built.
        Assert.Null(pool.GetGameObject("Coin", false));
        GameObject third = pool.GetGameObject("Coin");
        Assert.Equal(3, pool.GetActiveCount("Coin"));
        Assert.NotSame(second, third);

        // Returning the coin deactivates it and makes it the next one handed out.
        coin.GetComponent<NoPoolInstance>().ReturnToPool();
        Assert.False(coin.activeSelf);
        Assert.Equal(2, pool.GetActiveCount("Coin"));
        Assert.Same(coin, pool.GetGameObject("Coin"));
        // A prefab without NoPoolInstance still gets one on its clone.
        Assert.NotNull(pool.GetGameObject("Gem").GetComponent<NoPoolInstance>());

        Assert.Null(pool.GetGameObject("Ruby"));
        // Unknown and blank names return null and are logged; a blank name shows as
        // inPrefabNameIsNullOrBlank in the message.
        Assert.Null(pool.GetGameObject(""));
        Assert.Contains("NoPool: no prefab with the name Ruby exists!", log);
        Assert.Contains("NoPool: no prefab with the name inPrefabNameIsNullOrBlank exists!", log);
    }

    [Fact]
    public void TheItemPoolHandsOutItemsByName()
    {
        AddItems();
        var items = Create<ItemPool>("Items");
        Assert.Same(items, ItemPool.sInstance);
        Assert.Equal("Gem", items.GetGameObject("Gem").name);
        // Destroying the pool's object clears sInstance.
        Object.DestroyImmediate(items.gameObject);
        Assert.Null(ItemPool.sInstance);
    }
}

