/*
 * Holds the single ServerSync ConfigSync instance and registers config entries with it. Initialize
 * must run before either Add method, and Reset returns it to the uninitialized state in which
 * GetSync throws.
 */
using System;
using BepInEx.Configuration;
using ServerSync;

namespace TalsaRix.Core
{
    internal static class ServerSyncBridge
    {
        private static ConfigSync? sync;

        internal static void Initialize(string pluginGuid, string displayName, string version)
        {
            // Current and minimum versions are set to the same value.
            sync = new ConfigSync(pluginGuid)
            {
                DisplayName = displayName,
                CurrentVersion = version,
                MinimumRequiredVersion = version
            };
        }

        internal static void AddLockingConfigEntry(ConfigEntry<bool> entry) => GetSync().AddLockingConfigEntry(entry);

        internal static void AddConfigEntry<T>(ConfigEntry<T> entry)
        {
            // Every entry added here is marked synchronized, with no per-entry choice.
            var synced = GetSync().AddConfigEntry(entry);
            synced.SynchronizedConfig = true;
        }

        internal static void Reset() => sync = null;

        private static ConfigSync GetSync()
        {
            if (sync == null)
            {
                throw new InvalidOperationException("ServerSyncBridge was used before successful initialization.");
            }

            return sync;
        }
    }
}
