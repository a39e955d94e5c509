using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NationalInstruments.TestStand.Utility;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit
{
    /// <summary>
    /// Summary description for SplashScreen.
    /// </summary>
    public class SplashScreen : System.Windows.Forms.Form
    {
        /// <summary>
        /// Set once in the constructor; it decides whether a click closes the form and whether
        /// Escape handling and parent centering are set up.
        /// </summary>
        private bool mDisplayAsAboutBox;
        private System.Windows.Forms.Button mCancelBtn;
        private AnimatedPictureBox splashScreenPictCtrl;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public SplashScreen(bool displayAsAboutBox)
        {
            mDisplayAsAboutBox = displayAsAboutBox;
            // The window icon follows the bitness of the running process, not of the operating
            // system.
            Icon = System.Environment.Is64BitProcess ? Properties.Resources.teststand_64bit : Properties.Resources.teststand_32bit;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
          
            // These assignments use controls created by InitializeComponent, so they must stay
            // after it; the picture box needs the mode before its first paint because the mode
            // picks the text it draws.
            splashScreenPictCtrl.DisplayAsAboutBox = displayAsAboutBox;
            splashScreenPictCtrl.AnimatedImage = TSHelper.GetTestStandAnimatedSplashImage();
            // The button is moved far outside the client area so it is never seen, yet it stays a
            // child control that the form's CancelButton can point at.
            mCancelBtn.Location = new Point(-1000, -1000);

            // Only the about box gets the Escape button and is centered on its owner; the splash
            // keeps the CenterScreen position set in InitializeComponent.
            if (mDisplayAsAboutBox)
            {
                this.CancelButton = mCancelBtn;
                this.StartPosition = FormStartPosition.CenterParent;
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            mCancelBtn = new System.Windows.Forms.Button();
            splashScreenPictCtrl = new SeqEdit.AnimatedPictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.splashScreenPictCtrl)).BeginInit();
            this.SuspendLayout();
            // 
            // mCancelBtn
            // 
            this.mCancelBtn.Location = new System.Drawing.Point(424, 200);
            this.mCancelBtn.Name = "mCancelBtn";
            this.mCancelBtn.Size = new System.Drawing.Size(128, 23);
            this.mCancelBtn.TabIndex = 1;
            this.mCancelBtn.Text = "Dummy Cancel Btn";
            // 
            // splashScreenPictCtrl
            // 
            this.splashScreenPictCtrl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splashScreenPictCtrl.Location = new System.Drawing.Point(0, 0);
            this.splashScreenPictCtrl.Name = "splashScreenPictCtrl";
            this.splashScreenPictCtrl.Size = new System.Drawing.Size(770, 442);
            this.splashScreenPictCtrl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.splashScreenPictCtrl.TabIndex = 0;
            this.splashScreenPictCtrl.TabStop = false;
            this.splashScreenPictCtrl.Click += new System.EventHandler(this.splashScreenPictCtrl_Click);
            // 
            // SplashScreen
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(772, 444);
            this.Controls.Add(this.mCancelBtn);
            this.Controls.Add(this.splashScreenPictCtrl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TestStand";
            ((System.ComponentModel.ISupportInitialize)(this.splashScreenPictCtrl)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        /// <summary>
        /// A splash cannot be dismissed by clicking; only the about box closes here.
        /// </summary>
        private void splashScreenPictCtrl_Click(object sender, System.EventArgs e)
        {
            if (mDisplayAsAboutBox)
                this.Close();
        }
    }

    /// <summary>
    /// Picture box that steps through the frames of its image once per paint and overlays text at
    /// fixed pixel positions measured from the control's top-left corner.
    /// </summary>
    internal class AnimatedPictureBox : System.Windows.Forms.PictureBox
    {

        #region Constants

        /// <summary>
        /// Top-left points for text: the version lines start at (20, 385) and the registration
        /// block at (20, 310); each following version line sits one font height plus LINE_OFFSET
        /// lower.
        /// </summary>
        private const int ABOUT_TEXT_START_TOP = 385;
        private const int ABOUT_TEXT_START_LEFT = 20;
        private const int ABOUT_REG_INFO_START_TOP = 310;
        private const int ABOUT_REG_INFO_START_LEFT = 20;
        private const int NI_COM_TEXT_START_LEFT = 710;
        private const int LINE_OFFSET = 5;
        #endregion

        /// <summary>
        /// mCurrentFrame is the next frame to select; mImageFrameCount stays -1 until AnimatedImage
        /// is set, so a paint before that goes straight to the stop branch.
        /// </summary>
        private bool mAnimating = true;
        private int mCurrentFrame = 0;
        private int mImageFrameCount = -1;

        #region Public Properties

        public bool DisplayAsAboutBox
        {
            get;
            set;
        }
        #endregion

        #region Public Methods

        public Image AnimatedImage
        {
            get
            {
                return Image;
            }

            set
            {
                Image = value;
                // value must not be null, since its frame count is read directly; assigning
                // restarts the frame sequence from frame 0.
                mImageFrameCount = value.GetFrameCount(System.Drawing.Imaging.FrameDimension.Time);
                mCurrentFrame = 0;
                mAnimating = true;
            }
        }

    #endregion

        #region Protected Methods

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs pe)
        {
            DrawCurrentImageFrame(pe);
            DrawTextInformation(pe);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Example with a three-frame image: paints one to three select frames 0, 1 and 2; the
        /// fourth paint stops the animator once (guarded by mAnimating), and later paints redraw
        /// frame 2, which stays active.
        /// </summary>
        private void DrawCurrentImageFrame(PaintEventArgs pe)
        {
            if (this.Image != null)
            {
                if (mCurrentFrame < mImageFrameCount)
                {
                    Image.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Time, mCurrentFrame);
                    mCurrentFrame++;
                }
                else if (mAnimating)
                {
                    System.Drawing.ImageAnimator.StopAnimate(Image, null);
                    mAnimating = false;
                }

                // Only the padded origin matters, because the size is then replaced by the image
                // size; with Padding 5 the image is drawn at (5, 5) at its own size.
                Rectangle rect = this.DeflateRect(this.ClientRectangle, this.Padding);
                rect.Size = this.Image.Size;
                pe.Graphics.DrawImage(Image, rect);
            }
        }

        private void DrawTextInformation(PaintEventArgs pe)
        {
            using (System.Drawing.SolidBrush brush = new System.Drawing.SolidBrush(System.Drawing.Color.White))
            {
                int fontHeight = this.Font.Height;

                // Each about-box resource string has its "%1" placeholder replaced with a value
                // taken from the engine or the application.
                if (DisplayAsAboutBox)
                {
                    string str = MainForm.RString("SEQEDIT_ABOUT_BOX", "ENGINE_VERSION_MSG");
                    str = str.Replace("%1", (MainForm.GetTSEngine() as NationalInstruments.TestStand.Interop.API.IEngine).VersionString);
                    string str1 = MainForm.RString("SEQEDIT_ABOUT_BOX", "EDITOR_VERSION_MSG");
                    str1 = str1.Replace("%1", Application.ProductVersion);
                    string str2 = MainForm.RString("SEQEDIT_ABOUT_BOX", "ENGINE_LICENSE_DESCR");
                    str2 = str2.Replace("%1", (MainForm.GetTSEngine() as NationalInstruments.TestStand.Interop.API.IEngine).GetLicenseDescription(NationalInstruments.TestStand.Interop.API.LicenseTypes.licBaseProduct));

                    pe.Graphics.DrawString(str, this.Font, brush, AnimatedPictureBox.ABOUT_TEXT_START_LEFT, AnimatedPictureBox.ABOUT_TEXT_START_TOP);
                    // With a 13-pixel font the engine line is at y 385 and the editor line at 385
                    // + 13 + 5 = 403.
                    pe.Graphics.DrawString(str1, this.Font, brush, AnimatedPictureBox.ABOUT_TEXT_START_LEFT, AnimatedPictureBox.ABOUT_TEXT_START_TOP + fontHeight + AnimatedPictureBox.LINE_OFFSET);
                    string regName, regCompany, regSerialNumber;
                    bool ptReturned = (MainForm.GetTSEngine() as NationalInstruments.TestStand.Interop.API.IEngine).GetProductRegistrationInfo(out regName, out regCompany, out regSerialNumber);

                    // When registration info comes back, name, company and serial fill three lines
                    // from y 310 and the license skips one line to 310 + 4 × font height;
                    // otherwise the license becomes a third version line at 385 + 2 × (13 + 5) =
                    // 421 with a 13-pixel font.
                    if (ptReturned)
                    {
                        pe.Graphics.DrawString(regName, this.Font, brush, AnimatedPictureBox.ABOUT_REG_INFO_START_LEFT, AnimatedPictureBox.ABOUT_REG_INFO_START_TOP);
                        pe.Graphics.DrawString(regCompany, this.Font, brush, AnimatedPictureBox.ABOUT_REG_INFO_START_LEFT, AnimatedPictureBox.ABOUT_REG_INFO_START_TOP + fontHeight);
                        pe.Graphics.DrawString(regSerialNumber, this.Font, brush, AnimatedPictureBox.ABOUT_REG_INFO_START_LEFT, AnimatedPictureBox.ABOUT_REG_INFO_START_TOP + 2 * fontHeight);
                        pe.Graphics.DrawString(str2, this.Font, brush, AnimatedPictureBox.ABOUT_REG_INFO_START_LEFT, AnimatedPictureBox.ABOUT_REG_INFO_START_TOP + 4 * fontHeight);
                    }
                    else
                    {
                        pe.Graphics.DrawString(str2, this.Font, brush, AnimatedPictureBox.ABOUT_TEXT_START_LEFT, AnimatedPictureBox.ABOUT_TEXT_START_TOP + 2 * (fontHeight + AnimatedPictureBox.LINE_OFFSET));
                    }
                }
                else
                {
                    var isProcess64Bit = Environment.Is64BitProcess;
                    var processBitness = isProcess64Bit ? "(64-bit)" : "(32-bit)";
                    string titleStr = "TestStand 2021 " + processBitness;
                    string subtitleStr = "Copyright © Contoso Labs. All Rights Reserved.";
                    subtitleStr = subtitleStr.Replace("Â", "");
                    pe.Graphics.DrawString(titleStr, this.Font, brush, AnimatedPictureBox.ABOUT_TEXT_START_LEFT, AnimatedPictureBox.ABOUT_TEXT_START_TOP);
                    pe.Graphics.DrawString(subtitleStr, this.Font, brush, AnimatedPictureBox.ABOUT_TEXT_START_LEFT, AnimatedPictureBox.ABOUT_TEXT_START_TOP + fontHeight + AnimatedPictureBox.LINE_OFFSET);
                }

                string niComText = "vendor.example";

                // Drawn in both modes at x 710, level with the second text line.
                pe.Graphics.DrawString(niComText, this.Font, brush, AnimatedPictureBox.NI_COM_TEXT_START_LEFT, AnimatedPictureBox.ABOUT_TEXT_START_TOP + fontHeight + AnimatedPictureBox.LINE_OFFSET);
            }
        }

        /// <summary>
        /// Shrinks a rectangle by its padding on each side; with Padding 5 all round, (0, 0, 770,
        /// 442) becomes (5, 5, 760, 432).
        /// </summary>
        private Rectangle DeflateRect(Rectangle rect, Padding padding)
        {
            rect.X += padding.Left;
            rect.Y += padding.Top;
            rect.Width -= padding.Horizontal;
            rect.Height -= padding.Vertical;
            return rect;
        }
        #endregion
    }
}
