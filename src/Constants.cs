/*
 * Holds shared registry key paths, the display name, a picture folder suffix and default timing
 * values in seconds.
 */
namespace CyvoBex
{
    static class constants
    {
        public const string regKeyRoot = @"SOFTWARE\ElleVel";
        public const string regKeySettings = @"SOFTWARE\ElleVel\Screen Saver Settings";
        public const string AppName = "CYTERIA Screen Saver";
        public const string PicFolder = @"\ElleVel Screen Saver";
        public const int ScreenSaverTimeOutSeconds = 300;
        public const int PictureChangeSeconds = 5;
    }
}
