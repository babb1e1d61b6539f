using System;
using System.Windows.Forms;

namespace CyvoBex
{
    static class CYTERIA
    {
        /// <summary>
        /// Windows starts a screen saver with /s (full screen), /p &lt;handle&gt; or /p:&lt;handle&gt; (preview)
        /// and /c, /c:&lt;handle&gt; or no argument (settings).
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string arg = args.Length > 0 ? args[0].ToLowerInvariant() : "/c";
            if (arg == "/s")
            {
                foreach (Screen screen in Screen.AllScreens)
                    new ScreenSaverForm(screen.Bounds).Show();
                Application.Run();
            }
            else if (arg.StartsWith("/p"))
                Application.Run(new ScreenSaverForm(new IntPtr(long.Parse(arg.Length > 3 ? arg.Substring(3) : args[1]))));
            else
                MessageBox.Show("This screen saver has no options that you can set.", constants.AppName);
        }
    }
}
