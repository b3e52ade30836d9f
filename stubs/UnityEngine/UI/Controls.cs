// Stand-in for the Unity engine (UnityEngine.UI controls): Button, InputField, Dropdown; they hold their values.
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : UIBehaviour
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        // Run-time listeners: every instance (and clone) gets its own event; may be set to null.
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
            set { m_OnClick = value; }
        }
    }

    public class InputField : UIBehaviour
    {
        public string text = "";
    }

    public class Dropdown : UIBehaviour
    {
        public class OptionData
        {
            public string text;
        }

        public List<OptionData> options = new List<OptionData>();
        public int value;
    }
}
