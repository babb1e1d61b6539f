/*
 * Builds a new, uniquely named temporary folder with a subfolder of solid-colour JPEG pictures,
 * one per colour given, and returns the folder's path for the tests to use as their pictures
 * folder.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyvoBex.Tests
{
    /// <summary>
    /// A My Pictures folder of a test's own, with the given pictures in "ElleVel Screen Saver".
    /// </summary>
    static class Pictures
    {
        public static string Make(params Color[] colours)
        {
            string myPictures = Path.Combine(Path.GetTempPath(), "cyteria-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(myPictures, "ElleVel Screen Saver"));
            for (int i = 0; i < colours.Length; i++)
            {
                // Picture i is (90+70i) by (160-40i) pixels, so 90x160, 160x120 and 230x80, each
                // with its own shape; from a fifth colour on, the height is zero or less.
                using (Bitmap b = new Bitmap(90 + 70 * i, 160 - 40 * i))
                {
                    using (Graphics g = Graphics.FromImage(b))
                        g.Clear(colours[i]);
                    b.Save(Path.Combine(myPictures, "ElleVel Screen Saver", "picture" + i + ".jpg"), ImageFormat.Jpeg);
                }
            }
            return myPictures;
        }
    }
}
