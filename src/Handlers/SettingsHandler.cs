/*
 * Maps the settings menu's pickers, toggles and sliders to a spoken name and a value reader, so
 * they can be announced on focus and on change. Register reads the controls out of the menu's
 * fields by reflection, stores each one in a table keyed by its GameObject and hooks its change
 * event. The navigation handler's focus path then looks the selected object up through
 * TryReadFocused. Focus and change use the same readers, so a control sounds the same either way.
 * Register must run before any lookup can succeed, and each call clears and rebuilds the table.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CoteriesAccess.Handlers
{
    // The settings panel has sliders, toggles and option pickers. Two things happen:
    //  - on focus, read the setting's name together with its current value
    //  - on a change, read the new value while the control is still focused
    public static partial class SettingsHandler
    {
        /// <summary>
        /// Decides which component type ReadValue casts the stored component to, and so which
        /// reader it uses.
        /// </summary>
        private enum ControlType { Picker, Slider, Toggle }

        /// <summary>
        /// One table entry: the control's component, which reader applies to it, and the
        /// localisation key for its spoken name.
        /// </summary>
        private sealed class ControlInfo
        {
            public Component Comp;
            public ControlType Type;
            public string NameKey;
        }

        /// <summary>
        /// Keyed by GameObject because that is what the event system reports as selected; a later
        /// entry for the same object replaces the earlier one.
        /// </summary>
        private static readonly Dictionary<GameObject, ControlInfo> _controls =
            new Dictionary<GameObject, ControlInfo>();

        /// <summary>
        /// Filled on the first picker read and reused after that.
        /// </summary>
        private static FieldInfo _pickerLabelField;

        public static void Register(SettingsMenu menu)
        {
            if (menu == null) { return; }
            // Clearing first drops the GameObjects of a previous menu instance, which would
            // otherwise stay in the table as keys.
            _controls.Clear();

            // Each Add call returns without adding anything when the menu has no field of that
            // name or the field holds null, so the logged count can be below eleven.
            AddPicker(menu, "dialogueTextSizePicker", "set_text_size");
            AddPicker(menu, "typingSpeedPicker", "set_typing_speed");
            AddPicker(menu, "resolutionPicker", "set_resolution");
            AddPicker(menu, "languagePicker", "set_language");

            AddToggle(menu, "dialogueOptionsInCenterToggle", "set_options_center");
            AddToggle(menu, "dynamicBackgrounds", "set_dynamic_bg");
            AddToggle(menu, "fullScreenMode", "set_fullscreen");

            AddSlider(menu, "MasterVolumeSlider", "set_master_vol");
            AddSlider(menu, "MusicVolumeSlider", "set_music_vol");
            AddSlider(menu, "SfxVolumeSlider", "set_sfx_vol");
            AddSlider(menu, "AmbienceVolumeSlider", "set_ambience_vol");

            DebugLogger.Log(LogCategory.Handler, "Settings",
                $"Registered {_controls.Count} controls");
        }

        public static bool TryReadFocused(GameObject go, out string text)
        {
            text = null;
            // False for anything that is not registered, so the caller falls through to its other
            // readers.
            if (go == null || !_controls.TryGetValue(go, out ControlInfo info)) { return false; }

            string name = Loc.Get(info.NameKey);
            string value = ReadValue(info);
            // With no value, only the name is spoken; a name "Music" with a value "40%" gives
            // "Music, 40%".
            text = string.IsNullOrEmpty(value) ? name : name + ", " + value;
            return true;
        }

        // ------------------------------------------------------------------ wiring

        private static void AddPicker(SettingsMenu menu, string field, string nameKey)
        {
            var picker = GetField<OptionPicker>(menu, field);
            if (picker == null) { return; }

            _controls[picker.gameObject] = new ControlInfo
                { Comp = picker, Type = ControlType.Picker, NameKey = nameKey };
            // The label is read when the event fires, not when the listener is added, so the newly
            // picked option is spoken.
            picker.onOptionPicked.AddListener(() => AnnounceIfFocused(picker.gameObject, ReadPickerLabel(picker)));
        }

        private static void AddToggle(SettingsMenu menu, string field, string nameKey)
        {
            var toggle = GetField<Toggle>(menu, field);
            if (toggle == null) { return; }

            _controls[toggle.gameObject] = new ControlInfo
                { Comp = toggle, Type = ControlType.Toggle, NameKey = nameKey };
            // The event's bool argument is ignored; ReadToggle reads isOn again, and isOn already
            // holds the new state when onValueChanged fires.
            toggle.onValueChanged.AddListener(v => AnnounceIfFocused(toggle.gameObject, ReadToggle(toggle)));
        }

        private static void AddSlider(SettingsMenu menu, string field, string nameKey)
        {
            var slider = GetField<Slider>(menu, field);
            if (slider == null) { return; }

            _controls[slider.gameObject] = new ControlInfo
                { Comp = slider, Type = ControlType.Slider, NameKey = nameKey };
            // Speaks the normalized position rather than the raw value v, so a slider with any
            // range reads as a percentage.
            slider.onValueChanged.AddListener(v => AnnounceIfFocused(slider.gameObject, ReadSlider(slider)));
        }

        // The menu's instance field of that name, public or not, or null when there is none.
        private static T GetField<T>(SettingsMenu menu, string field) where T : class
        {
            FieldInfo info = typeof(SettingsMenu).GetField(field,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            // A missing field gives null through ?. and a field of another type gives null through
            // as, so callers need only one null check.
            return info?.GetValue(menu) as T;
        }

        private static string ReadValue(ControlInfo info)
        {
            switch (info.Type)
            {
                // Each cast matches the type that the corresponding Add method stored alongside
                // the component.
                case ControlType.Slider: return ReadSlider((Slider)info.Comp);
                case ControlType.Toggle: return ReadToggle((Toggle)info.Comp);
                case ControlType.Picker: return ReadPickerLabel((OptionPicker)info.Comp);
                default: return null;
            }
        }

        private static string ReadSlider(Slider s)
        {
            // normalizedValue runs from 0 to 1 over the slider's range; 0.426 becomes 42.6, rounds
            // to 43, and is spoken as "43%".
            return Mathf.RoundToInt(s.normalizedValue * 100f) + "%";
        }

        private static string ReadToggle(Toggle t)
        {
            return Loc.Get(t.isOn ? "value_on" : "value_off");
        }

        private static string ReadPickerLabel(OptionPicker p)
        {
            try
            {
                if (_pickerLabelField == null)
                {
                    // Only a successful lookup is cached; while the field is not found, the lookup
                    // runs again on each call and ?. yields null.
                    _pickerLabelField = typeof(OptionPicker).GetField("textLabel",
                        BindingFlags.NonPublic | BindingFlags.Instance);
                }
                var label = _pickerLabelField?.GetValue(p) as Text;
                // A null result means there is nothing to say, and both callers treat it that way.
                return label != null ? UIHeadingReader.Clean(label.text) : null;
            }
            catch (System.Exception e)
            {
                // Any exception is logged and turned into null, so a failed read leaves the focus
                // or change handling running with no value.
                DebugLogger.Log(LogCategory.Handler, "Settings", "ReadPickerLabel failed: " + e.Message);
                return null;
            }
        }

        // ------------------------------------------------------------------ announce

        private static void AnnounceIfFocused(GameObject go, string value)
        {
            // Empty values are dropped, so a picker whose label can't be read stays silent when it
            // changes.
            if (string.IsNullOrEmpty(value)) { return; }
            var es = EventSystem.current;
            // A change is spoken only if the control that changed is the current selection;
            // changes to other controls are ignored.
            if (es == null || es.currentSelectedGameObject != go) { return; }

            DebugLogger.Log(LogCategory.Handler, "Settings", "Change '" + go.name + "' -> " + value);
            // Records the value as the last thing spoken, which the navigation handler checks
            // before it makes a focus announcement.
            AccessStateManager.LastAnnounced = value;
            ScreenReader.Say(value, true);
        }
    }
}
