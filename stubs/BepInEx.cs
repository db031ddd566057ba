// Plain stand-in for the BepInEx mod loader, which can't be had here: the plug-in attributes, the
// plug-in base class with its config file, the paths, the log and the loaded plug-ins that the
// plug-in reads. The host (the example or the tests) does the loader's part.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin(string GUID, string Name, string Version) : Attribute
    {
        public string GUID { get; } = GUID;
        public string Name { get; } = Name;
        public string Version { get; } = Version;
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency(string DependencyGUID, BepInDependency.DependencyFlags Flags) : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1,
            SoftDependency = 2
        }

        public string DependencyGUID { get; } = DependencyGUID;
        public DependencyFlags Flags { get; } = Flags;
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        /// <summary>The plug-in's own config file, Paths.ConfigPath/&lt;GUID&gt;.cfg.</summary>
        protected ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));
        }
    }

    public static class Paths
    {
        /// <summary>The folder of the config files; the host may set it.</summary>
        public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }

    public static class ThreadingHelper
    {
        /// <summary>None here: file events are handled on the watcher's thread.</summary>
        public static ISynchronizeInvoke SynchronizingObject => null;
    }
}

namespace BepInEx.Bootstrap
{
    public class PluginInfo
    {
    }

    public static class Chainloader
    {
        /// <summary>The plug-ins loaded so far, by GUID; the host fills it.</summary>
        public static Dictionary<string, PluginInfo> PluginInfos { get; } = new();
    }
}

namespace BepInEx.Logging
{
    public static class Logger
    {
        public static ManualLogSource CreateLogSource(string sourceName) => new(sourceName);
    }

    public class ManualLogSource(string sourceName)
    {
        public string SourceName { get; } = sourceName;

        public void LogInfo(object data) => Log("Info", data);

        public void LogDebug(object data) => Log("Debug", data);

        public void LogWarning(object data) => Log("Warning", data);

        public void LogError(object data) => Log("Error", data);

        private void Log(string level, object data) => Console.WriteLine($"[{level}:{SourceName}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile(string configPath)
    {
        private readonly List<ConfigEntryBase> m_entries = new();

        public string ConfigFilePath { get; } = configPath;

        /// <summary>Takes the value already in the file, else the default, then saves.</summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription)
        {
            // Binding the same section and key again adds a second entry here, where BepInEx
            // returns the entry already bound.
            ConfigEntry<T> entry = new(section, key, defaultValue, configDescription);
            if (Read().TryGetValue((section, key), out string text))
            {
                entry.SetSerializedValue(text);
            }

            m_entries.Add(entry);
            Save();
            return entry;
        }

        /// <summary>Reads the file again and sets each bound entry; a value that can't be parsed throws.</summary>
        public void Reload()
        {
            Dictionary<(string, string), string> values = Read();
            foreach (ConfigEntryBase entry in m_entries)
            {
                if (values.TryGetValue((entry.Section, entry.Key), out string text))
                {
                    entry.SetSerializedValue(text);
                }
            }
        }

        public void Save()
        {
            StringBuilder text = new();
            // Only bound entries are written, each with its description and value, so a key in the
            // file with no bound entry is dropped; BepInEx keeps such orphaned entries.
            foreach (IGrouping<string, ConfigEntryBase> section in m_entries.GroupBy(entry => entry.Section))
            {
                text.AppendLine($"[{section.Key}]").AppendLine();
                foreach (ConfigEntryBase entry in section)
                {
                    text.AppendLine($"## {entry.Description.Description}").AppendLine($"{entry.Key} = {entry.GetSerializedValue()}").AppendLine();
                }
            }

            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            File.WriteAllText(ConfigFilePath, text.ToString());
        }

        private Dictionary<(string, string), string> Read()
        {
            Dictionary<(string, string), string> values = new();
            string section = "";
            foreach (string line in File.Exists(ConfigFilePath) ? File.ReadAllLines(ConfigFilePath) : [])
            {
                string trimmed = line.Trim();
                if (trimmed.StartsWith('[') && trimmed.EndsWith(']'))
                {
                    section = trimmed[1..^1];
                }
                else if (!trimmed.StartsWith('#') && trimmed.Contains('='))
                {
                    string[] pair = trimmed.Split('=', 2);
                    values[(section, pair[0].Trim())] = pair[1].Trim();
                }
            }

            return values;
        }
    }

    public abstract class ConfigEntryBase(string section, string key, ConfigDescription description)
    {
        public string Section { get; } = section;
        public string Key { get; } = key;
        public ConfigDescription Description { get; } = description;

        public abstract string GetSerializedValue();

        public abstract void SetSerializedValue(string value);
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private T m_value;

        public event EventHandler SettingChanged;

        internal ConfigEntry(string section, string key, T defaultValue, ConfigDescription description) : base(section, key, description)
        {
            Value = defaultValue;
        }

        /// <summary>Clamped through the description's acceptable values; raises SettingChanged when it changes.</summary>
        public T Value
        {
            get => m_value;
            set
            {
                value = Description.AcceptableValues is { } acceptable ? (T)acceptable.Clamp(value) : value;
                if (EqualityComparer<T>.Default.Equals(m_value, value))
                {
                    return;
                }

                // Setting a value does not save the file here, where BepInEx saves it by default.
                m_value = value;
                SettingChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public override string GetSerializedValue() => Convert.ToString(Value, CultureInfo.InvariantCulture);

        public override void SetSerializedValue(string value)
        {
            // A value that does not parse throws here, where BepInEx logs a warning and ignores
            // the value.
            Value = typeof(T).IsEnum ? (T)Enum.Parse(typeof(T), value) : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
    }

    public class ConfigDescription(string description, AcceptableValueBase acceptableValues = null, params object[] tags)
    {
        public string Description { get; } = description;
        public AcceptableValueBase AcceptableValues { get; } = acceptableValues;
        public object[] Tags { get; } = tags;
    }

    public abstract class AcceptableValueBase
    {
        public abstract object Clamp(object value);
    }

    /// <summary>
    /// No check that the minimum is below the maximum, which BepInEx makes in its constructor.
    /// </summary>
    public class AcceptableValueRange<T>(T minValue, T maxValue) : AcceptableValueBase where T : IComparable
    {
        public T MinValue { get; } = minValue;
        public T MaxValue { get; } = maxValue;

        public override object Clamp(object value)
        {
            T given = (T)value;
            return given.CompareTo(MinValue) < 0 ? MinValue : given.CompareTo(MaxValue) > 0 ? MaxValue : given;
        }
    }
}
