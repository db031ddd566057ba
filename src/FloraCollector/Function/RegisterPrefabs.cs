/*
 * Wires the five flora collector prefabs loaded by PrefabsSetup into the running game in two
 * phases. ToZNetScene adds each prefab to the network scene and fills its Collector component with
 * a name key, child transforms, timing and capacity from plugin config, a product item and pick
 * effects; ToObjectDB then gives each prefab's Piece a workbench requirement and a build cost and
 * passes it to Helper.AddToHammer. RegisterEffects adds four sound and visual prefabs from the
 * same bundle to the scene. PrefabsSetup.Init must already have run, since every method here
 * dereferences its static fields, and each public entry point returns early while the singletons
 * it relies on are not ready.
 */
using MagicalCollectors.Function;
using UnityEngine;

namespace FloraCollector.Function
{
    public static class RegisterPrefabs
    {
        /// <summary>
        /// Expression-bodied, so each access reads the singleton at that moment instead of holding
        /// a reference captured earlier.
        /// </summary>
        private static ObjectDB _objectDB => ObjectDB.instance;
        private static ZNetScene _zNetScene => ZNetScene.instance;


        /// <summary>
        /// Returns without doing anything unless Helper.ZNetSceneAwake reports true, because every
        /// step below looks prefabs up in the scene by name. The five calls do not depend on each
        /// other; their order only sets the order in which Helper.AddGameObject receives the
        /// prefabs.
        /// </summary>
        public static void ToZNetScene()
        {
            if (!Helper.ZNetSceneAwake())
                return;

            Blueberry();
            Cloudberry();
            Mushroom();
            MushroomYellow();
            Raspberry();
        }


        /// <summary>
        /// Both guards are needed: item costs come from ObjectDB while the workbench comes from the
        /// scene, so running with either one not ready would chain GetComponent onto a failed
        /// lookup. It edits the same prefab objects that ToZNetScene configures but touches only
        /// the Piece component, so the two phases do not overwrite each other's fields.
        /// </summary>
        public static void ToObjectDB()
        {
            if (!Helper.ObjectDBAwake())
                return;
            if (!Helper.ZNetSceneAwake())
                return;

            BlueberryC();
            CloudberryC();
            MushroomC();
            MushroomYellowC();
            RaspberryC();
        }

        /// <summary>
        /// Loads four effect prefabs from the collector bundle by asset name and passes each to
        /// Helper.AddGameObject with the scene. Unity's LoadAsset returns null when the bundle has
        /// no asset of that name, so a renamed asset would reach Helper.AddGameObject as null.
        /// </summary>
        public static void RegisterEffects()
        {
            if (!Helper.ZNetSceneAwake())
                return;

            var bmc_sfx_build_hammer_stone = PrefabsSetup._collectorBundle.LoadAsset<GameObject>("bmc_sfx_build_hammer_stone");
            Helper.AddGameObject(_zNetScene, bmc_sfx_build_hammer_stone);

            var bmc_sfx_rock_destroyed = PrefabsSetup._collectorBundle.LoadAsset<GameObject>("bmc_sfx_rock_destroyed");
            Helper.AddGameObject(_zNetScene, bmc_sfx_rock_destroyed);

            var bmc_vfx_Place_beehive = PrefabsSetup._collectorBundle.LoadAsset<GameObject>("bmc_vfx_Place_beehive");
            Helper.AddGameObject(_zNetScene, bmc_vfx_Place_beehive);

            var bmc_vfx_SawDust = PrefabsSetup._collectorBundle.LoadAsset<GameObject>("bmc_vfx_SawDust");
            Helper.AddGameObject(_zNetScene, bmc_vfx_SawDust);

        }

