/*
 * Before a spawn ability copies Blood Magic, replaces its random copy factor when the owner's
 * Blood Magic level is negative. The new factor comes from
 * NegativeSkillMath.GetBloodMagicNegativeSummonCopyFactor, and a negative result leaves the
 * ability unchanged.
 */
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(SpawnAbility), "Setup", new[] { typeof(Character), typeof(UnityEngine.Vector3), typeof(float), typeof(HitData), typeof(ItemDrop.ItemData), typeof(ItemDrop.ItemData) })]
    internal static class SpawnAbility_Setup_BloodMagic_Patch
    {
        [HarmonyPrefix]
        [HarmonyPriority(Priority.High)]
        private static void Prefix(SpawnAbility __instance, Character owner)
        {
            if (!Launch.IsEnabled || __instance == null || owner == null)
            {
                return;
            }

            // Abilities that copy another skill, or that have a zero factor, are left as they are.
            if (__instance.m_copySkill != Skills.SkillType.BloodMagic ||
                __instance.m_copySkillToRandomFactor <= 0f)
            {
                return;
            }

            Skills skills = owner.GetSkills();
            if (skills == null)
            {
                return;
            }

            float bloodMagic = skills.GetSkillLevel(Skills.SkillType.BloodMagic);
            if (bloodMagic >= 0f)
            {
                return;
            }

            float safeFactor = NegativeSkillMath.GetBloodMagicNegativeSummonCopyFactor(bloodMagic);
            // A negative return means no override for this level.
            if (safeFactor < 0f)
            {
                return;
            }

            // Logged before the assignment so the message shows both the old and the new factor.
            if (Launch.Settings.Diagnostics.Value)
            {
                Launch.LogInfo("Blood Magic summon safety: level=" + bloodMagic.ToString("0.###") +
                               ", copyFactor " + __instance.m_copySkillToRandomFactor.ToString("0.#####") +
                               " -> " + safeFactor.ToString("0.#####") + ".");
            }
            // Written onto this SpawnAbility instance, so its later Setup code sees the new
            // factor.
            __instance.m_copySkillToRandomFactor = safeFactor;
        }
    }
}
