/*
 * Two Harmony postfixes each find a heading through UIHeadingReader after a menu panel is shown.
 * If no heading is found, the panel's static labels are logged and nothing is spoken. Otherwise
 * the heading interrupts speech, and ScreenReader.QueueNextAnnouncement is set afterwards.
 */
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace CoteriesAccess.Patches
{
    /// <summary>
    /// Announces the heading of a menu screen on the frame it becomes visible.
    /// </summary>
    [HarmonyPatch(typeof(CharacterSelectionController), "ShowCharacterNamePanel")]
    public static class NamePanelHeadingPatch
    {
        private static void Postfix(CharacterSelectionController __instance)
        {
            // The search starts at the transform root, so a heading anywhere in the controller's
            // top-level hierarchy can match.
            GameObject menu = __instance.transform.root.gameObject;
            string heading = UIHeadingReader.FindHeading(menu);
            if (string.IsNullOrEmpty(heading))
            {
                UIHeadingReader.LogStatics(menu, "NamePanelHeading");
                return;
            }

            DebugLogger.Log(
                LogCategory.State, "NamePanelHeading", "-> \"" + heading + "\"");
            // Read the default character name along with the heading.
            string name = null;
            // Any exception from the ActorName getter is swallowed, and the plain hint is used
            // instead.
            try { name = __instance.ActorName; } catch { }
            string hint = string.IsNullOrEmpty(name)
                ? Loc.Get("name_default_hint_plain")
                : Loc.Get("name_default_hint", name);
            // Heading and hint go out as one interrupting utterance.
            ScreenReader.Say(heading + " " + hint, true);
            ScreenReader.QueueNextAnnouncement = true;
        }
    }

    [HarmonyPatch(typeof(PanelBase), "Show")]
    public static class PanelHeadingPatch
    {
        /// <summary>
        /// A postfix on PanelBase.Show runs for every panel subclass that uses this Show.
        /// </summary>
        private static void Postfix(PanelBase __instance)
        {
            string heading = UIHeadingReader.FindHeading(__instance.gameObject);

            // The slots override panel has no heading of its own; fall back to its first
            // translated static label.
            if (string.IsNullOrEmpty(heading) && __instance is SlotsOverridePanel)
            {
                heading = UIHeadingReader.FindFirstTranslatedStatic(__instance.gameObject);
            }

            if (string.IsNullOrEmpty(heading))
            {
                // The label carries the concrete panel type, so log entries show which panel had
                // no heading.
                UIHeadingReader.LogStatics(
                    __instance.gameObject, "PanelHeading:" + __instance.GetType().Name);
                return;
            }

            DebugLogger.Log(LogCategory.State, "PanelHeading",
                "'" + __instance.GetType().Name + "' -> \"" + heading + "\"");
            ScreenReader.Say(heading, true);
            ScreenReader.QueueNextAnnouncement = true;
        }
    }
}
