/*
 * Turns changes of the event system's selection into speech. Each frame, Update compares the
 * selected object with the one seen last. A newly selected input field enters an editing mode that
 * reports typed characters, deletions and caret moves until the selection leaves it. Any other
 * object has its text resolved and spoken. Special cases are tried first, such as settings
 * controls, store links, clan buttons and dialogue responses; otherwise the object and up to three
 * ancestors are searched for the first non-empty label. Each announcement is recorded so the same
 * text can be skipped next time, while RepeatCurrent speaks the selection without that check.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using PixelCrushers.DialogueSystem;

namespace CoteriesAccess.Handlers
{
    // Reads whatever the event system has selected, once per change of selection,
    // and skips text that was just announced.
    public class UINavigationHandler
    {
        /// <summary>
        /// Compared by reference each frame; null means nothing was selected on the last change.
        /// </summary>
        private GameObject _lastSelected;
        /// <summary>
        /// Non-null only while in input mode; the three fields after it describe this field's state
        /// as last seen.
        /// </summary>
        private InputField _activeInput;
        private string _lastInputText;
        /// <summary>
        /// Selection and editing are separate states, so isFocused is tracked across frames to
        /// speak the start and end of editing when it changes.
        /// </summary>
        private bool _inputWasFocused;
        /// <summary>
        /// Last caret index, used to notice movement when the text has not changed.
        /// </summary>
        private int _lastCaret;

        // ------------------------------------------------------------------ frame

        public void Update()
        {
            var eventSystem = EventSystem.current;
            if (eventSystem == null) { return; }

            GameObject current = eventSystem.currentSelectedGameObject;

            // Runs before the selection-change test so the field either gets its final update or
            // leaves input mode before a new selection is handled.
            if (_activeInput != null)
            {
                if (current == _activeInput.gameObject) { UpdateInputMode(); }
                else { ExitInputMode(); }
            }

            // No else: an input field can be the new selection and is handled right away.
            if (current == _lastSelected) { return; }
            // Stored before the null check, so deselecting and then reselecting the same object
            // counts as a change and is spoken again.
            _lastSelected = current;
            if (current == null) { return; }

            var input = current.GetComponent<InputField>();
            // Input fields use their own focus wording instead of the general text search.
            if (input != null) { EnterInputMode(input); return; }

            Announce(current);
        }

        // ------------------------------------------------------------------ input fields

        // Text fields read their contents on focus, then report every typed or deleted
        // character and every caret move while editing.
        private void EnterInputMode(InputField input)
        {
            _activeInput = input;
            // ?? keeps the later comparisons and Length reads away from null.
            _lastInputText = input.text ?? string.Empty;
            // Seeding from the current state stops a field that is already being edited from
            // saying that editing started on the next frame.
            _inputWasFocused = input.isFocused;
            _lastCaret = input.caretPosition;
            DebugLogger.Log(LogCategory.Handler, "UINav",
                $"Focus input field, editing={input.isFocused}, text=\"{_lastInputText}\"");

            if (!string.IsNullOrEmpty(_lastInputText))
            {
                ScreenReader.Say(Loc.Get("field_focused", _lastInputText), true);
            }
            else
            {
                // With no text, the placeholder is spoken as the default value, or the empty
                // wording is used when there is no placeholder either.
                string placeholder = PlaceholderText(input);
                ScreenReader.Say(string.IsNullOrEmpty(placeholder)
                    ? Loc.Get("field_focused", Loc.Get("field_empty"))
                    : Loc.Get("field_focused_default", placeholder), true);
            }
        }

        private void UpdateInputMode()
        {
            bool focused = _activeInput.isFocused;

            // When editing starts, the caret is synced so the jump into the field is not spoken as
            // a caret move.
            if (focused && !_inputWasFocused)
            {
                ScreenReader.Say(Loc.Get("editing_start"), true);
                _lastCaret = _activeInput.caretPosition;
            }

            if (!focused && _inputWasFocused)
            {
                // Reports the text as last seen while editing, with the empty wording when there
                // is none.
                string finalText = string.IsNullOrEmpty(_lastInputText) ? Loc.Get("field_empty") : _lastInputText;
                ScreenReader.Say(Loc.Get("input_done", finalText), false);
            }

            if (focused)
            {
                string text = _activeInput.text ?? string.Empty;
                int caret = _activeInput.caretPosition;

                if (text != _lastInputText)
                {
                    // Typed or deleted
                    if (text.Length > _lastInputText.Length && text.StartsWith(_lastInputText))
                    {
                        ScreenReader.Say(Speakable(text.Substring(_lastInputText.Length)), false);
                    }
                    else if (text.Length < _lastInputText.Length)
                    {
                        ScreenReader.Say(Loc.Get("deleted"), false);
                    }
                    else
                    {
                        ScreenReader.Say(Speakable(text), false);
                    }
                    DebugLogger.Log(LogCategory.Handler, "UINav", $"Input \"{_lastInputText}\" -> \"{text}\"");
                    _lastInputText = text;
                    // The caret is synced with the text so the typing itself is not also spoken as
                    // a caret move.
                    _lastCaret = caret;
                }
                else if (caret != _lastCaret)
                {
                    // Reached only when the text is unchanged; in "cat", moving from 2 to 3 speaks
                    // "t".
                    AnnounceCaretMove(text, _lastCaret, caret);
                    _lastCaret = caret;
                }
            }

            _inputWasFocused = focused;
        }

        /// <summary>
        /// Resets all input state so the next field starts fresh; _lastSelected is left as it is.
        /// </summary>
        private void ExitInputMode()
        {
            DebugLogger.Log(LogCategory.Handler, "UINav", "Exit input mode");
            _activeInput = null;
            _lastInputText = null;
            _inputWasFocused = false;
            _lastCaret = 0;
        }

        private void AnnounceCaretMove(string text, int oldCaret, int newCaret)
        {
            // Moving right speaks the character just passed, to the left of the new caret; moving
            // left speaks the character now to its right. In "cat", going from 3 to 2 speaks
            // text[2], "t".
            int index = newCaret > oldCaret ? newCaret - 1 : newCaret;
            // A caret outside the text produces no speech.
            if (index < 0 || index >= text.Length) { return; }
            ScreenReader.Say(Speakable(text[index].ToString()), false);
        }

        private static string Speakable(string s)
        {
            // Only a single space is replaced by its spoken name; longer strings pass through
            // unchanged.
            return s == " " ? Loc.Get("space") : s;
        }

        private static string PlaceholderText(InputField input)
        {
            // Handles both legacy Text and TextMesh Pro placeholders; any other graphic, or none
            // at all, gives null.
            Graphic placeholder = input != null ? input.placeholder : null;
            var legacy = placeholder as Text;
            if (legacy != null) { return UIHeadingReader.Clean(legacy.text); }
            var tmp = placeholder as TMP_Text;
            if (tmp != null) { return UIHeadingReader.Clean(tmp.text); }
            return null;
        }

        // ------------------------------------------------------------------ repeat

        public void RepeatCurrent()
        {
            var eventSystem = EventSystem.current;
            GameObject current = eventSystem != null ? eventSystem.currentSelectedGameObject : null;
            // While an input field is active, its contents are repeated instead of running the
            // label search.
            if (_activeInput != null && current == _activeInput.gameObject)
            {
                string text = _activeInput.text ?? string.Empty;
                if (!string.IsNullOrEmpty(text))
                {
                    ScreenReader.Say(Loc.Get("field_content", text), true);
                }
                else
                {
                    string placeholder = PlaceholderText(_activeInput);
                    ScreenReader.Say(string.IsNullOrEmpty(placeholder) ? Loc.Get("field_empty")
                        : Loc.Get("field_focused_default", placeholder), true);
                }
                return;
            }
            if (current == null) { ScreenReader.Say(Loc.Get("focus_none"), true); return; }
            // With dedupe off, the same text is spoken again and the quest marker check is
            // bypassed.
            Announce(current, false);
        }

        // ------------------------------------------------------------------ announce

        private void Announce(GameObject go, bool dedupe = true)
        {
            // While the quest popup is open, the quest marker button under it stays silent.
            if (dedupe && AccessStateManager.Current == AccessStateManager.AccessContext.QuestPopup
                && go.GetComponent<QuestMarker>() != null)
            {
                DebugLogger.Log(LogCategory.Handler, "UINav",
                    $"Skip quest marker '{go.name}' (popup owns it)");
                return;
            }

            string text = GetReadableText(go);
            if (string.IsNullOrEmpty(text))
            {
                DebugLogger.Log(LogCategory.Handler, "UINav", $"No readable text on '{go.name}'");
                // Unreadable selections stay silent; in debug mode, their place in the hierarchy
                // is logged.
                DumpHierarchy(go);
                return;
            }
            // Skips text equal to whatever any handler last recorded; a skipped text is not
            // recorded again.
            if (dedupe && text == AccessStateManager.LastAnnounced)
            {
                DebugLogger.Log(LogCategory.Handler, "UINav", $"Skip duplicate on '{go.name}'");
                return;
            }

            DebugLogger.Log(LogCategory.Handler, "UINav", $"Focus '{go.name}' -> \"{text}\"");
            AccessStateManager.LastAnnounced = text;
            ScreenReader.Say(text, true);
        }

        private string GetReadableText(GameObject go)
        {
            string special = ResolveSpecial(go);
            if (special != null) { return special; }

            Transform t = go.transform;
            // Checks the object and then up to three ancestors. Each level searches its whole
            // subtree, so a parent level can return a sibling's label.
            for (int depth = 0; depth < 4 && t != null; t = t.parent, depth++)
            {
                string text = FindTextInSubtree(t.gameObject);
                if (!string.IsNullOrEmpty(text)) { return text; }
            }
            return null;
        }

        private string ResolveSpecial(GameObject go)
        {
            // Settings controls first, so they read as the setting's name and value.
            if (SettingsHandler.TryReadFocused(go, out string settingText)) { return settingText; }

            // Store links get a fixed label instead of their link text.
            if (go.GetComponent<OpenUrlController>() != null) { return Loc.Get("open_store_shadows"); }

            var select = go.GetComponent<CharacterSelectionButton>();
            if (select != null) { return ReadClan(select); }

            var response = go.GetComponent<StandardUIResponseButton>();
            if (response != null)
            {
                // Tags are stripped before the emptiness check, so a response made only of tags
                // counts as having no text.
                string text = Clean(response.text);
                if (string.IsNullOrEmpty(text)) { return null; }

                // Hunger is checked first, so a choice that is both disabled by hunger and not
                // clickable gets the hunger wording.
                if (IsDisabledByHunger(response)) { return text + ". " + Loc.Get("choice_disabled_hunger"); }
                if (!response.isClickable) { return text + ". " + Loc.Get("choice_disabled"); }

                return text;
            }

            return null;
        }

        // Too hungry to pick it: the choice has to say so rather than sound like a normal one.
        // Reflection is needed because the check is not public.
        private static System.Reflection.MethodInfo _isDisabledByHunger;
        /// <summary>
        /// A separate flag means a lookup that found nothing is not repeated on every call.
        /// </summary>
        private static bool _hungerLookupDone;

        private static bool IsDisabledByHunger(StandardUIResponseButton response)
        {
            try
            {
                if (!_hungerLookupDone)
                {
                    // Looked up on the runtime type of the first button seen, then reused for
                    // every later button.
                    _isDisabledByHunger = response.GetType().GetMethod("IsDisabledByHunger",
                        System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                    _hungerLookupDone = true;
                }
                if (_isDisabledByHunger == null) { return false; }
                // A return value that isn't a bool fails the unboxing, and the catch below turns
                // that into false.
                return (bool)_isDisabledByHunger.Invoke(response, null);
            }
            catch (Exception e)
            {
                DebugLogger.Log(LogCategory.Handler, "Choice", "IsDisabledByHunger failed: " + e.Message);
                return false;
            }
        }

        // Prefer the translated clan name and description where the translation manager has them.
        private string ReadClan(CharacterSelectionButton button)
        {
            Clan clan = button.Clan;
            if (clan == null) { return null; }

            TranslationManager translation = TranslationManager.Instance;
            string name = clan.clanName;
            string description = clan.description;
            if (translation != null)
            {
                // Each non-empty translation replaces its field independently, so a missing
                // description translation keeps the original description.
                string translatedName = translation.GetTranslatedText((int)clan.clanName_TextId, TranslationManager.TranslationTypes.String);
                string translatedDescription = translation.GetTranslatedText((int)clan.description_TextId, TranslationManager.TranslationTypes.String);
                if (!string.IsNullOrEmpty(translatedName)) { name = translatedName; }
                if (!string.IsNullOrEmpty(translatedDescription)) { description = translatedDescription; }
            }

            if (string.IsNullOrEmpty(name)) { return null; }
            // Clean runs on the joined text, so tags in either the name or the description are
            // removed.
            return string.IsNullOrEmpty(description) ? Clean(name) : Clean(name + ". " + description);
        }

        private string FindTextInSubtree(GameObject go)
        {
            // TextMesh Pro takes priority over legacy Text. GetComponentInChildren returns the
            // first active match in the object or its children, and an empty first match is not
            // passed over for a later one.
            var tmp = go.GetComponentInChildren<TMP_Text>();
            if (tmp != null && !string.IsNullOrEmpty(tmp.text)) { return Clean(tmp.text); }
            var ui = go.GetComponentInChildren<Text>();
            if (ui != null && !string.IsNullOrEmpty(ui.text)) { return Clean(ui.text); }
            return null;
        }

        /// <summary>
        /// Matches anything between angle brackets, such as &lt;b&gt; or &lt;color=#fff&gt;.
        /// </summary>
        private static readonly Regex _richText = new Regex(@"<[^>]+>", RegexOptions.Compiled);

        /// <summary>
        /// Trims after stripping, so "&lt;b&gt; Yes &lt;/b&gt;" becomes "Yes".
        /// </summary>
        private string Clean(string raw) { return _richText.Replace(raw, string.Empty).Trim(); }

        // Logs where an unreadable selection sits and what it is made of, in debug mode only.
        private void DumpHierarchy(GameObject go)
        {
            // Returns early outside debug mode, so the strings are only built when they will be
            // logged.
            if (!Main.DebugMode) { return; }

            var path = new StringBuilder();
            Transform t = go.transform;
            // The path runs from the object up through at most five ancestors, for example "Label
            // < Button < Panel".
            for (int depth = 0; depth < 6 && t != null; t = t.parent, depth++)
            {
                if (depth > 0) { path.Append(" < "); }
                path.Append(t.gameObject.name);
            }
            DebugLogger.Log(LogCategory.State, "UINav", $"Focus hierarchy: {path}");

            var components = new StringBuilder();
            foreach (Component c in go.GetComponents<Component>())
            {
                // Null entries are skipped so the list shows only components that are present.
                if (c == null) { continue; }
                if (components.Length > 0) { components.Append(", "); }
                components.Append(c.GetType().Name);
            }
            DebugLogger.Log(LogCategory.State, "UINav", $"Focus components: {components}");
        }
    }
}
