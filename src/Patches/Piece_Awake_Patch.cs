using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Piece), "Awake")]
    internal static class Piece_Awake_Patch
    {
        // Negative Farming carries a loaded piece's Farming effect past its level-0 value.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceLerp(instructions, nameof(Piece_Awake_Patch), 1);
    }
}
