using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace CoteriesAccess.Patches
{
    // Speaks a dictionary entry when its panel is filled, with the title and the
    // description combined.
    [HarmonyPatch(typeof(DictionaryDescriptionPanel), "SetValues")]
    public static class DictionaryEntryPatch
    {
        private static void Postfix(string title, string description)
        {
            string heading = UIHeadingReader.Clean(title);
            string body = UIHeadingReader.Clean(description);
            // When both the title and the description are empty after cleaning, nothing is spoken
            // and LastAnnounced keeps its old value.
            if (string.IsNullOrEmpty(heading) && string.IsNullOrEmpty(body)) return;

            // Whichever part is empty is left out, so there is never a stray ". " separator.
            string spoken = string.IsNullOrEmpty(heading)
                        ? body
                        : string.IsNullOrEmpty(body) ? heading : heading + ". " + body;

            // The combination is recorded as the last announcement.
            AccessStateManager.LastAnnounced = spoken;
            DebugLogger.Log(LogCategory.Handler, "Dictionary", spoken);
            ScreenReader.Say(spoken);
        }
    }

    // Tab switches in the glossary. By the time of this postfix the content
    // already holds the new tab's entries.
    [HarmonyPatch(typeof(DictionaryTab), "Show")]
    public static class DictionaryTabPatch
    {
        private static void Postfix(DictionaryTab __instance)
        {
            // Each child of the content transform counts as one entry. A missing transform counts
            // as an empty tab.
            int count = __instance.contentTransform != null ? __instance.contentTransform.childCount : 0;
            string name = TabName(__instance);

            string spoken = count > 0 ? Loc.Get("dict_tab_count", name, count) : Loc.Get("dict_tab_empty", name);
            DebugLogger.Log(LogCategory.State, "DictionaryTab", $"{__instance.GetType().Name} -> {count} entries");
            ScreenReader.Say(spoken);
            // The next announcement is queued behind the tab name, so the tab and
            // what follows read as one uninterrupted flow.
            if (count > 0) ScreenReader.QueueNextAnnouncement = true;
        }

        private static string TabName(DictionaryTab tab)
        {
            // Tab types are matched by class name; any unlisted tab is read by its raw type name.
            switch (tab.GetType().Name)
            {
                case "AllTab": return Loc.Get("tab_all");
                case "NewTab": return Loc.Get("tab_new");
                case "UnreadTab": return Loc.Get("tab_unread");
                default: return tab.GetType().Name;
            }
        }
    }
}
