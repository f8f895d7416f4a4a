// Stand-in for UnityEngine (Unity engine core): Screen, Resolution, RefreshRate, FullScreenMode, Cursor, QualitySettings (values kept, nothing shown).
namespace UnityEngine
{
    /// <summary>The window: 1920x1080 unless set.</summary>
    public static class Screen
    {
        private static FullScreenMode mode = FullScreenMode.FullScreenWindow;

        /// <summary>Display state as at a new start: window, cursor lock, quality, vsync, frame rate.</summary>
        internal static void Reset()
        {
            width = 1920;
            height = 1080;
            mode = FullScreenMode.FullScreenWindow;
            Cursor.lockState = CursorLockMode.None;
            QualitySettings.SetQualityLevel(0);
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
        }

        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// <summary>The display modes offered, smallest first.</summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution(1280, 720), new Resolution(1366, 768), new Resolution(1600, 900), new Resolution(1920, 1080)
        };

        public static Rect safeArea => new Rect(0f, 0f, width, height);

        public static FullScreenMode fullScreenMode
        {
            get => mode;
            set => mode = value;
        }

        public static bool fullScreen
        {
            get => mode != FullScreenMode.Windowed;
            set => mode = value ? mode == FullScreenMode.Windowed ? FullScreenMode.FullScreenWindow : mode : FullScreenMode.Windowed;
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, RefreshRate preferredRefreshRate)
        {
            Screen.width = width;
            Screen.height = height;
            mode = fullscreenMode;
        }
    }

    /// <summary>A display mode.</summary>
    public struct Resolution
    {
        internal Resolution(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; set; }
        public int height { get; set; }
    }

    /// <summary>A refresh rate as a fraction.</summary>
    public struct RefreshRate
    {
        public uint numerator;
        public uint denominator;
    }

    /// <summary>Window modes.</summary>
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        Windowed = 3
    }

    /// <summary>Mouse cursor image and lock (kept, not shown).</summary>
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }

        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
        }
    }

    /// <summary>Cursor lock modes.</summary>
    public enum CursorLockMode
    {
        None = 0,
        Confined = 2
    }

    /// <summary>Hardware or software cursor.</summary>
    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    /// <summary>Quality level and vsync (kept).</summary>
    public static class QualitySettings
    {
        private static int level;

        public static int vSyncCount { get; set; } = 1;

        public static int GetQualityLevel() => level;

        public static void SetQualityLevel(int index) => level = index;
    }
}
