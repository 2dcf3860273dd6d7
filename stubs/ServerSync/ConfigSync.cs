// Stand-in for the half of ServerSync that src/ServerSync/ConfigSync.cs leaves out. It keeps the
// registered entries and the lock entry; moving values to and from a game server is the server's
// and is not rebuilt here.
using System;
using System.Collections.Generic;
using BepInEx.Configuration;

namespace ServerSync
{
	internal sealed class ConfigSync
	{
		public readonly string Name;
		public string? DisplayName;
		public string? CurrentVersion;
		public string? MinimumRequiredVersion;
		public readonly List<OwnConfigEntryBase> allConfigs = new List<OwnConfigEntryBase>();
		public ConfigEntry<bool>? lockedConfig;

		public ConfigSync(string name) => Name = name;

		public void AddLockingConfigEntry(ConfigEntry<bool> lockingConfig) => lockedConfig = lockingConfig;

		public SyncedConfigEntry<T> AddConfigEntry<T>(ConfigEntry<T> configEntry)
		{
			var syncedEntry = new SyncedConfigEntry<T>(configEntry);
			allConfigs.Add(syncedEntry);
			return syncedEntry;
		}
	}

	internal abstract class CustomSyncedValueBase
	{
		public object? LocalBaseValue;
		public object BoxedValue = null!;

		// With no server sending values, the local side owns each one.
		protected bool localIsOwner = true;

		protected CustomSyncedValueBase(ConfigSync configSync, string identifier, Type type, int priority)
		{
		}
	}
}
