// Stand-in for Audience Network's Android bridge: device metrics from the stand-in Screen (sizes in pixels, converted to dp by the density dpi / 160).
using UnityEngine;

namespace AudienceNetwork.Utility {
    internal class AdUtilityBridgeAndroid : AdUtilityBridge {
        public override double deviceWidth() {
            return Screen.width;
        }

        public override double deviceHeight() {
            return Screen.height;
        }

        public override double width() {
            return convert(deviceWidth());
        }

        public override double height() {
            return convert(deviceHeight());
        }

        public override double convert(double deviceSize) {
            return deviceSize / (Screen.dpi / 160.0);
        }
    }
}
