using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Player), "CheckRun")]
    internal static class Player_CheckRun_Patch
    {
        // Negative Run makes running drain more stamina than at level 0.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceLerp(instructions, nameof(Player_CheckRun_Patch), 1);
    }
}
