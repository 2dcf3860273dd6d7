/*
 * Declares the plugin's configuration entries and registers them through the Launch plugin in one
 * constructor, grouped into general, skill-loss, safety-floor and diagnostics sections.
 * Diagnostics alone goes through LocalConfig, and the others through SyncedConfig or
 * LockingConfig. NegativeSkillMath and TranspilerHelpers read entries through Launch.Settings and
 * use built-in defaults when Settings is null.
 */
using BepInEx.Configuration;

namespace TalsaRix.Config
{
    internal sealed class NegativeSkillsConfig
    {
        internal NegativeSkillsConfig(Launch plugin)
        {
            // The section and key strings identify each entry in the saved config, so renaming
            // them leaves previously saved values behind.
            LockConfiguration = plugin.LockingConfig("1 - General", "Lock Configuration", true, new ConfigDescription("When true, connected clients use the server values for every synchronized gameplay setting."));
            Enabled = plugin.SyncedConfig("1 - General", "Enabled", true, new ConfigDescription("Master switch. Positive skill behavior remains vanilla; this controls negative-level handling."));
            // ToSignedFactor multiplies level/100 by this value and clamps to -1..0, so at 2.0 a
            // level of -50 already reaches -1.
            NegativeEffectMultiplier = plugin.SyncedConfig("1 - General", "Negative Effect Multiplier", 1.0f, new ConfigDescription("Scales gameplay penalties below level 0. 1.0 maps -100 to a signed skill factor of -1. Values above 1 saturate at -1.", new AcceptableValueRange<float>(0.0f, 2.0f)));

            DeathCanCrossZero = plugin.SyncedConfig("2 - Skill Loss", "Death Can Cross Zero", true, new ConfigDescription("Extends Skills.LowerAllSkills so low skills can cross 0 and continue down to -100. Negative skills become worse instead of being moved back toward zero by vanilla percentage math."));
            // GetDeathLoss raises this to at least 0.01 and multiplies it by the loss factor as a
            // second minimum; band 1 and factor 0.05 give 0.05.
            DeathZeroCrossingBand = plugin.SyncedConfig("2 - Skill Loss", "Zero Crossing Band", 1.0f, new ConfigDescription("Positive skills at or below this magnitude may use the minimum negative death loss so they can cross zero. Also preserves the old percentage-based zero-crossing floor when Minimum Negative Loss Per Hard Death is set to 0.", new AcceptableValueRange<float>(0.01f, 10.0f)));
            // GetDeathLoss takes the larger of this and band times factor, then the larger of that
            // and the percentage loss; at level -20 and factor 0.05 the percentage is 1.0, so 1.0
            // gives 1.0 and 3.0 gives 3.0.
            MinimumNegativeDeathLoss = plugin.SyncedConfig("2 - Skill Loss", "Minimum Negative Loss Per Hard Death", 1.0f, new ConfigDescription("Absolute minimum raw skill points lost on each qualifying hard death when a skill is already <= 0, or is inside the Zero Crossing Band. The normal percentage loss is still used whenever it is larger. Set to 0 to approximate the old 0.1.1 behavior.", new AcceptableValueRange<float>(0.0f, 10.0f)));
            PreventNegativeSkillCapCredit = plugin.SyncedConfig("2 - Skill Loss", "Prevent Negative Skill Cap Credit", true, new ConfigDescription("When Valheim's total skill cap is enabled, negative levels do not reduce total cap usage and therefore cannot be exploited to create extra positive-skill capacity."));

            // SafeHarvestLerp scales the level-0 radius toward this fraction by penalty severity
            // and never returns less than 0.001.
            MinimumHarvestRadiusMultiplier = plugin.SyncedConfig("3 - Safety Floors", "Minimum Harvest Radius Multiplier", 0.25f, new ConfigDescription("At -100 Farming, harvesting radius cannot fall below this fraction of the level-0 radius. Prevents zero or negative Physics query radii.", new AcceptableValueRange<float>(0.05f, 1.0f)));
            // SafeFishingLerp applies this floor only when the level-100 value is at or above the
            // level-0 value.
            MinimumFishingPerformanceMultiplier = plugin.SyncedConfig("3 - Safety Floors", "Minimum Fishing Performance Multiplier", 0.25f, new ConfigDescription("For Fishing values where higher is better, negative skill cannot reduce a positive baseline below this fraction. Stamina costs can still rise normally.", new AcceptableValueRange<float>(0.05f, 1.0f)));
            // GetBloodMagicNegativeSummonCopyFactor clamps this again to 0.01..1 before
            // interpolating toward it by the penalty.
            MinimumBloodMagicSummonMultiplier = plugin.SyncedConfig("3 - Safety Floors", "Minimum Blood Magic Summon Multiplier", 0.25f, new ConfigDescription("At the maximum negative Blood Magic penalty, copied summon random-skill performance cannot fall below this fraction of the level-0 value. Prevents zero or negative summon damage or knockback multipliers.", new AcceptableValueRange<float>(0.05f, 1.0f)));
            // GetSafeBloodMagicShieldSkillLevel turns this fraction of m_absorbDamage into a
            // substitute negative skill level.
            MinimumBloodMagicShieldMultiplier = plugin.SyncedConfig("3 - Safety Floors", "Minimum Blood Magic Shield Multiplier", 0.25f, new ConfigDescription("At the maximum negative Blood Magic penalty, Blood Magic shields cannot fall below this fraction of their level-0 absorb value before world-level additions. Prevents zero or negative barrier capacity.", new AcceptableValueRange<float>(0.05f, 1.0f)));
            // TranspilerHelpers logs successful replacements only when this is true.
            Diagnostics = plugin.LocalConfig("4 - Diagnostics", "Diagnostics", false, new ConfigDescription("Logs detailed per-skill negative-skill patch diagnostics on this machine. This setting is intentionally local and is not synchronized."));
        }

        internal readonly ConfigEntry<bool> LockConfiguration;
        internal readonly ConfigEntry<bool> Enabled;
        internal readonly ConfigEntry<float> NegativeEffectMultiplier;

        internal readonly ConfigEntry<bool> DeathCanCrossZero;
        internal readonly ConfigEntry<float> DeathZeroCrossingBand;
        internal readonly ConfigEntry<float> MinimumNegativeDeathLoss;
        internal readonly ConfigEntry<bool> PreventNegativeSkillCapCredit;

        internal readonly ConfigEntry<float> MinimumHarvestRadiusMultiplier;
        internal readonly ConfigEntry<float> MinimumFishingPerformanceMultiplier;
        internal readonly ConfigEntry<float> MinimumBloodMagicSummonMultiplier;
        internal readonly ConfigEntry<float> MinimumBloodMagicShieldMultiplier;

        internal readonly ConfigEntry<bool> Diagnostics;
    }
}
