using System.Runtime.InteropServices;
using System.Windows;

namespace ACMEUIBase.Util
{
    /// <summary>
    /// The primary screen as the start-up sizes the main window by it.
    /// </summary>
    public static class SystemUIUtil
    {
        private const int SM_CXSCREEN = 0;
        private const int SM_CYSCREEN = 1;

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int index);

        /// <summary>
        /// Device pixels per WPF unit (1 at 96 dpi).
        /// </summary>
        public static double GetScreenScale()
        {
            return GetSystemMetrics(SM_CXSCREEN) / SystemParameters.PrimaryScreenWidth;
        }

        /// <summary>
        /// The screen's size in device pixels.
        /// </summary>
        public static Size GetScreenActualSize()
        {
            return new Size(GetSystemMetrics(SM_CXSCREEN), GetSystemMetrics(SM_CYSCREEN));
        }
    }
}
