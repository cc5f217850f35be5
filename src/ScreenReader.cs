/*
 * Speaks text through the Tolk native library. Initialize loads Tolk once and records whether a
 * speech output can be used. Say drops empty text, applies the one-shot queue flag, logs the text
 * and passes it to Tolk only when speech is available. Shutdown unloads Tolk and clears both
 * flags, so Initialize can run again.
 */
using System;
using System.Runtime.InteropServices;
using MelonLoader;

namespace CoteriesAccess
{
    public static class ScreenReader
    {
        /// <summary>
        /// True only when Tolk has loaded and reports speech. Say and Stop do nothing otherwise.
        /// </summary>
        private static bool _available;
        private static bool _initialized;
        
        // When set, the next Say() call will queue instead of interrupt
        public static bool QueueNextAnnouncement = false;
        
        #region Tolk Native Methods
        
        [DllImport("Tolk.dll")]
        private static extern void Tolk_Load();
        
        [DllImport("Tolk.dll")]
        private static extern void Tolk_Unload();
        
        [DllImport("Tolk.dll")]
        private static extern bool Tolk_IsLoaded();
        
        [DllImport("Tolk.dll")]
        private static extern bool Tolk_HasSpeech();
        
        /// <summary>
        /// Unicode marshalling passes the text as UTF-16, so Spanish and Chinese strings reach the
        /// screen reader intact.
        /// </summary>
        [DllImport("Tolk.dll", CharSet = CharSet.Unicode)]
        private static extern bool Tolk_Output(string text, bool interrupt);
        
        [DllImport("Tolk.dll")]
        private static extern bool Tolk_Silence();
        
        [DllImport("Tolk.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr Tolk_DetectScreenReader();
        
        #endregion
        
        public static void Initialize()
        {
            if (_initialized) return;
            
            try
            {
                Tolk_Load();
                _available = Tolk_IsLoaded() && Tolk_HasSpeech();
                
                if (_available)
                {
                    IntPtr detected = Tolk_DetectScreenReader();
                    // The name is read back as UTF-16 to match the Unicode import, and a null
                    // pointer becomes "Unknown".
                    string name = detected != IntPtr.Zero ? Marshal.PtrToStringUni(detected) : "Unknown";
                    MelonLogger.Msg($"Screen reader detected: {name}");
                }
                else
                {
                    MelonLogger.Warning("No screen reader detected or Tolk not available");
                }
            }
            catch (DllNotFoundException)
            {
                MelonLogger.Error("Tolk.dll not found! Place BOTH Tolk.dll AND nvdaControllerClient64.dll in the game folder.");
                _available = false;
            }
            catch (Exception ex)
            {
                MelonLogger.Error($"Failed to initialize Tolk: {ex.Message}");
                _available = false;
            }
            
            // Set even after a failure, so later Initialize calls do not retry the load until
            // Shutdown runs.
            _initialized = true;
        }
        
        public static void Say(string text, bool interrupt = true)
        {
            if (string.IsNullOrEmpty(text)) return;

            // Check if we should queue this announcement instead of interrupting
            if (QueueNextAnnouncement)
            {
                // The flag is used up by the first non-empty Say, even when no screen reader is
                // available. Empty text returns earlier and leaves the flag set.
                interrupt = false;
                QueueNextAnnouncement = false;
            }

            // Logged before the availability check, so debug output shows what would have been
            // spoken even without a screen reader.
            DebugLogger.LogScreenReader(text);
            if (!_available) return;
            
            try
            {
                Tolk_Output(text, interrupt);
            }
            catch (Exception ex)
            {
                MelonLogger.Warning($"ScreenReader.Say failed: {ex.Message}");
            }
        }
        
        public static void SayQueued(string text)
        {
            Say(text, interrupt: false);
        }
        
        public static void Stop()
        {
            if (!_available) return;
            try { Tolk_Silence(); } catch { }
        }
        
        public static void Shutdown()
        {
            if (!_initialized) return;
            
            // Errors during unload are ignored so that quitting carries on.
            try { Tolk_Unload(); } catch { }
            _initialized = false;
            _available = false;
        }
        
        public static bool IsAvailable => _available;
    }
}
