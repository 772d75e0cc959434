/*
 * Turns the DPI Windows reports into a factor relative to the 96 DPI baseline, so 144 DPI gives
 * 1.5. The per-display lookup first maps a screen point to a monitor handle, then asks that
 * monitor for its effective DPI. The system lookup needs no handle. The two methods share only the
 * baseline.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace ScreenCaptureLib
{
    /// <summary>
    /// DPI lookups for displays, in screen pixels
    /// </summary>
    public static class Helpers
    {
        private const double DEFAULT_DPI = 96.0;
        private const uint MONITOR_DEFAULTTONEAREST = 2;
        private const int MDT_EFFECTIVE_DPI = 0;

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromPoint(POINT pt, uint flags);

        [DllImport("shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr monitor, int dpiType, out uint dpiX, out uint dpiY);

        [DllImport("user32.dll")]
        private static extern uint GetDpiForSystem();

        /// <summary>
        /// The DPI factor of the display that holds the point, or of the nearest one
        /// </summary>
        public static double GetDpiFactorForCurrentDisplayWithPoint(Point pt)
        {
            // The casts truncate fractional coordinates, so 100.7 becomes 100.
            POINT screenPoint = new POINT { X = (int)pt.X, Y = (int)pt.Y };
            // With the nearest-monitor flag, a point outside every display maps to the closest
            // display.
            IntPtr monitor = MonitorFromPoint(screenPoint, MONITOR_DEFAULTTONEAREST);

            uint dpiX, dpiY;
            GetDpiForMonitor(monitor, MDT_EFFECTIVE_DPI, out dpiX, out dpiY);

            // Only the horizontal DPI is used, so 120 DPI gives 1.25.
            return dpiX / DEFAULT_DPI;
        }

        public static double GetSystemDPIFactor()
        {
            return GetDpiForSystem() / DEFAULT_DPI;
        }
    }
}
