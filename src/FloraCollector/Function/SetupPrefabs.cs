/*
 * Defines the five flora collector build pieces and later wires each one's Collector to game
 * prefabs. Init loads the asset bundle and registers each piece with the same workbench recipe and
 * category. It also makes sure each prefab carries a Collector, then registers extra prefabs from
 * the bundle. The Set methods run from the ZNetScene Awake postfix, because the product items and
 * pick effects they look up come from the scene's prefab list. They read _collectorBundle, so Init
 * must run first. Each Set method fills the name token, child transforms, config values, product
 * and spawn effects on the bundle prefab's Collector.
 */
using PieceManager;
using FloraCollector.Function;
using HarmonyLib;
using UnityEngine;

namespace FloraCollector.Function;

public static class SetupPrefabs
{
    /// <summary>
    /// Set by Init and read by every Set method to load the collector prefabs.
    /// </summary>
    private static AssetBundle _collectorBundle = null!;
    /// <summary>
    /// Build menu category shared by all five pieces.
    /// </summary>
    private const string _category = "FloraCollectors";
    
    /// <summary>
    /// Called once from the plugin's Awake, after the config entries are bound.
    /// </summary>
    public static void Init()
    {
        // Loads the collector bundle. Every piece and extra prefab below comes from it.
        _collectorBundle = PiecePrefabManager.RegisterAssetBundle("magiccollectors", "assets");
        
        // Each piece costs 5 surtling cores, 10 stone and 5 of the flora it produces, and is built
        // with a workbench.
        var raspberryPiece = new BuildPiece(_collectorBundle, "BMC_RaspberryCollector");
        raspberryPiece.Crafting.Set(CraftingTable.Workbench);
        raspberryPiece.Category.Set(_category);
        raspberryPiece.RequiredItems.Add("SurtlingCore", 5, true);
        raspberryPiece.RequiredItems.Add("Stone", 10, true);
        raspberryPiece.RequiredItems.Add("Raspberry", 5, true);
        // The piece is neither admin-only nor excluded from config. The same settings repeat for
        // each piece.
        raspberryPiece.SpecialProperties = new SpecialProperties
        {
            AdminOnly = false,
            NoConfig = false
        };
        // Adds the component only when the prefab lacks one, so a bundle that already ships it
        // never gets a second Collector.
        if (!raspberryPiece.Prefab.GetComponent<Collector>())
        {
            raspberryPiece.Prefab.AddComponent<Collector>();
        }
        
        // Same recipe as the raspberry piece, with blueberries as the flora ingredient.
        var blueberryPiece = new BuildPiece(_collectorBundle, "BMC_BlueberryCollector");
        blueberryPiece.Crafting.Set(CraftingTable.Workbench);
        blueberryPiece.Category.Set(_category);
        blueberryPiece.RequiredItems.Add("SurtlingCore", 5, true);
        blueberryPiece.RequiredItems.Add("Stone", 10, true);
        blueberryPiece.RequiredItems.Add("Blueberries", 5, true);
        blueberryPiece.SpecialProperties = new SpecialProperties
        {
            AdminOnly = false,
            NoConfig = false
        };
        if (!blueberryPiece.Prefab.GetComponent<Collector>())
        {
            blueberryPiece.Prefab.AddComponent<Collector>();
        }
        
        // Mushroom variant. Only the third ingredient differs.
        var mushroomPiece = new BuildPiece(_collectorBundle, "BMC_MushroomCollector");
        mushroomPiece.Crafting.Set(CraftingTable.Workbench);
        mushroomPiece.Category.Set(_category);
        mushroomPiece.RequiredItems.Add("SurtlingCore", 5, true);
        mushroomPiece.RequiredItems.Add("Stone", 10, true);
        mushroomPiece.RequiredItems.Add("Mushroom", 5, true);
        mushroomPiece.SpecialProperties = new SpecialProperties
        {
            AdminOnly = false,
            NoConfig = false
        };
        if (!mushroomPiece.Prefab.GetComponent<Collector>())
        {
            mushroomPiece.Prefab.AddComponent<Collector>();
        }
        
        // Yellow mushroom variant of the same recipe.
        var mushroomYellowPiece = new BuildPiece(_collectorBundle, "BMC_MushroomYellowCollector");
        mushroomYellowPiece.Crafting.Set(CraftingTable.Workbench);
        mushroomYellowPiece.Category.Set(_category);
        mushroomYellowPiece.RequiredItems.Add("SurtlingCore", 5, true);
        mushroomYellowPiece.RequiredItems.Add("Stone", 10, true);
        mushroomYellowPiece.RequiredItems.Add("MushroomYellow", 5, true);
        mushroomYellowPiece.SpecialProperties = new SpecialProperties
        {
            AdminOnly = false,
            NoConfig = false
        };
        if (!mushroomYellowPiece.Prefab.GetComponent<Collector>())
        {
            mushroomYellowPiece.Prefab.AddComponent<Collector>();
        }
        
        // Cloudberry variant, the last of the five pieces.
        var cloudberryPiece = new BuildPiece(_collectorBundle, "BMC_CloudberryCollector");
        cloudberryPiece.Crafting.Set(CraftingTable.Workbench);
        cloudberryPiece.Category.Set(_category);
        cloudberryPiece.RequiredItems.Add("SurtlingCore", 5, true);
        cloudberryPiece.RequiredItems.Add("Stone", 10, true);
        cloudberryPiece.RequiredItems.Add("Cloudberry", 5, true);
        cloudberryPiece.SpecialProperties = new SpecialProperties
        {
            AdminOnly = false,
            NoConfig = false
        };
        if (!cloudberryPiece.Prefab.GetComponent<Collector>())
        {
            cloudberryPiece.Prefab.AddComponent<Collector>();
        }

        // Registers four extra prefabs from the bundle besides the pieces.
        PiecePrefabManager.RegisterPrefab(_collectorBundle, "bmc_sfx_build_hammer_stone");
        PiecePrefabManager.RegisterPrefab(_collectorBundle, "bmc_sfx_rock_destroyed");
        PiecePrefabManager.RegisterPrefab(_collectorBundle, "bmc_vfx_Place_beehive");
        PiecePrefabManager.RegisterPrefab(_collectorBundle, "bmc_vfx_SawDust");
    }

