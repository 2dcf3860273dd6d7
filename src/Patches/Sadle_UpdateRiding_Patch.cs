using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Sadle), "UpdateRiding")]
    internal static class Sadle_UpdateRiding_Patch
    {
        // Negative Ride makes riding drain the mount's stamina faster than at level 0.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceLerp(instructions, nameof(Sadle_UpdateRiding_Patch), 1);
    }
}
