/*
 * Speaks a status summary when H is pressed: hunger from the dialogue controller, then the quest
 * count and the night number from the time controller, joined by spaces. Each reader returns null
 * when its data is missing or fails, so the summary keeps whatever parts it has and falls back to
 * an unavailable message only when none are left. Update must be called every frame for the key
 * press to be caught.
 */
using UnityEngine;

namespace CoteriesAccess.Handlers
{
    // On H, speak the player's hunger, the waiting quests and the current night.
    public class StatusHandler
    {
        /// <summary>
        /// Found on the first need; a destroyed player compares equal to null in Unity, so the
        /// search runs again after one is destroyed.
        /// </summary>
        private PlayerActor _player;

        public void Update()
        {
            if (!Input.GetKeyDown(KeyCode.H)) { return; }
            DebugLogger.LogInput("H", "Status");
            Announce();
        }

        public void Announce()
        {
            var gm = GameplayManager.Instance;
            if (gm == null) { ScreenReader.Say(Loc.Get("status_unavailable"), true); return; }

            string hunger = ReadHunger(gm);
            string time = ReadTime(gm);
            string parts = string.Join(" ", RemoveEmpty(hunger, time));
            if (string.IsNullOrEmpty(parts)) { ScreenReader.Say(Loc.Get("status_unavailable"), true); return; }

            AccessStateManager.LastAnnounced = parts;
            ScreenReader.Say(parts, true);
        }

        private string ReadHunger(GameplayManager gm)
        {
            int hunger;
            // An exception from the hunger getter drops only the hunger part, not the whole
            // summary.
            try { hunger = gm.DialogueController.GetCurrentHunger(); }
            catch (System.Exception e)
            {
                DebugLogger.Log(LogCategory.Handler, "Status", "GetCurrentHunger failed: " + e.Message);
                return null;
            }

            var player = GetPlayer();
            // Without a player the maximum is unknown, so a wording without it is used.
            if (player == null) { return Loc.Get("status_hunger_nomax", hunger); }
            return Loc.Get("status_hunger", hunger, player.maxHunger);
        }

        private string ReadTime(GameplayManager gm)
        {
            var time = gm.TimeController;
            if (time == null) { return null; }

            int quests = time.AvailableQuests;
            // Zero or a negative count uses the "none" wording, 1 uses the singular, and 3 uses
            // the plural with the number filled in.
            string questsText = quests <= 0 ? Loc.Get("status_quests_none")
                : quests == 1 ? Loc.Get("status_quests_one")
                : Loc.Get("status_quests_many", quests);
            string nightText = Loc.Get("status_night", time.CurrentNight, time.nightsCount);
            return questsText + " " + nightText;
        }

        private PlayerActor GetPlayer()
        {
            if (_player == null) { _player = Object.FindObjectOfType<PlayerActor>(); }
            return _player;
        }

        private static string[] RemoveEmpty(params string[] parts)
        {
            // The first pass counts the non-empty parts so the array can be given its exact size;
            // (null, "x") yields ["x"].
            int count = 0;
            foreach (string s in parts) { if (!string.IsNullOrEmpty(s)) { count++; } }
            var result = new string[count];
            int i = 0;
            foreach (string s in parts) { if (!string.IsNullOrEmpty(s)) { result[i++] = s; } }
            return result;
        }
    }
}
