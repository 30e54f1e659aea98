// Stand-ins for Broly's loaders and APIs: BepInEx (plugin attributes, a real .cfg ConfigFile), R2API (content,
// language, prefab and sound bank lists), MMHOOK (the HealthComponent.TakeDamage hook) and Wwise (sounds are logged).
// Not their code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using EntityStates;
using RoR2;
using RoR2.Skills;
using UnityEngine;

public static class AkSoundEngine
{
    /// <summary>
    /// This stub only logs the event id and returns it, where Wwise plays the event and returns a
    /// playing id.
    /// </summary>
    public static uint PostEvent(uint eventId, GameObject gameObject)
    {
        Debug.Log("[" + gameObject.name + "] sound " + eventId);
        return eventId;
    }
}

public class AkTriggerHandler : MonoBehaviour
{
    public List<int> triggerList = new List<int>();
}

public class AkEvent : AkTriggerHandler
{
}

namespace BepInEx
{
    public class BaseUnityPlugin : MonoBehaviour
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// The arguments are ignored here; BepInEx keeps the GUID, name and version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags
        {
            HardDependency = 1,
            SoftDependency = 2
        }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
        }
    }

    public static class Paths
    {
        // BepInEx/config under the working directory unless set elsewhere.
        public static string ConfigPath = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public ConfigEntry(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Read-only here, while BepInEx's ConfigEntry&lt;T&gt;.Value can also be set at run time.
        /// </summary>
        public T Value { get; }
    }

    // Reads "[Section]" and "Key = Value" lines; a bound key takes the file's value, else its default, and the file is written.
    public class ConfigFile
    {
        readonly string path;
        readonly Dictionary<KeyValuePair<string, string>, string> values = new Dictionary<KeyValuePair<string, string>, string>();
        readonly Dictionary<KeyValuePair<string, string>, string> notes = new Dictionary<KeyValuePair<string, string>, string>();

        /// <summary>
        /// saveOnInit is ignored in this stub; BepInEx saves the file on construction when it is
        /// true.
        /// </summary>
        public ConfigFile(string configPath, bool saveOnInit)
        {
            path = configPath;
            var section = "";
            foreach (var line in File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Trim()) : new string[0])
            {
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                }
                else if (!line.StartsWith("#") && line.Contains("="))
                {
                    var equals = line.IndexOf('=');
                    values[new KeyValuePair<string, string>(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
                }
            }
        }

        /// <summary>
        /// Every call builds a new entry, whereas BepInEx returns the existing entry when the same
        /// section and key are bound again.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            var id = new KeyValuePair<string, string>(section, key);
            string text;
            var value = values.TryGetValue(id, out text) ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
            values[id] = Convert.ToString(value, CultureInfo.InvariantCulture);
            notes[id] = (description != "" ? "## " + description + "\n" : "") + "# Setting type: " + typeof(T).Name + "\n# Default value: " + Convert.ToString(defaultValue, CultureInfo.InvariantCulture) + "\n";
            Save();
            return new ConfigEntry<T>(value);
        }

        void Save()
        {
            var text = new StringBuilder();
            foreach (var section in notes.Keys.GroupBy(k => k.Key))
            {
                text.Append("[" + section.Key + "]\n\n");
                foreach (var id in section)
                {
                    text.Append(notes[id] + id.Value + " = " + values[id] + "\n\n");
                }
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text.ToString());
        }
    }
}

namespace R2API
{
    public static class R2API
    {
        public const string PluginGUID = "com.bepis.r2api";
    }

    public static class LanguageAPI
    {
        public static void Add(string key, string value)
        {
            Language.strings[key] = value;
        }
    }

    public static class SoundAPI
    {
        public static class SoundBanks
        {
            public static readonly List<byte[]> added = new List<byte[]>();

            /// <summary>
            /// Returns the bank's place in the list, 1 for the first, rather than the id Wwise
            /// gives when it loads the bank.
            /// </summary>
            public static uint Add(byte[] bank)
            {
                added.Add(bank);
                return (uint)added.Count;
            }
        }
    }

    public static class PrefabAPI
    {
        /// <summary>
        /// registerNetwork is ignored here; R2API registers the clone as a network prefab when it
        /// is true.
        /// </summary>
        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork)
        {
            var clone = GameObject.Copy(g, true, g.transform.position, g.transform.rotation);
            clone.name = nameToSet;
            return clone;
        }
    }

    // Keeps what was added, as the game's content catalogs would.
    public static class ContentAddition
    {
        public static readonly List<GameObject> bodyPrefabs = new List<GameObject>(), projectilePrefabs = new List<GameObject>();
        public static readonly List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        public static readonly List<SkillDef> skillDefs = new List<SkillDef>();
        public static readonly List<SkillFamily> skillFamilies = new List<SkillFamily>();
        public static readonly List<BuffDef> buffDefs = new List<BuffDef>();
        public static readonly List<Type> entityStates = new List<Type>();

        public static void AddBody(GameObject bodyPrefab) => bodyPrefabs.Add(bodyPrefab);
        public static void AddSurvivorDef(SurvivorDef survivorDef) => survivorDefs.Add(survivorDef);
        public static void AddProjectile(GameObject projectilePrefab) => projectilePrefabs.Add(projectilePrefab);
        public static void AddSkillDef(SkillDef skillDef) => skillDefs.Add(skillDef);
        public static void AddSkillFamily(SkillFamily skillFamily) => skillFamilies.Add(skillFamily);
        public static void AddBuffDef(BuffDef buffDef) => buffDefs.Add(buffDef);

        public static void AddEntityState<T>(out bool wasAdded) where T : EntityState
        {
            wasAdded = !entityStates.Contains(typeof(T));
            if (wasAdded)
            {
                entityStates.Add(typeof(T));
            }
        }
    }
}

namespace R2API.Utils
{
    public enum CompatibilityLevel
    {
        NoNeedForSync,
        EveryoneMustHaveMod
    }

    public enum VersionStrictness
    {
        DifferentModVersionsAreOk,
        EveryoneNeedSameModVersion
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel compatibility, VersionStrictness versionStrictness)
        {
        }
    }

    public static class Reflection
    {
        public static void SetFieldValue(object instance, string fieldName, object value)
        {
            FieldInfo field = null;
            for (var type = instance.GetType(); field == null; type = type.BaseType)
            {
                field = type.GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            }
            field.SetValue(instance, value);
        }
    }
}

namespace R2API.Networking
{
    public static class NetworkingAPI
    {
    }
}

namespace R2API.Networking.Interfaces
{
    public interface INetMessage
    {
    }
}

namespace On.RoR2
{
    // MMHOOK's hook on HealthComponent.TakeDamage: the hooks run in the order they were added, then the original.
    public static class HealthComponent
    {
        public delegate void orig_TakeDamage(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);

        public delegate void hook_TakeDamage(orig_TakeDamage orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);

        static readonly List<hook_TakeDamage> hooks = new List<hook_TakeDamage>();

        public static event hook_TakeDamage TakeDamage
        {
            add { hooks.Add(value); }
            remove { hooks.Remove(value); }
        }

        internal static void Run(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo, int index)
        {
            if (index == hooks.Count)
            {
                self.TakeDamageOriginal(damageInfo);
            }
            else
            {
                hooks[index]((s, d) => Run(s, d, index + 1), self, damageInfo);
            }
        }
    }
}
