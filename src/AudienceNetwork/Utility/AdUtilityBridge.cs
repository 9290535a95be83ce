/*
 * Supplies fixed screen measurements through IAdUtilityBridge, and Instance is chosen once by
 * platform; in this base class width() and height() are exactly half of deviceWidth() and
 * deviceHeight(), which matches convert() always returning 2.0.
 */
using UnityEngine;

namespace AudienceNetwork.Utility
{
    internal class AdUtilityBridge : IAdUtilityBridge
    {
        public static readonly IAdUtilityBridge Instance = createInstance();

        internal AdUtilityBridge() { }

        /// <summary>
        /// Every platform except OSXEditor gets the Android subclass.
        /// </summary>
        private static IAdUtilityBridge createInstance()
        {
            if (Application.platform != RuntimePlatform.OSXEditor)
            {
                return new AdUtilityBridgeAndroid();
            }
            return new AdUtilityBridge();
        }

        public virtual double deviceWidth()
        {
            return 2208.0;
        }

        public virtual double deviceHeight()
        {
            return 1242.0;
        }

        public virtual double width()
        {
            return 1104.0;
        }

        public virtual double height()
        {
            return 621.0;
        }

        public virtual double convert(double deviceSize)
        {
            return 2.0;
        }

        public virtual void prepare()
        {
        }
    }
}
