using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Skills), "GetRandomSkillFactor")]
    internal static class Skills_GetRandomSkillFactor_Patch
    {
        // The random roll itself stays in 0..1; only the two range ends move below level 0.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceLerp(instructions, nameof(Skills_GetRandomSkillFactor_Patch), 3);
    }
}
