// Stand-in for the board SDK's DPI helper: the program runs without the board SDK here.
namespace SMARTInkBase
{
    public static class DPIUtils
    {
        /// <summary>
        /// Nothing to set up: WPF already makes the process DPI aware.
        /// </summary>
        public static void Init()
        {
        }
    }
}
