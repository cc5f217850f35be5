// Stand-in for Unity's UI, event-system, event and TextMeshPro types (UnityEngine.UI,
// UnityEngine.EventSystems, UnityEngine.Events, TMPro): only the members that CoteriesAccess reads,
// with Unity's plain behaviour (a toggle or slider fires its event when its value changes).
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private UnityAction _listeners;
        public void AddListener(UnityAction call) => _listeners += call;
        public void Invoke() => _listeners?.Invoke();
    }

    public class UnityEvent<T0>
    {
        private UnityAction<T0> _listeners;
        public void AddListener(UnityAction<T0> call) => _listeners += call;
        public void Invoke(T0 arg0) => _listeners?.Invoke(arg0);
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>
        /// Unity's SetSelectedGameObject also sends deselect and select events to the old and new
        /// objects, but this stub only records the new object.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Text : Graphic
    {
        public string text { get; set; }
        public float pixelsPerUnit { get; set; } = 1f;
        public TextGenerator cachedTextGenerator => new TextGenerator(text);
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable { }

    public class InputField : Selectable
    {
        public string text { get; set; }
        public bool isFocused { get; set; }
        public int caretPosition { get; set; }
        public Graphic placeholder;
    }

    public class Toggle : Selectable
    {
        private bool _isOn;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        public bool isOn
        {
            get => _isOn;
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        private float _value;
        public float minValue { get; set; }
        public float maxValue { get; set; } = 1f;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();

        public float value
        {
            get => _value;
            set
            {
                // Unity's Slider also rounds to whole numbers when wholeNumbers is set, but this
                // stub has no such option and only clamps.
                float clamped = value < minValue ? minValue : value > maxValue ? maxValue : value;
                if (clamped == _value) return;
                _value = clamped;
                onValueChanged.Invoke(clamped);
            }
        }

        public float normalizedValue => maxValue == minValue ? 0f : (_value - minValue) / (maxValue - minValue);
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.Graphic
    {
        public string text { get; set; }
    }
}
