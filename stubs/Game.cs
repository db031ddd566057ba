// Plain stand-in for the game, which can't be had here: its classes that the plug-in names, only the
// members that it calls, and the game's own content that the plug-in names (the items, the
// workbench and the pick effects), made here. GameWorld.Start starts the world.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class GameWorld
{
    internal static readonly List<GameObject> s_items = new();
    internal static readonly List<GameObject> s_prefabs = new();

    static GameWorld()
    {
        foreach ((string name, string englishName) in new[] { ("Raspberry", "Raspberries"), ("Blueberries", "Blueberries"), ("Mushroom", "Mushroom"), ("MushroomYellow", "Yellow mushroom"), ("Cloudberry", "Cloudberries"), ("SurtlingCore", "Surtling core"), ("Stone", "Stone"), ("Hammer", "Hammer") })
        {
            ItemDrop item = Prefab(name).AddComponent<ItemDrop>();
            item.m_itemData.m_shared.m_name = "$item_" + name.ToLowerInvariant();
            Localization.instance.AddWord("item_" + name.ToLowerInvariant(), englishName);
            s_items.Add(item.gameObject);
        }

        s_items.Last().GetComponent<ItemDrop>().m_itemData.m_shared.m_buildPieces = new PieceTable();
        Prefab("piece_workbench").AddComponent<CraftingStation>();
        Prefab("sfx_pickable_pick");
        Prefab("vfx_pickable_pick");
    }

    private static GameObject Prefab(string name)
    {
        GameObject prefab = new(name) { m_asset = true };
        s_prefabs.Add(prefab);
        return prefab;
    }

    /// <summary>Starts the world: ZNet, ZNetScene and ObjectDB awake, in that order.</summary>
    public static void Start()
    {
        GameObject world = new("_GameMain");
        world.AddComponent<ZNet>();
        world.AddComponent<ZNetScene>();
        world.AddComponent<ObjectDB>();
    }
}

public class ZNet : MonoBehaviour
{
    public static ZNet instance;

    /// <summary>The game clock, which the host moves forward.</summary>
    public DateTime m_time = new(2000, 1, 1);

    private void Awake() => instance = this;

    public DateTime GetTime() => m_time;
}

public class ZNetScene : MonoBehaviour
{
    public static ZNetScene instance;

    public List<GameObject> m_prefabs = new(GameWorld.s_prefabs);

    private void Awake() => instance = this;

    public GameObject GetPrefab(string name) => m_prefabs.Find(prefab => prefab.name == name);
}

public class ObjectDB : MonoBehaviour
{
    public static ObjectDB instance;

    public List<GameObject> m_items = new(GameWorld.s_items);

    private void Awake() => instance = this;

    public GameObject GetItemPrefab(string name) => m_items.Find(item => item.name == name);
}

/// <summary>A networked object; this peer owns every one, and RPCs reach this peer's handlers.</summary>
public class ZNetView : MonoBehaviour
{
    public const long Everybody = 0L;
    private const long c_localPeer = 1L;

    private ZDO m_zdo;
    private Dictionary<string, Action<long>> m_functions;

    private void Awake()
    {
        m_zdo = new ZDO();
        m_functions = new Dictionary<string, Action<long>>();
    }

    public ZDO GetZDO() => m_zdo;

    public bool IsValid() => m_zdo != null;

    public bool IsOwner() => IsValid();

    public void Register(string name, Action<long> f) => m_functions[name] = f;

    public void InvokeRPC(string method) => InvokeRPC(Everybody, method);

    public void InvokeRPC(long targetPeerID, string method) => m_functions[method](c_localPeer);
}

public class ZDO
{
    private readonly Dictionary<int, object> m_values = new();

    public int GetInt(int hash, int defaultValue = 0) => Get(hash, defaultValue);

    public long GetLong(int hash, long defaultValue = 0L) => Get(hash, defaultValue);

    public float GetFloat(int hash, float defaultValue = 0f) => Get(hash, defaultValue);

    /// <summary>
    /// Every type shares one table here, so reading a value with another type's getter (GetInt on a
    /// hash set as a long) throws on the cast, where the game keeps each type apart and returns the
    /// default.
    /// </summary>
    private T Get<T>(int hash, T defaultValue) => m_values.TryGetValue(hash, out object value) ? (T)value : defaultValue;

    public void Set(int hash, int value, bool okForNotOwner = false) => m_values[hash] = value;

    public void Set(int hash, long value) => m_values[hash] = value;

    public void Set(int hash, float value) => m_values[hash] = value;
}

public static class ZDOVars
{
    public static readonly int s_lastTime = "lastTime".GetStableHashCode();
    public static readonly int s_level = "level".GetStableHashCode();
    public static readonly int s_product = "product".GetStableHashCode();
}

