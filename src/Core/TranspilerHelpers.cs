/*
 * Rewrites Harmony transpiler instruction lists by swapping calls to Mathf.Lerp or Mathf.Pow for
 * the NegativeSkillMath versions with the same parameters. Each rewrite first counts the matching
 * calls and proceeds only when the count equals what the patch expects. Otherwise it returns the
 * instructions unchanged and logs warnings, so a game method whose shape changed keeps its
 * original behavior. Successful counts are logged only when the Diagnostics setting is on.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using HarmonyLib;
using UnityEngine;

namespace TalsaRix.Core
{
    internal static class TranspilerHelpers
    {
        internal static IEnumerable<CodeInstruction> ReplaceLerp(IEnumerable<CodeInstruction> instructions, string patchName, int expectedCount) =>
            ReplaceCall(instructions, MathfLerp, SignedLerp, patchName, "Mathf.Lerp", expectedCount);

        internal static IEnumerable<CodeInstruction> ReplaceHarvestLerp(IEnumerable<CodeInstruction> instructions, string patchName, int expectedCount) =>
            ReplaceCall(instructions, MathfLerp, HarvestLerp, patchName, "Mathf.Lerp/harvest", expectedCount);

        internal static IEnumerable<CodeInstruction> ReplaceFishingLerp(IEnumerable<CodeInstruction> instructions, string patchName, int expectedCount) =>
            ReplaceCall(instructions, MathfLerp, FishingLerp, patchName, "Mathf.Lerp/fishing", expectedCount);

        /// <summary>
        /// Both counts must match before anything changes; on a mismatch both lines are logged,
        /// including the one that matched.
        /// </summary>
        internal static IEnumerable<CodeInstruction> ReplaceSneakMath(IEnumerable<CodeInstruction> instructions, string patchName, int expectedLerpCount, int expectedPowCount)
        {
            var list = new List<CodeInstruction>(instructions);
            var lerpCount = CountCalls(list, MathfLerp);
            var powCount = CountCalls(list, MathfPow);
            if (lerpCount != expectedLerpCount || powCount != expectedPowCount)
            {
                LogMismatch(patchName, "Mathf.Lerp", expectedLerpCount, lerpCount);
                LogMismatch(patchName, "Mathf.Pow", expectedPowCount, powCount);
                Launch.LogWarning("Transpiler '" + patchName + "' left the method unchanged because its IL shape does not match the audited Deep North assembly.");
                return list;
            }

            for (var i = 0; i < list.Count; i++)
            {
                // Only the operand changes, so labels, blocks and the call opcode stay in place.
                if (list[i].Calls(MathfLerp))
                {
                    list[i].operand = SignedLerp;
                }
                else if (list[i].Calls(MathfPow))
                {
                    list[i].operand = SignedPow;
                }
            }

            LogSuccess(patchName, "Mathf.Lerp", lerpCount);
            LogSuccess(patchName, "Mathf.Pow", powCount);
            return list;
        }

        /// <summary>
        /// Swapping only the operand works because each replacement is static and takes and returns
        /// the same floats, so the evaluation stack is left as the original call left it.
        /// </summary>
        private static IEnumerable<CodeInstruction> ReplaceCall(IEnumerable<CodeInstruction> instructions, MethodInfo source, MethodInfo replacement, string patchName, string operation, int expectedCount)
        {
            var list = new List<CodeInstruction>(instructions);
            // With expectedCount 2 and three Lerp calls found, none of the three is replaced.
            var count = CountCalls(list, source);
            if (count != expectedCount)
            {
                LogMismatch(patchName, operation, expectedCount, count);
                Launch.LogWarning("Transpiler '" + patchName + "' left the method unchanged because its IL shape does not match the audited Deep North assembly.");
                return list;
            }

            for (var i = 0; i < list.Count; i++)
            {
                if (list[i].Calls(source))
                {
                    list[i].operand = replacement;
                }
            }

            LogSuccess(patchName, operation, count);
            return list;
        }

        /// <summary>
        /// Counts instructions whose call target is exactly this method.
        /// </summary>
        private static int CountCalls(List<CodeInstruction> instructions, MethodInfo method)
        {
            var count = 0;
            for (var i = 0; i < instructions.Count; i++)
            {
                if (instructions[i].Calls(method))
                {
                    count++;
                }
            }

            return count;
        }

        private static void LogMismatch(string patchName, string operation, int expected, int actual)
        {
            Launch.LogWarning("Transpiler '" + patchName + "' expected " + expected + " " + operation + " call(s), but found " + actual + ".");
        }

        private static void LogSuccess(string patchName, string operation, int count)
        {
            // Settings may be null when a transpiler runs, and then nothing is logged.
            if (Launch.Settings != null && Launch.Settings.Diagnostics.Value)
            {
                Launch.LogInfo("Transpiler '" + patchName + "' replaced " + count + " " + operation + " call(s).");
            }
        }

        /// <summary>
        /// Each MethodInfo comes from a delegate, so the float overload is fixed at compile time
        /// rather than found by name lookup.
        /// </summary>
        private static readonly MethodInfo MathfLerp = new Func<float, float, float, float>(Mathf.Lerp).Method;
        private static readonly MethodInfo MathfPow = new Func<float, float, float>(Mathf.Pow).Method;
        private static readonly MethodInfo SignedLerp = new Func<float, float, float, float>(NegativeSkillMath.SignedLerp).Method;
        private static readonly MethodInfo SignedPow = new Func<float, float, float>(NegativeSkillMath.SignedPow).Method;
        private static readonly MethodInfo HarvestLerp = new Func<float, float, float, float>(NegativeSkillMath.SafeHarvestLerp).Method;
        private static readonly MethodInfo FishingLerp = new Func<float, float, float, float>(NegativeSkillMath.SafeFishingLerp).Method;
    }
}