        /// <summary>
        /// Configures the blueberry collector; Mushroom, MushroomYellow, Raspberry and Cloudberry
        /// below follow the same steps and differ only in the prefab, the name key and the product
        /// prefab name. The edits land on the prefab object itself, so instances Unity later
        /// creates from it start with these values.
        /// </summary>
        private static void Blueberry()
        {
            Helper.AddGameObject(_zNetScene, PrefabsSetup._blueberryCollector);
            var collectorBlueberry = PrefabsSetup._blueberryCollector.GetComponent<Collector>();
            collectorBlueberry.m_name = "$bmc_blueberry_collector";
            // Both lookups expect the prefab to contain children named spawnpoint and working;
            // without a working child, the .gameObject access on the next line throws.
            collectorBlueberry.m_spawnPoint = Utils.FindChild(PrefabsSetup._blueberryCollector.transform, "spawnpoint");
            collectorBlueberry.m_workingEffect = Utils.FindChild(PrefabsSetup._blueberryCollector.transform, "working").gameObject;
            // Timing and capacity are identical for all five collectors and are read from the
            // plugin config at the moment this runs, so a value changed afterwards does not reach
            // the prefab through this code.
            collectorBlueberry.m_secPerUnit = Plugin._secPerUnit.Value;
            collectorBlueberry.m_maxProduct = Plugin._maxProduct.Value;

            // Expects the scene to already hold a Blueberries prefab; if GetPrefab finds none, the
            // chained GetComponent call throws before the effects are set.
            collectorBlueberry.m_productItem = _zNetScene.GetPrefab("Blueberries").GetComponent<ItemDrop>();
            // Replaces whatever effect list the prefab carried with exactly two entries, the
            // scene's pick sound and pick visual, each enabled and with m_variant set to -1.
            collectorBlueberry.m_spawnEffect.m_effectPrefabs = new EffectList.EffectData[]
            {
                 new EffectList.EffectData()
                 {
                     m_prefab = _zNetScene.GetPrefab("sfx_pickable_pick"),
                     m_enabled = true,
                     m_variant = -1
                 },
                 new EffectList.EffectData()
                 {
                     m_prefab = _zNetScene.GetPrefab("vfx_pickable_pick"),
                     m_enabled = true,
                     m_variant = -1
                 },
            };
        }

        /// <summary>
        /// Same steps as Blueberry, with the scene's Mushroom prefab as the product.
        /// </summary>
        private static void Mushroom()
        {
            Helper.AddGameObject(_zNetScene, PrefabsSetup._mushroomCollector);
            var collectorMushroom = PrefabsSetup._mushroomCollector.GetComponent<Collector>();
            collectorMushroom.m_name = "$bmc_mushroom_collector";
            collectorMushroom.m_spawnPoint = Utils.FindChild(PrefabsSetup._mushroomCollector.transform, "spawnpoint");
            collectorMushroom.m_workingEffect = Utils.FindChild(PrefabsSetup._mushroomCollector.transform, "working").gameObject;
            collectorMushroom.m_secPerUnit = Plugin._secPerUnit.Value;
            collectorMushroom.m_maxProduct = Plugin._maxProduct.Value;

            // The product name here matches the ingredient name used in MushroomC, so the
            // collector yields the same item it costs.
            collectorMushroom.m_productItem = _zNetScene.GetPrefab("Mushroom").GetComponent<ItemDrop>();
            collectorMushroom.m_spawnEffect.m_effectPrefabs = new EffectList.EffectData[]
            {
                 new EffectList.EffectData()
                 {
                     m_prefab = _zNetScene.GetPrefab("sfx_pickable_pick"),
                     m_enabled = true,
                     m_variant = -1
                 },
                 new EffectList.EffectData()
                 {
                     m_prefab = _zNetScene.GetPrefab("vfx_pickable_pick"),
                     m_enabled = true,
                     m_variant = -1
                 },
            };
        }

