/*
 * Calls the game and dialogue-system methods that the mod patches directly, on components built
 * for each test, and then compares the spoken announcements in order. Each test builds its objects
 * with Add, Label and Set, triggers one event (a subtitle, a response menu, a quest pop-up, a
 * dictionary update, a tab, traits, game over, a new night, a pause, a panel, the credits) and
 * reads the result with Said(). Some tests also check AccessStateManager.Current, the context a
 * patch leaves behind, and ScreenReader.QueueNextAnnouncement, which ShowResponses sets and the
 * next focus announcement clears.
 */
using PixelCrushers.DialogueSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Context = CoteriesAccess.AccessStateManager.AccessContext;

namespace CoteriesAccess.Tests
{
    public class GameEventTests : ModFixture
    {
        /// <summary>
        /// The speaker and the line are joined as "Doyle. Hello there." and the context switches to
        /// Dialogue.
        /// </summary>
        [Fact]
        public void DialogueLineIsSaidWithItsSpeakerOnce()
        {
            var panel = Add<StandardUISubtitlePanel>("Subtitles");

            Line(panel, "Doyle", "Hello there.");
            // The same speaker and text a second time is expected to be dropped, so only one
            // announcement appears.
            Line(panel, "Doyle", "Hello there.");

            Assert.Equal(new[] { "Doyle. Hello there." }, Said());
            Assert.Equal(Context.Dialogue, AccessStateManager.Current);
        }

        [Fact]
        public void LineWithoutLettersIsAPauseAndSpeakerWithoutLettersIsDropped()
        {
            var panel = Add<StandardUISubtitlePanel>("Subtitles");

            // A line made only of dots has no letters, so it is expected as the word "Ellipsis."
            // rather than being read as punctuation.
            Line(panel, "Doyle", "...");
            // A speaker name with no letters is dropped, so only the line itself is said.
            Line(panel, "???", "Who goes there?");

            Assert.Equal(new[] { "Ellipsis.", "Who goes there?" }, Said());
        }

        [Fact]
        public void F3RepeatsTheLastLineWithItsSpeaker()
        {
            var panel = Add<StandardUISubtitlePanel>("Subtitles");
            // F3 before any line has been shown gives "No recent dialogue.".
            Frame(KeyCode.F3);
            Line(panel, "Doyle", "Hello there.");
            Frame(KeyCode.F3);
            // The live line drops the letterless speaker, but the F3 repeat after it is expected
            // to name the speaker "Unknown".
            Line(panel, "...", "Who goes there?");
            Frame(KeyCode.F3);

            Assert.Equal(new[]
            {
                "No recent dialogue.", "Doyle. Hello there.", "Doyle. Hello there.",
                "Who goes there?", "Unknown. Who goes there?"
            }, Said());
        }

        [Fact]
        public void ChoicesSayQuestionAndCountThenQueueTheFocusedChoice()
        {
            var menu = Add<StandardUIMenuPanel>("Responses");
            var choice = Add<StandardUIResponseButton>("Choice");
            choice.text = "A friend";

            // With three responses and a question, the announcement is "Responding to: Who sent
            // you. Choose a response. 3 options. Use arrow keys.".
            menu.ShowResponses(Question("Who sent you"), new[] { new Response(), new Response(), new Response() });
            // After the menu opens, the flag asks that the next focus announcement wait behind the
            // menu announcement rather than cut it off.
            Assert.True(ScreenReader.QueueNextAnnouncement);
            Select(choice);
            Frame();

            // Speaking the focused choice uses the flag up, so it reads false again.
            Assert.False(ScreenReader.QueueNextAnnouncement);
            Assert.Equal(new[]
            {
                "Responding to: Who sent you. Choose a response. 3 options. Use arrow keys.", "A friend"
            }, Said());
        }

        [Fact]
        public void ChoicesWithoutQuestionLettersOrResponses()
        {
            var menu = Add<StandardUIMenuPanel>("Responses");

            // A question with no letters leaves out the "Responding to" part, but the count of 2
            // is still said.
            menu.ShowResponses(Question("..."), new[] { new Response(), new Response() });
            // An empty response array and a null one are both expected to be silent, so only the
            // first call appears in Said().
            menu.ShowResponses(Question("Who sent you"), new Response[0]);
            menu.ShowResponses(Question("Who sent you"), null);

            Assert.Equal(new[] { "Choose a response. 2 options. Use arrow keys." }, Said());
        }

        [Fact]
        public void QuestOfferSaysTitleDescriptionAndThatItCanStart()
        {
            // An interactable confirm button makes the pop-up end with "You can start it. Press
            // Enter to accept.".
            Popup("The Docks", true).Show(new Quest());

            Assert.Equal(new[] { "Quest: The Docks. Escort the courier. You can start it. Press Enter to accept." }, Said());
            Assert.Equal(Context.QuestPopup, AccessStateManager.Current);
        }

