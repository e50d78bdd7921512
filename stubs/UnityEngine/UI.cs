// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, Canvas): the components' documented state and events,
// without drawing; Player's console shows them as text and clicks, types and picks on them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // Listeners are kept as delegates (target + method), so Instantiate can point those on cloned components at the clones.
    public abstract class UnityEventBase
    {
        internal List<Delegate> listeners = new List<Delegate>();

        internal void Add(Delegate call) { if (call != null) listeners.AddRange(call.GetInvocationList()); }
        public void RemoveAllListeners() => listeners.Clear();

        internal UnityEventBase Clone(Func<object, object> map)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var d in listeners)
            {
                var target = d.Target is Object ? map(d.Target) : d.Target;
                copy.listeners.Add(ReferenceEquals(target, d.Target) ? d : Delegate.CreateDelegate(d.GetType(), target, d.Method));
            }
            return copy;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }

    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0); }
    }
}

namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    // Measured without a font: a character is half the font size wide, a line 1.15 font sizes high.
    public class Text : Graphic
    {
        string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get; set; } = 14;
        public bool supportRichText { get; set; } = true;

        internal string PlainText => supportRichText ? Regex.Replace(m_Text, @"</?(b|i|color|size|material)(=[^>]*)?>", "") : m_Text;
        float CharWidth => fontSize * 0.5f;

        public float preferredWidth => PlainText.Split('\n').Max(line => line.Length) * CharWidth;

        // Lines wrapped at spaces to the rect's width.
        public float preferredHeight
        {
            get
            {
                float width = rectTransform != null ? rectTransform.rect.width : 0f;
                int perLine = width > 0 ? Math.Max(1, (int)(width / CharWidth)) : int.MaxValue, lines = 0;
                foreach (var paragraph in PlainText.Split('\n'))
                {
                    int used = -1;
                    lines++;
                    foreach (var word in paragraph.Split(' '))
                    {
                        if (used >= 0 && used + 1 + word.Length > perLine) { lines++; used = -1; }
                        used += 1 + word.Length;
                        while (used > perLine) { lines++; used -= perLine; }
                    }
                }
                return lines * fontSize * 1.15f;
            }
        }
    }

    public class Selectable : MonoBehaviour
    {
        // The selected element (Unity's EventSystem selection).
        internal static Selectable selected;

        public bool interactable { get; set; } = true;
        public bool IsActive() => isActiveAndEnabled;
        public virtual bool IsInteractable() => interactable;
        public virtual void Select() => selected = this;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        // A click: onClick when active and interactable.
        internal void Press() { if (IsActive() && IsInteractable()) onClick.Invoke(); }
    }

    // In an active group, turning a toggle on turns the group's others off; the last one on stays on
    // unless the group allows switching off. onValueChanged fires when the value changes.
    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        ToggleGroup m_Group;
        bool m_IsOn;

        public ToggleGroup group { get => m_Group; set => SetGroup(value, true); }
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (m_Group != null && m_Group.isActiveAndEnabled && IsActive()
                    && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
                if (m_IsOn == value) onValueChanged.Invoke(m_IsOn);
            }
        }

        void SetGroup(ToggleGroup newGroup, bool keep)
        {
            if (m_Group != null) m_Group.toggles.Remove(this);
            if (keep) m_Group = newGroup;
            if (newGroup == null || !IsActive()) return;
            if (!newGroup.toggles.Contains(this)) newGroup.toggles.Add(this);
            if (m_IsOn) newGroup.NotifyToggleOn(this);
        }

        protected virtual void OnEnable() => SetGroup(m_Group, false);
        protected virtual void OnDisable() => SetGroup(null, false);
        internal void Click() { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    public class ToggleGroup : MonoBehaviour
    {
        [NonSerialized] internal List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff { get; set; }
        public bool AnyTogglesOn() => toggles.Exists(t => t.isOn);
        internal void NotifyToggleOn(Toggle toggle) { foreach (var t in toggles.ToArray()) if (t != toggle) t.isOn = false; }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        string m_Text = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public Text textComponent { get; set; }
        public Graphic placeholder { get; set; }
        public ContentType contentType { get; set; }
        public int characterLimit { get; set; }

        // Setting a different text fires onValueChanged; characterLimit (if > 0) cuts it.
        public string text
        {
            get => m_Text;
            set
            {
                var v = value ?? "";
                // Only the length limit is applied here, and the content type filters no
                // characters, while Unity drops the characters that its content type's validation
                // rejects.
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                ForceLabelUpdate();
                onValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>
        /// Focus follows the selection at once here, while in Unity ActivateInputField only
        /// requests focus and the field becomes focused when it handles that request in a later
        /// update.
        /// </summary>
        public bool isFocused => selected == this && IsActive() && IsInteractable();
        public void ActivateInputField() => Select();

        internal string ShownText => contentType == ContentType.Password ? new string('*', m_Text.Length) : m_Text;
        public void ForceLabelUpdate()
        {
            if (textComponent != null) textComponent.text = ShownText;
            if (placeholder != null) placeholder.enabled = m_Text.Length == 0;
        }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }
        public class DropdownEvent : UnityEvent<int> { }

        List<OptionData> m_Options = new List<OptionData>();
        int m_Value;
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public Text captionText { get; set; }
        public List<OptionData> options { get => m_Options; set { m_Options = value; RefreshShownValue(); } }

        // Setting a different value clamps it to the options and fires onValueChanged; ignored without options.
        public int value
        {
            get => m_Value;
            set
            {
                if (value == m_Value || m_Options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                RefreshShownValue();
                onValueChanged.Invoke(m_Value);
            }
        }

        public void AddOptions(List<string> options) { m_Options.AddRange(options.Select(o => new OptionData(o))); RefreshShownValue(); }
        public void ClearOptions() { m_Options.Clear(); m_Value = 0; RefreshShownValue(); }
        public void RefreshShownValue() { if (captionText != null) captionText.text = ShownText; }
        internal string ShownText => m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
    }
}
