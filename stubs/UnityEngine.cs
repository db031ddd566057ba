// Plain stand-in for the Unity engine, which can't be had here: only the members that the plug-in,
// the other stand-ins, the example and the tests call, with the engine rules that the code rests on.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name = "";

        public static implicit operator bool(Object exists) => exists is not null;

        /// <summary>
        /// Copies the whole hierarchy with each component's fields, points the fields that referred
        /// into the original at the copy's own objects, then runs Awake on the copy's components.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            Dictionary<Object, Object> copies = new();
            GameObject copy = Copy(source, copies);
            copy.name = source.name + "(Clone)";
            copy.transform.position = position;

            foreach (Component component in copies.Values.OfType<Component>())
            {
                for (Type type = component.GetType(); type != typeof(Object); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.GetValue(component) is Object reference && copies.TryGetValue(reference, out Object own))
                        {
                            field.SetValue(component, own);
                        }
                    }
                }
            }

            foreach (Component component in copies.Values.OfType<Component>())
            {
                Call(component, "Awake");
            }

            return (T)copies[original];
        }

        private static GameObject Copy(GameObject source, Dictionary<Object, Object> copies)
        {
            GameObject copy = new(source.name);
            copy.SetActive(source.activeSelf);
            copy.transform.localPosition = source.transform.localPosition;
            copies[source] = copy;
            copies[source.transform] = copy.transform;

            foreach (Component component in source.m_components)
            {
                Component own = (Component)component.MemberwiseClone();
                copy.m_components.Add(own);
                copies[component] = own;
            }

            foreach (Transform child in source.transform.m_children)
            {
                Copy(child.gameObject, copies).transform.parent = copy.transform;
            }

            return copy;
        }

        /// <summary>
        /// Runs OnDestroy on the object's components and its children's, as the engine does when
        /// the game quits, and takes them out of the scene.
        /// </summary>
        public static void Destroy(GameObject gameObject)
        {
            foreach (Component component in gameObject.m_components)
            {
                Call(component, "OnDestroy");
            }

            foreach (Transform child in gameObject.transform.m_children.ToList())
            {
                Destroy(child.gameObject);
            }

            GameObject.s_scene.Remove(gameObject);
        }

        /// <summary>The objects of a type in the scene; prefabs loaded as assets are not in it.</summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.s_scene.Where(g => !g.m_asset).SelectMany(g => g.m_components.Prepend<Object>(g)).OfType<T>().ToArray();
        }

        /// <summary>Calls a message method such as Awake by name, whatever its visibility.</summary>
        internal static void Call(Component component, string methodName)
        {
            for (Type type = component.GetType(); type != typeof(Component); type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, Type.EmptyTypes);
                if (method != null)
                {
                    method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null);
                    return;
                }
            }
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> s_scene = new();

        /// <summary>Set on prefabs loaded from a bundle or made as game content: Awake does not run on them.</summary>
        internal bool m_asset;
        internal readonly List<Component> m_components = new();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            s_scene.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            m_components.Add(component);
            if (!m_asset)
            {
                Call(component, "Awake");
            }

            return component;
        }

        public T GetComponent<T>() where T : Component => m_components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>() where T : Component
        {
            return GetComponent<T>() ?? transform.m_children.Select(child => child.gameObject.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();

        public T GetComponentInChildren<T>() where T : Component => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        private Transform m_parent;
        internal readonly List<Transform> m_children = new();

        public Vector3 localPosition;

        public Transform parent
        {
            get => m_parent;
            set
            {
                m_parent?.m_children.Remove(this);
                m_parent = value;
                value?.m_children.Add(this);
            }
        }

        /// <summary>The parent's position plus the transform's own.</summary>
        public Vector3 position
        {
            get => (m_parent ? m_parent.position : default) + localPosition;
            set => localPosition = value - (m_parent ? m_parent.position : default);
        }
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Calls the method once at once; the host calls it again as the engine would.</summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Call(this, methodName);
    }

    public class Collider : Component
    {
    }

    /// <summary>
    /// Reads the placeholder bundle format: comment lines start with #, and each other line is a
    /// prefab's name, the component types it carries and its child objects, each written /name.
    /// </summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, GameObject> m_assets = new();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            AssetBundle bundle = new();
            using StreamReader reader = new(stream);
            for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith('#'))
                {
                    continue;
                }

                GameObject prefab = new(words[0]) { m_asset = true };
                foreach (string word in words.Skip(1))
                {
                    if (word.StartsWith('/'))
                    {
                        new GameObject(word[1..]) { m_asset = true }.transform.parent = prefab.transform;
                    }
                    else
                    {
                        prefab.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(word)).First(type => type != null));
                    }
                }

                bundle.m_assets[prefab.name] = prefab;
            }

            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object => m_assets.GetValueOrDefault(name) as T;
    }

    public struct Vector2(float x, float y)
    {
        public float x = x;
        public float y = y;

        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
    }

    public struct Vector3(float x, float y, float z)
    {
        public float x = x;
        public float y = y;
        public float z = z;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);

        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);

        public static float Distance(Vector3 a, Vector3 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => default;
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);

        public static int FloorToInt(float f) => (int)MathF.Floor(f);

        public static int Abs(int value) => Math.Abs(value);
    }

    public static class Random
    {
        private static readonly System.Random s_random = new();

        /// <summary>A random point inside a circle of radius 1.</summary>
        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = s_random.NextDouble() * 2 * Math.PI;
                double radius = Math.Sqrt(s_random.NextDouble());
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }

    public static class Time
    {
        /// <summary>The time the last frame took; this stand-in draws no frames.</summary>
        public static float deltaTime => 0f;
    }
}