        /// <summary>
        /// Same steps as Blueberry for the yellow mushroom variant, producing the MushroomYellow
        /// prefab.
        /// </summary>
        private static void MushroomYellow()
        {
            Helper.AddGameObject(_zNetScene, PrefabsSetup._mushroomYellowCollector);
            var collectorMushroomY = PrefabsSetup._mushroomYellowCollector.GetComponent<Collector>();
            collectorMushroomY.m_name = "$bmc_mushroomyellow_collector";
            collectorMushroomY.m_spawnPoint = Utils.FindChild(PrefabsSetup._mushroomYellowCollector.transform, "spawnpoint");
            collectorMushroomY.m_workingEffect = Utils.FindChild(PrefabsSetup._mushroomYellowCollector.transform, "working").gameObject;
            collectorMushroomY.m_secPerUnit = Plugin._secPerUnit.Value;
            collectorMushroomY.m_maxProduct = Plugin._maxProduct.Value;

            collectorMushroomY.m_productItem = _zNetScene.GetPrefab("MushroomYellow").GetComponent<ItemDrop>();
            collectorMushroomY.m_spawnEffect.m_effectPrefabs = new EffectList.EffectData[]
            {
                 new EffectList.EffectData()
                 {
                     m_prefab = _zNetScene.GetPrefab("sfx_pickable_pick"),
                     m_enabled = true,
                     m_variant = -1
                 },
                 new EffectList.EffectData()
                 {
                     m_prefab = _zNetScene.GetPrefab("vfx_pickable_pick"),
                     m_enabled = true,
                     m_variant = -1
                 },
            };
        }

        /// <summary>
        /// Same steps as Blueberry, producing the scene's Raspberry prefab.
        /// </summary>
        private static void Raspberry()
        {
            Helper.AddGameObject(_zNetScene, PrefabsSetup._raspberryCollector);
            var collectorRaspberry = PrefabsSetup._raspberryCollector.GetComponent<Collector>();
            collectorRaspberry.m_name = "$bmc_raspberry_collector";
            collectorRaspberry.m_spawnPoint = Utils.FindChild(PrefabsSetup._raspberryCollector.transform, "spawnpoint");
            collectorRaspberry.m_workingEffect = Utils.FindChild(PrefabsSetup._raspberryCollector.transform, "working").gameObject;
            collectorRaspberry.m_secPerUnit = Plugin._secPerUnit.Value;
            collectorRaspberry.m_maxProduct = Plugin._maxProduct.Value;

            collectorRaspberry.m_productItem = _zNetScene.GetPrefab("Raspberry").GetComponent<ItemDrop>();
            collectorRaspberry.m_spawnEffect.m_effectPrefabs = new EffectList.EffectData[]
            {
                 new EffectList.EffectData()
                 {
                     m_prefab = _zNetScene.GetPrefab("sfx_pickable_pick"),
                     m_enabled = true,
                     m_variant = -1
                 },
                 new EffectList.EffectData()
                 {
                     m_prefab = _zNetScene.GetPrefab("vfx_pickable_pick"),
                     m_enabled = true,
                     m_variant = -1
                 },
            };
        }

        /// <summary>
        /// Same steps as Blueberry, producing the scene's Cloudberry prefab; ToZNetScene calls it
        /// second, although it is defined last.
        /// </summary>
        private static void Cloudberry()
        {
            Helper.AddGameObject(_zNetScene, PrefabsSetup._cloudberryCollector);
            var collectorCloudberry = PrefabsSetup._cloudberryCollector.GetComponent<Collector>();
            collectorCloudberry.m_name = "$bmc_cloudberry_collector";
            collectorCloudberry.m_spawnPoint = Utils.FindChild(PrefabsSetup._cloudberryCollector.transform, "spawnpoint");
            collectorCloudberry.m_workingEffect = Utils.FindChild(PrefabsSetup._cloudberryCollector.transform, "working").gameObject;
            collectorCloudberry.m_secPerUnit = Plugin._secPerUnit.Value;
            collectorCloudberry.m_maxProduct = Plugin._maxProduct.Value;

            collectorCloudberry.m_productItem = _zNetScene.GetPrefab("Cloudberry").GetComponent<ItemDrop>();
            collectorCloudberry.m_spawnEffect.m_effectPrefabs = new EffectList.EffectData[]
            {
                 new EffectList.EffectData()
                 {
                     m_prefab = _zNetScene.GetPrefab("sfx_pickable_pick"),
                     m_enabled = true,
                     m_variant = -1
                 },
                 new EffectList.EffectData()
                 {
                     m_prefab = _zNetScene.GetPrefab("vfx_pickable_pick"),
                     m_enabled = true,
                     m_variant = -1
                 },
            };
        }

