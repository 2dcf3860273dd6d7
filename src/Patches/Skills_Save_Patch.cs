using HarmonyLib;

namespace TalsaRix.Patches
{
    [HarmonyPatch(typeof(Skills), "Save", new[] { typeof(ZPackage) })]
    internal static class Skills_Save_Patch
    {
        // Clamps before the original writes, so the saved data is always inside the raw range.
        [HarmonyPrefix]
        private static void Prefix(Skills __instance)
        {
            // A last save-path clamp prevents old/corrupt data from being reintroduced.
            Skills_Load_Patch.ClampAll(__instance, "save");
        }
    }
}
