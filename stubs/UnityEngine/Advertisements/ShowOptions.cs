// Stand-in for Unity Ads' ShowOptions: where the end of a video is reported.
using System;

namespace UnityEngine.Advertisements {
    public class ShowOptions {
        public Action<ShowResult> resultCallback { get; set; }
    }
}
