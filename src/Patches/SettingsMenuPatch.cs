using CoteriesAccess.Handlers;
using HarmonyLib;

namespace CoteriesAccess.Patches
{
    /// <summary>
    /// Registers the settings menu with its handler each time the menu starts.
    /// </summary>
    [HarmonyPatch(typeof(SettingsMenu), "Start")]
    public static class SettingsMenuPatch
    {
        private static void Postfix(SettingsMenu __instance)
        {
            // Runs on every Start, so the handler sees the menu each time it is rebuilt.
            SettingsHandler.Register(__instance);
        }
    }
}
