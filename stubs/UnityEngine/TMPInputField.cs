// Stand-in for TextMesh Pro's input field (TMPro): the text and its events; a click focuses it, typed text
// goes in, Backspace takes the last character off, Return ends the edit (onEndEdit).
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerDownHandler
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private int m_CharacterLimit;
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

        private static TMP_InputField focused;

        public OnChangeEvent onValueChanged { get => m_OnValueChanged; set => m_OnValueChanged = value; }
        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        // The field focused before ends its edit.
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!interactable || focused == this) return;
            if (focused != null) focused.EndEdit();
            focused = this;
        }

        private void LateUpdate()
        {
            if (focused != this) return;
            if (Input.GetKeyDown(KeyCode.Backspace) && m_Text.Length > 0) text = m_Text.Substring(0, m_Text.Length - 1);
            if (Input.inputString.Length > 0) text = m_Text + Input.inputString;
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) EndEdit();
        }

        private void EndEdit()
        {
            focused = null;
            m_OnEndEdit.Invoke(m_Text);
        }
        public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = value; }

        // Cut to characterLimit (when above 0); a change raises onValueChanged.
        public string text
        {
            get => m_Text;
            set
            {
                var v = value ?? "";
                if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit) v = v.Substring(0, m_CharacterLimit);
                if (v == m_Text) return;
                m_Text = v;
                m_OnValueChanged?.Invoke(v);
            }
        }
    }
}
