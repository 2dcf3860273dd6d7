using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Player), "UpdateStealth")]
    internal static class Player_UpdateStealth_Patch
    {
        // The signed Pow keeps a negative Sneak factor negative, so stealth gets worse than at
        // level 0 instead of better.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceSneakMath(instructions, nameof(Player_UpdateStealth_Patch), 1, 1);
    }
}
