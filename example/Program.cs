// Does BepInEx's part of loading the plug-in: like its chain-loader, it adds each class that
// carries a BepInPlugin attribute to a manager object, which runs Awake, and on shutdown destroys
// it, which runs OnDestroy.
using System.Linq;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using UnityEngine;

var manager = new GameObject("BepInEx_Manager");
var plugins = typeof(TalsaRix.Launch).Assembly.GetTypes()
    .Where(type => type.GetCustomAttribute<BepInPlugin>() != null)
    .Select(manager.AddComponent)
    .ToList();

foreach (var plugin in plugins)
{
    Object.Destroy(plugin);
}

System.Console.WriteLine("TalsaRix patches left after shutdown: " + Harmony.HasAnyPatches(TalsaRix.Launch.PluginGuid));
