// Stand-in for Unity Ads: supported, every placement filled once initialized (unless fill is switched off); a video plays a few seconds of frame time and ends Finished, or Skipped when closed early.
namespace UnityEngine.Advertisements {
    public static class Advertisement {
        public static bool fill = true;          // stand-in: false = no placement has an ad
        public static float videoLength = 5f;    // stand-in: seconds of frame time a video plays

        private static ShowOptions _showing;
        private static int _videos;

        public static bool isSupported {
            get { return true; }
        }

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode) {
            isInitialized = true;
        }

        public static bool IsReady() {
            return IsReady(null);
        }

        public static bool IsReady(string placementId) {
            return isInitialized && fill;
        }

        public static void Show(ShowOptions options) {
            Show(null, options);
        }

        public static void Show(string placementId, ShowOptions options) {
            int video = ++_videos;
            _showing = options;
            Debug.Log("Advertisement: video started" + (placementId == null ? "" : " (" + placementId + ")"));
            ServiceRunner.After(videoLength, () => {
                if (video == _videos) {
                    End(ShowResult.Finished);
                }
            });
        }

        // Stand-in: the user closes the video before its end.
        public static void CloseVideo() {
            End(ShowResult.Skipped);
        }

        private static void End(ShowResult result) {
            if (_showing == null) {
                return;
            }
            ShowOptions options = _showing;
            _showing = null;
            Debug.Log("Advertisement: video ended, " + result);
            if (options.resultCallback != null) {
                options.resultCallback(result);
            }
        }
    }
}
