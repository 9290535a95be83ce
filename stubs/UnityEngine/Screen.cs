// Stand-in for Unity's Screen: a portrait phone, 720 x 1280 pixels at 320 dpi.
namespace UnityEngine {
    public static class Screen {
        public static int width => 720;
        public static int height => 1280;
        public static float dpi => 320f;
    }
}
