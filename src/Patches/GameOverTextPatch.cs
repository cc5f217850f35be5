using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace CoteriesAccess.Patches
{
    /// <summary>
    /// Speaks the closing text of a playthrough when the game-over animation that
    /// reveals it starts.
    /// </summary>
    [HarmonyPatch(typeof(GameOverAnimation), "StartAnimation")]
    public static class GameOverTextPatch
    {
        private static void Postfix(GameOverAnimation __instance)
        {
            Text target = __instance.GetComponent<Text>();
            string text = target != null ? UIHeadingReader.Clean(target.text) : null;
            if (string.IsNullOrEmpty(text))
                return;

            DebugLogger.Log(LogCategory.State, "GameOver", "end text -> \"" + text + "\"");

            // Record this text as already announced.
            AccessStateManager.LastAnnounced = text;
            // Interrupts any speech still running so the ending card is heard straight away.
            ScreenReader.Say(text, true);
        }
    }
}
