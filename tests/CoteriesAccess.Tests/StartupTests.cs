/*
 * Drives the mod through ModFixture helpers: Frame runs one update, optionally with a key pressed,
 * while Said and Logged return speech and log output. Each Said check expects only speech from the
 * frames since the previous check. The tests cover reader detection and the delayed load message,
 * the F1 and F12 hotkeys, following the game's language, unloading on quit, and a hotkey frame
 * holding back focus speech.
 */
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CoteriesAccess.Tests
{
    public class StartupTests : ModFixture
    {
        [Fact]
        public void LoadingDetectsTheReaderThenAnnouncesAfterOneSecond()
        {
            // Detection is logged before any frame runs, yet the first frame speaks nothing.
            Assert.Contains("Screen reader detected: stdout", Logged());
            Frame();
            Assert.Empty(Said());

            var clock = Stopwatch.StartNew();
            string[] said;
            // Polls for up to 3 seconds with 20 ms sleeps, so elapsed time rather than frame count
            // triggers the message; InRange then requires at least 0.9 s.
            while ((said = Said()).Length == 0 && clock.Elapsed.TotalSeconds < 3)
            {
                Thread.Sleep(20);
                Frame();
            }

            Assert.Equal(new[] { "CoteriesAccess loaded. F1 for help." }, said);
            Assert.InRange(clock.Elapsed.TotalSeconds, 0.9, 3);
        }

        [Fact]
        public void F1SaysTheHelpText()
        {
            Frame(KeyCode.F1);

            Assert.StartsWith("Key bindings: F1 help. F2 repeat focused element.", Assert.Single(Said()));
        }

        [Fact]
        public void F12TogglesDebugMode()
        {
            // Fixes the starting state so the first F12 enables.
            Main.DebugMode = false;

            Frame(KeyCode.F12);
            Assert.Equal(new[] { "Debug mode enabled." }, Said());

            Frame(KeyCode.F12);
            // The second toggle is checked in the log and the flag, not in speech.
            Assert.Contains("Debug mode disabled", Logged());
            Assert.False(Main.DebugMode);
        }

        [Fact]
        public void LanguageFollowsTheGameAndItsChanges()
        {
            var translation = Set(Add<TranslationManager>(), "currentLanguage", TranslationManager.Language.ES_Espanol);
            TranslationManager.Instance = translation;

            Frame(KeyCode.F1);
            Assert.StartsWith("Atajos: F1 ayuda.", Assert.Single(Said()));

            Set(translation, "currentLanguage", TranslationManager.Language.ZHCN_Chinese);
            // Fires the game's change callback after the field changes, then F1 must speak the new
            // language.
            translation.onLanguageChanged();
            Frame(KeyCode.F1);
            Assert.StartsWith("快捷键：F1 帮助", Assert.Single(Said()));

            Set(translation, "currentLanguage", TranslationManager.Language.EN_English);
            translation.onLanguageChanged();
            Frame(KeyCode.F1);
            Assert.StartsWith("Key bindings:", Assert.Single(Said()));
        }

        [Fact]
        public void QuitUnloadsTheScreenReader()
        {
            Assert.True(ScreenReader.IsAvailable);

            Mod.OnApplicationQuit();

            Assert.False(ScreenReader.IsAvailable);
        }

        [Fact]
        public void AFrameThatHandlesAHotkeyRunsNoHandler()
        {
            var button = Add<Button>("Options");
            Label(button, "Options");
            Select(button);

            Frame(KeyCode.F1);
            Assert.StartsWith("Key bindings:", Assert.Single(Said()));

            // The focused button is spoken only on the following plain frame.
            Frame();
            Assert.Equal(new[] { "Options" }, Said());
        }
    }
}
