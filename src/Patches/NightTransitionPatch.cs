using HarmonyLib;
using UnityEngine;

namespace CoteriesAccess.Patches
{
    // When a new night starts, announce it together with the night count and the
    // number of quests waiting, and queue the next announcement behind it.
    public static class NightTransitionPatch
    {
        [HarmonyPatch(typeof(TimeController), "NewNight")]
        public static class NewNightPatch
        {
            private static void Postfix(TimeController __instance)
            {
                int night = __instance.CurrentNight;
                int total = __instance.nightsCount;
                int quests = __instance.AvailableQuests;
                // The zero and negative case reuses the status text, while one and many use
                // night-specific texts.
                string questsText = quests <= 0 ? Loc.Get("status_quests_none")
                    : quests == 1 ? Loc.Get("night_quests_one")
                    : Loc.Get("night_quests_many", quests);

                string announcement = Loc.Get("night_new") + " " +
                    Loc.Get("status_night", night, total) + " " + questsText;

                DebugLogger.Log(LogCategory.State, "Night", $"new night -> \"{announcement}\"");
                // Recording the announcement lets the navigation handler skip it if the newly
                // focused item reads the same.
                AccessStateManager.LastAnnounced = announcement;
                ScreenReader.Say(announcement, true);
                // The next announcement waits behind this one instead of cutting it off.
                ScreenReader.QueueNextAnnouncement = true;
            }
        }
    }
}
