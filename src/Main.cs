/*
 * Ties the mod into MelonLoader's lifecycle. At load it starts speech and the string tables,
 * builds the handlers and schedules a load announcement one second later. Each frame it first
 * hooks up the language once the game's TranslationManager exists, then handles global hotkeys,
 * then updates menu navigation and credits. It updates the log reader and status handler only
 * after a GameplayManager appears. A scene load clears that readiness, so those two handlers wait
 * again.
 */
using System.Collections;
using CoteriesAccess.Handlers;
using HarmonyLib;
using MelonLoader;
using UnityEngine;

[assembly: MelonInfo(typeof(CoteriesAccess.Main), "CoteriesAccess", "1.0.0", "CoteriesAccess")]

namespace CoteriesAccess
{
    public class Main : MelonMod
    {
        /// <summary>
        /// Set once GameplayManager.Instance is seen and cleared on every scene load, so the gated
        /// handlers resume only after the new scene has a manager.
        /// </summary>
        private bool _gameReady;
        /// <summary>
        /// Never reset, so the language-change handler is subscribed only once per session.
        /// </summary>
        private bool _languageReady;
        /// <summary>
        /// Static so that DebugLogger and UIHeadingReader can read it. Only the F12 hotkey flips
        /// it.
        /// </summary>
        public static bool DebugMode = false;
        
        private UINavigationHandler _uiNav;
        private LogReaderHandler _logReader;
        private StatusHandler _status;
        private CreditsReaderHandler _creditsReader;

        public override void OnInitializeMelon()
        {
            ScreenReader.Initialize();
            // TranslationManager may not exist this early, so the strings start in English until
            // EnsureLanguage refreshes them.
            Loc.Initialize();

            InitializeHandlers();
            MelonCoroutines.Start(AnnounceStartupDelayed());
        }

        private void InitializeHandlers()
        {
            _uiNav = new UINavigationHandler();
            _logReader = new LogReaderHandler();
            _status = new StatusHandler();
            _creditsReader = new CreditsReaderHandler();
        }
        
        private IEnumerator AnnounceStartupDelayed()
        {
            yield return new WaitForSeconds(1f);
            ScreenReader.Say(Loc.Get("mod_loaded"));
        }

        public override void OnUpdate()
        {
            EnsureLanguage();
            // A handled hotkey ends the frame, so the handlers below never also react to the same
            // key press.
            if (ProcessGlobalHotkeys()) return;

            // Menu navigation and credits run before the game-ready gate.
            _uiNav.Update();
            _creditsReader.Update();

            if (!CheckGameReady()) return;

            UpdateHandlers();
        }
        
        private bool CheckGameReady()
        {
            if (_gameReady) return true;
            
            if (GameplayManager.Instance != null)
            {
                _gameReady = true;
                MelonLogger.Msg("Game ready");
            }

            return _gameReady;
        }
        
        private void EnsureLanguage()
        {
            if (_languageReady) return;

            var translation = TranslationManager.Instance;
            // Retried every frame until the manager exists.
            if (translation == null) return;

            Loc.RefreshLanguage();
            translation.onLanguageChanged += Loc.RefreshLanguage;
            _languageReady = true;
            DebugLogger.Log(LogCategory.State, "Loc", "Language refreshed from TranslationManager");
        }

        public override void OnSceneWasLoaded(int buildIndex, string sceneName)
        {
            MelonLogger.Msg($"Scene loaded: {sceneName}");
            DebugLogger.LogState("Scene changed to: " + sceneName);
            _gameReady = false;
            _logReader.Reset();
            _creditsReader.OnSceneLoaded(sceneName);
        }

        // Releases the screen reader library when the game closes.
        public override void OnApplicationQuit()
        {
            ScreenReader.Shutdown();
        }
        
        private bool ProcessGlobalHotkeys()
        {
            // The keys are checked in a fixed order and only the first one pressed is acted on, so
            // F12 wins over F1 if both go down in the same frame.
            if (Input.GetKeyDown(KeyCode.F12))
            {
                DebugMode = !DebugMode;
                string state = DebugMode ? "enabled" : "disabled";
                MelonLogger.Msg($"Debug mode {state}");
                // The toggle is spoken whether debug mode is now on or off, in the current
                // language.
                ScreenReader.Say(Loc.Get(DebugMode ? "debug_on" : "debug_off"));
                return true;
            }
            
            if (Input.GetKeyDown(KeyCode.F1))
            {
                DebugLogger.LogInput("F1", "Help");
                AnnounceHelp();
                return true;
            }
            
            if (Input.GetKeyDown(KeyCode.F2))
            {
                DebugLogger.LogInput("F2", "RepeatFocus");
                _uiNav.RepeatCurrent();
                return true;
            }
            
            if (Input.GetKeyDown(KeyCode.F3))
            {
                DebugLogger.LogInput("F3", "RepeatDialogue");
                ScreenReader.Say(DialogueMemory.Repeat());
                return true;
            }
            
            return false;
        }
        
        private void UpdateHandlers()
        {
            _logReader.Update();
            _status.Update();
        }
        
        private void AnnounceHelp()
        {
            ScreenReader.Say(Loc.Get("help_keys"));
        }
    }
}
