/*
 * Public entry points for reading and changing a player's raw skill level, which may be negative,
 * and for reading the signed penalty factor of a negative level. Each Player overload forwards to
 * its Skills overload, and every Skills overload goes through TryGetSkill. A null player, a null
 * Skills, SkillType.None or a skill without m_info therefore yields 0 or false. Writes clamp
 * through NegativeSkillMath.ClampRawLevel into the range -100 to 100.
 */
using TalsaRix.Core;
using UnityEngine;

namespace TalsaRix.API
{
    public static class NegativeSkillsApi
    {
        /// <summary>
        /// These are the limits in NegativeSkillMath, which the setters clamp through.
        /// </summary>
        public const float MinimumLevel = NegativeSkillMath.MinimumSkillLevel;
        public const float MaximumLevel = NegativeSkillMath.MaximumSkillLevel;

        /// <summary>
        /// A 0 return also means the lookup failed, so it cannot be told apart from a real level of
        /// 0.
        /// </summary>
        public static float GetRawLevel(Player player, Skills.SkillType skillType)
        {
            return player == null ? 0.0f : GetRawLevel(player.GetSkills(), skillType);
        }

        public static float GetRawLevel(Skills skills, Skills.SkillType skillType)
        {
            return !TryGetSkill(skills, skillType, out var skill) ? 0.0f : skill.m_level;
        }

        /// <summary>
        /// Reads GetSkillLevel rather than m_level, so the result may differ from GetRawLevel;
        /// non-negative levels give 0, and with multiplier 1 a level of -40 gives -0.4.
        /// </summary>
        public static float GetPenaltyFactor(Player player, Skills.SkillType skillType)
        {
            if (player == null)
            {
                return 0.0f;
            }

            var level = player.GetSkills().GetSkillLevel(skillType);
            return level < 0.0f ? NegativeSkillMath.ToSignedFactor(level) : 0.0f;
        }

        public static bool TrySetLevel(Player player, Skills.SkillType skillType, float level, bool resetAccumulator, out float newLevel)
        {
            // Zeroing first keeps newLevel at 0 when the null check short-circuits the call below.
            newLevel = 0.0f;
            return player != null && TrySetLevel(player.GetSkills(), skillType, level, resetAccumulator, out newLevel);
        }

        public static bool TrySetLevel(Skills skills, Skills.SkillType skillType, float level, bool resetAccumulator, out float newLevel)
        {
            newLevel = 0.0f;
            if (!TryGetSkill(skills, skillType, out var skill))
            {
                return false;
            }

            skill.m_level = NegativeSkillMath.ClampRawLevel(level);
            if (resetAccumulator)
            {
                skill.m_accumulator = 0.0f;
            }

            newLevel = skill.m_level;
            return true;
        }

        public static bool TryModifyLevel(Player player, Skills.SkillType skillType, float delta, bool resetAccumulator, out float newLevel)
        {
            newLevel = 0.0f;
            return player != null && TryModifyLevel(player.GetSkills(), skillType, delta, resetAccumulator, out newLevel);
        }

        public static bool TryModifyLevel(Skills skills, Skills.SkillType skillType, float delta, bool resetAccumulator, out float newLevel)
        {
            newLevel = 0.0f;
            if (!TryGetSkill(skills, skillType, out var skill))
            {
                return false;
            }

            // The sum is clamped after adding, so 95 plus a delta of 10 stores and reports 100.
            skill.m_level = NegativeSkillMath.ClampRawLevel(skill.m_level + delta);
            if (resetAccumulator)
            {
                skill.m_accumulator = 0.0f;
            }

            newLevel = skill.m_level;
            return true;
        }

        /// <summary>
        /// Succeeds only when the skill exists and has m_info; the out skill stays null on every
        /// failure path.
        /// </summary>
        private static bool TryGetSkill(Skills skills, Skills.SkillType skillType, out Skills.Skill skill)
        {
            skill = null;
            if (skills == null || skillType == Skills.SkillType.None)
            {
                return false;
            }

            skill = skills.GetSkill(skillType);
            return skill != null && skill.m_info != null;
        }
    }
}
