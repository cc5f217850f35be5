using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace CoteriesAccess.Patches
{
    /// <summary>
    /// Fires the moment a new term is added to the dictionary and announces the title
    /// of the newest entry.
    /// </summary>
    [HarmonyPatch(typeof(DictionaryUpdatedUI), "Show")]
    public static class DictionaryUnlockedPatch
    {
        private static void Postfix()
        {
            // FindObjectOfType returns the first active controller in the scene; with none,
            // nothing is announced.
            DictionaryController controller = Object.FindObjectOfType<DictionaryController>();
            if (controller == null)
                return;

            List<int> newItems = controller.GetNewItems();
            if (newItems == null || newItems.Count == 0)
                return;

            // The newest entry is the last index. Guard the bounds anyway.
            int newest = newItems[newItems.Count - 1];
            DictionaryDatabase.DictionaryItem[] items =
                controller.dictionaryDatabase != null ? controller.dictionaryDatabase.items : null;
            // The index comes from the game, so a value outside the database array is dropped
            // rather than thrown on.
            if (items == null || newest < 0 || newest >= items.Length)
                return;

            string title = UIHeadingReader.Clean(items[newest].GetTranslatedTitle());
            if (string.IsNullOrEmpty(title))
                return;

            string message = Loc.Get("dict_updated", title);
            DebugLogger.Log(LogCategory.Handler, "Dictionary", "Unlocked: " + title);
            // Not interrupting lets the term queue behind whatever is being spoken.
            ScreenReader.Say(message, false);
        }
    }
}
