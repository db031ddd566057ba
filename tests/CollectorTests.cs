/*
 * Drives placed collectors through the shared world fixture, advancing time with Wait and checking
 * level, working effect, hover text, extraction drops and config changes. Each test places its
 * collectors at its own x position, so distance searches near a spawn point find only that
 * collector's objects.
 */
using System.Linq;
using FloraCollector.Function;
using UnityEngine;
using Xunit;
using static FloraCollector.Tests.WorldFixture;

namespace FloraCollector.Tests;

[Collection("World")]
public class CollectorTests
{
    /// <summary>
    /// A full day, far beyond the 4 × 1200 seconds that fill a collector at the default duration
    /// and capacity.
    /// </summary>
    private const float c_day = 86400f;

    [Fact]
    public void ProducesAUnitPerDurationUpToCapacity()
    {
        Collector collector = Place("BMC_MushroomCollector", 100f);
        GameObject working = collector.m_workingEffect;
        Assert.Same(collector.transform, working.transform.parent);

        // 1900 seconds covers one 1200-second unit with 700 left over, so the level is expected to
        // be 1 while the stored product float stays 0.
        Wait(collector, 1900);
        Assert.Equal(1, collector.GetLevel());
        Assert.Equal(0f, collector.m_nview.GetZDO().GetFloat(ZDOVars.s_product));
        Assert.True(working.activeSelf);

        Wait(collector, c_day);
        Assert.Equal(4, collector.GetLevel());
        Assert.False(working.activeSelf);
    }

    [Fact]
    public void HoverTextShowsStatusCountdownAndExtractOnlyWhenAboveZero()
    {
        Collector collector = Place("BMC_RaspberryCollector", 200f);
        Assert.Equal("Raspberry Collector\nCollecting Raspberries\n( 0 / 4 ) <color=orange>[ 20:00 ]</color>", collector.GetHoverText());

        Wait(collector, 1900);
        Assert.Equal("Raspberry Collector\nCollecting Raspberries\n( 1 / 4 ) <color=orange>[ 20:00 ]</color>\n[<color=yellow><b>E</b></color>] Extract", collector.GetHoverText());

        Wait(collector, 600);
        Assert.Contains("[ 10:00 ]", collector.GetHoverText());

        Wait(collector, c_day);
        // Once full, the status reads Full and the countdown between the color tags is empty.
        Assert.Equal("Raspberry Collector\nFull Raspberries\n( 4 / 4 ) <color=orange></color>\n[<color=yellow><b>E</b></color>] Extract", collector.GetHoverText());

        GameObject ward = PlaceWard(collector);
        // Under a ward, the hover text keeps only the name and an access message, with no counts
        // and no extract prompt.
        Assert.Equal("Raspberry Collector\nYou have no access here", collector.GetHoverText());
        UnityEngine.Object.Destroy(ward);
    }

    [Fact]
    public void ExtractionDropsEachUnitAtTheCollectorsSpawnPoint()
    {
        Humanoid player = new GameObject("Player").AddComponent<Humanoid>();
        Collector collector = Place("BMC_BlueberryCollector", 300f);
        Assert.False(collector.Interact(player, false, false));

        Wait(collector, c_day);
        // With the second flag set, Interact is expected to return false and leave all four units
        // for the next call.
        Assert.False(collector.Interact(player, true, false));
        Assert.True(collector.Interact(player, false, false));

        Vector3 spawn = collector.m_spawnPoint.position;
        Assert.Equal(300f, spawn.x);
        ItemDrop[] drops = DropsNear(spawn);
        Assert.Equal(4, drops.Length);
        Assert.All(drops, drop => Assert.Equal("Blueberries(Clone)", drop.gameObject.name));
        // Two effect objects, the sfx and vfx pickable prefabs, appear for four drops, so the
        // spawn effect plays once per extraction, not once per unit.
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<GameObject>()
            .Count(effect => effect.name.EndsWith("_pickable_pick(Clone)") && Vector3.Distance(effect.transform.position, spawn) == 0f));
        Assert.Equal(0, collector.GetLevel());
        Assert.True(collector.m_workingEffect.activeSelf);
        Assert.False(collector.Interact(player, false, false));

        Collector warded = Place("BMC_BlueberryCollector", 400f);
        Wait(warded, c_day);
        GameObject ward = PlaceWard(warded);
        // Under a ward, the interaction still returns true but drops nothing and keeps the level
        // at 4.
        Assert.True(warded.Interact(player, false, false));
        Assert.Empty(DropsNear(warded.m_spawnPoint.position));
        Assert.Equal(4, warded.GetLevel());
        UnityEngine.Object.Destroy(ward);
    }

    [Fact]
    public void ConfigChangeReachesPlacedCollectors()
    {
        Collector collector = Place("BMC_CloudberryCollector", 500f);
        Plugin._secPerUnit.Value = 900f;
        Plugin._maxProduct.Value = 20;
        // The defaults are restored in finally because every test in the World collection shares
        // this plugin.
        try
        {
            Assert.Equal(900f, collector.m_secPerUnit);
            Assert.Equal(10, collector.m_maxProduct);
        }
        finally
        {
            Plugin._secPerUnit.Value = 1200f;
            Plugin._maxProduct.Value = 4;
        }
    }

    private static ItemDrop[] DropsNear(Vector3 spawn)
    {
        return UnityEngine.Object.FindObjectsOfType<ItemDrop>()
            .Where(drop => Vector3.Distance(drop.transform.position, spawn) < 1f).ToArray();
    }
}
