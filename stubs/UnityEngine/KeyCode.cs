// Stand-in for Unity's KeyCode: the keys the scripts read (Escape is Android's back key), Unity's values.
namespace UnityEngine {
    public enum KeyCode {
        Escape = 27
    }
}
