/*
 * Writes debug messages to the MelonLoader console only while Main.DebugMode is on, and every
 * method returns before writing otherwise. The two Log overloads take their tag from GetPrefix,
 * while the helpers below write the same tags directly.
 */
using MelonLoader;

namespace CoteriesAccess
{
    public static class DebugLogger
    {
        public static void Log(LogCategory category, string message)
        {
            if (!Main.DebugMode) return;
            MelonLogger.Msg(GetPrefix(category) + " " + message);
        }
        
        public static void Log(LogCategory category, string source, string message)
        {
            if (!Main.DebugMode) return;
            string prefix = GetPrefix(category);
            // The source goes in brackets after the tag, so (State, "Loc", "ready") writes
            // "[STATE] [Loc] ready".
            MelonLogger.Msg($"{prefix} [{source}] {message}");
        }
        
        public static void LogScreenReader(string text)
        {
            if (!Main.DebugMode) return;
            MelonLogger.Msg($"[SR] {text}");
        }
        
        public static void LogInput(string keyName, string action = null)
        {
            if (!Main.DebugMode) return;
            // Without an action only the key name is written: ("F1", "Help") gives "[INPUT] F1 ->
            // Help", while ("F1") gives "[INPUT] F1".
            string msg = action != null ? $"{keyName} -> {action}" : keyName;
            MelonLogger.Msg($"[INPUT] {msg}");
        }
        
        public static void LogState(string description)
        {
            if (!Main.DebugMode) return;
            MelonLogger.Msg($"[STATE] {description}");
        }
        
        public static void LogGameValue(string name, object value)
        {
            if (!Main.DebugMode) return;
            MelonLogger.Msg($"[GAME] {name} = {value}");
        }
        
        private static string GetPrefix(LogCategory category)
        {
            switch (category)
            {
                case LogCategory.ScreenReader: return "[SR]";
                case LogCategory.Input: return "[INPUT]";
                case LogCategory.State: return "[STATE]";
                case LogCategory.Handler: return "[HANDLER]";
                case LogCategory.Game: return "[GAME]";
                // Any category without a case here is tagged [DEBUG].
                default: return "[DEBUG]";
            }
        }
    }
}