public static class StringExtensionMethods
{
    /// <summary>A hash that stays the same from run to run, unlike string.GetHashCode.</summary>
    public static int GetStableHashCode(this string str)
    {
        // The hashes differ from the game's own stable hash, so a hash matches only hashes made by
        // this method.
        int hash = 17;
        foreach (char c in str)
        {
            hash = unchecked(hash * 31 + c);
        }

        return hash;
    }
}

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new();

    public class ItemData
    {
        public SharedData m_shared = new();

        public class SharedData
        {
            public string m_name = "";
            public PieceTable m_buildPieces;
        }
    }
}

public class PieceTable
{
    public List<GameObject> m_pieces = new();
}

public class Piece : MonoBehaviour
{
    public CraftingStation m_craftingStation;
    public string m_category = "";
    public Requirement[] m_resources = [];

    public class Requirement
    {
        public ItemDrop m_resItem;
        public int m_amount = 1;
        public bool m_recover = true;
    }
}

public class CraftingStation : MonoBehaviour
{
}

public class EffectList
{
    public EffectData[] m_effectPrefabs = [];

    public class EffectData
    {
        public GameObject m_prefab;
        public bool m_enabled = true;
        public int m_variant = -1;
    }

    /// <summary>Instantiates each enabled effect prefab at the position.</summary>
    public GameObject[] Create(Vector3 basePos, Quaternion baseRot, Transform baseParent = null, float scale = 1f, int variant = -1)
    {
        // The parent, scale and variant are ignored here, so every enabled prefab is made; the
        // game's EffectList skips a prefab whose variant does not match the one asked for, and can
        // parent and scale the effects.
        return m_effectPrefabs.Where(effect => effect.m_enabled).Select(effect => UnityEngine.Object.Instantiate(effect.m_prefab, basePos, baseRot)).ToArray();
    }
}

/// <summary>A ward: inside its radius, only a permitted player has access.</summary>
public class PrivateArea : MonoBehaviour
{
    private static readonly List<PrivateArea> m_allAreas = new();

    public float m_radius = 10f;
    public bool m_permitted;

    private void Awake() => m_allAreas.Add(this);

    private void OnDestroy() => m_allAreas.Remove(this);

    public static bool CheckAccess(Vector3 point, float radius = 0f, bool flash = true, bool wardCheck = false)
    {
        // The flash and wardCheck arguments are ignored, and a ward counts whether it is enabled
        // or not, where the game counts only enabled wards.
        return !m_allAreas.Any(area => !area.m_permitted && Vector3.Distance(area.transform.position, point) < area.m_radius + radius);
    }
}

public class Localization
{
    public static Localization instance { get; } = new();

    private readonly Dictionary<string, string> m_translations = new() { ["KEY_Use"] = "E" };

    public void AddWord(string key, string text) => m_translations[key] = text;

    /// <summary>Replaces each $word with its translation.</summary>
    public string Localize(string text)
    {
        // An unknown $word stays as written here, where the game shows it as [word].
        return Regex.Replace(text, @"\$(\w+)", match => m_translations.GetValueOrDefault(match.Groups[1].Value, match.Value));
    }
}

public interface Hoverable
{
    string GetHoverText();

    string GetHoverName();
}

public interface Interactable
{
    bool Interact(Humanoid user, bool hold, bool alt);

    bool UseItem(Humanoid user, ItemDrop.ItemData item);
}

public class Humanoid : MonoBehaviour
{
    private readonly Skills m_skills = new();

    public Skills GetSkills() => m_skills;

    public void RaiseSkill(Skills.SkillType skill, float value = 1f) => m_skills.RaiseSkill(skill, value);
}

public class Skills
{
    public enum SkillType
    {
        None
    }

    public class Skill
    {
        public float m_accumulator;
    }

    public Dictionary<SkillType, Skill> m_skillData = new();

    /// <summary>Creates the skill's entry when it has none.</summary>
    public void RaiseSkill(SkillType skillType, float factor = 1f)
    {
        if (!m_skillData.TryGetValue(skillType, out Skill skill))
        {
            m_skillData[skillType] = skill = new Skill();
        }

        skill.m_accumulator += factor;
    }
}

public static class Utils
{
    public enum IterativeSearchType
    {
        DepthFirst
    }

    public static Transform FindChild(Transform aParent, string aName, IterativeSearchType searchType)
    {
        foreach (Transform child in aParent.m_children)
        {
            Transform found = child.gameObject.name == aName ? child : FindChild(child, aName, searchType);
            if (found)
            {
                return found;
            }
        }

        return null;
    }
}
