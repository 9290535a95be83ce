// Stand-in for Unity's Screen: a portrait phone, 720 x 1280 pixels at 320 dpi unless the host sets another size.
namespace UnityEngine {
    public static class Screen {
        public static int width { get; private set; } = 720;
        public static int height { get; private set; } = 1280;
        public static float dpi => 320f;

        public static void SetResolution(int width, int height, bool fullscreen) {
            Screen.width = width;
            Screen.height = height;
        }
    }
}
