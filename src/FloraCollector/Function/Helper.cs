/*
 * Holds small shared helpers: a readiness check for the game's prefab scene, detection of the
 * Foraging plugin, and a logger wrapper.
 */
namespace FloraCollector.Function;

public static class Helper
{
    public static bool ZNetSceneAwake()
    {
        // Returns true only once the scene exists, has prefabs and can resolve the workbench
        // prefab.
        return ZNetScene.instance != null && ZNetScene.instance.m_prefabs.Count != 0 && ZNetScene.instance.GetPrefab("piece_workbench") != null;
    }

    public static bool CheckForagingMod()
    {
        // Detection uses the plugin GUID in the loaded plugin table.
        if (!BepInEx.Bootstrap.Chainloader.PluginInfos.ContainsKey("org.bepinex.plugins.foraging"))
        {
            return false;
        }
        
        Logging.LogInfo("Foraging mod detected! Applying patch..");
        return true;
    }
}

public static class Logging
{
    /// <summary>
    /// One log source named after the mod serves all four methods.
    /// </summary>
    private static readonly BepInEx.Logging.ManualLogSource MCLogger = BepInEx.Logging.Logger.CreateLogSource(Plugin.modName);

    public static void LogInfo(string info)
    {
        MCLogger.LogInfo(info);
    }

    public static void LogDebug(string debug)
    {
        MCLogger.LogDebug(debug);
    }

    public static void LogWarning(string warning)
    {
        MCLogger.LogWarning(warning);
    }
    
    public static void LogError(string error)
    {
        MCLogger.LogError(error);
    }
}
