// Stand-in for Audience Network's IAdUtilityBridge: the device metrics the ad SDK asks for.
namespace AudienceNetwork.Utility {
    internal interface IAdUtilityBridge {
        double deviceWidth();
        double deviceHeight();
        double width();
        double height();
        double convert(double deviceSize);
        void prepare();
    }
}
