// Working replacement for the LocalizationManager mod library: loads the calling plug-in's embedded
// English translations into the game's Localization.
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using YamlDotNet.Serialization;

namespace LocalizationManager
{
    public static class Localizer
    {
        /// <summary>Reads the calling plug-in's resource translations/English.yml and adds each key.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Load()
        {
            Assembly assembly = Assembly.GetCallingAssembly();
            using StreamReader reader = new(assembly.GetManifestResourceStream($"{assembly.GetName().Name}.translations.English.yml"));
            foreach ((string key, string text) in new DeserializerBuilder().Build().Deserialize<Dictionary<string, string>>(reader))
            {
                Localization.instance.AddWord(key, text);
            }
        }
    }
}
