using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Player), "OnSneaking")]
    internal static class Player_OnSneaking_Patch
    {
        // Negative Sneak makes sneaking drain more stamina than at level 0.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceLerp(instructions, nameof(Player_OnSneaking_Patch), 1);
    }
}
