/*
 * Mod entry point. It binds the configuration entries and hands them to ServerSync, checks for the
 * Foraging plugin, and registers the collector pieces. It then applies every Harmony patch in the
 * assembly and starts watching the config file. The order in Awake matters, since SetupPrefabs and
 * the patches read the config entries bound first.
 */
using System.IO;
using System.Reflection;

namespace FloraCollector;

using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using ServerSync;
using LocalizationManager;
using Function;
using BepInEx.Bootstrap;

[BepInPlugin(modGUID, modName, modVersion)]
[BepInDependency("org.bepinex.plugins.foraging", BepInDependency.DependencyFlags.SoftDependency)]
public class Plugin : BaseUnityPlugin
{
    private static string configFileName = $"{modGUID}.cfg";
    private static string configFileFullPath = Paths.ConfigPath + Path.DirectorySeparatorChar + configFileName;
    
    private const string modGUID = "seltetor.FloraCollector";
    public const string modName = "FloraCollector";
    public const string modAuthor = "seltetor";
    public const string modVersion = "1.0.3";
    public const string modLink = "https://valheim.thunderstore.io/package/seltetor/FloraCollector/";

    /// <summary>
    /// Binds an entry, tags its description with whether it syncs with the server, and registers it
    /// with ServerSync before returning it.
    /// </summary>
    ConfigEntry<T> config<T>(string group, string name, T value, ConfigDescription description, bool synchronizedConfig = true)
    {
        ConfigDescription extendedDescription = new ConfigDescription(description.Description + (synchronizedConfig ? " [Synced with Server]" : " [Not Synced with Server]"), description.AcceptableValues, description.Tags);
        ConfigEntry<T> configEntry = base.Config.Bind(group, name, value, extendedDescription);
        _configSync.AddConfigEntry(configEntry).SynchronizedConfig = synchronizedConfig;
        return configEntry;
    }

    private void ConfigWatcher() 
    {
        // Watches the config folder for this mod's file. Edits, creation and renames all trigger a
        // reload.
        System.IO.FileSystemWatcher configWatcher = new(BepInEx.Paths.ConfigPath, configFileName);
        configWatcher.Changed += (sender, eventArgs) => OnConfigChanged(sender, eventArgs);
        configWatcher.Created += (sender, eventArgs) => OnConfigChanged(sender, eventArgs);
        configWatcher.Renamed += (sender, eventArgs) => OnConfigChanged(sender, eventArgs);
        configWatcher.IncludeSubdirectories = true;
        // Events are raised through BepInEx's synchronizing object rather than on the watcher's
        // own thread.
        configWatcher.SynchronizingObject = BepInEx.ThreadingHelper.SynchronizingObject;
        configWatcher.EnableRaisingEvents = true;
    }
    
    private void OnConfigChanged(object sender, FileSystemEventArgs e)
    {
        // A rename can leave no file at the path, in which case nothing is reloaded.
        if (!File.Exists(configFileFullPath))
        {
            return;
        }

        try
        {
            Logging.LogDebug("OnConfigChanged called..");
            // A failed reload is only logged, and the exception is swallowed.
            base.Config.Reload();
        }
        catch
        {
            Logging.LogError($"There was an issue loading your {configFileName}");
            Logging.LogError("Please check your config entries for spelling and format!");
        }
    }

    private static readonly Harmony _harmony = new(modGUID);

    // ServerSync configuration
    private static readonly ConfigSync _configSync = new(modGUID)
        { DisplayName = modName, CurrentVersion = modVersion, MinimumRequiredVersion = modVersion };
    // General configuration
    private static ConfigEntry<Toggle> _serverConfigLocked = null!;
    /// <summary>
    /// Seconds per unit, from 600 to 2400. Read by SetupPrefabs and the Collector Awake patch.
    /// </summary>
    public static ConfigEntry<float> _secPerUnit = null!;
    /// <summary>
    /// Unit cap, from 1 to 10. Interact_Prefix also compares against it to decide whether an
    /// extraction is full.
    /// </summary>
    public static ConfigEntry<int> _maxProduct = null!;
    /// <summary>
    /// Bound only when Foraging is present, so it is read only behind _hasForagingMod.
    /// </summary>
    public static ConfigEntry<float> _expAmount = null!;
    
    public static bool _hasForagingMod = false; // Check if you user has Foraging mod or not

    public void Awake()
    {
        Localizer.Load();

        // While this is on, only server admins can change the synced entries.
        _serverConfigLocked = config("1- ServerSync", "Lock Configuration", Toggle.On, new ConfigDescription("If On, the configuration is locked and can be changed by server admins only."));
        _configSync.AddLockingConfigEntry(_serverConfigLocked);

        // General options
        _secPerUnit = config("2- General", "Duration", 1200f, new ConfigDescription("How long does the collector would take to transmute the item.", new AcceptableValueRange<float>(600f, 2400F)));
        _maxProduct = config("2- General", "Max Capacity", 4, new ConfigDescription("Maximum capacity.", new AcceptableValueRange<int>(1, 10)));

        // Must be set before the patches apply, since Interact_Prefix checks this flag on every
        // interaction.
        _hasForagingMod = Helper.CheckForagingMod();

        if (_hasForagingMod)
        {
            _expAmount = config("3- Foraging", "Exp Amount", 1f,
                new ConfigDescription(
                    "Exp amount given to Foraging Skill (If Installed) when extracting a full flora collector.",
                    new AcceptableValueRange<float>(0.01f, 1f)));
        }

        // Registers the pieces after config binding, since the Set methods later copy these
        // values.
        SetupPrefabs.Init();
        
        _harmony.PatchAll(Assembly.GetExecutingAssembly());

        // Started last, once every entry it might reload is bound.
        ConfigWatcher();
    }

    private void OnDestroy()
    {
        // Writes the current values back to the config file when the plugin is destroyed.
        Config.Save();
    }
}

/// <summary>
/// Values for the server lock entry.
/// </summary>
public enum Toggle
{
    On,
    Off
}