    /// <summary>
    /// Fills in the blueberry collector's Collector. The other four Set methods follow the same
    /// steps with their own prefab, name token and product.
    /// </summary>
    public static void SetBlueberryCollector(ZNetScene zNetScene)
    {
        // Returns early while the scene's prefab list is not ready, leaving the fields unset.
        if (!Helper.ZNetSceneAwake())
        {
            return;
        }
        
        // Loads the same named prefab that Init registered and edits its Collector, which Init
        // made sure exists.
        Collector component = _collectorBundle.LoadAsset<GameObject>("BMC_BlueberryCollector").GetComponent<Collector>();
        component.m_name = "$bmc_blueberry_collector";
        // The prefab must contain children named spawnpoint and working, found by depth-first
        // search. The first marks where drops appear, and the second is what UpdateEffects
        // toggles.
        component.m_spawnPoint = Utils.FindChild(component.gameObject.transform, "spawnpoint", Utils.IterativeSearchType.DepthFirst);
        component.m_workingEffect = Utils.FindChild(component.gameObject.transform, "working", Utils.IterativeSearchType.DepthFirst).gameObject;
        // Copies the current config values. Later changes reach placed collectors through the
        // Collector Awake patch.
        component.m_secPerUnit = Plugin._secPerUnit.Value;
        component.m_maxProduct = Plugin._maxProduct.Value;
        // Blueberries drop when this collector is emptied.
        component.m_productItem = zNetScene.GetPrefab("Blueberries").GetComponent<ItemDrop>();
        // Replaces the spawn effects with the game's pick sound and visual, which RPC_Extract
        // plays once per extraction at the spawn point.
        component.m_spawnEffect.m_effectPrefabs = new EffectList.EffectData[]
        {
            new EffectList.EffectData
            {
                m_prefab = zNetScene.GetPrefab("sfx_pickable_pick"),
                m_enabled = true,
                m_variant = -1
            },
            new EffectList.EffectData
            {
                m_prefab = zNetScene.GetPrefab("vfx_pickable_pick"),
                m_enabled = true,
                m_variant = -1
            }
        };  
    }

    /// <summary>
    /// Mushroom version: same steps, with Mushroom as the product.
    /// </summary>
    public static void SetMushroomCollector(ZNetScene zNetScene)
    {
        // Same readiness guard as the other Set methods.
        if (!Helper.ZNetSceneAwake())
        {
            return;
        }
        
        Collector component = _collectorBundle.LoadAsset<GameObject>("BMC_MushroomCollector").GetComponent<Collector>();
        component.m_name = "$bmc_mushroom_collector";
        // The spawn point and working effect come from the same child names as every other
        // collector.
        component.m_spawnPoint = Utils.FindChild(component.gameObject.transform, "spawnpoint", Utils.IterativeSearchType.DepthFirst);
        component.m_workingEffect = Utils.FindChild(component.gameObject.transform, "working", Utils.IterativeSearchType.DepthFirst).gameObject;
        component.m_secPerUnit = Plugin._secPerUnit.Value;
        component.m_maxProduct = Plugin._maxProduct.Value;
        // The product prefab is looked up by name in the scene passed in from the postfix.
        component.m_productItem = zNetScene.GetPrefab("Mushroom").GetComponent<ItemDrop>();
        component.m_spawnEffect.m_effectPrefabs = new EffectList.EffectData[]
        {
            new EffectList.EffectData
            {
                m_prefab = zNetScene.GetPrefab("sfx_pickable_pick"),
                m_enabled = true,
                m_variant = -1
            },
            new EffectList.EffectData
            {
                m_prefab = zNetScene.GetPrefab("vfx_pickable_pick"),
                m_enabled = true,
                m_variant = -1
            }
        };
    }
    
