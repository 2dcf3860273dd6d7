/*
 * Hands ItemDrop.ItemData.GetWeaponLoadingTime to TranspilerHelpers.ReplaceLerp, which is told,
 * under this class's name, to find exactly one Mathf.Lerp call in it.
 */
using System.Collections.Generic;
using TalsaRix.Core;
using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(ItemDrop.ItemData), "GetWeaponLoadingTime")]
    internal static class ItemData_GetWeaponLoadingTime_Patch
    {
        // Negative Crossbows makes loading take longer than at level 0.
        [HarmonyTranspiler]
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions) =>
            TranspilerHelpers.ReplaceLerp(instructions, nameof(ItemData_GetWeaponLoadingTime_Patch), 1);
    }
}
