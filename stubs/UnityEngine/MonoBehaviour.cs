// Stand-in for Unity's MonoBehaviour: a script; Host sends it its messages, Invoke runs a method later.
namespace UnityEngine {
    public class MonoBehaviour : Behaviour {
        // Runs the method (private ones too) after delay seconds of frame time, unless this is destroyed.
        public void Invoke(string methodName, float time) {
            Host.invokes.Add((this, methodName, Time.time + time));
        }
    }
}
