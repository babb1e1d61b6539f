/*
 * Tests the slideshow form in this process: Open stores the interval and the random flag through
 * RegistryInteraction, points the pictures folder at a test folder and shows a 320x200 form.
 * Private members are reached by reflection: Img reads the current image, Tick calls the timer
 * handler so the picture changes without waiting, and Shown names the colour near two opposite
 * corners, which also checks that the picture fills the form. One test instead polls the real
 * timer to time the changes, and the last checks the stored-value lookup and its default.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace CyvoBex.Tests
{
    /// <summary>
    /// The form as /s creates it, in this process, with settings through RegistryInteraction
    /// (in the tests' own home, see test.runsettings) and a My Pictures folder of each test's own.
    /// </summary>
    public class SlideshowTests
    {
        static readonly Rectangle FormBounds = new Rectangle(0, 0, 320, 200);

        static ScreenSaverForm Open(string myPictures, string changeSlideSeconds, string randomiseImages)
        {
            // Set before the form is created, so the form below reads this test's pictures.
            Environment.SetEnvironmentVariable("XDG_PICTURES_DIR", myPictures);
            RegistryInteraction ri = new RegistryInteraction();
            ri.setCYTERIAValue("ChangeSlideSeconds", changeSlideSeconds);
            ri.setCYTERIAValue("RandomiseImages", randomiseImages);
            ScreenSaverForm form = new ScreenSaverForm(FormBounds);
            form.Show();
            return form;
        }

        static Image Img(ScreenSaverForm form)
        {
            return (Image)typeof(ScreenSaverForm).GetField("img", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>The picture changes, as on the timer.</summary>
        static void Tick(ScreenSaverForm form)
        {
            // Calling the handler directly changes the picture at once, whatever interval was
            // stored.
            typeof(ScreenSaverForm).GetMethod("changeTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        /// <summary>The colour shown, the same at the form's top left and bottom right.</summary>
        static string Shown(ScreenSaverForm form)
        {
            // Samples (2,2) and (317,197), just inside opposite corners; both must name the same
            // colour.
            Bitmap b = (Bitmap)Img(form);
            string topLeft = Name(b.GetPixel(2, 2));
            Assert.Equal(topLeft, Name(b.GetPixel(FormBounds.Width - 3, FormBounds.Height - 3)));
            return topLeft;
        }

        static string Name(Color c)
        {
            // Thresholds allow for JPEG colour loss, and Color.Green is only (0,128,0), hence
            // G>100; any other colour returns its ToString, so a failed assert shows the actual
            // value.
            return c.R > 160 && c.G < 100 ? "Red" : c.G > 100 && c.R < 100 && c.B < 100 ? "Green" : c.B > 160 && c.R < 100 ? "Blue" : c.ToString();
        }

        [Fact]
        public void FileOrder_ShowsEachPictureFillingTheFormEverySecondAndStartsAgain()
        {
            Color[] colours = { Color.Red, Color.Green, Color.Blue };
            string myPictures = Pictures.Make(colours);
            List<string> expected = new List<string>();
            // GetFiles does not promise sorted order, so the expected order comes from the listing
            // itself; the character at index 7 of "pictureN.jpg" is the digit N, which indexes
            // back into colours.
            foreach (FileInfo f in new DirectoryInfo(Path.Combine(myPictures, "ElleVel Screen Saver")).GetFiles("*.jpg"))
                expected.Add(colours[f.Name[7] - '0'].Name);
            // After the last picture the first must come round again.
            expected.Add(expected[0]);

            using (ScreenSaverForm form = Open(myPictures, "1", "0"))
            {
                List<string> shown = new List<string>();
                Image last = null;
                Stopwatch sw = Stopwatch.StartNew();
                // Pump messages so the real timer fires, and record a colour each time the image
                // object changes, starting with the picture shown on opening; give up after 8
                // seconds.
                while (shown.Count < expected.Count && sw.ElapsedMilliseconds < 8000)
                {
                    Application.DoEvents();
                    if (Img(form) != last)
                        shown.Add(Shown(form));
                    last = Img(form);
                    System.Threading.Thread.Sleep(20);
                }
                Assert.Equal(expected, shown);
                // Four pictures at one per second: the first shows at once and the three changes
                // take about 3 s, hence the 2.5 s floor.
                Assert.InRange(sw.ElapsedMilliseconds, 2500, 8000);
            }
        }

        [Fact]
        public void FileOrder_KeepsShowingThePictureWhenTheNextCannotBeRead()
        {
            string myPictures = Pictures.Make(Color.Red);
            // Index 1 is a text file with a .jpg name, so the picture after red cannot be read.
            File.WriteAllText(Path.Combine(myPictures, "ElleVel Screen Saver", "picture1.jpg"), "not a picture");
            using (ScreenSaverForm form = Open(myPictures, "5", "0"))
            {
                // After each of three attempted changes, the picture must still be red.
                for (int i = 0; i < 3; i++)
                {
                    Tick(form);
                    Assert.Equal("Red", Shown(form));
                }
            }
        }

        [Fact]
        public void RandomOrder_NeverShowsThePictureNowShowingAgain()
        {
            // With only two pictures, any change away from the current one goes to the other, so
            // every one of the 20 ticks must flip the colour.
            using (ScreenSaverForm form = Open(Pictures.Make(Color.Red, Color.Blue), "5", "1"))
            {
                for (int i = 0; i < 20; i++)
                {
                    string before = Shown(form);
                    Tick(form);
                    Assert.NotEqual(before, Shown(form));
                }
            }
        }

        [Fact]
        public void GetCYTERIAValue_GivesTheDefaultWhenAbsentAndTheStoredValueWhenSet()
        {
            RegistryInteraction ri = new RegistryInteraction();
            string name = "Absent" + Guid.NewGuid().ToString("N");
            // A fresh GUID name is absent from the store, so the default 7 comes back; once set,
            // the stored 3 wins over the default.
            Assert.Equal("7", ri.getCYTERIAValue(name, "7"));
            ri.setCYTERIAValue(name, "3");
            Assert.Equal("3", ri.getCYTERIAValue(name, "7"));
        }
    }
}
