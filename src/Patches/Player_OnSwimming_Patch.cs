using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Player), "OnSwimming")]
    internal static class Player_OnSwimming_Patch
    {
        // Negative Swim makes swimming drain more stamina than at level 0.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceLerp(instructions, nameof(Player_OnSwimming_Patch), 1);
    }
}