        [Fact]
        public void QuestOfferWordingsAndSilences()
        {
            // The demo flag picks its own wording, even though the confirm button is not
            // interactable.
            Popup("Demo", false).Show(new Quest { disabledForDemo = true });
            QuestPopUp later = Popup("Later", false);
            later.Show(new Quest());
            // The same pop-up shown a second time is expected to stay silent.
            later.Show(new Quest());
            var game = Add<GameplayManager>("Gameplay");
            game.QuestsMap = Add<QuestsMap>("Map");
            game.QuestsMap.IsInQuest = true;
            GameplayManager.Instance = game;
            // While QuestsMap.IsInQuest is true the pop-up is expected to say nothing, even with
            // an interactable button, which is why "Busy" is missing from the expected list.
            Popup("Busy", true).Show(new Quest());

            Assert.Equal(new[]
            {
                "Quest: Demo. Escort the courier. Not available in the demo.",
                "Quest: Later. Escort the courier. You cannot start it right now."
            }, Said());
        }

        [Fact]
        public void NewDictionaryTermSaysTheNewestOrNothingOutsideTheDatabase()
        {
            var dictionary = Add<DictionaryController>("Dictionary");
            dictionary.dictionaryDatabase = new DictionaryDatabase { items = new[] { Item("Embrace"), Item("<b>Masquerade</b>") } };
            // The last id in the list counts as the newest: with [1, 0] the announcement names
            // item 0, Embrace, not the Masquerade entry.
            dictionary.GetNewItems().AddRange(new[] { 1, 0 });
            var updated = Add<DictionaryUpdatedUI>("Updated");

            updated.Show();
            // Id 2 lies past the end of the two-item database, so the second Show is expected to
            // stay silent rather than fail.
            dictionary.GetNewItems().Add(2);
            updated.Show();

            Assert.Equal(new[] { "Dictionary updated: Embrace." }, Said());
        }

        [Fact]
        public void DictionaryTabSaysItsNameAndCount()
        {
            var all = Add<AllTab>("All");
            all.contentTransform = Add<RectTransform>("Content", all.transform);
            // Three children under contentTransform give the count "3 entries".
            for (int i = 0; i < 3; i++) Add<RectTransform>("Entry", all.contentTransform);

            all.Show();
            // This tab has no contentTransform set and is expected to be spoken as empty rather
            // than fail.
            Add<NewTab>("New").Show();

            Assert.Equal(new[] { "All. 3 entries.", "New. Empty." }, Said());
        }

        [Fact]
        public void TraitsSayHeaderAndTraitsOrNone()
        {
            var traits = Add<TraitsManager>("Traits");
            traits.nameTXT = Add<TMP_Text>("Name", traits.transform);
            traits.nameTXT.text = "Lucia's traits";
            traits.traitContainer = Add<RectTransform>("Container", traits.transform);
            foreach (string trait in new[] { "Brave", "<b>Cunning</b>" })
            {
                var line = Add<TraitLineUI>("Trait", traits.traitContainer);
                line.label = Add<TMP_Text>("Label", line.transform);
                line.label.text = trait;
                // The spacers carry no TraitLineUI, so they must not count as traits. Only the two
                // labels are spoken, with their markup removed.
                Add<RectTransform>("Spacer", traits.traitContainer);
            }

            traits.CreateTraits();
            // A manager with no nameTXT and no container falls back to the heading "Traits" and
            // "No traits yet.".
            Add<TraitsManager>("Empty").CreateTraits();

            Assert.Equal(new[] { "Lucia's traits. Brave. Cunning", "Traits. No traits yet." }, Said());
        }

        [Fact]
        public void GameOverSaysTheEndingText()
        {
            var ending = Add<GameOverAnimation>("GameOver");
            // The ending text comes from a Text on the animation's own object, with its markup
            // removed.
            ending.gameObject.AddComponent<Text>().text = "<b>The night ends.</b>";

            ending.StartAnimation();

            Assert.Equal(new[] { "The night ends." }, Said());
        }

        [Fact]
        public void NewNightSaysTheNightAndTheQuestsTonight()
        {
            var time = Add<TimeController>("Time");
            time.CurrentNight = 1;
            time.nightsCount = 5;

            foreach (int quests in new[] { 2, 1, 0 })
            {
                time.AvailableQuests = quests;
                // The announced night is the one after the call: starting from night 1, the calls
                // say nights 2, 3 and 4. The quest counts 2, 1 and 0 give plural, singular and "No
                // more quests" wordings.
                time.NewNight();
            }

            Assert.Equal(new[]
            {
                "New night. Night 2 of 5. You can start 2 quests tonight.",
                "New night. Night 3 of 5. You can start 1 quest tonight.",
                "New night. Night 4 of 5. No more quests you can start this night."
            }, Said());
        }

