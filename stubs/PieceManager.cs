// Working replacement for the PieceManager mod library: loads the plug-in's embedded asset bundle,
// adds its prefabs to the game's scene and puts its build pieces on the Hammer with their costs.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using HarmonyLib;
using UnityEngine;

namespace PieceManager
{
    public enum CraftingTable
    {
        Workbench
    }

    public class CraftingStationList
    {
        public CraftingTable Table { get; private set; }

        public void Set(CraftingTable table) => Table = table;
    }

    public class BuildingPieceCategory
    {
        public string Category { get; private set; }

        public void Set(string category) => Category = category;
    }

    public class RequiredResourcesList
    {
        public List<(string itemName, int amount, bool recover)> Requirements { get; } = new();

        public void Add(string itemName, int amount, bool recover) => Requirements.Add((itemName, amount, recover));
    }

    /// <summary>
    /// Neither field is read here; PieceManager uses them for each piece's config entries, which
    /// this replacement does not create.
    /// </summary>
    public struct SpecialProperties
    {
        public bool AdminOnly;
        public bool NoConfig;
    }

    public class BuildPiece
    {
        public GameObject Prefab { get; }
        public CraftingStationList Crafting { get; } = new();
        public BuildingPieceCategory Category { get; } = new();
        public RequiredResourcesList RequiredItems { get; } = new();
        public SpecialProperties SpecialProperties;

        public BuildPiece(AssetBundle bundle, string prefabName)
        {
            Prefab = PiecePrefabManager.RegisterPrefab(bundle, prefabName);
            PiecePrefabManager.s_buildPieces.Add(this);
        }
    }

    public static class PiecePrefabManager
    {
        private static readonly List<GameObject> s_prefabs = new();
        internal static readonly List<BuildPiece> s_buildPieces = new();

        static PiecePrefabManager()
        {
            Harmony harmony = new("org.bepinex.helpers.PieceManager");
            harmony.Patch(AccessTools.DeclaredMethod(typeof(ZNetScene), "Awake"), prefix: new HarmonyMethod(typeof(PiecePrefabManager), nameof(AddToZNetScene)));
            harmony.Patch(AccessTools.DeclaredMethod(typeof(ObjectDB), "Awake"), postfix: new HarmonyMethod(typeof(PiecePrefabManager), nameof(AddToHammer)));
        }

        /// <summary>Loads the calling assembly's resource &lt;AssemblyName&gt;.&lt;folder&gt;.&lt;file&gt;.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static AssetBundle RegisterAssetBundle(string assetBundleFileName, string folderName = "assets")
        {
            Assembly assembly = Assembly.GetCallingAssembly();
            using Stream stream = assembly.GetManifestResourceStream($"{assembly.GetName().Name}.{folderName}.{assetBundleFileName}");
            return AssetBundle.LoadFromStream(stream);
        }

        public static GameObject RegisterPrefab(AssetBundle assets, string prefabName)
        {
            GameObject prefab = assets.LoadAsset<GameObject>(prefabName);
            s_prefabs.Add(prefab);
            return prefab;
        }

        private static void AddToZNetScene(ZNetScene __instance) => __instance.m_prefabs.AddRange(s_prefabs);

        private static void AddToHammer(ObjectDB __instance)
        {
            PieceTable hammer = __instance.GetItemPrefab("Hammer").GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces;
            foreach (BuildPiece buildPiece in s_buildPieces)
            {
                Piece piece = buildPiece.Prefab.GetComponent<Piece>();
                piece.m_craftingStation = ZNetScene.instance.GetPrefab("piece_" + buildPiece.Crafting.Table.ToString().ToLowerInvariant()).GetComponent<CraftingStation>();
                piece.m_category = buildPiece.Category.Category;
                piece.m_resources = buildPiece.RequiredItems.Requirements.Select(requirement => new Piece.Requirement
                {
                    m_resItem = __instance.GetItemPrefab(requirement.itemName).GetComponent<ItemDrop>(),
                    m_amount = requirement.amount,
                    m_recover = requirement.recover
                }).ToArray();
                hammer.m_pieces.Add(buildPiece.Prefab);
            }
        }
    }
}
