// Stand-in for the game's own classes (global namespace) that CoteriesAccess reads and patches:
// only the members the mod uses, holding plain state that the game would fill from its data and
// that a host or test sets here. A method the mod patches does the plain part of its job and is
// kept from inlining so the patch runs. It is not the game's code.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameplayManager : MonoBehaviour
{
    public static GameplayManager Instance { get; set; }
    public DialogueController DialogueController { get; set; }
    public TimeController TimeController { get; set; }
    public QuestsMap QuestsMap { get; set; }
}

public class DialogueController : MonoBehaviour
{
    private int currentHunger;
    public int GetCurrentHunger() => currentHunger;
}

public class QuestsMap : MonoBehaviour
{
    public bool IsInQuest { get; set; }
}

public class PlayerActor : MonoBehaviour
{
    public int maxHunger;
}

public class TimeController : MonoBehaviour
{
    public int nightsCount;
    public int CurrentNight { get; set; }
    public int AvailableQuests { get; set; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void NewNight() => CurrentNight++;
}

public class TranslationManager : MonoBehaviour
{
    public enum Language { EN_English, ES_Espanol, ZHCN_Chinese }
    public enum TranslationTypes { String, MenuUI }

    public static TranslationManager Instance { get; set; }
    public Action onLanguageChanged;

    private Language currentLanguage;
    // The entries the game loads from its translation tables, by table and id.
    private readonly Dictionary<TranslationTypes, Dictionary<int, string>> entries =
        new Dictionary<TranslationTypes, Dictionary<int, string>>();

    public Language GetCurrentLanguage() => currentLanguage;

    public string GetTranslatedText(int id, TranslationTypes type) =>
        entries.TryGetValue(type, out var table) && table.TryGetValue(id, out string text) ? text : string.Empty;
}

public class TranslateObject : MonoBehaviour
{
    public int textID_menuUITranslation;
}

public class LogUI : MonoBehaviour
{
    public bool IsVisible { get; set; }
    public Transform linesParent;
    public Text nameTXT;
    public Text descriptionTXT;
}

public class LogLineUI : MonoBehaviour
{
    private Text header;
    private Text speech;
    private TMP_Text speechTextMeshPro;
}

public class CreditsController : MonoBehaviour
{
    private CanvasGroup canvasGroup;
    private CanvasGroup skipPrompt;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() { }
}

public class SettingsMenu : MonoBehaviour
{
    private OptionPicker dialogueTextSizePicker;
    private OptionPicker typingSpeedPicker;
    private OptionPicker resolutionPicker;
    private OptionPicker languagePicker;
    private Toggle dialogueOptionsInCenterToggle;
    private Toggle dynamicBackgrounds;
    private Toggle fullScreenMode;
    private Slider MasterVolumeSlider;
    private Slider MusicVolumeSlider;
    private Slider SfxVolumeSlider;
    private Slider AmbienceVolumeSlider;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() { }
}

public class OptionPicker : MonoBehaviour
{
    public UnityEvent onOptionPicked = new UnityEvent();
    private Text textLabel;
}

public class CharacterSelectionController : MonoBehaviour
{
    public string ActorName { get; set; }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Start() { }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void ShowCharacterNamePanel() { }
}

public class CharacterSelectionButton : MonoBehaviour
{
    public Clan Clan;
}

public class Clan
{
    public string clanName;
    public string description;
    public int clanName_TextId;
    public int description_TextId;
}

public class QuestMarker : MonoBehaviour { }

public class OpenUrlController : MonoBehaviour { }

public class PanelBase : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show() => gameObject.SetActive(true);
}

public class SlotsOverridePanel : PanelBase { }

public class PausePanel : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show() => gameObject.SetActive(true);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Hide() => gameObject.SetActive(false);
}

public class Quest
{
    public bool disabledForDemo;
}

public class QuestPopUp : MonoBehaviour
{
    public Text titleText;
    public Text descriptionText;
    public Button confirmButton;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show(Quest quest) => gameObject.SetActive(true);
}

public class DictionaryUpdatedUI : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show() => gameObject.SetActive(true);
}

public class DictionaryController : MonoBehaviour
{
    public DictionaryDatabase dictionaryDatabase;
    private readonly List<int> newItems = new List<int>();
    public List<int> GetNewItems() => newItems;
}

public class DictionaryDatabase
{
    public DictionaryItem[] items;

    public class DictionaryItem
    {
        private string title;
        public string GetTranslatedTitle() => title;
    }
}

public class DictionaryDescriptionPanel : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void SetValues(string title, string description) { }
}

public class DictionaryTab : MonoBehaviour
{
    public Transform contentTransform;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Show() => gameObject.SetActive(true);
}

public class AllTab : DictionaryTab { }
public class NewTab : DictionaryTab { }
public class UnreadTab : DictionaryTab { }

public class TraitsManager : MonoBehaviour
{
    public TMP_Text nameTXT;
    public Transform traitContainer;

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void CreateTraits() { }
}

public class TraitLineUI : MonoBehaviour
{
    public TMP_Text label;
}

public class GameOverAnimation : MonoBehaviour
{
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void StartAnimation() { }
}
