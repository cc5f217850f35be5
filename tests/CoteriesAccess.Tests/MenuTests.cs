/*
 * Checks what the mod says when UI focus moves: a test selects a component and runs a frame, and
 * the focused object's label or its own text is expected once for each change. The tests cover
 * labels found through a parent, repeated text, clan buttons read from translations, the store
 * link, dialogue choices that cannot be picked, focus silenced under the quest pop-up, a name
 * field read while it is edited, settings controls, and the F2 repeat key.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace CoteriesAccess.Tests
{
    public class MenuTests : ModFixture
    {
        [Fact]
        public void FocusSaysTheSelectedLabel()
        {
            var button = Add<Button>("NewGame");
            // The label's markup is stripped before speaking.
            Label(button, "<b>New Game</b>");

            Select(button);
            Frame();

            Assert.Equal(new[] { "New Game" }, Said());
        }

        [Fact]
        public void LabelIsFoundThroughTheParentAndNotRepeated()
        {
            var row = Add<RectTransform>("Row");
            var button = Add<Button>("Button", row);
            // The button has no label of its own, so the label on its parent row is expected to be
            // spoken.
            Label(row, "Continue");
            var twin = Add<Button>("Twin");
            Label(twin, "Continue");

            Select(button);
            Frame();
            // The twin has the same text as the last announcement, so it is expected to be
            // dropped.
            Select(twin);
            Frame();

            Assert.Equal(new[] { "Continue" }, Said());
        }

        [Fact]
        public void ClanStoreLinkAndChoicesSayTheirOwnText()
        {
            var clanButton = Add<CharacterSelectionButton>("Clan");
            // The raw clanName and description must be ignored in favour of the String
            // translations for ids 1 and 2.
            clanButton.Clan = new Clan { clanName = "raw name", description = "raw text", clanName_TextId = 1, description_TextId = 2 };
            Translate(TranslationManager.TranslationTypes.String, 1, "The Rebels");
            Translate(TranslationManager.TranslationTypes.String, 2, "Fierce idealists.");
            var store = Add<OpenUrlController>("Store");
            // The store link is expected to speak the mod's own localized open_store_shadows text
            // rather than its "Buy" label.
            Label(store, "Buy");
            var closed = Add<StandardUIResponseButton>("Choice1");
            closed.text = "Leave";
            closed.isClickable = false;
            // disabledByHunger is private, so Set writes it. The choice is then expected to add
            // "too hungry" after "not available", with its markup removed.
            var hungry = Set(Add<StandardUIResponseButton>("Choice2"), "disabledByHunger", true);
            hungry.text = "<i>Feed</i>";
            var open = Add<StandardUIResponseButton>("Choice3");
            open.text = "Stay";

            foreach (Component selected in new Component[] { clanButton, store, closed, hungry, open })
            {
                Select(selected);
                Frame();
            }

            Assert.Equal(new[]
            {
                "The Rebels. Fierce idealists.", Loc.Get("open_store_shadows"),
                "Leave. not available", "Feed. not available, too hungry", "Stay"
            }, Said());
        }

        [Fact]
        public void QuestMarkerIsSilentUnderTheQuestPopup()
        {
            var marker = Add<QuestMarker>("Marker");
            Label(marker, "Harbour");
            // Under the QuestPopup context, focus on a quest marker is expected to stay silent.
            AccessStateManager.Set(AccessStateManager.AccessContext.QuestPopup);

            Select(marker);
            Frame();
            Assert.Empty(Said());

            AccessStateManager.Set(AccessStateManager.AccessContext.None);
            // After the context returns to None, F2 still repeats the marker that focus left
            // unsaid.
            Frame(KeyCode.F2);
            Assert.Equal(new[] { "Harbour" }, Said());
        }

        [Fact]
        public void NameFieldReadsFocusEditingTypingCaretAndDone()
        {
            var field = Add<InputField>("NameField");
            field.text = "Ada";
            field.caretPosition = 3;

            Select(field);
            Frame();
            // Focus on the field alone gives the "Press Enter to edit" hint, while isFocused going
            // true switches it to editing.
            field.isFocused = true;
            Frame();
            Type(field, "Adam");
            Type(field, "Adam ");
            // Each text change speaks what changed: "m" when it is added, "space" for a space, and
            // "deleted" when it is removed. The caret move that comes with a change is not read
            // again.
            Type(field, "Adam");
            // A caret move alone speaks the character passed over. In "Adam", going from 4 to 3
            // passes index 3, "m"; from 3 to 2 passes index 2, "a"; and from 2 back to 3 passes
            // index 2, "a", again.
            foreach (int caret in new[] { 3, 2, 3 })
            {
                field.caretPosition = caret;
                Frame();
            }
            field.isFocused = false;
            Frame();

            Assert.Equal(new[]
            {
                "Name field. Ada. Press Enter to edit.",
                "Editing. Type the name, then press Enter to confirm.",
                "m", "space", "deleted", "m", "a", "a",
                "Done. Adam. Press down for Accept."
            }, Said());
        }

        [Fact]
        public void EmptyNameFieldSaysItsDefaultName()
        {
            var field = Add<InputField>("NameField");
            // An empty field is read with its placeholder text as the default name, with the
            // markup removed.
            field.placeholder = Label(field, "<i>Lucia</i>", "Placeholder");

            Select(field);
            Frame();

            Assert.Equal(new[] { "Name field. Default name Lucia. Press Enter to edit." }, Said());
        }

        [Fact]
        public void SettingsSayNameAndValueOnFocusAndOnlyFocusedChanges()
        {
            var menu = Add<SettingsMenu>("Settings");
            var music = Add<Slider>("Music", menu.transform);
            // Values set before Start and before focus are never spoken. The expected list begins
            // with the focus on music.
            music.value = 0.5f;
            var master = Add<Slider>("Master", menu.transform);
            var fullscreen = Add<Toggle>("Fullscreen", menu.transform);
            fullscreen.isOn = true;
            var language = Add<OptionPicker>("Language", menu.transform);
            Text languageLabel = Label(language, "English");
            Set(language, "textLabel", languageLabel);
            Set(menu, "MusicVolumeSlider", music);
            Set(menu, "MasterVolumeSlider", master);
            Set(menu, "fullScreenMode", fullscreen);
            Set(menu, "languagePicker", language);
            // Start hooks the controls that the private fields hold, so those fields must be set
            // before Start is called.
            menu.Start();

            Select(music);
            Frame();
            // A change to the focused slider speaks only the new percentage: 0.8 gives "80%".
            music.value = 0.8f;
            // Master is not focused, so this change, from 0 to 0.3, is expected to stay silent.
            master.value = 0.3f;
            Select(fullscreen);
            Frame();
            fullscreen.isOn = false;
            Select(language);
            Frame();
            languageLabel.text = "Español";
            // The picker is read from its text label when onOptionPicked fires, so the label is
            // updated before the event.
            language.onOptionPicked.Invoke();

            Assert.Equal(new[]
            {
                "Music volume, 50%", "80%", "Fullscreen, on", "off", "Language, English", "Español"
            }, Said());
        }

        [Fact]
        public void F2RepeatsTheFocusNothingOrTheField()
        {
            var button = Add<Button>("Options");
            Label(button, "Options");
            var field = Add<InputField>("NameField");
            field.text = "Ada";

            Select(button);
            Frame();
            // F2 repeats the focus even though it equals the last announcement, which a plain
            // frame would drop.
            Frame(KeyCode.F2);
            Select(null);
            // Clearing focus is silent on its own, and only F2 then says "Nothing focused.".
            Frame();
            Frame(KeyCode.F2);
            Select(field);
            Frame();
            // F2 on an input field gives the short form "Field: Ada." instead of repeating the
            // focus hint.
            Frame(KeyCode.F2);

            Assert.Equal(new[]
            {
                "Options", "Options", "Nothing focused.", "Name field. Ada. Press Enter to edit.", "Field: Ada."
            }, Said());
        }

        /// <summary>
        /// Sets the text and puts the caret at its end, as typing would, then runs one frame so the
        /// change is read.
        /// </summary>
        private void Type(InputField field, string text)
        {
            field.text = text;
            field.caretPosition = text.Length;
            Frame();
        }
    }
}
