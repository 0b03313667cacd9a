// Stand-in for the BepInEx mod loader, which cannot be had here: the plugin attributes, the base class with its
// config file and logger, and a plain config file that keeps what it read and writes what is bound.
using System; using System.Collections.Generic; using System.Globalization; using System.IO; using System.Linq; using System.Reflection; using System.Text;
using BepInEx.Configuration; using BepInEx.Logging; using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)] public sealed class BepInPlugin : Attribute
    {
        /// <summary>
        /// Only the GUID is kept in this stub; BepInEx also keeps the name and parses the version,
        /// both ignored here.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) => this.GUID = GUID;
        public string GUID { get; }
    }
    /// <summary>
    /// Dependencies and processes are neither recorded nor checked in this stub, unlike BepInEx,
    /// whose loader checks them before it loads a plugin.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class BepInDependency : Attribute { public BepInDependency(string DependencyGUID, string MinimumDependencyVersion) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class BepInProcess : Attribute { public BepInProcess(string ProcessName) { } }
    public static class Paths { public static string ConfigPath { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config"); }
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            var guid = GetType().GetCustomAttribute<BepInPlugin>().GUID;
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, guid + ".cfg")); Logger = new ManualLogSource(guid);
        }
        public ConfigFile Config { get; }
        protected ManualLogSource Logger { get; }
    }
}
namespace BepInEx.Logging
{
    /// <summary>
    /// Messages go straight to standard error in this stub, unlike BepInEx, which passes them to
    /// its registered log listeners.
    /// </summary>
    public sealed class ManualLogSource
    {
        private readonly string source;
        public ManualLogSource(string sourceName) => source = sourceName;
        public void LogError(object data) => Write("Error", data);
        public void LogWarning(object data) => Write("Warning", data);
        /// <summary>One line to standard error; an exception shows its type and message.</summary>
        private void Write(string level, object data) => Console.Error.WriteLine("[" + level + ": " + source + "] " + (data is Exception e ? e.GetType().Name + ": " + e.Message : data));
    }
}
namespace BepInEx.Configuration
{
    public sealed class ConfigFile
    {
        private readonly string path; private readonly Dictionary<(string section, string key), string> read = new(); private readonly Dictionary<(string section, string key), ConfigEntryBase> entries = new();
        public ConfigFile(string path)
        {
            this.path = path; string section = "";
            if (File.Exists(path))
                foreach (var line in File.ReadAllLines(path).Select(l => l.Trim()))
                    if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                    else if (!line.StartsWith("#") && line.IndexOf('=') is var equals and > 0) read[(section, line.Substring(0, equals).Trim())] = line.Substring(equals + 1).Trim();
        }
        /// <summary>Setting a Value saves, and so does a Bind that adds an entry.</summary>
        public bool SaveOnConfigSet { get; set; } = true;
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) => Bind(section, key, defaultValue, new ConfigDescription(description));
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            if (entries.TryGetValue((section, key), out var bound)) return (ConfigEntry<T>)bound;
            var value = defaultValue;
            if (read.TryGetValue((section, key), out var text)) try { value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture); } catch (FormatException) { }
            var entry = new ConfigEntry<T>(this, description, value); entries[(section, key)] = entry;
            if (SaveOnConfigSet) Save();
            return entry;
        }
        /// <summary>Writes every bound entry with its description, and keeps the values read that nothing bound.</summary>
        public void Save()
        {
            var text = new StringBuilder(); string section = null;
            foreach (var (s, key) in read.Keys.Union(entries.Keys).OrderBy(k => k.section, StringComparer.Ordinal).ThenBy(k => k.key, StringComparer.Ordinal))
            {
                if (s != section) text.Append(section == null ? "[" : "\n[").Append(section = s).Append("]\n");
                if (!entries.TryGetValue((s, key), out var entry)) { text.Append(key + " = " + read[(s, key)] + "\n"); continue; }
                // Each entry gets only its description lines here; BepInEx also writes a file
                // header and lines for the setting's type, default value and acceptable values.
                foreach (var line in entry.Description.Description.Split('\n')) text.Append("## " + line + "\n");
                text.Append(key + " = " + entry.Text + "\n");
            }
            Directory.CreateDirectory(Path.GetDirectoryName(path)); File.WriteAllText(path, text.ToString());
        }
    }
    public abstract class ConfigEntryBase
    {
        protected ConfigEntryBase(ConfigDescription description) => Description = description;
        public ConfigDescription Description { get; }
        internal abstract string Text { get; }
    }
    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        private readonly ConfigFile file; private T value;
        internal ConfigEntry(ConfigFile file, ConfigDescription description, T value) : base(description) { this.file = file; this.value = Clamp(value); }
        public T Value { get => value; set { this.value = Clamp(value); if (file.SaveOnConfigSet) file.Save(); } }
        internal override string Text => Convert.ToString(value, CultureInfo.InvariantCulture);
        private T Clamp(T next) => Description.AcceptableValues is { } range ? (T)range.Clamp(next) : next;
    }
    public sealed class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null) { Description = description; AcceptableValues = acceptableValues; }
        public string Description { get; }
        public AcceptableValueBase AcceptableValues { get; }
    }
    public abstract class AcceptableValueBase { public abstract object Clamp(object value); }
    public sealed class AcceptableValueRange<T> : AcceptableValueBase where T : IComparable
    {
        private readonly T min, max;
        public AcceptableValueRange(T minValue, T maxValue) { min = minValue; max = maxValue; }
        public override object Clamp(object value) => min.CompareTo(value) > 0 ? min : max.CompareTo(value) < 0 ? max : value;
    }
}
