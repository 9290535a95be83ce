// Stand-in for Unity's UnityEvent: a list of listeners called in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
    [Serializable]
    public class UnityEvent {
        private List<UnityAction> _listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => _listeners.Add(call);

        public void Invoke() {
            foreach (UnityAction call in _listeners.ToArray()) call();
        }
    }
}
