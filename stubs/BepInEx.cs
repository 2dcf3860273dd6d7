// Stand-in for BepInEx, the loader that puts the plug-in into the game: the plug-in attribute and
// base class, settings kept in memory, a log that prints to the console, and its Harmony fork's
// UnpatchSelf.
using System;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.GUID = GUID;
            this.Name = Name;
        }

        public string GUID { get; }

        public string Name { get; }
    }

    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        protected BaseUnityPlugin()
        {
            BepInPlugin metadata = GetType().GetCustomAttribute<BepInPlugin>();
            Config = new ConfigFile(metadata.GUID + ".cfg");
            Logger = new ManualLogSource(metadata.Name);
        }

        public ConfigFile Config { get; }

        protected ManualLogSource Logger { get; }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        public ConfigFile(string configPath) => ConfigFilePath = configPath;

        public string ConfigFilePath { get; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, ConfigDescription configDescription = null) =>
            new ConfigEntry<T> { Value = defaultValue };
    }

    public abstract class ConfigEntryBase
    {
    }

    public sealed class ConfigEntry<T> : ConfigEntryBase
    {
        public T Value { get; set; }
    }

    public class ConfigDescription
    {
        public ConfigDescription(string description, AcceptableValueBase acceptableValues = null) => Description = description;

        public string Description { get; }
    }

    public abstract class AcceptableValueBase
    {
    }

    // This stand-in does not enforce the range.
    public class AcceptableValueRange<T> : AcceptableValueBase
    {
        public AcceptableValueRange(T minValue, T maxValue)
        {
        }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public ManualLogSource(string sourceName) => SourceName = sourceName;

        public string SourceName { get; }

        public void LogInfo(object data) => Log("Info", data);

        public void LogWarning(object data) => Log("Warning", data);

        public void LogError(object data) => Log("Error", data);

        // BepInEx's console layout: [Level  :    Source] message.
        private void Log(string level, object data) => System.Console.WriteLine("[" + level.PadRight(7) + ":" + SourceName.PadLeft(10) + "] " + data);
    }
}

namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        // Lib.Harmony lacks the fork's UnpatchSelf; removing every patch of this instance's id is the same.
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
