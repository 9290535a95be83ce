// Stand-in for Unity Analytics' AnalyticsResult (the stand-in always accepts).
namespace UnityEngine.Analytics {
    public enum AnalyticsResult {
        Ok
    }
}
