using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Attack), "FireProjectileBurst")]
    internal static class Attack_FireProjectileBurst_Patch
    {
        // A negative skill widens the projectile spread past its level-0 value.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceLerp(instructions, nameof(Attack_FireProjectileBurst_Patch), 1);
    }
}