        /// <summary>
        /// Gives the blueberry collector's Piece its build rules; the four other methods ending in
        /// C repeat this with their own product item. Worked cost: one collector takes 1
        /// SurtlingCore, 10 Stone and 5 Blueberries at a workbench, 16 items over three requirement
        /// entries. The requirement array is replaced outright, so any requirements set on the
        /// prefab in the bundle are discarded.
        /// </summary>
        private static void BlueberryC()
        {
            var blueberry_Piece = PrefabsSetup._blueberryCollector.GetComponent<Piece>();
            // Taken from the scene rather than ObjectDB, which is why ToObjectDB checks that the
            // scene is ready as well.
            blueberry_Piece.m_craftingStation = _zNetScene.GetPrefab("piece_workbench").GetComponent<CraftingStation>();
            // Every entry sets m_amountPerLevel and m_extraAmountOnlyOneIngredient to 0 and
            // m_recover to true, so only the item and m_amount differ between entries.
            blueberry_Piece.m_resources = new Piece.Requirement[3]
            {
                new Piece.Requirement() {
                    m_resItem = _objectDB.GetItemPrefab("SurtlingCore").GetComponent<ItemDrop>(),
                    m_amount = 1,
                    m_extraAmountOnlyOneIngredient = 0,
                    m_amountPerLevel = 0,
                    m_recover = true
                },
                new Piece.Requirement() {
                   m_resItem = _objectDB.GetItemPrefab("Stone").GetComponent<ItemDrop>(),
                   m_amount = 10,
                   m_extraAmountOnlyOneIngredient = 0,
                   m_amountPerLevel = 0,
                   m_recover = true
                },
                new Piece.Requirement() {
                    m_resItem = _objectDB.GetItemPrefab("Blueberries").GetComponent<ItemDrop>(),
                    m_amount = 5,
                    m_extraAmountOnlyOneIngredient = 0,
                    m_amountPerLevel = 0,
                    m_recover = true
                }
            };
            // Hands the same prefab object whose Piece was just edited to Helper.AddToHammer
            // together with ObjectDB.
            Helper.AddToHammer(_objectDB,PrefabsSetup._blueberryCollector);
        }

        /// <summary>
        /// Same build rules as BlueberryC; the cost is 1 SurtlingCore, 10 Stone and 5 Mushroom.
        /// </summary>
        private static void MushroomC()
        {
            var mushroom_Piece = PrefabsSetup._mushroomCollector.GetComponent<Piece>();
            mushroom_Piece.m_craftingStation = _zNetScene.GetPrefab("piece_workbench").GetComponent<CraftingStation>();
            mushroom_Piece.m_resources = new Piece.Requirement[3]
            {
                 new Piece.Requirement() {
                    m_resItem = _objectDB.GetItemPrefab("SurtlingCore").GetComponent<ItemDrop>(),
                    m_amount = 1,
                    m_extraAmountOnlyOneIngredient = 0,
                    m_amountPerLevel = 0,
                    m_recover = true
                },
                new Piece.Requirement() {
                   m_resItem = _objectDB.GetItemPrefab("Stone").GetComponent<ItemDrop>(),
                   m_amount = 10,
                   m_extraAmountOnlyOneIngredient = 0,
                   m_amountPerLevel = 0,
                   m_recover = true
                },
                new Piece.Requirement() {
                    m_resItem = _objectDB.GetItemPrefab("Mushroom").GetComponent<ItemDrop>(),
                    m_amount = 5,
                    m_extraAmountOnlyOneIngredient = 0,
                    m_amountPerLevel = 0,
                    m_recover = true
                }
            };
            Helper.AddToHammer(_objectDB, PrefabsSetup._mushroomCollector);
        }

