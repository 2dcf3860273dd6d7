using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(FishingFloat), "FixedUpdate")]
    internal static class FishingFloat_FixedUpdate_Patch
    {
        // Negative Fishing weakens the catch down to its floor, and raises the stamina cost.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceFishingLerp(instructions, nameof(FishingFloat_FixedUpdate_Patch), 2);
    }
}
