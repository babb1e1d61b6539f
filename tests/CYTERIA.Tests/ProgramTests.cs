/*
 * Runs the built program under mono as a separate process, with HOME and the pictures folder
 * pointing at a test folder, then drives it on the X display with xdotool and checks whether and
 * how it exits. Each test makes its pictures with Pictures.Make, starts the program with a mode
 * switch through Start, waits for its window by exact title, sends input and asserts the result.
 * Processes are recorded as they start, so Dispose can kill any still running after a test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using Xunit;

namespace CyvoBex.Tests
{
    /// <summary>
    /// CYTERIA.exe started as Windows starts it, on DISPLAY, with a home (registry) and My Pictures
    /// of the test's own; input comes from xdotool.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        /// <summary>
        /// Every process a test starts, including the xlogo pane, so Dispose can end those still
        /// running.
        /// </summary>
        readonly List<Process> started = new List<Process>();

        public void Dispose()
        {
            foreach (Process p in started)
                if (!p.HasExited)
                    p.Kill();
        }

        Process Start(string myPictures, params string[] args)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            // The exe path is quoted so a folder with spaces stays one argument; the other
            // arguments are joined with spaces and not quoted.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "CYTERIA.exe") + "\" " + string.Join(" ", args));
            psi.UseShellExecute = false;
            // HOME and the pictures directory both point at the test's folder, so the settings the
            // program stores and the pictures it reads belong to this test alone.
            psi.EnvironmentVariables["HOME"] = myPictures;
            psi.EnvironmentVariables["XDG_PICTURES_DIR"] = myPictures;
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            // Puts the stubs folder, five levels above the output folder, on the native library
            // search path.
            psi.EnvironmentVariables["LD_LIBRARY_PATH"] = Path.GetFullPath(Path.Combine(bin, "../../../../../stubs"));
            started.Add(Process.Start(psi));
            return started[started.Count - 1];
        }

        static string Run(string file, string args)
        {
            ProcessStartInfo psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true };
            using (Process p = Process.Start(psi))
                return p.StandardOutput.ReadToEnd().Trim();
        }

        /// <summary>Waits for a window of that name, then a moment for it to settle.</summary>
        static void WaitForWindow(string name)
        {
            // timeout ends the search after 20 seconds with empty output, which fails the assert;
            // ^ and $ anchor the name so only an exact title matches.
            Assert.NotEqual("", Run("timeout", "20 xdotool search --sync --onlyvisible --name \"^" + name + "$\""));
            Thread.Sleep(1500);
        }

        static void AssertEnds(Process p)
        {
            Assert.True(p.WaitForExit(10000), "still running");
            Assert.Equal(0, p.ExitCode);
        }

        [Theory]
        [InlineData("key a")]
        [InlineData("click 1")]
        [InlineData("mousemove_relative 3 3")]
        public void FullScreen_EndsOnAKeyAClickOrAMoveOfOverFivePixels(string input)
        {
            // Mono gives a new form a first mouse move at its centre: the pointer starts there
            string[] screen = Run("xdotool", "getdisplaygeometry").Split(' ');
            // On a 1920 by 1080 display the pointer goes to 960,540, the centre where the form's
            // first move lands, so that move is no movement at all.
            Run("xdotool", "mousemove " + int.Parse(screen[0]) / 2 + " " + int.Parse(screen[1]) / 2);
            Process p = Start(Pictures.Make(Color.Red, Color.Green, Color.Blue), "/S");
            WaitForWindow("Form1");
            Assert.False(p.HasExited);
            Run("xdotool", input);
            // A 3-pixel move must not end the program; the further 6-pixel move takes it past five
            // pixels.
            if (input.StartsWith("mousemove"))
            {
                Thread.Sleep(1500);
                Assert.False(p.HasExited, "ended on a move of 3 pixels");
                Run("xdotool", "mousemove_relative 6 0");
            }
            AssertEnds(p);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void FullScreen_WarnsAndEndsWithoutAFolderOrWithoutPictures(bool folderMade)
        {
            // With no colours the subfolder holds no pictures; in the false case it is also
            // deleted, so both a missing folder and an empty one are covered.
            string myPictures = Pictures.Make();
            if (!folderMade)
                Directory.Delete(Path.Combine(myPictures, "ElleVel Screen Saver"));
            Process p = Start(myPictures, "/s");
            // The warning is found by the title constants.AppName, and Return dismisses it before
            // the exit is checked.
            WaitForWindow(constants.AppName);
            Run("xdotool", "key Return");
            AssertEnds(p);
        }

        [Fact]
        public void Settings_SaysThereAreNoOptionsAndEndsOnReturn()
        {
            Process p = Start(Pictures.Make(), "/c");
            WaitForWindow(constants.AppName);
            Run("xdotool", "key Return");
            AssertEnds(p);
        }

        [Fact]
        public void Preview_LivesInThePaneAtItsSizeAndIgnoresInput()
        {
            // A 152x112 xlogo window at 300,200 is the pane; the program receives its X window id
            // after /p.
            started.Add(Process.Start("xlogo", "-geometry 152x112+300+200"));
            string id = Run("xdotool", "search --sync --class xlogo");
            Process p = Start(Pictures.Make(Color.Red, Color.Blue), "/p", id);
            WaitForWindow("Form1");
            // xwininfo must list the form as a child filling the pane, 152x112 at offset 0,0.
            Assert.Contains("\"Form1\": ()  152x112+0+0", Run("xwininfo", "-children -id " + id));
            // Points 350,250 and 400,300 lie inside the pane (x 300 to 452, y 200 to 312), so the
            // moves, the key and the click all reach it; the process must still be running
            // afterwards.
            Run("xdotool", "mousemove 350 250 key a mousemove 400 300 click 1");
            Thread.Sleep(1500);
            Assert.False(p.HasExited, "ended on input");
        }
    }
}