        /// <summary>
        /// Same build rules as BlueberryC; the cost is 1 SurtlingCore, 10 Stone and 5
        /// MushroomYellow.
        /// </summary>
        private static void MushroomYellowC()
        {
            var mushroomY_Piece = PrefabsSetup._mushroomYellowCollector.GetComponent<Piece>();
            mushroomY_Piece.m_craftingStation = _zNetScene.GetPrefab("piece_workbench").GetComponent<CraftingStation>();
            mushroomY_Piece.m_resources = new Piece.Requirement[3]
            {
                 new Piece.Requirement() {
                    m_resItem = _objectDB.GetItemPrefab("SurtlingCore").GetComponent<ItemDrop>(),
                    m_amount = 1,
                    m_extraAmountOnlyOneIngredient = 0,
                    m_amountPerLevel = 0,
                    m_recover = true
                },
                new Piece.Requirement() {
                   m_resItem = _objectDB.GetItemPrefab("Stone").GetComponent<ItemDrop>(),
                   m_amount = 10,
                   m_extraAmountOnlyOneIngredient = 0,
                   m_amountPerLevel = 0,
                   m_recover = true
                },
                new Piece.Requirement() {
                    m_resItem = _objectDB.GetItemPrefab("MushroomYellow").GetComponent<ItemDrop>(),
                    m_amount = 5,
                    m_extraAmountOnlyOneIngredient = 0,
                    m_amountPerLevel = 0,
                    m_recover = true
                }
            };
            Helper.AddToHammer(_objectDB, PrefabsSetup._mushroomYellowCollector);
        }

        /// <summary>
        /// Same build rules as BlueberryC; the cost is 1 SurtlingCore, 10 Stone and 5 Raspberry.
        /// </summary>
        private static void RaspberryC()
        {
            var raspberry_Piece = PrefabsSetup._raspberryCollector.GetComponent<Piece>();
            raspberry_Piece.m_craftingStation = _zNetScene.GetPrefab("piece_workbench").GetComponent<CraftingStation>();
            raspberry_Piece.m_resources = new Piece.Requirement[3]
            {
                 new Piece.Requirement() {
                    m_resItem = _objectDB.GetItemPrefab("SurtlingCore").GetComponent<ItemDrop>(),
                    m_amount = 1,
                    m_extraAmountOnlyOneIngredient = 0,
                    m_amountPerLevel = 0,
                    m_recover = true
                },
                new Piece.Requirement() {
                   m_resItem = _objectDB.GetItemPrefab("Stone").GetComponent<ItemDrop>(),
                   m_amount = 10,
                   m_extraAmountOnlyOneIngredient = 0,
                   m_amountPerLevel = 0,
                   m_recover = true
                },
                new Piece.Requirement() {
                    m_resItem = _objectDB.GetItemPrefab("Raspberry").GetComponent<ItemDrop>(),
                    m_amount = 5,
                    m_extraAmountOnlyOneIngredient = 0,
                    m_amountPerLevel = 0,
                    m_recover = true
                }
            };
            Helper.AddToHammer(_objectDB, PrefabsSetup._raspberryCollector);
        }

        /// <summary>
        /// Same build rules as BlueberryC; the cost is 1 SurtlingCore, 10 Stone and 5 Cloudberry.
        /// </summary>
        private static void CloudberryC()
        {
            var cloudberry_Piece = PrefabsSetup._cloudberryCollector.GetComponent<Piece>();
            cloudberry_Piece.m_craftingStation = _zNetScene.GetPrefab("piece_workbench").GetComponent<CraftingStation>();
            cloudberry_Piece.m_resources = new Piece.Requirement[3]
            {
                 new Piece.Requirement() {
                    m_resItem = _objectDB.GetItemPrefab("SurtlingCore").GetComponent<ItemDrop>(),
                    m_amount = 1,
                    m_extraAmountOnlyOneIngredient = 0,
                    m_amountPerLevel = 0,
                    m_recover = true
                },
                new Piece.Requirement() {
                   m_resItem = _objectDB.GetItemPrefab("Stone").GetComponent<ItemDrop>(),
                   m_amount = 10,
                   m_extraAmountOnlyOneIngredient = 0,
                   m_amountPerLevel = 0,
                   m_recover = true
                },
                new Piece.Requirement() {
                    m_resItem = _objectDB.GetItemPrefab("Cloudberry").GetComponent<ItemDrop>(),
                    m_amount = 5,
                    m_extraAmountOnlyOneIngredient = 0,
                    m_amountPerLevel = 0,
                    m_recover = true
                }
            };
            Helper.AddToHammer(_objectDB, PrefabsSetup._cloudberryCollector);
        }
    }
}
