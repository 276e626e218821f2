// Stand-in for UnityEngine.UI.InputField (uGUI): holds the entered text; the edit's end is sent by the start's keyboard.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [System.Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        string m_Text = "";

        SubmitEvent m_OnEndEdit = new SubmitEvent();

        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? ""; }
        }

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
            set { m_OnEndEdit = value; }
        }
    }
}