        [Fact]
        public void PauseSaysPausedAndHoldsThePauseContext()
        {
            var pause = Add<PausePanel>("Pause");

            pause.Show();
            Assert.Equal(Context.Pause, AccessStateManager.Current);
            // Hiding returns the context to None and says nothing, so "Paused." is the only
            // announcement.
            pause.Hide();

            Assert.Equal(Context.None, AccessStateManager.Current);
            Assert.Equal(new[] { "Paused." }, Said());
        }

        [Fact]
        public void PanelSaysItsTranslatedHeading()
        {
            var panel = Add<PanelBase>("OptionsPanel");
            // The heading label carries translation id 7, and the registered MenuUI text for that
            // id is spoken in place of the label's own "Options".
            Label(panel, "Options", "Title").gameObject.AddComponent<TranslateObject>().textID_menuUITranslation = 7;
            Translate(TranslationManager.TranslationTypes.MenuUI, 7, "<b>Settings</b>");

            panel.Show();

            Assert.Equal(new[] { "Settings" }, Said());
        }

        [Fact]
        public void HeadingSkipsButtonsAndFallsBackWhereTheScreenHasNone()
        {
            var panel = Add<PanelBase>("MainPanel");
            // This label sits under a Button, so it must be skipped even though its name also
            // contains "Title". The Header label's "Main menu" is spoken instead.
            Label(Add<Button>("Play", panel.transform), "Play", "TitleButton");
            Label(panel, "Main menu", "Header");
            var slots = Add<SlotsOverridePanel>("Slots");
            Label(slots, "Player name");
            // The slots panel has no heading-named label. Of its two labels, only the one carrying
            // a TranslateObject is expected to be spoken, and with no translation registered the
            // label's own text is used.
            Label(slots, "Overwrite the save?").gameObject.AddComponent<TranslateObject>();
            var screen = Add<RectTransform>("Screen");
            var selection = Add<CharacterSelectionController>("Selection", screen);
            Label(screen, "Choose your clan", "Title");
            selection.ActorName = "Lucia";
            var blankScreen = Add<RectTransform>("BlankScreen");
            var blankSelection = Add<CharacterSelectionController>("Selection", blankScreen);
            // A heading of only a space counts as blank, so this screen falls back to its
            // TranslateObject label, "Pick a clan".
            Label(blankScreen, " ", "Title");
            Label(blankScreen, "Pick a clan").gameObject.AddComponent<TranslateObject>();

            panel.Show();
            slots.Show();
            selection.Start();
            // The name panel repeats the screen heading and appends the default-name hint built
            // from ActorName.
            selection.ShowCharacterNamePanel();
            blankSelection.Start();

            Assert.Equal(new[]
            {
                "Main menu", "Overwrite the save?", "Choose your clan",
                "Choose your clan Press Accept for the default name, Lucia, or type your own.", "Pick a clan"
            }, Said());
        }

        [Fact]
        public void CreditsStartSaysTheCue()
        {
            Add<CreditsController>("Credits").Start();

            Assert.Equal(new[] { "Credits. Hold Escape for 3 seconds to return to the menu." }, Said());
        }

        /// <summary>
        /// Sets the speaker on the panel's portraitName before SetContent, so the patch finds both
        /// together when the line arrives.
        /// </summary>
        private static void Line(StandardUISubtitlePanel panel, string speaker, string text)
        {
            panel.portraitName.text = speaker;
            panel.SetContent(Question(text));
        }

        /// <summary>
        /// Builds a subtitle with only its formatted text filled. It is used both for dialogue
        /// lines and for the question of a response menu.
        /// </summary>
        private static Subtitle Question(string text) => new Subtitle { formattedText = new FormattedText { text = text } };

        /// <summary>
        /// Builds a pop-up whose confirm button's interactable state tells the patch whether the
        /// quest can start now.
        /// </summary>
        private static QuestPopUp Popup(string title, bool canStart)
        {
            var popup = Add<QuestPopUp>("QuestPopUp");
            popup.titleText = Label(popup, title, "Title");
            popup.descriptionText = Label(popup, "Escort the courier.", "Description");
            popup.confirmButton = Add<Button>("Confirm", popup.transform);
            popup.confirmButton.interactable = canStart;
            return popup;
        }

        /// <summary>
        /// Set writes the private title field by name, because the stub item has no setter.
        /// GetTranslatedTitle then returns that text.
        /// </summary>
        private static DictionaryDatabase.DictionaryItem Item(string title) =>
            Set(new DictionaryDatabase.DictionaryItem(), "title", title);
    }
}
