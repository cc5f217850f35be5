using HarmonyLib;
using UnityEngine;

namespace CoteriesAccess.Patches
{
    // Reads the heading of a character selection panel when its controller
    // starts, and queues whatever is announced next behind it.
    [HarmonyPatch(typeof(CharacterSelectionController), "Start")]
    public static class CharacterSelectionHeadingPatch
    {
        private static void Postfix(CharacterSelectionController __instance)
        {
            // The transform root is used so the heading can be found anywhere on the whole panel,
            // not only below the controller.
            GameObject panel = __instance.transform.root.gameObject;

            // A header or title text first, then the first translated static text. FindHeading can
            // return an empty string, so the fallback is taken on empty as well as null.
            string spoken = UIHeadingReader.FindHeading(panel);
            if (string.IsNullOrEmpty(spoken))
                spoken = UIHeadingReader.FindFirstTranslatedStatic(panel);

            if (string.IsNullOrEmpty(spoken))
            {
                // Nothing found: every text is logged for diagnosis in debug mode.
                UIHeadingReader.LogStatics(panel, "CharSelectHeading");
                // Without a heading, the queue flag is left unset, so the next announcement
                // interrupts as usual.
                return;
            }

            DebugLogger.Log(LogCategory.State, "CharSelectHeading", "-> \"" + spoken + "\"");
            ScreenReader.Say(spoken);
            // Whatever is announced next, such as the first focused item, is read after the
            // heading instead of cutting it off.
            ScreenReader.QueueNextAnnouncement = true;
        }
    }

    // Announces the credits scene and how to leave it.
    [HarmonyPatch(typeof(CreditsController), "Start")]
    public static class CreditsScenePatch
    {
        private static void Postfix()
        {
            // The cue interrupts any earlier speech, so leaving the menu does not delay it.
            string cue = Loc.Get("credits_opened");
            DebugLogger.Log(LogCategory.State, "Credits", "opened -> \"" + cue + "\"");
            ScreenReader.Say(cue);
        }
    }
}
