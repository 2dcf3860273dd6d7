using UnityEngine;

namespace TalsaRix.Core;

internal static class NegativeSkillMath
{
    internal const float MinimumSkillLevel = -100.0f;
    internal const float MaximumSkillLevel = 100.0f;

    internal static float ClampRawLevel(float level) => Mathf.Clamp(level, MinimumSkillLevel, MaximumSkillLevel);

    internal static float ToSignedFactor(float effectiveLevel)
    {
        if (effectiveLevel >= 0.0f)
        {
            // Positive levels ignore the multiplier: 50 gives 0.5 and anything above 100 gives 1.
            return Mathf.Clamp01(effectiveLevel / MaximumSkillLevel);
        }

        var multiplier = Launch.Settings == null ? 1.0f : Launch.Settings.NegativeEffectMultiplier.Value;
        return Mathf.Clamp(effectiveLevel / MaximumSkillLevel * multiplier, -1.0f, 0.0f);
    }

    internal static float ToPenalty01(float effectiveLevel)
    {
        if (effectiveLevel >= 0.0f)
        {
            return 0.0f;
        }

        return Mathf.Clamp01(-ToSignedFactor(effectiveLevel));
    }

    internal static float GetNegativeNextLevelRequirement(float rawLevel)
    {
        // The 0.0001 floor on magnitude makes 0 and positive inputs round up to 1; -7.3 rounds to
        // 8 and gives 8^1.5*0.5+0.5, about 11.81.
        var magnitude = Mathf.Clamp(-rawLevel, 0.0001f, MaximumSkillLevel);
        var ceiling = Mathf.Clamp(Mathf.Ceil(magnitude), 1.0f, MaximumSkillLevel);
        return Mathf.Pow(ceiling, 1.5f) * 0.5f + 0.5f;
    }

    internal static float GetDeathLoss(float rawLevel, float factor)
    {
        if (factor <= 0.0f)
        {
            return 0.0f;
        }

        var clampedLevel = ClampRawLevel(rawLevel);
        var percentageLoss = Mathf.Abs(clampedLevel) * factor;
        var settings = Launch.Settings;
        var zeroCrossingBand = settings == null ? 1.0f : Mathf.Max(0.01f, settings.DeathZeroCrossingBand.Value);
        var minimumLoss = settings == null ? 1.0f : Mathf.Max(0.0f, settings.MinimumNegativeDeathLoss.Value);
        var minimumCrossingLoss = zeroCrossingBand * factor;
        var fixedMinimum = Mathf.Max(minimumLoss, minimumCrossingLoss);

        // The fixed minimum applies only at or below 0 or inside the band; at 0.5 with factor 0.05
        // the percentage 0.025 becomes 1, while at 50 the loss stays 2.5.
        if (clampedLevel <= 0.0f || Mathf.Abs(clampedLevel) <= zeroCrossingBand)
        {
            return Mathf.Max(percentageLoss, fixedMinimum);
        }

        return percentageLoss;
    }

    /// <summary>
    /// For negative t the line extends past a away from b, limited to one full span: a=10, b=20,
    /// t=-0.5 gives 5.
    /// </summary>
    internal static float SignedLerp(float a, float b, float t) => t >= 0.0f ? Mathf.Lerp(a, b, t) : a + ((b - a) * Mathf.Clamp(t, -1.0f, 0.0f));
    /// <summary>
    /// A negative base keeps its sign: -4 with power 2 gives -16 rather than 16.
    /// </summary>
    internal static float SignedPow(float value, float power) => value >= 0.0f ? Mathf.Pow(value, power) : -Mathf.Pow(-value, power);

    internal static float SafeHarvestLerp(float baseRadius, float maxSkillRadius, float t)
    {
        if (t >= 0.0f)
        {
            return Mathf.Lerp(baseRadius, maxSkillRadius, t);
        }

        var settings = Launch.Settings;
        var minimum = settings == null ? 0.25f : settings.MinimumHarvestRadiusMultiplier.Value;
        var severity = Mathf.Clamp01(-t);
        // With base 2, t -0.5 and floor 0.25 the multiplier is 0.625 and the radius 1.25.
        return Mathf.Max(0.001f, baseRadius * Mathf.Lerp(1.0f, minimum, severity));
    }

    internal static float SafeFishingLerp(float baseline, float maxSkillValue, float t)
    {
        if (t >= 0.0f)
        {
            return Mathf.Lerp(baseline, maxSkillValue, t);
        }

        var severity = Mathf.Clamp01(-t);
        if (maxSkillValue < baseline)
        {
            // For lower-is-better stamina costs, negative skill cannot make the cost lower than level 0.
            return baseline + ((baseline - maxSkillValue) * severity);
        }

        var settings = Launch.Settings;
        var minimum = settings == null ? 0.25f : settings.MinimumFishingPerformanceMultiplier.Value;
        // Higher-is-better values extend below the baseline by the same span, then take the floor:
        // baseline 10, level-100 value 20 and t -1 give 0, raised to 2.5.
        var downwardExtension = baseline - ((maxSkillValue - baseline) * severity);
        return Mathf.Max(baseline * minimum, downwardExtension);
    }

    internal static float GetBloodMagicNegativeSummonCopyFactor(float effectiveLevel)
    {
        if (effectiveLevel >= 0.0f)
        {
            return -1.0f;
        }

        var settings = Launch.Settings;
        var minimum = settings == null ? 0.25f : settings.MinimumBloodMagicSummonMultiplier.Value;
        var penalty = ToPenalty01(effectiveLevel);
        var absoluteMultiplier = Mathf.Lerp(1.0f, Mathf.Clamp(minimum, 0.01f, 1.0f), penalty);
        // Returns a per-level rate whose product with the level's magnitude is the lost fraction:
        // at -50 with floor 0.25 the target is 0.625 and the rate 0.375/50 = 0.0075.
        return (1.0f - absoluteMultiplier) / Mathf.Max(0.0001f, -effectiveLevel);
    }

    internal static float GetSafeBloodMagicShieldSkillLevel(SE_Shield shield, float actualSkillLevel)
    {
        if (shield == null || actualSkillLevel >= 0.0f || shield.m_absorbDamagePerSkillLevel <= 0.0f)
        {
            return actualSkillLevel;
        }

        var settings = Launch.Settings;
        var minimum = settings == null ? 0.25f : settings.MinimumBloodMagicShieldMultiplier.Value;
        var penalty = ToPenalty01(actualSkillLevel);
        var absorbDamage = shield.m_absorbDamage * Mathf.Lerp(1.0f, Mathf.Clamp(minimum, 0.01f, 1.0f), penalty);
        // Solves for the level at which m_absorbDamage plus level times
        // m_absorbDamagePerSkillLevel equals the floored absorb: 100 absorb, 2 per level and -50
        // at multiplier 1 give a target of 62.5 and a level of -18.75.
        return (absorbDamage - shield.m_absorbDamage) / shield.m_absorbDamagePerSkillLevel;
    }
}
