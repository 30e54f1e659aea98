// Stand-in for Unity (UnityEngine and its Networking, AddressableAssets and Rendering namespaces): a plain object
// model with components and child transforms, Instantiate, one fixed frame at a time, an asset bundle read from a
// name list, the four vanilla Addressables Broly loads, and Debug.Log to the console. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public static implicit operator bool(Object o)
        {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        /// <summary>
        /// Unity names the copy after the original with " (Clone)" added, calls only Awake at once
        /// and defers Start until just before the copy's first update. Here the copy keeps the
        /// original's name, and Copy sends Start right after Awake.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return GameObject.Copy(original, false, position, rotation);
        }

        /// <summary>
        /// Destruction takes effect at once here. Unity delays it until the end of the current
        /// frame, so there an object destroyed mid-frame still tests true until then.
        /// </summary>
        public static void Destroy(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (var child in go.transform.children.ToList())
                {
                    Destroy(child.gameObject);
                }
                go.components.ForEach(c => c.destroyed = true);
                GameObject.all.Remove(go);
            }
            else if (obj is Component)
            {
                ((Component)obj).gameObject.components.Remove((Component)obj);
            }
            obj.destroyed = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.all.Where(g => g.live).SelectMany(g => g.components.Cast<Object>().Prepend(g)).OfType<T>().ToArray();
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();
        internal bool isPrefab;
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            all.Add(this);
        }

        public Transform transform { get; }

        internal bool live => !destroyed && !transform.root.gameObject.isPrefab;

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            // Unity calls Awake on a new component at once, but calls Start later and only if the
            // component is enabled. Here both run inside AddComponent.
            if (live)
            {
                component.Send("Awake");
                component.Send("Start");
            }
            return component;
        }

        public T GetComponent<T>() where T : class
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T[] GetComponents<T>() where T : class
        {
            return components.OfType<T>().ToArray();
        }

        public T GetComponentInChildren<T>() where T : class
        {
            return GetComponent<T>() ?? transform.children.Select(c => c.gameObject.GetComponentInChildren<T>()).FirstOrDefault(c => c != null);
        }

        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            // Unity's primitive also gets a mesh filter, a mesh renderer and a collider; here it
            // has only a Renderer.
            var primitive = new GameObject(type.ToString());
            primitive.AddComponent<Renderer>();
            return primitive;
        }

        // A copy of the whole tree; references into the tree point at their copies. Prefabs get no messages.
        internal static GameObject Copy(GameObject original, bool prefab, Vector3 position, Quaternion rotation)
        {
            var map = new Dictionary<Object, Object>();
            var root = CopyTree(original, map);
            foreach (var pair in map.Where(p => p.Key is Component).ToList())
            {
                CopyFields(pair.Key, pair.Value, map);
            }
            root.isPrefab = prefab;
            root.transform.position = position;
            root.transform.rotation = rotation;
            var copies = map.Values.OfType<Component>().ToList();
            if (!prefab)
            {
                copies.ForEach(c => c.Send("Awake"));
                // Unity sends Start only to enabled behaviours. Send runs whatever it is given, so
                // a copied component whose enabled field is false still gets Start here.
                copies.ForEach(c => c.Send("Start"));
            }
            return root;
        }

        static GameObject CopyTree(GameObject original, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name) { layer = original.layer };
            map[original] = copy;
            foreach (var component in original.components)
            {
                var clone = component is Transform ? copy.transform : (Component)Activator.CreateInstance(component.GetType(), true);
                if (clone != copy.transform)
                {
                    clone.gameObject = copy;
                    copy.components.Add(clone);
                }
                map[component] = clone;
            }
            foreach (var child in original.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform);
            }
            return copy;
        }

        /// <summary>
        /// Unity copies serializable plain classes by value and also remaps references to the
        /// copied tree inside arrays and lists. Here any other reference value is shared with the
        /// original. Arrays and lists get a shallow copy whose elements still point into the
        /// original tree.
        /// </summary>
        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!(field.IsPublic || field.IsDefined(typeof(SerializeField), false)) || field.IsNotSerialized || field.IsInitOnly)
                    {
                        continue;
                    }
                    var value = field.GetValue(from);
                    Object mapped;
                    if (value is Object && map.TryGetValue((Object)value, out mapped))
                    {
                        value = mapped;
                    }
                    else if (value is Array)
                    {
                        value = ((Array)value).Clone();
                    }
                    else if (value is IList)
                    {
                        value = Activator.CreateInstance(value.GetType(), value);
                    }
                    field.SetValue(to, value);
                }
            }
        }
    }

    public class Component : Object
    {
        static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }

        internal void Send(string message)
        {
            var key = GetType().FullName + "." + message;
            MethodInfo method;
            if (!messages.TryGetValue(key, out method))
            {
                for (var type = GetType(); method == null && type != typeof(Component); type = type.BaseType)
                {
                    method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[key] = method;
            }
            method?.Invoke(this, null);
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();

        // Children follow their parent's position; rotation is each transform's own.
        public Vector3 position
        {
            // Unity's world position also applies the parent's rotation and scale, and Unity
            // composes rotation with the parent's. Here only the positions add up.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Vector3 forward => rotation * Vector3.forward;

        public Transform root => parent == null ? this : parent.root;

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string childName)
        {
            // Unity's Find also accepts a slash-separated path through nested children. Here it
            // finds only a direct child whose name matches the whole string.
            return children.Find(c => c.gameObject.name == childName);
        }

        /// <summary>
        /// Unity's SetParent keeps the world position by default and adjusts the local one. Here
        /// localPosition is kept, so the world position moves by the new parent's position.
        /// </summary>
        public void SetParent(Transform newParent)
        {
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
        }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor;
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Unity sets the trigger parameter that drives the animator's transitions; here the
        /// trigger is only logged.
        /// </summary>
        public void SetTrigger(string triggerName)
        {
            Debug.Log("[" + gameObject.name + "] animator trigger " + triggerName);
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Unity also calls the new instance's Awake and OnEnable; here only the constructor runs.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Activator.CreateInstance(typeof(T), true);
        }
    }

    public class Material : Object
    {
    }

    public class Texture : Object
    {
    }

    public class Texture2D : Texture
    {
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; } = new Texture2D();
    }

    public enum PrimitiveType
    {
        Sphere
    }

    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // The placeholder bundle is a list of asset names, one a line; each loads as a blank asset.
        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            foreach (var line in new StreamReader(stream).ReadToEnd().Split('\n').Select(l => l.Trim()).Where(l => l != ""))
            {
                bundle.assets[line] = null;
            }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (!assets.ContainsKey(name))
            {
                return null;
            }
            if (assets[name] == null)
            {
                var asset = typeof(T) == typeof(GameObject) ? new GameObject { isPrefab = true } : (Object)Activator.CreateInstance(typeof(T), true);
                asset.name = name;
                assets[name] = asset;
            }
            return (T)assets[name];
        }
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;

        // Stand-in only: runs one fixed frame, FixedUpdate on every enabled component of every live object.
        public static void Step()
        {
            foreach (var component in GameObject.all.Where(g => g.live).SelectMany(g => g.components).ToList())
            {
                if (!component.destroyed && component.gameObject.live && component is Behaviour && ((Behaviour)component).enabled)
                {
                    component.Send("FixedUpdate");
                }
            }
        }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        /// <summary>
        /// This seeds System.Random, so a given seed yields a different sequence than in Unity.
        /// </summary>
        public static void InitState(int seed)
        {
            random = new System.Random(seed);
        }

        public static int Range(int min, int max)
        {
            return random.Next(min, max);
        }

        /// <summary>
        /// Unity's float Range can return max. NextDouble stays below 1, so here max is never
        /// reached.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (float)random.NextDouble() * (max - min);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color green => new Color(0f, 1f, 0f);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 left => new Vector3(-1f, 0f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);

        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        /// <summary>
        /// Unity returns zero for any magnitude below about 1e-5, not only at exactly zero.
        /// </summary>
        public Vector3 normalized => magnitude > 0f ? this / magnitude : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        /// <summary>
        /// Unity returns 0 when either vector is near zero. Here a zero vector normalizes to zero,
        /// the dot product is 0, and the result is 90.
        /// </summary>
        public static float Angle(Vector3 from, Vector3 to)
        {
            var cos = Dot(from.normalized, to.normalized);
            return (float)(Math.Acos(Math.Max(-1f, Math.Min(1f, cos))) * 180.0 / Math.PI);
        }

        public override string ToString() => string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0}, {2:0.0})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            var half = angle * Math.PI / 360.0;
            var a = axis.normalized * (float)Math.Sin(half);
            return new Quaternion(a.x, a.y, a.z, (float)Math.Cos(half));
        }

        // Yaw about up, then pitch about right, so that forward becomes the given direction.
        public static Quaternion LookRotation(Vector3 forward)
        {
            var f = forward.normalized;
            var yaw = Math.Atan2(f.x, f.z) / 2;
            var pitch = -Math.Asin(Math.Max(-1f, Math.Min(1f, f.y))) / 2;
            float sy = (float)Math.Sin(yaw), cy = (float)Math.Cos(yaw), sp = (float)Math.Sin(pitch), cp = (float)Math.Cos(pitch);
            return new Quaternion(cy * sp, sy * cp, -sy * sp, cy * cp);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var u = new Vector3(q.x, q.y, q.z);
            var t = 2f * Vector3.Cross(u, v);
            return v + q.w * t + Vector3.Cross(u, t);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        /// <summary>
        /// This is always true here. In the game it is true only on the host or a dedicated server,
        /// so code gated on it always runs as if on the server.
        /// </summary>
        public static bool active => true;
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Unity's enum also has TwoSided and ShadowsOnly.
    /// </summary>
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine.AddressableAssets
{
    using RoR2.Projectile;

    public struct AsyncOperationHandle<T>
    {
        internal T result;

        /// <summary>
        /// The handle is already complete when returned. Unity's handle loads asynchronously, and
        /// its WaitForCompletion blocks until the load finishes.
        /// </summary>
        public T WaitForCompletion() => result;
    }

    public static class Addressables
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        // The vanilla assets Broly loads, each a plain object with the parts Broly reads; any other key is an error.
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key) where T : Object
        {
            var path = (string)key;
            Object asset;
            if (!loaded.TryGetValue(path, out asset))
            {
                asset = Create(path);
                asset.name = Path.GetFileNameWithoutExtension(path);
                loaded[path] = asset;
            }
            return new AsyncOperationHandle<T> { result = (T)asset };
        }

        static Object Create(string path)
        {
            switch (path)
            {
                case "RoR2/Base/GreaterWisp/OmniExplosionVFXGreaterWisp.prefab":
                    return new GameObject { isPrefab = true };
                case "RoR2/Base/ElectricWorm/ElectricWormSeekerGhost.prefab":
                    var ghost = new GameObject { isPrefab = true };
                    new GameObject("Trail").AddComponent<TrailRenderer>().transform.SetParent(ghost.transform);
                    return ghost;
                case "RoR2/Base/ElectricWorm/ElectricWormSeekerProjectile.prefab":
                    var projectile = new GameObject { isPrefab = true };
                    projectile.AddComponent<ProjectileController>();
                    projectile.AddComponent<ProjectileImpactExplosion>();
                    projectile.AddComponent<AkEvent>().triggerList.Add(1281810935);
                    projectile.AddComponent<ProjectileSteerTowardTarget>();
                    projectile.AddComponent<ProjectileDirectionalTargetFinder>();
                    return projectile;
                case "RoR2/DLC1/GameModes/InfiniteTowerRun/InfiniteTowerAssets/matDistantPlanetShieldBackdrop.mat":
                    return new Material();
                default:
                    throw new KeyNotFoundException("InvalidKeyException: no asset at " + path);
            }
        }
    }
}
