using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Skills), "GetRandomSkillRange")]
    internal static class Skills_GetRandomSkillRange_Patch
    {
        // A negative skill factor lowers both ends of the damage range below their level-0 values.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceLerp(instructions, nameof(Skills_GetRandomSkillRange_Patch), 2);
    }
}
