// Stand-in for TextMesh Pro's input field (TMPro): the text and its events; the field clicked or activated
// has the focus and takes what is typed (keys, or text typed at once), Backspace deletes, Return ends the edit.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_InputField : Selectable, IPointerDownHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();

        // The field that takes the keys: clicked or activated by a script.
        private static TMP_InputField focused;

        public void ActivateInputField() => focused = this;

        public SubmitEvent onEndEdit { get => m_OnEndEdit; set => m_OnEndEdit = value; }

        // The field focused before ends its edit.
        public void OnPointerDown(PointerEventData eventData)
        {
            if (!interactable || focused == this) return;
            if (focused != null) focused.EndEdit();
            focused = this;
        }

        private void EndEdit()
        {
            focused = null;
            m_OnEndEdit.Invoke(m_Text);
        }

        public string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        // Letters (Shift for capitals), digits and space pressed this frame and the text typed are added;
        // Backspace deletes. The text shown is printed as it changes.
        private void Update()
        {
            if (focused != this || !interactable) return;
            var typed = m_Text;
            typed += Input.inputString;
            if (Input.GetKeyDown(KeyCode.Backspace) && typed.Length > 0) typed = typed.Substring(0, typed.Length - 1);
            bool shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            for (var key = KeyCode.A; key <= KeyCode.Z; key++)
                if (Input.GetKeyDown(key)) typed += (char)((shift ? 'A' : 'a') + (key - KeyCode.A));
            for (int i = 0; i <= 9; i++)
                if (Input.GetKeyDown(KeyCode.Alpha0 + i) || Input.GetKeyDown(KeyCode.Keypad0 + i)) typed += (char)('0' + i);
            if (Input.GetKeyDown(KeyCode.Space)) typed += ' ';
            if (typed != m_Text)
            {
                text = typed;
                ScreenText.Show("[Input] " + m_Text);
            }
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) EndEdit();
        }
    }
}
