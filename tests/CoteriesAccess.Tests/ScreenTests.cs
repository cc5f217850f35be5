/*
 * Checks the screens the mod reads on key presses or on each frame: the log with K, I, U and O
 * navigation, the H status line, and the credits while they scroll. The log and the status are
 * expected to stay silent until a GameplayManager instance exists, which GameReady provides with
 * hunger 3 of 10, night 2 of 5 and a chosen quest count. Log and Credits build the screens from
 * plain objects and fill the game's private fields with Set, and Mod.OnSceneWasLoaded is called
 * directly to stand for a scene change.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CoteriesAccess.Tests
{
    public class ScreenTests : ModFixture
    {
        private const string Opened = "Log. 3 lines. Press K and I to read, U for first, O for last.";

        [Fact]
        public void LogOpensWithCountQuestAndFirstLineThenKReadsTheNext()
        {
            GameReady();
            // The "|" entry makes a line with an empty header and empty speech. It is expected to
            // be skipped, so four entries still give Opened's count of 3. The "..." header has no
            // letters, so that line is read as "A friend." alone.
            Log("Hello.", "Doyle|Who are you?", "|", "...|A friend.").IsVisible = true;

            // The first frame with the log visible says the count, the current quest from nameTXT
            // and descriptionTXT, and the first line.
            Frame();
            Frame(KeyCode.K);

            Assert.Equal(new[]
            {
                Opened, "Current quest: The Docks. Find the courier.", "Hello.", "Doyle. Who are you?"
            }, Said());
        }

        [Fact]
        public void LogKeysMoveAndStopAtBothEnds()
        {
            GameReady();
            Log("Hello.", "Doyle|Who are you?", "...|A friend.").IsVisible = true;
            Frame();
            // Reading Said() here discards the opening announcements, so the assert below sees
            // only the key presses.
            Said();

            foreach (KeyCode key in new[] { KeyCode.K, KeyCode.K, KeyCode.K, KeyCode.I, KeyCode.U, KeyCode.I, KeyCode.O })
                Frame(key);

            Assert.Equal(new[]
            {
                "Doyle. Who are you?", "A friend.", "End of log.", "Doyle. Who are you?", "Hello.", "Start of log.", "A friend."
            }, Said());
        }

        [Fact]
        public void EmptyLogSaysSoAndHidingClosesIt()
        {
            GameReady();
            LogUI log = Log();
            log.IsVisible = true;
            Frame();
            log.IsVisible = false;
            // An empty log still says the current quest, and hiding it gives "Log closed." on the
            // next frame.
            Frame();

            Assert.Equal(new[] { "Log. Empty.", "Current quest: The Docks. Find the courier.", "Log closed." }, Said());
        }

        [Fact]
        public void LogAndStatusWaitForTheGame()
        {
            Log("Hello.").IsVisible = true;

            Frame(KeyCode.H);
            Frame(KeyCode.K);
            // Without a GameplayManager instance, the visible log, H and K all stay silent.
            Assert.Empty(Said());

            GameReady();
            Frame();
            Assert.Equal("Log. 1 lines. Press K and I to read, U for first, O for last.", Said()[0]);
        }

        [Fact]
        public void HSaysHungerQuestsAndNight()
        {
            GameReady(quests: 2);

            Frame(KeyCode.H);

            Assert.Equal(new[] { "Hunger: 3 of 10. You can start 2 more quests this night. Night 2 of 5." }, Said());
        }

        [Fact]
        public void StatusWordingsForOneQuestNoQuestAndNoPlayer()
        {
            GameplayManager game = GameReady(quests: 1);
            Frame(KeyCode.H);
            game.TimeController.AvailableQuests = 0;
            // With the player gone the maximum is left out, giving "Hunger: 3." alone. Zero quests
            // switches to the "No more quests" wording.
            Object.Destroy(Object.FindObjectOfType<PlayerActor>().gameObject);
            Frame(KeyCode.H);

            Assert.Equal(new[]
            {
                "Hunger: 3 of 10. You can start 1 more quest this night. Night 2 of 5.",
                "Hunger: 3. No more quests you can start this night. Night 2 of 5."
            }, Said());
        }

        [Fact]
        public void CreditLinesAreSaidOnceAsTheyScrollOnScreen()
        {
            // Loading a scene named "Credits" arms the credits reader.
            Mod.OnSceneWasLoaded(1, "Credits");
            Transform scroll = Credits();
            var said = new List<string>();

            // Each step moves the scroll 50 units up and runs one frame. Every line is expected
            // once, in order, and the skip prompt under the skipPrompt group is never spoken.
            for (int y = -100; y <= 400; y += 50)
            {
                scroll.localPosition = new Vector3(0, y, 0);
                Frame();
                said.AddRange(Said());
            }

            Assert.Equal(new[] { "Director", "Writer", "Thanks for playing" }, said);
        }

        [Fact]
        public void CreditLinesEnteringTogetherAreTopmostFirstAndAnotherSceneDisarms()
        {
            Mod.OnSceneWasLoaded(1, "Credits");
            Transform scroll = Credits();
            Frame();
            // A single jump brings all three lines on screen in one frame. They are expected from
            // the top down, with both lines of the two-line Text before the Thanks line.
            scroll.localPosition = new Vector3(0, 100, 0);
            Frame();
            Assert.Equal(new[] { "Director", "Writer", "Thanks for playing" }, Said());

            // Any other scene name disarms the reader, so a credits screen scrolled on after it
            // says nothing.
            Mod.OnSceneWasLoaded(2, "MainMenu");
            Transform next = Credits();
            Frame();
            next.localPosition = new Vector3(0, 100, 0);
            Frame();
            Assert.Empty(Said());
        }

        [Fact]
        public void SceneChangeClosesTheLogAndWaitsForTheNewGame()
        {
            GameplayManager game = GameReady();
            LogUI log = Log("Hello.");
            log.IsVisible = true;
            Frame();
            Said();

            Mod.OnSceneWasLoaded(1, "Map");
            Object.Destroy(game.gameObject);
            Object.Destroy(log.gameObject);
            // After the scene change, the open log is expected to be closed, and H gives no status
            // for the destroyed game.
            Frame(KeyCode.H);
            Assert.Equal(new[] { "Log closed." }, Said());

            // A new GameplayManager after the scene change makes H speak the status again.
            GameReady();
            Frame(KeyCode.H);
            Assert.StartsWith("Hunger: 3 of 10.", Assert.Single(Said()));
        }

        private GameplayManager GameReady(int quests = 0)
        {
            var game = Add<GameplayManager>("Gameplay");
            // currentHunger is private, so Set writes it. The hunger maximum comes from a separate
            // PlayerActor, which test 936 destroys to drop it.
            game.DialogueController = Set(Add<DialogueController>("Dialogue", game.transform), "currentHunger", 3);
            game.TimeController = Add<TimeController>("Time", game.transform);
            game.TimeController.CurrentNight = 2;
            game.TimeController.nightsCount = 5;
            game.TimeController.AvailableQuests = quests;
            Add<PlayerActor>("Player").maxHunger = 10;
            // Instance is set last, once the controllers it points to are filled, since the log
            // and status wait for it.
            GameplayManager.Instance = game;
            return game;
        }

        /// <summary>A log screen whose lines are "SPEECH" or "HEADER|SPEECH".</summary>
        private LogUI Log(params string[] lines)
        {
            var log = Add<LogUI>("Log");
            log.nameTXT = Label(log, "The Docks");
            log.descriptionTXT = Label(log, "Find the courier.");
            log.linesParent = Add<RectTransform>("Lines", log.transform);
            foreach (string[] parts in lines.Select(l => l.Split('|')))
            {
                var line = Add<LogLineUI>("Line", log.linesParent);
                // Only an entry with a "|" gets a header label. The speech always takes the last
                // part, so "|" alone gives an empty header and empty speech.
                if (parts.Length > 1) Set(line, "header", Label(line, parts[0], "Header"));
                Set(line, "speech", Label(line, parts.Last(), "Speech"));
            }
            return log;
        }

        /// <summary>A credits screen scrolled below the screen: a two-line Text, a TextMeshPro line and the skip prompt.</summary>
        private Transform Credits()
        {
            var controller = Add<CreditsController>("Credits");
            var scroll = Add<CanvasGroup>("Scroll", controller.transform);
            scroll.transform.localPosition = new Vector3(0, -100, 0);
            Label(scroll, "Director\nWriter", "Names");
            var thanks = Add<TMP_Text>("Thanks", scroll.transform);
            // Placing Thanks 60 units below the scroll's origin puts it under the Names label, so
            // it comes on screen after Director and Writer.
            thanks.transform.localPosition = new Vector3(0, -60, 0);
            thanks.text = "Thanks for playing";
            var skip = Add<CanvasGroup>("Skip", scroll.transform);
            Label(skip, "Hold Escape to skip");
            // The controller's private canvasGroup and skipPrompt fields are set, so the scroll
            // and the skip prompt can be reached from the controller.
            Set(controller, "canvasGroup", scroll);
            Set(controller, "skipPrompt", skip);
            return scroll.transform;
        }
    }
}
