// Stand-in for the dialogue system the game uses (namespaces PixelCrushers and
// PixelCrushers.DialogueSystem): only the panels, buttons and subtitle types that CoteriesAccess
// reads and patches. It is not the dialogue system's code.
using System.Runtime.CompilerServices;
using UnityEngine;

namespace PixelCrushers
{
    public class UITextField
    {
        public string text { get; set; }
    }
}

namespace PixelCrushers.DialogueSystem
{
    public class FormattedText
    {
        public string text;
    }

    public class Subtitle
    {
        public FormattedText formattedText;
    }

    public class Response { }

    public class StandardUIResponseButton : MonoBehaviour
    {
        public string text { get; set; }
        public bool isClickable { get; set; } = true;
        private bool disabledByHunger;
        private bool IsDisabledByHunger() => disabledByHunger;
    }

    public class StandardUIMenuPanel : MonoBehaviour
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ShowResponses(Subtitle subtitle, Response[] responses) => gameObject.SetActive(true);
    }

    public class StandardUISubtitlePanel : MonoBehaviour
    {
        public UITextField subtitleText = new UITextField();
        public UITextField portraitName = new UITextField();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetContent(Subtitle subtitle) => subtitleText.text = subtitle.formattedText.text;
    }
}
