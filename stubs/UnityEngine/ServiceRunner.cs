// Stand-in for the native side of Unity's services (the IAP store, the Ads player): a hidden object that answers their calls after some frame time.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    internal class ServiceRunner : MonoBehaviour {
        private static ServiceRunner _instance;
        private readonly List<(float left, Action call)> _calls = new List<(float left, Action call)>();

        public static void After(float seconds, Action call) {
            if (_instance == null) {
                GameObject go = new GameObject("UnityServices");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<ServiceRunner>();
            }
            _instance._calls.Add((seconds, call));
        }

        private void Update() {
            List<Action> due = new List<Action>();
            for (int i = 0; i < _calls.Count; i++) {
                float left = _calls[i].left - Time.deltaTime;
                if (left <= 0f) {
                    due.Add(_calls[i].call);
                    _calls.RemoveAt(i--);
                } else {
                    _calls[i] = (left, _calls[i].call);
                }
            }
            foreach (Action call in due) {
                call();
            }
        }
    }
}
