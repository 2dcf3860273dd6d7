using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Piece), "OnPlaced")]
    internal static class Piece_OnPlaced_Patch
    {
        // Negative Farming carries a placed piece's Farming effect past its level-0 value.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceLerp(instructions, nameof(Piece_OnPlaced_Patch), 1);
    }
}
