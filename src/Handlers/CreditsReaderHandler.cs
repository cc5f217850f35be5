using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CoteriesAccess.Handlers
{
    /// <summary>
    /// Reads the credits screen as it scrolls.
    ///
    /// The text lines under the credits canvas group are captured once, then each line
    /// is announced the first time it is on screen, and never again.
    /// </summary>
    public class CreditsReaderHandler
    {
        /// <summary>
        /// One on-screen line of credit text: the object it belongs to and its vertical offset
        /// within it.
        /// </summary>
        private struct Line
        {
            /// <summary>
            /// Object instance ID times LineIdStride plus the line index, unique while an object
            /// has fewer than LineIdStride lines.
            /// </summary>
            public int Id;
            public RectTransform Rt;
            public Camera Cam;
            public float LocalY;
            public string Text;
        }

        private readonly List<Line> _lines = new List<Line>();
        private readonly HashSet<int> _announced = new HashSet<int>();

        private bool _active;
        private bool _captured;
        private int _captureAttempts;
        /// <summary>
        /// Capture is tried once per Update, so this bounds the search to 120 frames.
        /// </summary>
        private const int MaxCaptureAttempts = 120;

        /// <summary>
        /// Line indices at or above this value would collide with the next object's IDs.
        /// </summary>
        private const int LineIdStride = 1000;

        /// <summary>
        /// Matches any markup tag such as "&lt;b&gt;".
        /// </summary>
        private static readonly Regex _tagRegex = new Regex("<[^>]+>", RegexOptions.Compiled);

        private static FieldInfo _canvasGroupField;
        private static FieldInfo _skipPromptField;
        /// <summary>
        /// The FieldInfo lookups are static and done once for the whole session.
        /// </summary>
        private static bool _reflectionDone;

        // ------------------------------------------------------------------
        public void OnSceneLoaded(string sceneName)
        {
            // Every scene change drops the old lines; only a scene named "Credits" turns the
            // reader on.
            Reset();
            if (sceneName == "Credits")
            {
                _active = true;
                DebugLogger.Log(LogCategory.State, "Credits", "credits scene armed");
            }
        }

        private void Reset()
        {
            _active = false;
            _captured = false;
            _captureAttempts = 0;
            _lines.Clear();
            _announced.Clear();
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Runs every frame while the scene is the credits.
        /// </summary>
        public void Update()
        {
            if (!_active)
                return;

            if (!_captured)
            {
                TryCapture();
                // Text may not exist or be laid out on the first frames, so capture is retried
                // each frame.
                if (!_captured)
                    return;
            }

            AnnounceEntrants();
        }

        private void TryCapture()
        {
            _captureAttempts++;

            CreditsController controller = UnityEngine.Object.FindObjectOfType<CreditsController>();
            if (controller == null)
            {
                // Gives up when no controller appears within the attempt limit.
                if (_captureAttempts >= MaxCaptureAttempts) _active = false;
                return;
            }

            EnsureReflection();
            // Falls back to the whole controller when the private canvas group field is missing or
            // null.
            Transform root = GetRoot(controller) ?? controller.transform;
            Transform skipPrompt = GetSkipPrompt(controller);
            // CollectLines clears _lines first, so a failed attempt leaves no partial capture
            // behind.
            CollectLines(root, skipPrompt);

            if (_lines.Count > 0)
            {
                // Leave _active set: the lines still have to be announced as they scroll in.
                _captured = true;
                DebugLogger.Log(LogCategory.State, "Credits",
                    string.Format("captured {0} credit lines", _lines.Count));
                LogCaptureDiagnostics();
                return;
            }

            if (_captureAttempts >= MaxCaptureAttempts)
            {
                _active = false;
                DebugLogger.Log(LogCategory.State, "Credits", "no credit text lines found; reader disabled");
            }
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Collects the lines of every active Text (split at the renderer's own line
        /// breaks) and every active TextMeshPro (as one line), skipping the skip prompt.
        /// </summary>
        private void CollectLines(Transform root, Transform skipPrompt)
        {
            _lines.Clear();

            // Only active objects are included; text that is inactive at capture time is never
            // read.
            foreach (Text t in root.GetComponentsInChildren<Text>(false))
            {
                if (Excluded(t.rectTransform, skipPrompt))
                    continue;
                AddTextLines(t);
            }

            foreach (TMP_Text t in root.GetComponentsInChildren<TMP_Text>(false))
            {
                if (Excluded(t.rectTransform, skipPrompt))
                    continue;
                AddWholeObject(t, t.rectTransform, t.text);
            }
        }

        private void AddTextLines(Text t)
        {
            TextGenerator g = t.cachedTextGenerator;
            // A Text not yet laid out has no lines and contributes nothing on this attempt.
            if (g == null || g.lineCount == 0)
                return;

            // TextGenerator.lines carries no text of its own, only the index each line
            // starts at, so the line is exactly the characters between two starts.
            string raw = t.text ?? string.Empty;
            IList<UILineInfo> lines = g.lines;
            int count = g.lineCount;
            // topY is in generator pixels; dividing by pixelsPerUnit converts to the object's
            // local units, e.g. 120 px at 2 ppu is 60.
            float ppu = t.pixelsPerUnit > 0 ? t.pixelsPerUnit : 1f;
            Camera cam = ResolveCamera(t);
            int baseId = t.GetInstanceID() * LineIdStride;

            for (int i = 0; i < count; i++)
            {
                // Indices are clamped in case the laid-out text is shorter than the generator's
                // record.
                int a = Mathf.Clamp(lines[i].startCharIdx, 0, raw.Length);
                // The last line runs to the end of the text; clamping to a keeps the length never
                // negative.
                int b = (i + 1) < count ? Mathf.Clamp(lines[i + 1].startCharIdx, a, raw.Length) : raw.Length;

                string line = UIHeadingReader.Clean(raw.Substring(a, b - a));
                if (string.IsNullOrEmpty(line))
                    continue;

                _lines.Add(new Line
                {
                    Id = baseId + i,
                    Rt = t.rectTransform,
                    Cam = cam,
                    LocalY = lines[i].topY / ppu,
                    Text = line
                });
            }
        }

        private void AddWholeObject(Component comp, RectTransform rt, string raw)
        {
            string line = UIHeadingReader.Clean(raw);
            if (string.IsNullOrEmpty(line))
                return;

            // LocalY 0 is the pivot, so the position is where the object sits.
            _lines.Add(new Line
            {
                Id = comp.GetInstanceID() * LineIdStride,
                Rt = rt,
                Cam = ResolveCamera(comp),
                LocalY = 0f,
                Text = line
            });
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Announces the lines that are on screen and not yet announced, topmost first.
        /// </summary>
        private void AnnounceEntrants()
        {
            List<KeyValuePair<float, Line>> entrants = null;

            foreach (Line line in _lines)
            {
                if (_announced.Contains(line.Id))
                    continue;

                // Unity's overloaded == reports a destroyed RectTransform as null.
                if (line.Rt == null)
                {
                    // Its text object is gone; it will not come back.
                    _announced.Add(line.Id);
                    continue;
                }

                float screenY = LineScreenY(line);
                // Only lines between the bottom and top of the screen count as on screen; others
                // wait for a later frame.
                if (screenY < 0f || screenY > Screen.height)
                    continue;

                if (entrants == null) entrants = new List<KeyValuePair<float, Line>>();
                entrants.Add(new KeyValuePair<float, Line>(screenY, line));
            }

            if (entrants == null)
                return;

            // Largest screen y first: the topmost line is read first.
            entrants.Sort((a, b) => b.Key.CompareTo(a.Key));

            foreach (KeyValuePair<float, Line> entrant in entrants)
            {
                // Marked before speaking so a line is never queued twice.
                _announced.Add(entrant.Value.Id);
                DebugLogger.Log(LogCategory.Handler, "Credits", "line -> \"" + entrant.Value.Text + "\"");
                // Queued, not interrupting, so several lines entering in one frame are read in
                // order.
                ScreenReader.SayQueued(entrant.Value.Text);
            }
        }

        /// <summary>
        /// The line's height above the bottom of the game view, in screen pixels.
        /// </summary>
        private static float LineScreenY(Line line)
        {
            Vector3 world = line.Rt.TransformPoint(new Vector3(0f, line.LocalY, 0f));
            return RectTransformUtility.WorldToScreenPoint(line.Cam, world).y;
        }

        // ------------------------------------------------------------------
        /// <summary>
        /// Null for a Screen Space Overlay canvas, otherwise the canvas's world camera.
        /// </summary>
        private static Camera ResolveCamera(Component comp)
        {
            Canvas canvas = comp.GetComponentInParent<Canvas>();
            if (canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay)
                return null;
            // Screen Space Camera and World Space canvases need their camera for
            // WorldToScreenPoint; overlay needs null.
            return canvas.worldCamera;
        }

        /// <summary>
        /// Excludes missing transforms and anything under the skip prompt.
        /// </summary>
        private static bool Excluded(RectTransform rt, Transform skipPrompt)
        {
            if (rt == null)
                return true;
            // IsChildOf is true for the prompt itself as well as its descendants.
            if (skipPrompt != null && rt.IsChildOf(skipPrompt))
                return true;
            return false;
        }

        /// <summary>
        /// One-shot summary of the captured lines' screen positions.
        /// </summary>
        private void LogCaptureDiagnostics()
        {
            float height = Screen.height;
            float lowest = float.MaxValue;
            float highest = float.MinValue;

            foreach (Line line in _lines)
            {
                float y = LineScreenY(line);
                if (y < lowest) lowest = y;
                if (y > highest) highest = y;
            }

            DebugLogger.Log(LogCategory.State, "Credits",
                string.Format("diag: Screen.height={0}, lines={1}, screenY range=[{2:F0}..{3:F0}]",
                    height, _lines.Count, lowest, highest));

            int shown = 0;
            foreach (Line line in _lines)
            {
                // Only the first eight lines are logged to keep the log short.
                if (shown++ >= 8) break;
                DebugLogger.Log(LogCategory.State, "Credits",
                    string.Format("diag line[{0}]: y={1:F0} \"{2}\"", shown - 1, LineScreenY(line), line.Text));
            }
        }

        // ------------------------------------------------------------------
        private static void EnsureReflection()
        {
            if (_reflectionDone)
                return;

            Type t = typeof(CreditsController);
            _canvasGroupField = t.GetField("canvasGroup", BindingFlags.Instance | BindingFlags.NonPublic);
            _skipPromptField = t.GetField("skipPrompt", BindingFlags.Instance | BindingFlags.NonPublic);
            // Set even when a field is not found; the getters then return null.
            _reflectionDone = true;
        }

        private static Transform GetRoot(CreditsController controller)
        {
            CanvasGroup cg = _canvasGroupField != null ? _canvasGroupField.GetValue(controller) as CanvasGroup : null;
            return cg != null ? cg.transform : null;
        }

        private static Transform GetSkipPrompt(CreditsController controller)
        {
            CanvasGroup cg = _skipPromptField != null ? _skipPromptField.GetValue(controller) as CanvasGroup : null;
            return cg != null ? cg.transform : null;
        }
    }
}
