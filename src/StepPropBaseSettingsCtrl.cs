/*
 * A Windows Forms tab-page container that draws its border through a BorderRenderer and defaults
 * to 600 by 230. It offers derived controls a helper that switches auto-scaling and rescales the
 * scroll minimum to match. The renderer lives as long as the control and is disposed with it.
 */
using System.Windows.Forms;
using System.Resources;
using System.Drawing;
using System.ComponentModel;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.TSUtils.ThemeServices;
using DragonNet.Common;

namespace SeqEdit
{
    public class StepPropBaseSettingsCtrl : TabPageContainerCtrlBase
    {
        #region fields & constructors

        private System.ComponentModel.IContainer components = null;
        private BorderRenderer m_borderRenderer;

        public StepPropBaseSettingsCtrl()
        {
            InitializeComponent();

            // Created after InitializeComponent so that the current ResizeRedraw style is what the
            // renderer receives. It starts with OriginalBorder, which matches ThemedBorder being
            // false.
            m_borderRenderer = new BorderRenderer(this, RenderOptions.OriginalBorder, GetStyle(ControlStyles.ResizeRedraw));
        }

        /// <summary>
        /// Sets the new scaling first so that AutoScaleFactor reflects it, then scales
        /// AutoScrollMinSize by that factor. The int casts truncate, so 400 by 300 at factor 1.25
        /// becomes 500 by 375.
        /// </summary>
        protected void UpdateAutoScaleMode(SizeF dimensions, AutoScaleMode mode)
        {
            AutoScaleDimensions = dimensions;
            AutoScaleMode = mode;
            Size size = AutoScrollMinSize;
            size.Width = (int)(size.Width * AutoScaleFactor.Width);
            size.Height = (int)(size.Height * AutoScaleFactor.Height);
            AutoScrollMinSize = size;
        }
        
        [DefaultValue(false), Browsable(true)]
        public bool ThemedBorder
        {
            get { return m_borderRenderer.RenderOptions == RenderOptions.ThemedBorder; }
            // False chooses OriginalBorder, which is also what the constructor sets. This matches
            // the DefaultValue(false) attribute.
            set { m_borderRenderer.RenderOptions = value ? RenderOptions.ThemedBorder : RenderOptions.OriginalBorder; }
        }

        protected override Size DefaultSize
        {
            get
            {
                // Same size that InitializeComponent assigns.
                return new Size(600, 230);
            }
        }

        #endregion

        #region methods

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // The renderer is released only on an explicit dispose, alongside the designer
                // container.
                m_borderRenderer.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // StepPropBaseSettingsCtrl
            // 
            this.Name = "StepPropBaseSettingsCtrl";
            this.Size = new System.Drawing.Size(600, 230);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
