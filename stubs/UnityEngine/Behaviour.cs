// Stand-in for Unity's Behaviour: a component that can be enabled and disabled (OnEnable/OnDisable).
namespace UnityEngine {
    public class Behaviour : Component {
        internal bool _enabled = true;

        public bool enabled {
            get => _enabled;
            set {
                _enabled = value;
                if (value && _awoken && gameObject.activeInHierarchy) Host.Enable(this);
                if (!value) Host.Disable(this);
            }
        }
    }
}
