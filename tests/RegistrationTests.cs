/*
 * Checks the plugin's start-up registration: the config file written with its defaults and sync
 * marks, the five collector pieces on the hammer with their station, category, recipe and
 * collector setup, and the added effect prefabs.
 */
using System.IO;
using System.Linq;
using FloraCollector.Function;
using UnityEngine;
using Xunit;

namespace FloraCollector.Tests;

[Collection("World")]
public class RegistrationTests(WorldFixture world)
{
    [Fact]
    public void PluginBindsConfigAndRegistersTheFiveCollectors()
    {
        string[] config = File.ReadAllLines(world.ConfigFile);
        Assert.Contains("Lock Configuration = On", config);
        Assert.Contains("Duration = 1200", config);
        Assert.Contains("Max Capacity = 4", config);
        // Every description line, which starts with two hashes, is expected to carry the server
        // sync mark.
        Assert.All(config.Where(line => line.StartsWith("## ")), line => Assert.EndsWith("[Synced with Server]", line));

        var expected = new (string prefab, string name, string product)[]
        {
            ("BMC_RaspberryCollector", "$bmc_raspberry_collector", "Raspberry"),
            ("BMC_BlueberryCollector", "$bmc_blueberry_collector", "Blueberries"),
            ("BMC_MushroomCollector", "$bmc_mushroom_collector", "Mushroom"),
            ("BMC_MushroomYellowCollector", "$bmc_mushroomyellow_collector", "MushroomYellow"),
            ("BMC_CloudberryCollector", "$bmc_cloudberry_collector", "Cloudberry"),
        };
        PieceTable hammer = ObjectDB.instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
        // The hammer's piece table must list exactly these five prefabs, in this order.
        Assert.Equal(expected.Select(e => e.prefab), hammer.m_pieces.Select(piece => piece.name));
        foreach ((string prefab, string name, string product) in expected)
        {
            Piece piece = ZNetScene.instance.GetPrefab(prefab).GetComponent<Piece>();
            Assert.Same(ZNetScene.instance.GetPrefab("piece_workbench").GetComponent<CraftingStation>(), piece.m_craftingStation);
            Assert.Equal("FloraCollectors", piece.m_category);
            // Each recipe is 5 Surtling cores, 10 stones and 5 of the collector's own product, all
            // refunded when the piece is dismantled.
            Assert.Equal(new[] { ("SurtlingCore", 5, true), ("Stone", 10, true), (product, 5, true) },
                piece.m_resources.Select(r => (r.m_resItem.gameObject.name, r.m_amount, r.m_recover)));

            Collector collector = piece.GetComponent<Collector>();
            Assert.Equal(name, collector.m_name);
            // The product item must be the very ItemDrop component on the scene's product prefab,
            // not a copy.
            Assert.Same(ZNetScene.instance.GetPrefab(product).GetComponent<ItemDrop>(), collector.m_productItem);
            Assert.Equal("spawnpoint", collector.m_spawnPoint.gameObject.name);
            Assert.Equal("working", collector.m_workingEffect.name);
            // These two effects are the ones the extraction test counts at the spawn point.
            Assert.Equal(new[] { "sfx_pickable_pick", "vfx_pickable_pick" }, collector.m_spawnEffect.m_effectPrefabs.Select(e => e.m_prefab.name));
        }

        Assert.All(new[] { "bmc_sfx_build_hammer_stone", "bmc_sfx_rock_destroyed", "bmc_vfx_Place_beehive", "bmc_vfx_SawDust" },
            effect => Assert.NotNull(ZNetScene.instance.GetPrefab(effect)));
    }
}
