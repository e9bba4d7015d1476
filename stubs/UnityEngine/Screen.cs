// Stand-in for Unity 4's UnityEngine (not the real engine): Screen size, set by the driver.
namespace UnityEngine
{
    public sealed class Screen
    {
        private static int _width = 1280;
        private static int _height = 800;
        private static bool _fullScreen;

        public static int width
        {
            get { return _width; }
        }

        public static int height
        {
            get { return _height; }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            _width = width;
            _height = height;
            _fullScreen = fullscreen;
        }
    }
}
