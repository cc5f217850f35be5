using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace CoteriesAccess
{
    // Reads the localised heading of a screen, for the Harmony patches that need
    // to announce one when the screen appears.
    //
    // Two sources, tried in order: an active text whose object name marks it as a
    // header or title, then the first active translated static text. Texts inside
    // a selectable are skipped so button captions are not read as headings.
    public static class UIHeadingReader
    {
        /// <summary>
        /// This matches any tag between angle brackets, for example "&lt;b&gt;Hunt&lt;/b&gt;"
        /// becomes "Hunt".
        /// </summary>
        private static readonly Regex _richText = new Regex("<[^>]+>", RegexOptions.Compiled);

        public static string FindHeading(GameObject root)
        {
            // Only active objects are searched. Legacy Text is tried before TextMeshPro, and the
            // first match wins.
            foreach (Text t in root.GetComponentsInChildren<Text>(false))
            {
                if (string.IsNullOrEmpty(t.text)) continue;
                if (!IsHeadingName(t.gameObject.name)) continue;
                // A text inside a button or other selectable is a caption, not a heading.
                if (t.GetComponentInParent<Selectable>() != null) continue;
                // The first qualifying text is returned even if it resolves to an empty string.
                return ResolveText(t.gameObject, t.text);
            }

            foreach (TMPro.TMP_Text t in root.GetComponentsInChildren<TMPro.TMP_Text>(false))
            {
                if (string.IsNullOrEmpty(t.text)) continue;
                if (!IsHeadingName(t.gameObject.name)) continue;
                if (t.GetComponentInParent<Selectable>() != null) continue;
                return ResolveText(t.gameObject, t.text);
            }

            return null;
        }

        // Generic fallback for panels that carry no Heading/Title name.
        public static string FindFirstTranslatedStatic(GameObject root)
        {
            foreach (Text t in root.GetComponentsInChildren<Text>(false))
            {
                if (string.IsNullOrEmpty(t.text)) continue;
                if (t.GetComponentInParent<Selectable>() != null) continue;
                // Only objects driven by the translation system count, which skips player names
                // and other dynamic text.
                if (t.GetComponent<TranslateObject>() == null) continue;
                string s = ResolveText(t.gameObject, t.text);
                // An entry that resolves empty is skipped, so the search moves on to the next
                // candidate.
                if (!string.IsNullOrEmpty(s)) return s;
            }

            foreach (TMPro.TMP_Text t in root.GetComponentsInChildren<TMPro.TMP_Text>(false))
            {
                if (string.IsNullOrEmpty(t.text)) continue;
                if (t.GetComponentInParent<Selectable>() != null) continue;
                if (t.GetComponent<TranslateObject>() == null) continue;
                string s = ResolveText(t.gameObject, t.text);
                if (!string.IsNullOrEmpty(s)) return s;
            }

            return null;
        }

        // Logs every text with its object name and whether it sits inside a
        // selectable, so the heading can be pinned down.
        public static void LogStatics(GameObject root, string label)
        {
            if (!Main.DebugMode) return;
            // Unlike the searches, this includes inactive objects, so hidden headings also appear
            // in the log.
            foreach (Text t in root.GetComponentsInChildren<Text>(true))
            {
                if (string.IsNullOrEmpty(t.text)) continue;
                bool inSelectable = t.GetComponentInParent<Selectable>() != null;
                DebugLogger.Log(LogCategory.State, label,
                    $"Text '{t.gameObject.name}' sel={inSelectable} \"{t.text}\"");
            }
            foreach (TMPro.TMP_Text t in root.GetComponentsInChildren<TMPro.TMP_Text>(true))
            {
                if (string.IsNullOrEmpty(t.text)) continue;
                bool inSelectable = t.GetComponentInParent<Selectable>() != null;
                DebugLogger.Log(LogCategory.State, label,
                    $"TMP '{t.gameObject.name}' sel={inSelectable} \"{t.text}\"");
            }
        }

        // The translation database is the source of truth for headings, so the
        // raw entry is resolved first and the displayed string is the fallback.
        private static string ResolveText(GameObject go, string displayed)
        {
            TranslateObject to = go.GetComponent<TranslateObject>();
            if (to != null)
            {
                TranslationManager tm = TranslationManager.Instance;
                if (tm != null)
                {
                    // The id is read from the menu UI table; a text tied to another table would
                    // resolve to the wrong entry or to nothing.
                    string raw = tm.GetTranslatedText((int)to.textID_menuUITranslation, TranslationManager.TranslationTypes.MenuUI);
                    if (!string.IsNullOrEmpty(raw)) return Clean(raw);
                }
            }

            return Clean(displayed);
        }

        private static bool IsHeadingName(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            // Names are matched without regard to case and anywhere in the name, so "PanelHeader"
            // and "TitleText" both match.
            name = name.ToLowerInvariant();
            return name.Contains("header") || name.Contains("title");
        }

        // Strips the colour and emphasis tags the game uses inside Text values.
        public static string Clean(string raw)
        {
            // The caller must not pass null, because Regex.Replace throws on a null input.
            return _richText.Replace(raw, string.Empty).Trim();
        }
    }
}
