using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Attack), "DoMeleeAttack")]
    internal static class Attack_DoMeleeAttack_Patch
    {
        // Negative Farming shrinks the harvest radius, never below its floor.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceHarvestLerp(instructions, nameof(Attack_DoMeleeAttack_Patch), 1);
    }
}
