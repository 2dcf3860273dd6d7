/*
 * Before a shield effect applies its level, a negative skill level is replaced with a synthetic
 * one from NegativeSkillMath, but only for shields whose break skill is Blood Magic.
 */
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(SE_Shield), "SetLevel", new[] { typeof(int), typeof(float) })]
    internal static class SE_Shield_SetLevel_BloodMagic_Patch
    {
        [HarmonyPrefix]
        [HarmonyPriority(Priority.High)]
        private static void Prefix(SE_Shield __instance, ref float skillLevel)
        {
            // Non-negative levels keep vanilla behavior untouched.
            if (!Launch.IsEnabled || __instance == null || skillLevel >= 0f)
            {
                return;
            }

            if (__instance.m_levelUpSkillOnBreak != Skills.SkillType.BloodMagic)
            {
                return;
            }

            float original = skillLevel;
            skillLevel = NegativeSkillMath.GetSafeBloodMagicShieldSkillLevel(__instance, original);
            // Logged only when the substitute actually differs from the real level.
            if (Launch.Settings.Diagnostics.Value && !UnityEngine.Mathf.Approximately(original, skillLevel))
            {
                Launch.LogInfo("Blood Magic shield safety: actual level=" + original.ToString("0.###") +
                    ", synthetic shield level=" + skillLevel.ToString("0.###") + ".");
            }
        }
    }
}
