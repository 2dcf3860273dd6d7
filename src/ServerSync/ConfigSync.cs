/*
 * Entry wrappers for ServerSync: each wrapped entry can hold a local value apart from the live
 * one, and AssignLocalValue chooses which of the two a new value goes to.
 */
using BepInEx;
using BepInEx.Configuration;
using HarmonyLib;
using JetBrains.Annotations;

namespace ServerSync
{
	[PublicAPI]
	internal abstract class OwnConfigEntryBase
	{
		public object? LocalBaseValue;
		public abstract ConfigEntryBase BaseConfig { get; }

		/// <summary>
		/// New entries start out synchronized.
		/// </summary>
		public bool SynchronizedConfig = true;
	}

	[PublicAPI]
	internal class SyncedConfigEntry<T> : OwnConfigEntryBase
	{
		public readonly ConfigEntry<T> SourceConfig;

		public SyncedConfigEntry(ConfigEntry<T> sourceConfig) => SourceConfig = sourceConfig;

		public override ConfigEntryBase BaseConfig => SourceConfig;

		public T Value
		{
			get => SourceConfig.Value;
			set => SourceConfig.Value = value;
		}

		public void AssignLocalValue(T value)
		{
			// A null LocalBaseValue means no separate local copy is kept, so the value goes
			// straight to the config entry; otherwise only the stored copy changes.
			if (LocalBaseValue == null)
			{
				Value = value;
			}
			else
			{
				LocalBaseValue = value;
			}
		}
	}

	[PublicAPI]
	internal sealed class CustomSyncedValue<T> : CustomSyncedValueBase
	{
		public T Value
		{
			get => (T)BoxedValue;
			set => BoxedValue = value!;
		}

		public CustomSyncedValue(ConfigSync configSync, string identifier, T value = default!, int priority = 0) : base(
			configSync, identifier, typeof(T), priority) => Value = value;

		public void AssignLocalValue(T value)
		{
			// Same split, decided by localIsOwner instead of LocalBaseValue.
			if (localIsOwner)
			{
				Value = value;
			}
			else
			{
				LocalBaseValue = value;
			}
		}
	}

	internal class ConfigurationManagerAttributes
	{
		[UsedImplicitly] public bool? ReadOnly = false;
	}
}
