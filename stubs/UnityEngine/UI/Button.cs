// Stand-in for Unity UI's Button: onClick, which the host's click invokes when the button is interactable.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI {
    public class Button : Selectable {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}
