namespace SpotlightLib
{
    /// <summary>
    /// Text the program shows to the user
    /// </summary>
    public static class StringConstants
    {
        public const string STR_SPOTLIGHT = "Spotlight";
        public const string STR_SCREEN_SHADE = "Screen Shade";
        public const string STR_SPOTLIGHT_CAPTURE_DISPLAY = "Choose the display to show the Spotlight on";
        public const string STR_SCREEN_SHADE_CAPTURE_DISPLAY = "Choose the display to show the Screen Shade on";
    }
}
