// Stand-in for BepInEx, the mod loader: plug-in attribute, base class, console log and a read-only config file.
using System.Globalization;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        /// <summary>
        /// The version argument is dropped here, unlike BepInEx, which parses it into the
        /// attribute's Version property.
        /// </summary>
        public BepInPlugin(string guid, string name, string version)
        {
            GUID = guid;
            Name = name;
        }
    }

    /// <summary>
    /// Takes its name and GUID from its own [BepInPlugin]; reads BepInEx/config/GUID.cfg under the game folder.
    /// </summary>
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected ManualLogSource Logger { get; }
        protected ConfigFile Config { get; }
        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)Attribute.GetCustomAttribute(GetType(), typeof(BepInPlugin));
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine("BepInEx", "config", info.GUID + ".cfg"));
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string name;
        public ManualLogSource(string name)
        {
            this.name = name;
        }
        public void LogDebug(object data) => Console.WriteLine("[Debug:" + name + "] " + data);
        public void LogInfo(object data) => Console.WriteLine("[Info:" + name + "] " + data);
    }
}

namespace BepInEx.Configuration
{
    /// <summary>
    /// Reads `Key = Value` lines under `[Section]` headers; `#` lines are comments. Writes no file.
    /// </summary>
    public class ConfigFile
    {
        private readonly Dictionary<(string, string), string> values = new();
        public ConfigFile(string path)
        {
            string section = "";
            foreach (string raw in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
            {
                string line = raw.Trim();
                string[] pair = line.Split('=', 2);
                if (line.StartsWith("["))
                {
                    section = line.Trim('[', ']');
                }
                else if (!line.StartsWith("#") && pair.Length == 2)
                {
                    values[(section, pair[0].Trim())] = pair[1].Trim();
                }
            }
        }
        /// <summary>
        /// The description argument is ignored here, unlike BepInEx, which keeps it with the entry
        /// and writes it into the config file as a comment.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            return new ConfigEntry<T>
            {
                Value = values.TryGetValue((section, key), out string text) ? (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture) : defaultValue
            };
        }
    }

    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }
}
