// Stand-in for the .NET controls library's expression cell editor, built on the engine's expression edit control.
using System.Windows.Forms;
using DragonNet;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;

namespace NationalInstruments.TestStand.TSDotNetControls
{
    public class VariableExpressionTextInputWindowEx : ExpressionTextInputWindow
    {
        readonly AxExpressionEdit mEdit = new AxExpressionEdit { Dock = DockStyle.Fill };

        public VariableExpressionTextInputWindowEx(TIWCreate createStruct, TIWExpressionEditArgs args, TIWElementArgs elements)
            : base(createStruct, args, elements)
        {
            mEdit.Context = args?.Context as PropertyObject;
            mEdit.Engine = Engine.Current;
            mTextBox.Visible = false;
            Controls.Add(mEdit);
            mEdit.BringToFront();
            mEdit.KeyDown += Edit_KeyDown;
            ActiveControl = mEdit;
        }

        public AxExpressionEdit ExpressionEdit
        {
            get { return mEdit; }
        }

        public override void LoadValue()
        {
            base.LoadValue();
            mEdit.Text = mTextBox.Text;
            mEdit.ReadOnly = mTextBox.ReadOnly;
            ActiveControl = mEdit;
        }

        public override bool CommitValue()
        {
            mTextBox.Text = mEdit.Text;
            return base.CommitValue();
        }

        void Edit_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Enter)
            {
                e.Handled = e.SuppressKeyPress = true;
                RequestEndEdit(e.KeyCode == Keys.Enter);
            }
        }
    }
}
