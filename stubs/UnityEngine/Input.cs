// Stand-in for Unity's Input: the touch as mouse button 0 and the keys, set by the host (Host.TouchDown,
// TouchMove, TouchUp, KeyDown); the one-frame flags clear at the end of each Frame.
using System.Collections.Generic;

namespace UnityEngine {
    public static class Input {
        internal static bool _button, _buttonDown, _buttonUp;
        internal static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();

        // Screen pixels, origin bottom-left.
        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButtonDown(int button) => button == 0 && _buttonDown;
        public static bool GetMouseButton(int button) => button == 0 && _button;
        public static bool GetMouseButtonUp(int button) => button == 0 && _buttonUp;
        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

        internal static void EndFrame() {
            _buttonDown = _buttonUp = false;
            _keysDown.Clear();
        }
    }
}
