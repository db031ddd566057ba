using System;
using System.IO;
using BepInEx;
using BepInEx.Bootstrap;
using FloraCollector;
using FloraCollector.Function;
using UnityEngine;
using Xunit;

namespace FloraCollector.Tests;

/// <summary>
/// Loads the plug-in once, as BepInEx would with the foraging plug-in loaded before it, and starts
/// the world: Harmony patches and the world are process-wide.
/// </summary>
public class WorldFixture
{
    public GameObject PluginObject { get; } = new("BepInEx");
    public string ConfigFile { get; }

    public WorldFixture()
    {
        Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "FloraCollector.Tests." + Guid.NewGuid());
        ConfigFile = Path.Combine(Paths.ConfigPath, "seltetor.FloraCollector.cfg");
        Chainloader.PluginInfos["org.bepinex.plugins.foraging"] = new PluginInfo();
        PluginObject.AddComponent<Plugin>();
        GameWorld.Start();
    }

    /// <summary>Places a collector as a player builds it, at a place of its own.</summary>
    public static Collector Place(string prefabName, float x)
    {
        return UnityEngine.Object.Instantiate(ZNetScene.instance.GetPrefab(prefabName), new Vector3(x, 0f, 0f), Quaternion.identity).GetComponent<Collector>();
    }

    /// <summary>Places a ward that does not permit the player over the collector.</summary>
    public static GameObject PlaceWard(Collector collector)
    {
        GameObject ward = new("guard_stone");
        ward.transform.position = collector.transform.position;
        ward.AddComponent<PrivateArea>();
        return ward;
    }

    /// <summary>Moves the game clock, then ticks the collector as the engine does.</summary>
    public static void Wait(Collector collector, double seconds)
    {
        ZNet.instance.m_time = ZNet.instance.m_time.AddSeconds(seconds);
        collector.UpdateTicks();
    }
}

[CollectionDefinition("World")]
public class WorldCollection : ICollectionFixture<WorldFixture>
{
}