    /// <summary>
    /// Yellow mushroom version, producing MushroomYellow items.
    /// </summary>
    public static void SetMushroomYellowCollector(ZNetScene zNetScene)
    {
        if (!Helper.ZNetSceneAwake())
        {
            return;
        }
        
        Collector component = _collectorBundle.LoadAsset<GameObject>("BMC_MushroomYellowCollector").GetComponent<Collector>();
        component.m_name = "$bmc_mushroomyellow_collector";
        component.m_spawnPoint = Utils.FindChild(component.gameObject.transform, "spawnpoint", Utils.IterativeSearchType.DepthFirst);
        component.m_workingEffect = Utils.FindChild(component.gameObject.transform, "working", Utils.IterativeSearchType.DepthFirst).gameObject;
        // Duration and capacity come from the shared config entries, so all five collectors run at
        // the same rate.
        component.m_secPerUnit = Plugin._secPerUnit.Value;
        component.m_maxProduct = Plugin._maxProduct.Value;
        component.m_productItem = zNetScene.GetPrefab("MushroomYellow").GetComponent<ItemDrop>();
        component.m_spawnEffect.m_effectPrefabs = new EffectList.EffectData[]
        {
            new EffectList.EffectData
            {
                m_prefab = zNetScene.GetPrefab("sfx_pickable_pick"),
                m_enabled = true,
                m_variant = -1
            },
            new EffectList.EffectData
            {
                m_prefab = zNetScene.GetPrefab("vfx_pickable_pick"),
                m_enabled = true,
                m_variant = -1
            }
        };
    }

    /// <summary>
    /// Raspberry version. Its piece is the first one Init registers.
    /// </summary>
    public static void SetRaspberryCollector(ZNetScene zNetScene)
    {
        if (!Helper.ZNetSceneAwake())
        {
            return;
        }
        
        Collector component = _collectorBundle.LoadAsset<GameObject>("BMC_RaspberryCollector").GetComponent<Collector>();
        component.m_name = "$bmc_raspberry_collector";
        component.m_spawnPoint = Utils.FindChild(component.gameObject.transform, "spawnpoint", Utils.IterativeSearchType.DepthFirst);
        component.m_workingEffect = Utils.FindChild(component.gameObject.transform, "working", Utils.IterativeSearchType.DepthFirst).gameObject;
        component.m_secPerUnit = Plugin._secPerUnit.Value;
        component.m_maxProduct = Plugin._maxProduct.Value;
        // Raspberry items are what RPC_Extract spawns, one per stored unit.
        component.m_productItem = zNetScene.GetPrefab("Raspberry").GetComponent<ItemDrop>();
        component.m_spawnEffect.m_effectPrefabs = new EffectList.EffectData[]
        {
            new EffectList.EffectData
            {
                m_prefab = zNetScene.GetPrefab("sfx_pickable_pick"),
                m_enabled = true,
                m_variant = -1
            },
            new EffectList.EffectData
            {
                m_prefab = zNetScene.GetPrefab("vfx_pickable_pick"),
                m_enabled = true,
                m_variant = -1
            }
        };
    }

    /// <summary>
    /// Cloudberry version, called first by the ZNetScene Awake postfix.
    /// </summary>
    public static void SetCloudberryCollector(ZNetScene zNetScene)
    {
        if (!Helper.ZNetSceneAwake())
        {
            return;
        }
        
        Collector component = _collectorBundle.LoadAsset<GameObject>("BMC_CloudberryCollector").GetComponent<Collector>();
        component.m_name = "$bmc_cloudberry_collector";
        component.m_spawnPoint = Utils.FindChild(component.gameObject.transform, "spawnpoint", Utils.IterativeSearchType.DepthFirst);
        component.m_workingEffect = Utils.FindChild(component.gameObject.transform, "working", Utils.IterativeSearchType.DepthFirst).gameObject;
        component.m_secPerUnit = Plugin._secPerUnit.Value;
        component.m_maxProduct = Plugin._maxProduct.Value;
        // Cloudberry items drop when this collector is emptied.
        component.m_productItem = zNetScene.GetPrefab("Cloudberry").GetComponent<ItemDrop>();
        component.m_spawnEffect.m_effectPrefabs = new EffectList.EffectData[]
        {
            new EffectList.EffectData
            {
                m_prefab = zNetScene.GetPrefab("sfx_pickable_pick"),
                m_enabled = true,
                m_variant = -1
            },
            new EffectList.EffectData
            {
                m_prefab = zNetScene.GetPrefab("vfx_pickable_pick"),
                m_enabled = true,
                m_variant = -1
            }
        };
    }
}
