/*
 * After a subtitle panel sets its content, the cleaned subtitle text is spoken, prefixed by the
 * speaker's name when that name has letters. A line with no letters becomes the pause message.
 * Before the duplicate check, lettered lines are stored in DialogueMemory.
 */
using HarmonyLib;
using PixelCrushers;
using PixelCrushers.DialogueSystem;

namespace CoteriesAccess.Patches
{
    [HarmonyPatch(typeof(StandardUISubtitlePanel), "SetContent")]
    public static class SubtitlePatch
    {
        private static void Postfix(StandardUISubtitlePanel __instance, Subtitle subtitle)
        {
            UITextField textField = __instance.subtitleText;
            if (textField == null)
                return;

            string text = UIHeadingReader.Clean(textField.text);
            if (string.IsNullOrEmpty(text))
                return;

            // The portrait name is not cleaned, only trimmed when used.
            string name = __instance.portraitName != null ? __instance.portraitName.text : null;

            string message;
            if (!HasLetter(text))
            {
                // A line without letters (such as an ellipsis) is announced as a pause.
                message = Loc.Get("line_pause");
            }
            else
            {
                message = HasLetter(name) ? name.Trim() + ". " + text : text;
                // This runs before the duplicate check, so a repeated line is stored again even
                // when it is not spoken.
                DialogueMemory.Set(name, text);
            }

            // Two letterless lines in a row give the same pause message, so the second stays
            // silent.
            if (message == AccessStateManager.LastAnnounced)
                return;

            AccessStateManager.LastAnnounced = message;
            AccessStateManager.Set(AccessStateManager.AccessContext.Dialogue);
            DebugLogger.Log(LogCategory.Handler, "Subtitle", message);
            ScreenReader.Say(message, true);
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
