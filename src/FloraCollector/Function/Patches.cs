using HarmonyLib;
using UnityEngine;

namespace FloraCollector.Function;

[HarmonyPatch]
public class Patches
{
    /// <summary>
    /// Runs after ZNetScene.Awake, once the vanilla product and effect prefabs can be looked up by
    /// name.
    /// </summary>
    [HarmonyPostfix]
    [HarmonyPatch(typeof(ZNetScene), "Awake")]
    static void Awake_Postfix(ZNetScene __instance)
    {
        SetupPrefabs.SetCloudberryCollector(__instance);
        SetupPrefabs.SetBlueberryCollector(__instance);
        SetupPrefabs.SetMushroomCollector(__instance);
        SetupPrefabs.SetRaspberryCollector(__instance);
        SetupPrefabs.SetMushroomYellowCollector(__instance);
    }
    
    /// <summary>
    /// Runs before Collector.Awake so the synced config values are applied before the first tick.
    /// </summary>
    [HarmonyPrefix]
    [HarmonyPatch(typeof(Collector), nameof(Collector.Awake))]
    static void Awake_Prefix(ref float ___m_secPerUnit, ref int ___m_maxProduct, Collector __instance)
    {
        // Each instance adds a handler to the static config event, which keeps a reference to that
        // instance after it is destroyed.
        Plugin._secPerUnit.SettingChanged += (_, _) =>
        {
            __instance.m_secPerUnit = Plugin._secPerUnit.Value;
        };
        
        ___m_secPerUnit = Plugin._secPerUnit.Value;

        Plugin._maxProduct.SettingChanged += (_, _) =>
        {
            __instance.m_maxProduct = Plugin._maxProduct.Value;
        };
        
        ___m_maxProduct = Plugin._maxProduct.Value;
    }

    [HarmonyPatch(typeof(Collector), nameof(Collector.Interact))]
    [HarmonyPrefix]
    private static void Interact_Prefix(ref Collector __instance, Humanoid character, bool repeat)
    {
        if (!Plugin._hasForagingMod)
        {
            return;
        }
        
        // Experience is given only when the collector is at full capacity and the extraction takes
        // place (no held key, ward access); the check runs before the extraction empties it.
        if (repeat || !PrivateArea.CheckAccess(__instance.transform.position, 0f, false, false) || __instance.GetLevel() < Plugin._maxProduct.Value)
        {
            return;
        }

        // The skill key is the absolute value of the stable hash of "Foraging"; it is raised by its
        // type, so a player who has never gained the skill gets it too.
        character.RaiseSkill((Skills.SkillType)Mathf.Abs("Foraging".GetStableHashCode()), Plugin._expAmount.Value);
    }
}
