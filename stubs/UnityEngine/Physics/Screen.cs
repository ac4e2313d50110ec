// Stand-in for Unity's Screen (engine): the window's size and mode are what the host and SetResolution set; the display is 1920x1080 at 96 dpi unless the host says otherwise.
namespace UnityEngine
{
    public enum FullScreenMode
    {
        FullScreenWindow = 1,
        Windowed = 3
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public sealed class Screen
    {
        private static int s_Width, s_Height;
        private static float s_Dpi;
        private static FullScreenMode s_Mode;
        private static Resolution s_Display;

        static Screen()
        {
            Reset();
            global::Host.Resetting += Reset;
        }

        public static int width { get { return s_Width; } }
        public static int height { get { return s_Height; } }
        public static float dpi { get { return s_Dpi; } }
        public static FullScreenMode fullScreenMode { get { return s_Mode; } set { s_Mode = value; } }
        public static bool fullScreen { get { return s_Mode != FullScreenMode.Windowed; } set { s_Mode = value ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed; } }

        // The display's own resolution, not the window's.
        public static Resolution currentResolution { get { return s_Display; } }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_Width = width;
            s_Height = height;
            fullScreen = fullscreen;
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            SetResolution(width, height, fullscreen);
        }

        // Host side: a display of this size, the window filling it.
        internal static void SetDisplay(int width, int height, float dpi)
        {
            s_Width = width;
            s_Height = height;
            s_Dpi = dpi;
            s_Display = new Resolution { width = width, height = height, refreshRate = 60 };
        }

        private static void Reset()
        {
            SetDisplay(1920, 1080, 96f);
            s_Mode = FullScreenMode.FullScreenWindow;
        }
    }
}
