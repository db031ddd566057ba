// Plain stand-in for the ServerSync mod library, whose work is syncing config with a game server,
// which there isn't here: it keeps the entries it is given.
using System;
using System.Collections.Generic;
using BepInEx.Configuration;

namespace ServerSync
{
    public class ConfigSync(string name)
    {
        public string Name { get; } = name;
        public string DisplayName { get; set; }
        public string CurrentVersion { get; set; }
        public string MinimumRequiredVersion { get; set; }
        public List<object> ConfigEntries { get; } = new();
        public object LockingConfigEntry { get; private set; }

        public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
        {
            SyncedConfigEntry<T> syncedEntry = new(configEntry);
            ConfigEntries.Add(syncedEntry);
            return syncedEntry;
        }

        public void AddLockingConfigEntry<T>(ConfigEntry<T> lockingConfig) where T : IConvertible => LockingConfigEntry = lockingConfig;
    }

    public class SyncedConfigEntry<T>(ConfigEntry<T> sourceConfig)
    {
        public ConfigEntry<T> SourceConfig { get; } = sourceConfig;
        public bool SynchronizedConfig { get; set; } = true;
    }
}
