/*
 * Boots the plugin and keeps the shared state the patches read. Awake runs in a fixed order: set
 * Instance, initialize ServerSyncBridge, build NegativeSkillsConfig from this plugin, then create
 * the Harmony instance and apply the patch classes through PatchBootstrap. The sync bridge is
 * initialized before the config because the config receives this plugin, and the binding helpers
 * below hand entries to the bridge. If any step throws, and again in OnDestroy, the patches are
 * removed, Settings is cleared and the bridge is reset, so IsEnabled reads false and the patches
 * that check it fall back to vanilla.
 */
using System;
using TalsaRix.Config;
using TalsaRix.Core;
using BepInEx;
using BepInEx.Configuration;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace TalsaRix
{
    /// <summary>
    /// The same GUID names the plugin, the Harmony instance and the sync registration.
    /// </summary>
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public sealed class Launch : BaseUnityPlugin
    {
        public const string PluginGuid = "brivovel.beldevio.TalsaRix";
        public const string PluginName = "TalsaRix";
        public const string PluginVersion = "0.1.2";

        /// <summary>
        /// Set in Awake and cleared in OnDestroy; the static LogInfo and LogWarning drop messages
        /// while it is null.
        /// </summary>
        internal static Launch Instance;
        /// <summary>
        /// Null before the config is built, after a failed Awake and after OnDestroy; IsEnabled
        /// treats null as disabled.
        /// </summary>
        internal static NegativeSkillsConfig Settings;
        private Harmony harmony;

        internal static bool IsEnabled
        {
            // A null Settings counts as disabled, so a failed or torn-down plugin leaves game
            // methods on their vanilla path.
            get { return Settings != null && Settings.Enabled.Value; }
        }

        private void Awake()
        {
            // Assigned first so the static log helpers already work while the config is built and
            // patches are applied.
            Instance = this;
            Logger.LogInfo("[BNS bootstrap 1/5] Launch.Awake entered.");
            try
            {
                ServerSyncBridge.Initialize(PluginGuid, PluginName, PluginVersion);
                Logger.LogInfo("[BNS bootstrap 2/5] ServerSync initialized.");

                Settings = new NegativeSkillsConfig(this);
                Logger.LogInfo("[BNS bootstrap 3/5] Configuration bound and synchronized.");

                // Using the plugin GUID as the Harmony id lets UnpatchSelf remove only this
                // plugin's patches.
                harmony = new Harmony(PluginGuid);
                int appliedClasses = PatchBootstrap.Apply(harmony);
                Logger.LogInfo("[BNS bootstrap 4/5] Harmony patch classes applied: " + appliedClasses + ".");
                Logger.LogInfo("[BNS bootstrap 5/5] TalsaRix " + PluginVersion +
                               " loaded with ServerSync. Skill range: -100..100" +
                               ". Publicized assembly build mode; unsafe code enabled.");
            }
            catch (Exception exception)
            {
                Logger.LogError("Fatal initialization error: " + exception);

                // Roll back a partial patch set immediately instead of leaving the
                // game in a half-initialized state.
                try
                {
                    // Still null when the failure came from the sync or config step, in which case
                    // there is nothing to roll back.
                    if (harmony != null)
                    {
                        harmony.UnpatchSelf();
                    }
                }
                catch (Exception unpatchException)
                {
                    Logger.LogWarning("Harmony rollback also failed: " + unpatchException.Message);
                }

                // Even if the rollback above failed, a null Settings makes IsEnabled false, so any
                // remaining patches pass through to vanilla.
                Settings = null;
                ServerSyncBridge.Reset();
            }
        }

        private void OnDestroy()
        {
            try
            {
                if (harmony != null)
                {
                    harmony.UnpatchSelf();
                }
            }
            catch (Exception exception)
            {
                Logger.LogWarning("Failed to unpatch cleanly: " + exception.Message);
            }

            Settings = null;
            ServerSyncBridge.Reset();
            Instance = null;
        }

        /// <summary>
        /// Binds the entry and passes it to the bridge through AddLockingConfigEntry instead of
        /// AddConfigEntry.
        /// </summary>
        internal ConfigEntry<bool> LockingConfig(string section, string key, bool defaultValue, ConfigDescription description)
        {
            ConfigEntry<bool> entry = Config.Bind(section, key, defaultValue, description);
            ServerSyncBridge.AddLockingConfigEntry(entry);
            return entry;
        }

        /// <summary>
        /// Binds the entry and registers it with the bridge so its value is synchronized.
        /// </summary>
        internal ConfigEntry<T> SyncedConfig<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            ConfigEntry<T> entry = Config.Bind(section, key, defaultValue, description);
            ServerSyncBridge.AddConfigEntry(entry);
            return entry;
        }

        /// <summary>
        /// Bound only to the local config file; the bridge never sees it.
        /// </summary>
        internal ConfigEntry<T> LocalConfig<T>(string section, string key, T defaultValue, ConfigDescription description)
        {
            return Config.Bind(section, key, defaultValue, description);
        }

        /// <summary>
        /// No-op while Instance is null, that is before Awake or after OnDestroy.
        /// </summary>
        internal static void LogInfo(object message)
        {
            if (Instance != null)
            {
                Instance.Logger.LogInfo(message);
            }
        }

        internal static void LogWarning(object message)
        {
            if (Instance != null)
            {
                Instance.Logger.LogWarning(message);
            }
        }
    }
}
