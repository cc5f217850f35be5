/*
 * After QuestPopUp.Show, one message is built from the popup's title and description text and a
 * start state, then spoken unless it equals LastAnnounced. The QuestPopup context is set only when
 * the message is actually spoken. Nothing is said while the map reports the player is already in a
 * quest.
 */
using HarmonyLib;
using UnityEngine;
using UnityEngine.UI;

namespace CoteriesAccess.Patches
{
    /// <summary>
    /// Announces the quest popup when it is shown: title, description and whether the
    /// quest can be started.
    /// </summary>
    [HarmonyPatch(typeof(QuestPopUp), "Show")]
    public static class QuestPopUpPatch
    {
        /// <summary>
        /// Harmony binds quest to Show's parameter of the same name.
        /// </summary>
        private static void Postfix(QuestPopUp __instance, Quest quest)
        {
            if (quest == null)
                return;

            // Stay silent while the player is already in a quest on the map.
            GameplayManager gameplay = GameplayManager.Instance;
            if (gameplay != null && gameplay.QuestsMap != null && gameplay.QuestsMap.IsInQuest)
                return;

            // Missing text objects become empty strings, so only a popup with both missing is
            // skipped.
            string title = __instance.titleText != null
                ? UIHeadingReader.Clean(__instance.titleText.text) : string.Empty;
            string description = __instance.descriptionText != null
                ? UIHeadingReader.Clean(__instance.descriptionText.text) : string.Empty;
            if (string.IsNullOrEmpty(title) && string.IsNullOrEmpty(description))
                return;

            string state;
            // The confirm button takes precedence: a demo-disabled quest with an interactable
            // button still reports quest_can_start.
            if (__instance.confirmButton != null && __instance.confirmButton.interactable)
                state = Loc.Get("quest_can_start");
            else if (quest.disabledForDemo)
                state = Loc.Get("quest_demo");
            else
                state = Loc.Get("quest_no_turn");
            string message = Loc.Get("quest_offer", title, description) + " " + state;

            // Repeated Show calls with identical text stay silent.
            if (message == AccessStateManager.LastAnnounced)
                return;
            AccessStateManager.LastAnnounced = message;
            AccessStateManager.Set(AccessStateManager.AccessContext.QuestPopup);
            DebugLogger.Log(LogCategory.Handler, "QuestPopUp", message);
            ScreenReader.Say(message, true);
        }
    }
}
