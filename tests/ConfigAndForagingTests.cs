/*
 * Checks that edits to the config file reach the plugin and placed collectors, that destroying the
 * plugin saves the config, and that Foraging rises only for a full extraction that goes through.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using FloraCollector.Function;
using UnityEngine;
using Xunit;
using static FloraCollector.Tests.WorldFixture;

namespace FloraCollector.Tests;

[Collection("World")]
public class ConfigAndForagingTests(WorldFixture world)
{
    [Fact]
    public void EditedFileReachesPlacedCollectorAndAnUnparsableValueKeepsTheEntry()
    {
        string original = File.ReadAllText(world.ConfigFile);
        Collector collector = Place("BMC_RaspberryCollector", 600f);
        TextWriter console = Console.Out;
        StringWriter log = new();
        Console.SetOut(log);
        try
        {
            File.WriteAllText(world.ConfigFile, original.Replace("Duration = 1200", "Duration = 900"));
            WaitFor(() => collector.m_secPerUnit == 900f);
            Assert.Equal(900f, Plugin._secPerUnit.Value);

            // An unparsable capacity is expected to log a warning and keep the entry at 4.
            File.WriteAllText(world.ConfigFile, original.Replace("Max Capacity = 4", "Max Capacity = four"));
            WaitFor(() => { lock (Console.Out) { return log.ToString().Contains("Please check your config entries"); } });
            Assert.Equal(4, Plugin._maxProduct.Value);
        }
        finally
        {
            // Restoring the original text and waiting for 1200 keeps later tests in the shared
            // fixture on the defaults.
            File.WriteAllText(world.ConfigFile, original);
            WaitFor(() => Plugin._secPerUnit.Value == 1200f);
            Console.SetOut(console);
        }
    }

    [Fact]
    public void DestroyingThePluginSavesTheConfig()
    {
        Plugin._expAmount.Value = 0.5f;
        UnityEngine.Object.Destroy(world.PluginObject);
        Assert.Contains("Exp Amount = 0.5", File.ReadAllLines(world.ConfigFile));
    }

    [Fact]
    public void OnlyAFullExtractionThatTakesPlaceRaisesForaging()
    {
        Humanoid player = new GameObject("Player").AddComponent<Humanoid>();
        Collector partial = Place("BMC_MushroomYellowCollector", 700f);
        Wait(partial, 1900);
        // One unit after 1900 seconds makes a partial extraction, which is expected to add no
        // skill data.
        Assert.True(partial.Interact(player, false, false));
        Assert.Empty(player.GetSkills().m_skillData);

        Collector full = Place("BMC_MushroomYellowCollector", 800f);
        Wait(full, 86400);
        Assert.False(full.Interact(player, true, false));
        // A warded extraction returns true but adds no skill; once the ward is gone, the same
        // collector raises Foraging.
        GameObject ward = PlaceWard(full);
        Assert.True(full.Interact(player, false, false));
        UnityEngine.Object.Destroy(ward);
        Assert.Empty(player.GetSkills().m_skillData);
        Assert.True(full.Interact(player, false, false));
        // The skill key is the absolute stable hash of the name, and its accumulator should equal
        // the configured Exp Amount.
        Skills.SkillType foraging = (Skills.SkillType)Mathf.Abs("Foraging".GetStableHashCode());
        Assert.Equal(Plugin._expAmount.Value, player.GetSkills().m_skillData[foraging].m_accumulator);
    }

    private static void WaitFor(Func<bool> condition)
    {
        // Polls every 20 ms for up to 10 seconds, then asserts once more so that a timeout fails
        // the test.
        for (Stopwatch watch = Stopwatch.StartNew(); !condition() && watch.ElapsedMilliseconds < 10000;)
        {
            Thread.Sleep(20);
        }

        Assert.True(condition());
    }
}
