/*
 * Polled through Update, the handler caches the LogUI and compares its IsVisible flag with
 * _active. When visibility turns on, Open takes a one-time snapshot of the quest and every line,
 * pushes the Log context and speaks a summary. When visibility turns off, or the LogUI disappears,
 * Close clears the snapshot and pops that context. Lines added while the log stays open are not
 * picked up until it is reopened. The reflected LogLineUI fields are static, so they are looked up
 * once and shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CoteriesAccess.Handlers
{
    /// <summary>
    /// Reads the log screen.
    ///
    /// LogUI shows the current quest, then one entry per line of the conversation so
    /// far. This handler reads what is there when the screen opens and lets K/I step
    /// through the lines, U jump to the first and O to the last.
    /// </summary>
    public class LogReaderHandler
    {
        /// <summary>
        /// Cached after the first successful search; Unity's overloaded null check makes a
        /// destroyed LogUI compare equal to null, so a new search starts after it is gone.
        /// </summary>
        private LogUI _logUI;
        /// <summary>
        /// True from Open until Close; Update compares it with IsVisible so Open and Close each run
        /// once per change, not every frame.
        /// </summary>
        private bool _active;

        private readonly List<string> _lines = new List<string>();
        private string _quest;
        /// <summary>
        /// Index into _lines, kept in 0..Count-1 by Move and Jump; while the list is empty it stays
        /// 0 and is never read.
        /// </summary>
        private int _cursor;

        /// <summary>
        /// Any of these can stay null if the field is not found; the null-conditional reads in
        /// ReadLine then treat that source as absent.
        /// </summary>
        private static FieldInfo _headerField;
        private static FieldInfo _speechField;
        private static FieldInfo _speechTmpField;
        private static bool _reflected;

        // ------------------------------------------------------------------
        public void Update()
        {
            LogUI log = ResolveLogUI();
            // Closing here still pops the Log context when the LogUI vanishes while open.
            if (log == null)
            {
                if (_active) Close();
                return;
            }

            bool visible = log.IsVisible;
            // Only the frames where visibility changes open or close the log; key presses are
            // handled only on the frames in between, so keys on the opening frame are ignored.
            if (visible && !_active)
            {
                Open(log);
            }
            else if (!visible && _active)
            {
                Close();
            }
            else if (_active)
            {
                ProcessNavigation();
            }
        }

        private LogUI ResolveLogUI()
        {
            if (_logUI != null)
                return _logUI;

            // Until a LogUI exists, this runs a scene-wide search on every frame.
            _logUI = UnityEngine.Object.FindObjectOfType<LogUI>();
            return _logUI;
        }

        public void Reset()
        {
            // Closing first keeps the context stack balanced; clearing the cache forces a fresh
            // search on the next Update.
            if (_active) Close();
            _logUI = null;
        }

        // ------------------------------------------------------------------
        private void Open(LogUI log)
        {
            _active = true;
            BuildSnapshot(log);
            // Paired with the Pop in Close; both are gated by _active, so each push gets exactly
            // one pop.
            AccessStateManager.Push(AccessStateManager.AccessContext.Log);

            // The empty message interrupts and the quest is queued after it; Move and Jump return
            // early while the list is empty.
            if (_lines.Count == 0)
            {
                ScreenReader.Say(Loc.Get("log_empty"), true);
                if (!string.IsNullOrEmpty(_quest))
                    ScreenReader.SayQueued(_quest);
                _cursor = 0;
                return;
            }

            // The count interrupts, then the quest and the first line are queued behind it in that
            // order.
            ScreenReader.Say(Loc.Get("log_open", _lines.Count), true);
            if (!string.IsNullOrEmpty(_quest))
                ScreenReader.SayQueued(_quest);

            // Start on the first line.
            _cursor = 0;
            ScreenReader.SayQueued(_lines[_cursor]);
            // The first line is recorded like any other spoken line, so later duplicate checks
            // against LastAnnounced see it.
            AccessStateManager.LastAnnounced = _lines[_cursor];
            DebugLogger.Log(LogCategory.Handler, "LogReader",
                string.Format("Opened, {0} lines, quest=\"{1}\"", _lines.Count, _quest));
        }

        private void Close()
        {
            _active = false;
            _lines.Clear();
            _quest = null;
            _cursor = 0;

            AccessStateManager.Pop(AccessStateManager.AccessContext.Log);
            ScreenReader.Say(Loc.Get("log_closed"), true);
            DebugLogger.Log(LogCategory.Handler, "LogReader", "Closed");
        }

        // ------------------------------------------------------------------
        private void ProcessNavigation()
        {
            // At most one key is handled per frame, with K taking priority, then I, U and O.
            if (Input.GetKeyDown(KeyCode.K)) { Move(+1); return; }
            if (Input.GetKeyDown(KeyCode.I)) { Move(-1); return; }
            if (Input.GetKeyDown(KeyCode.U)) { Jump(0); return; }
            if (Input.GetKeyDown(KeyCode.O)) { Jump(_lines.Count - 1); return; }
        }

        private void Move(int delta)
        {
            if (_lines.Count == 0)
                return;

            int next = _cursor + delta;
            if (next < 0)
            {
                ScreenReader.Say(Loc.Get("log_start"), true);
                return;
            }
            if (next >= _lines.Count)
            {
                ScreenReader.Say(Loc.Get("log_end"), true);
                return;
            }

            _cursor = next;
            SpeakCurrent();
        }

        private void Jump(int index)
        {
            if (_lines.Count == 0)
                return;
            // The clamp keeps the index in range; with 3 lines, O calls Jump(2), which is
            // unchanged.
            _cursor = Mathf.Clamp(index, 0, _lines.Count - 1);
            SpeakCurrent();
        }

        private void SpeakCurrent()
        {
            string text = _lines[_cursor];
            AccessStateManager.LastAnnounced = text;
            // Navigation interrupts current speech, unlike the queued first line in Open.
            ScreenReader.Say(text, true);
            DebugLogger.Log(LogCategory.Handler, "LogReader",
                string.Format("Line {0}/{1}: \"{2}\"", _cursor + 1, _lines.Count, text));
        }

        // ------------------------------------------------------------------
        private void BuildSnapshot(LogUI log)
        {
            _lines.Clear();
            // The quest is built before the null check, so it is still spoken when the lines are
            // missing.
            _quest = BuildQuest(log);

            Transform content = log.linesParent;
            if (content == null)
            {
                DebugLogger.Log(LogCategory.Handler, "LogReader", "linesParent is null");
                return;
            }

            EnsureReflection();

            // Children are read in hierarchy order; ones without a LogLineUI or with an empty
            // result are skipped, so list indices need not match child indices.
            for (int i = 0; i < content.childCount; i++)
            {
                LogLineUI line = content.GetChild(i).GetComponent<LogLineUI>();
                if (line == null)
                    continue;

                string text = ReadLine(line);
                if (!string.IsNullOrEmpty(text))
                    _lines.Add(text);
            }
        }

        private string BuildQuest(LogUI log)
        {
            string name = log.nameTXT != null ? UIHeadingReader.Clean(log.nameTXT.text) : null;
            string desc = log.descriptionTXT != null ? UIHeadingReader.Clean(log.descriptionTXT.text) : null;

            // With only a name, log_quest_name is used; with a description, log_quest gets both,
            // even if the name is empty.
            if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(desc))
                return null;
            if (string.IsNullOrEmpty(desc))
                return Loc.Get("log_quest_name", name);
            return Loc.Get("log_quest", name, desc);
        }

        /// <summary>
        /// Reads a line's active header and its speech (legacy Text, else TextMeshPro)
        /// through LogLineUI's private fields. Lines without speech are skipped; the
        /// header is prefixed when it has any letters.
        /// </summary>
        private string ReadLine(LogLineUI line)
        {
            string header = null;
            string speech = null;

            try
            {
                Text hText = _headerField?.GetValue(line) as Text;
                // activeSelf tests only the header's own flag, not its parents'.
                if (hText != null && hText.gameObject.activeSelf)
                    header = UIHeadingReader.Clean(hText.text);

                Text sText = _speechField?.GetValue(line) as Text;
                // Legacy Text wins; TextMeshPro is read only when that Text is missing or empty.
                if (sText != null && !string.IsNullOrEmpty(sText.text))
                {
                    speech = UIHeadingReader.Clean(sText.text);
                }
                else
                {
                    TMP_Text sTmp = _speechTmpField?.GetValue(line) as TMP_Text;
                    if (sTmp != null && !string.IsNullOrEmpty(sTmp.text))
                        speech = UIHeadingReader.Clean(sTmp.text);
                }
            }
            catch (Exception ex)
            {
                // Any exception while reading drops the whole line, not just the failed part.
                DebugLogger.Log(LogCategory.Handler, "LogReader", "ReadLine reflection failed: " + ex.Message);
                return null;
            }

            if (string.IsNullOrEmpty(speech))
                return null;

            // A header of only punctuation or digits is dropped and the speech is returned alone.
            if (!HasLetter(header))
                return speech;
            return header + ". " + speech;
        }

        private static void EnsureReflection()
        {
            if (_reflected)
                return;
            // The flag is set before the lookups, so failed lookups are never retried.
            _reflected = true;

            Type t = typeof(LogLineUI);
            _headerField = t.GetField("header", BindingFlags.Instance | BindingFlags.NonPublic);
            _speechField = t.GetField("speech", BindingFlags.Instance | BindingFlags.NonPublic);
            _speechTmpField = t.GetField("speechTextMeshPro", BindingFlags.Instance | BindingFlags.NonPublic);

            if (_headerField == null || _speechField == null || _speechTmpField == null)
            {
                DebugLogger.Log(LogCategory.Handler, "LogReader",
                    string.Format("LogLineUI field lookup incomplete: header={0}, speech={1}, tmp={2}",
                        _headerField != null, _speechField != null, _speechTmpField != null));
            }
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
