// Stand-in for BepInEx: plug-in attributes, BaseUnityPlugin with its Logger and Config, and a plain .cfg file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID, Name, Version;
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; this.Version = Version; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        [Flags] public enum DependencyFlags { HardDependency = 1, SoftDependency = 2 }
        public string DependencyGUID;
        /// <summary>
        /// Flags is accepted but not stored, while BepInEx keeps it on the attribute to tell hard
        /// dependencies from soft ones.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency) { this.DependencyGUID = DependencyGUID; }
    }

    public static class Paths
    {
        public static string ConfigPath { get; } = Path.Combine(Directory.GetCurrentDirectory(), "BepInEx", "config");
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        public ManualLogSource Logger { get; }
        public ConfigFile Config { get; }

        protected BaseUnityPlugin()
        {
            var info = (BepInPlugin)GetType().GetCustomAttributes(typeof(BepInPlugin), false).First();
            Logger = new ManualLogSource(info.Name);
            Config = new ConfigFile(Path.Combine(Paths.ConfigPath, info.GUID + ".cfg"), true);
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public string SourceName;
        public ManualLogSource(string sourceName) { SourceName = sourceName; }
        /// <summary>
        /// Writes straight to the console, while BepInEx sends log events through its listeners.
        /// </summary>
        private void Log(string level, object data) => Console.WriteLine($"[{level,-7}:{SourceName}] {data}");
        public void LogDebug(object data) => Log("Debug", data);
        public void LogError(object data) => Log("Error", data);
        public void LogFatal(object data) => Log("Fatal", data);
        public void LogInfo(object data) => Log("Info", data);
        public void LogMessage(object data) => Log("Message", data);
        public void LogWarning(object data) => Log("Warning", data);
    }
}

namespace BepInEx.Configuration
{
    // "[Section]" and "Key = value" lines; a bound key missing from the file is written there with its default.
    public class ConfigFile
    {
        public string ConfigFilePath;
        private readonly Dictionary<(string, string), string> fileValues = new Dictionary<(string, string), string>();
        private readonly Dictionary<(string, string), object> entries = new Dictionary<(string, string), object>();

        public ConfigFile(string configPath, bool saveOnInit)
        {
            ConfigFilePath = configPath;
            if (!File.Exists(configPath)) return;
            string section = "";
            foreach (var line in File.ReadAllLines(configPath).Select(l => l.Trim()))
            {
                if (line.StartsWith("[") && line.EndsWith("]")) section = line.Substring(1, line.Length - 2);
                else if (line.Contains("=") && !line.StartsWith("#"))
                    fileValues[(section, line.Split('=')[0].Trim())] = line.Substring(line.IndexOf('=') + 1).Trim();
            }
        }

        /// <summary>
        /// The description is ignored here, while BepInEx keeps it with the entry and writes it
        /// into the .cfg file as a comment. Each first Bind of a key also rewrites the whole file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description = null)
        {
            if (entries.TryGetValue((section, key), out var existing)) return (ConfigEntry<T>)existing;
            var value = fileValues.TryGetValue((section, key), out var text) ? (T)Convert.ChangeType(text, typeof(T)) : defaultValue;
            var entry = new ConfigEntry<T>(this, section, key, value);
            entries[(section, key)] = entry;
            fileValues[(section, key)] = value.ToString();
            Save();
            return entry;
        }

        internal void Set(string section, string key, object value)
        {
            fileValues[(section, key)] = value.ToString();
            Save();
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ConfigFilePath));
            var lines = new List<string>();
            foreach (var group in fileValues.GroupBy(v => v.Key.Item1))
            {
                lines.Add("[" + group.Key + "]");
                lines.AddRange(group.Select(v => v.Key.Item2 + " = " + v.Value));
                lines.Add("");
            }
            File.WriteAllLines(ConfigFilePath, lines);
        }
    }

    public class ConfigEntry<T>
    {
        private readonly ConfigFile file;
        private readonly string section, key;
        private T value;

        internal ConfigEntry(ConfigFile file, string section, string key, T value)
        {
            this.file = file; this.section = section; this.key = key; this.value = value;
        }

        public T Value
        {
            get => value;
            // Setting Value here only stores the value and saves the file, while BepInEx also
            // raises its SettingChanged events.
            set { this.value = value; file.Set(section, key, value); }
        }
    }
}
