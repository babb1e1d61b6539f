using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace CyvoBex
{
    public class ScreenSaverForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScreenSaverForm));
            this.changeTimer = new System.Windows.Forms.Timer(this.components);
            this.cyteria = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.cyteria)).BeginInit();
            this.SuspendLayout();
            // 
            // changeTimer
            // 
            this.changeTimer.Interval = 60000;
            // 
            // cyteria
            // 
            this.cyteria.Dock = System.Windows.Forms.DockStyle.Fill;
            this.cyteria.Location = new System.Drawing.Point(0, 0);
            this.cyteria.Name = "cyteria";
            this.cyteria.Size = new System.Drawing.Size(508, 260);
            this.cyteria.TabIndex = 0;
            this.cyteria.TabStop = false;
            this.cyteria.MouseClick +=
                new System.Windows.Forms.MouseEventHandler(this.cyteria_MouseClick);
            this.cyteria.MouseMove +=
                new System.Windows.Forms.MouseEventHandler(this.cyteria_MouseMove);
            // 
            // ScreenSaverForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Black;
            this.ClientSize = new System.Drawing.Size(508, 260);
            this.Controls.Add(this.cyteria);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.Name = "ScreenSaverForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Form1";
            this.Load +=
                new System.EventHandler(this.ScreenSaverForm_Load);
            this.KeyPress +=
                new System.Windows.Forms.KeyPressEventHandler(this.ScreenSaverForm_KeyPress);
            this.MouseClick +=
                new System.Windows.Forms.MouseEventHandler(this.ScreenSaverForm_MouseClick);
            this.MouseMove +=
                new System.Windows.Forms.MouseEventHandler(this.ScreenSaverForm_MouseMove);
            ((System.ComponentModel.ISupportInitialize)(this.cyteria)).EndInit();
            this.ResumeLayout(false);
        }

        #region Preview window integration
        [DllImport("user32.dll")]
        static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern bool GetClientRect(IntPtr hWnd, out Rectangle lpRect);
        #endregion

        private System.Windows.Forms.Timer changeTimer;
        #endregion

        private System.Windows.Forms.PictureBox cyteria;

        #region Main variables
        private System.IO.DirectoryInfo di;
        private System.IO.FileInfo[] fa;
        private bool previewMode = false;
        private RegistryInteraction ri;
        private System.Random r;
        private System.Drawing.Image img;
        private bool[] ImageSeen;
        private int ImageNumber;
        private System.Drawing.Point mouseLocation;
        #endregion
        #region Construtors
        /// <summary>
        /// Default construtor
        /// </summary>
        /// <param name="Bounds">Display bounds to draw at</param>
        public ScreenSaverForm(Rectangle Bounds)
        {
          InitializeComponent();

          this.Bounds = Bounds;
        }

        /// <summary>
        /// Construtor for preview mode here we need to make the form to be child of
        /// window that gets passed to us
        /// </summary>
        /// <param name="PreviewWndHandle">Handle of preview window</param>
        public ScreenSaverForm(IntPtr PreviewWndHandle)
        {
            InitializeComponent();

            // set the preview window as the parent of this window
            SetParent(this.Handle, PreviewWndHandle);

            // make this a child window, so when the select screensaver dialog closes, this will also close
            SetWindowLong(
                this.Handle,
                // Change the style...
                -16,
                new IntPtr(GetWindowLong(this.Handle, -16) | 0x40000000)
            );
            
            // set our size and location
            Rectangle ParentRect;
            GetClientRect(PreviewWndHandle, out ParentRect);
            this.Size = ParentRect.Size;
            this.Location = new Point(0, 0);

            previewMode = true;  
        }
        #endregion

        /// <summary>
        /// This takes the image passed to the function, and creates a new image of size
        /// defined by the size parameter.
        /// </summary>
        /// <param name="imgToResize">Image to resize</param>
        /// <param name="size">Size of New Image and it will appear bottom right as the old image may not fill the new size</param>
        /// <returns>The New Image resized, and cropped as necesssary</returns>
        private Image resizeImage(Image imgToResize, Size size)
        {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;
            float nPercent;
            float nPercentW;
            float nPercentH;

            // Work out the ratios between the source and target sizes
            nPercentW = (float)size.Width / sourceWidth;
            nPercentH = (float)size.Height / sourceHeight;
            // take the largest
            nPercent = nPercentH > nPercentW ? nPercentH : nPercentW;

            // work out the total size of the tentative new image; and the crop factor
            int newWidth = (int)Math.Round(sourceWidth * nPercent);
            int newHeight = (int)Math.Round(sourceHeight * nPercent);

            // create the new image
            Bitmap newImage = new Bitmap(newWidth, newHeight);

            using (Graphics graph = Graphics.FromImage(newImage))
            {
                // This is an important method; I find HighQualityBicubic works best
                graph.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                // calculate the differences between the target size and the image size
                int wD = size.Width - newWidth;
                int hD = size.Height - newHeight;
                // draw the new image.
                graph.DrawImage(imgToResize, wD, hD, newWidth, newHeight);
            }
            return newImage;
        }
        #region Event handling
        private void ScreenSaverForm_Load(object sender, EventArgs e)
        {
            // make sure we load our data and setup our objects before doing anything else
            if (LoadStuffAndCreateObjects() == true)
            {
                // hide our mouse
                System.Windows.Forms.Cursor.Hide();

                // tell Windows to keep this window on top
                TopMost = true;

                // just set a really short update interval + an arbitrary number
                // of seconds for the preview mode.  there's no point in keeping
                // the preview mode window open for very long because it only shows
                // a preview of the screensaver
                if (previewMode == true)
                    changeTimer.Interval = 1000;
                else
                {
                    changeTimer.Interval = int.Parse(ri.getCYTERIAValue("ChangeSlideSeconds", constants.PictureChangeSeconds.ToString()).ToString()) * 1000;
                }
                changeTimer.Tick += new EventHandler(changeTimer_Tick);
                changeTimer.Start();
                changeTimer_Tick(sender, e);  // load first picture!
            }
            else
                Environment.Exit(0);  // storming out...
        }
        private string getNextImage(System.IO.FileInfo[] fa)
        {
            // very simple; remember the image number, and show it;  then work out which comes next.
            int j;

            if ((string)ri.getCYTERIAValue("RandomiseImages", "1") == "1")
            {
                if (fa.Length > 1)
                {
                    // show a random image, without repeating the image we are now showing, and leaving
                    // a note of the image we have seen.
                    if (cyteria.Image != null)
                        ImageSeen[ImageNumber] = true;  // remember the image we have just seen

                    j = 0;
                    // if all of the images have been seen, then clear the array of seens.
                    for (; j < ImageSeen.Length; j++)
                    {
                        if (ImageSeen[j] == false)
                            break;
                    }

                    if (j == fa.Length)
                    {
                        // reset the seen array
                        j = 0;
                        for (; j < ImageSeen.Length; j++)
                        {
                            ImageSeen[j] = false;
                        }
                        ImageSeen[ImageNumber] = true;  // but not the image we are now showing

                    }

                    // generate a random image number
                    do
                    {
                        ImageNumber = r.Next(0, fa.Length);
                    } while (ImageSeen[ImageNumber] == true);
                }
                // return the image path
                return fa[ImageNumber].FullName;
            }
            else
            // select images in order, then repeat.
            {
                if (ImageNumber == fa.Length)
                    ImageNumber = 0;

                return fa[ImageNumber++].FullName;
            }

        }
		private void changeTimer_Tick(object sender, EventArgs e)
		{
            // get the next image from the list
            string s = getNextImage(fa);

            // see if we can open it: try to, PhotoShop definitely creates files with corrupt JPEG headers
            if (System.IO.File.Exists(s) == true)
            {
                try
                {
                    img = System.Drawing.Image.FromFile(s);
                    // resize iimage to the picture bix
                    Image loaded = img;
                    img = resizeImage(loaded, cyteria.Size); 
                    loaded.Dispose();
                    // get rid of the old image, now that the new one is ready to show
                    if (cyteria.Image != null)
                        cyteria.Image.Dispose();  // so that the dammned system doesn't leak memory!
                    cyteria.Image = img;
                }
                catch (Exception)
                {  // we'll just have to miss it out of the image set.
                }
            }
            // tell Windows to keep this window on top
            TopMost = true;
		}
        // This does all the work setting up the form.  There are two stages to this
        // (1) load from the registry or from default (2) create objects
        private bool LoadStuffAndCreateObjects()
        {
            ri = new RegistryInteraction();

            // this always refers to...
            di = new System.IO.DirectoryInfo(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures));

            // ...the following location in a standard system
            string s = di.FullName + constants.PicFolder;

            if (System.IO.Directory.Exists(s) == false)
            {
                System.Windows.Forms.MessageBox.Show(this,
                    "CYTERIA Screen Saver expected to find the folder:\n\n'" + s +
                    "'\n\nHowever, it couldn't find it; so it can't run.  Please re-install the CYTERIA Screen Saver",
                    constants.AppName,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                return false;   // can't run
            }

             // if we've got here , we are happy
            di = new System.IO.DirectoryInfo(s);  // our main directory...

            // ...and the pictures in it

            fa = di.GetFiles("*.jpg");
            if (fa.Length == 0)
            {
                System.Windows.Forms.MessageBox.Show(this,
                    "CYTERIA Screen Saver expected to find some .jpg pictures in:\n\n'" + s +
                    "'\n\nHowever, it didn't find any; so it can't run.  Please re-install the CYTERIA Screen Saver",
                    constants.AppName,
                    System.Windows.Forms.MessageBoxButtons.OK,
                    System.Windows.Forms.MessageBoxIcon.Warning);
                return false;   // can't run
            }

            // create the seen sets
            ImageSeen = new bool[fa.Length + 1];   // "fa.Length + 1" stops index errors with
            // getNextImage if there is only one image.

            // start random number generator
            r = new Random(DateTime.Now.Millisecond);

            return true;  // OK, we are set up to run
        }
        // OnMouseMove
        private void ScreenSaverForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (previewMode == false)
            {
                if (mouseLocation.IsEmpty == false)
                {
                    // Terminate if mouse is moved more than 5 pixels horizontally or vertically
                    if ((Math.Abs(mouseLocation.X - e.X) > 5) || (Math.Abs(mouseLocation.Y - e.Y) > 5))
                        System.Windows.Forms.Application.Exit();
                }
                mouseLocation = e.Location;
            }
        }
        // OnKeyPress
        private void ScreenSaverForm_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (previewMode == false)
                System.Windows.Forms.Application.Exit();
        }
        // OnMouseClick
        private void ScreenSaverForm_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (previewMode == false)
                System.Windows.Forms.Application.Exit();
        }
        // forward because the picture box covers the form
        private void cyteria_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ScreenSaverForm_MouseMove(sender, e);
        }

        private void cyteria_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            ScreenSaverForm_MouseClick(sender, e);
        }
        #endregion
    }
}
