using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Player), "GetDodgeStaminaUse")]
    internal static class Player_GetDodgeStaminaUse_Patch
    {
        // A negative skill makes a dodge cost more stamina than at level 0.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceLerp(instructions, nameof(Player_GetDodgeStaminaUse_Patch), 1);
    }
}
