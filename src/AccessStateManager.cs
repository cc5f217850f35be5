using System.Collections.Generic;

namespace CoteriesAccess
{
    // Stack of input contexts; the top one is the current context.
    public static class AccessStateManager
    {
        /// <summary>
        /// Contexts are compared by value, so the same context may sit on the stack more than once.
        /// </summary>
        private static readonly Stack<AccessContext> _stack = new Stack<AccessContext>();

        /// <summary>
        /// An empty stack reads as None, so callers never need to check the count.
        /// </summary>
        public static AccessContext Current => _stack.Count > 0 ? _stack.Peek() : AccessContext.None;

        /// <summary>
        /// Handlers receive (previous, current) and fire only when the visible top actually
        /// changes.
        /// </summary>
        public static event System.Action<AccessContext, AccessContext> OnContextChanged;

        // The last dictionary entry read aloud.
        public static string LastAnnounced { get; set; } = string.Empty;

        /// <summary>
        /// Pushing the same context as the current top still adds a layer, but it raises no change
        /// event.
        /// </summary>
        public static void Push(AccessContext context)
        {
            AccessContext previous = Current;
            _stack.Push(context);
            DebugLogger.Log(LogCategory.State, "AccessState", $"Push {context} (over {previous})");

            // Only a real change of the top is reported, so re-entering the same context does not
            // trigger announcements again.
            if (previous != context)
            {
                OnContextChanged?.Invoke(previous, context);
            }
        }

        // Removes a specific context. A pop for a context that is not on top is
        // ignored, so closing one panel while another has been pushed on top leaves
        // the newer context in place instead of dropping it.
        public static void Pop(AccessContext context)
        {
            if (_stack.Count == 0 || _stack.Peek() != context)
            {
                DebugLogger.Log(LogCategory.State, "AccessState", $"Pop {context} ignored (current is {Current})");
                return;
            }

            // After this pop, the context underneath becomes current, or None if the stack is now
            // empty.
            AccessContext previous = _stack.Pop();
            AccessContext now = Current;

            DebugLogger.Log(LogCategory.State, "AccessState", $"Pop {previous} -> {now}");

            // Popping one of two stacked copies of a context leaves the top unchanged, so no event
            // fires.
            if (previous != now)
            {
                OnContextChanged?.Invoke(previous, now);
            }
        }

        // Replaces the whole stack with a single context, or empties it for None.
        public static void Set(AccessContext context)
        {
            AccessContext previous = Current;
            // All layers are discarded, including any that were pushed over an older one.
            _stack.Clear();
            if (context != AccessContext.None)
            {
                _stack.Push(context);
            }

            DebugLogger.Log(LogCategory.State, "AccessState", $"Set {previous} -> {context}");

            if (previous != context)
            {
                OnContextChanged?.Invoke(previous, context);
            }
        }

        /// <summary>
        /// This also clears the last announced entry, and it does nothing when the stack is already
        /// empty.
        /// </summary>
        public static void Reset()
        {
            if (_stack.Count == 0)
            {
                // An empty stack already reads as None, so the early return leaves LastAnnounced
                // as it was.
                return;
            }

            AccessContext previous = Current;
            _stack.Clear();
            LastAnnounced = string.Empty;
            DebugLogger.Log(LogCategory.State, "AccessState", $"Reset from {previous}");

            if (previous != AccessContext.None)
            {
                OnContextChanged?.Invoke(previous, AccessContext.None);
            }
        }

        public static bool IsIn(AccessContext context) => Current == context;

        public enum AccessContext
        {
            None,
            Dialogue,
            Choices,
            Log,
            Journal,
            Dictionary,
            Settings,
            Pause,
            QuestPopup
        }
    }
}
