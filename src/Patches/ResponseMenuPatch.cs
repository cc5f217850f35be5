using HarmonyLib;
using PixelCrushers.DialogueSystem;

namespace CoteriesAccess.Patches
{
    /// <summary>
    /// The in-conversation choices. Announces how many options there are, prefixed by
    /// the question being answered when it has any letters, and leaves the choices
    /// themselves to focus.
    /// </summary>
    [HarmonyPatch(typeof(StandardUIMenuPanel), "ShowResponses")]
    public static class ResponseMenuPatch
    {
        private static void Postfix(Subtitle subtitle, Response[] responses)
        {
            int count = responses != null ? responses.Length : 0;
            // Also covers a null array, which counts as zero.
            if (count <= 0)
                return;

            DebugLogger.Log(LogCategory.State, "Responses", string.Format("{0} responses shown", count));
            string question = null;
            if (subtitle != null && subtitle.formattedText != null)
                question = UIHeadingReader.Clean(subtitle.formattedText.text);

            string countMessage = Loc.Get("choices_available", count);
            ScreenReader.Say(
                HasLetter(question) ? Loc.Get("responding_to", question.Trim()) + " " + countMessage : countMessage,
                true);
            // Lets the focused choice queue after the count instead of cutting it off.
            ScreenReader.QueueNextAnnouncement = true;
        }

        private static bool HasLetter(string s)
        {
            if (string.IsNullOrEmpty(s)) return false;
            foreach (char c in s)
                if (char.IsLetter(c)) return true;
            return false;
        }
    }
}
