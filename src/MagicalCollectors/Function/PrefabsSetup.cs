/*
 * Loads the embedded asset bundle and pulls the five collector prefabs out of it into public
 * static fields that RegisterPrefabs reads, so Init must run before any RegisterPrefabs method.
 * Each prefab gets a Collector component if the bundle did not already include one, so later
 * GetComponent<Collector>() calls in RegisterPrefabs have a component to configure.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using FloraCollector.Function;

namespace MagicalCollectors.Function
{
    public static class PrefabsSetup
    {
        /// <summary>
        /// Stays loaded after Init, because RegisterPrefabs.RegisterEffects loads further assets
        /// from it.
        /// </summary>
        public static AssetBundle _collectorBundle;

        public static GameObject _raspberryCollector;
        public static GameObject _blueberryCollector;
        public static GameObject _mushroomCollector;
        public static GameObject _mushroomYellowCollector;
        public static GameObject _cloudberryCollector;

        public static void Init()
        {
            _collectorBundle = GetAssetBundleFromResources("magiccollectors");

            _raspberryCollector = _collectorBundle.LoadAsset<GameObject>("BMC_RaspberryCollector");
            // A Unity object converts to false when missing, so the component is added only when
            // absent and never twice.
            if (!_raspberryCollector.GetComponent<Collector>())
            {
                _raspberryCollector.AddComponent<Collector>();
            }

            _blueberryCollector = _collectorBundle.LoadAsset<GameObject>("BMC_BlueberryCollector");
            if (!_blueberryCollector.GetComponent<Collector>())
            {
                _blueberryCollector.AddComponent<Collector>();
            }

            _mushroomCollector = _collectorBundle.LoadAsset<GameObject>("BMC_MushroomCollector");
            if (!_mushroomCollector.GetComponent<Collector>())
            {
                _mushroomCollector.AddComponent<Collector>();
            }

            _mushroomYellowCollector = _collectorBundle.LoadAsset<GameObject>("BMC_MushroomYellowCollector");
            if (!_mushroomYellowCollector.GetComponent<Collector>())
            {
                _mushroomYellowCollector.AddComponent<Collector>();
            }

            _cloudberryCollector = _collectorBundle.LoadAsset<GameObject>("BMC_CloudberryCollector");
            if (!_cloudberryCollector.GetComponent<Collector>())
            {
                _cloudberryCollector.AddComponent<Collector>();
            }
        }

        /// <summary>
        /// Single throws unless exactly one embedded resource name ends with the given text, so a
        /// missing resource or a second match stops loading here instead of picking one at random.
        /// </summary>
        private static AssetBundle GetAssetBundleFromResources(string filename)
        {
            var execAssembly = Assembly.GetExecutingAssembly();
            var resourceName = execAssembly.GetManifestResourceNames().Single(x => x.EndsWith(filename));

            using (var stream = execAssembly.GetManifestResourceStream(resourceName))
            {
                return AssetBundle.LoadFromStream(stream);
            }
        }
    }
}
