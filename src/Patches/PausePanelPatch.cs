/*
 * Keeps the accessibility context in step with the pause panel through Harmony postfixes on
 * PausePanel's Show and Hide. Show pushes the pause context and speaks the menu name; Hide pops
 * the same context.
 */
using HarmonyLib;

namespace CoteriesAccess.Patches
{
    // Pause menu: push the pause context and announce it when shown, pop it when hidden.
    public static class PausePanelPatch
    {
        [HarmonyPatch(typeof(PausePanel), "Show")]
        public static class PauseShownPatch
        {
            private static void Postfix()
            {
                AccessStateManager.Push(AccessStateManager.AccessContext.Pause);
                string spoken = Loc.Get("pause_menu");
                DebugLogger.Log(LogCategory.State, "Pause", $"opened -> \"{spoken}\"");
                ScreenReader.Say(spoken, true);
                // Sets the screen reader's flag to queue the next announcement behind this one, as
                // the new-night announcement also does.
                ScreenReader.QueueNextAnnouncement = true;
            }
        }

        [HarmonyPatch(typeof(PausePanel), "Hide")]
        public static class PauseHiddenPatch
        {
            private static void Postfix()
            {
                AccessStateManager.Pop(AccessStateManager.AccessContext.Pause);
                DebugLogger.Log(LogCategory.State, "Pause", "closed");
            }
        }
    }
}
