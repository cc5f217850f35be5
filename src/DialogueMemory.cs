using System;

namespace CoteriesAccess
{
    // Holds the last spoken line so the repeat hotkey works no matter which
    // surface is focused.
    public static class DialogueMemory
    {
        private static string _speaker;
        private static string _line;

        // The repeated form carries the speaker name, so the blind player can
        // tell who is talking without seeing the portrait.
        public static void Set(string speaker, string line)
        {
            // Either value may be null or empty, and Repeat handles both.
            _speaker = speaker;
            _line = line;
        }

        public static string Repeat()
        {
            if (string.IsNullOrEmpty(_line))
            {
                return Loc.Get("no_dialogue");
            }

            // A speaker made only of symbols or spaces, such as "...", counts as unknown and reads
            // as the localised fallback.
            string prefix = HasLetter(_speaker) ? _speaker.Trim() : Loc.Get("unknown_speaker");
            // For example, speaker "Doyle" with line "Hello" is spoken as "Doyle. Hello".
            return prefix + ". " + _line;
        }

        private static bool HasLetter(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }

            foreach (char c in s)
            {
                if (char.IsLetter(c))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
