using System;
using System.Windows.Forms;

namespace SeqEdit
{
    /// <summary>
    /// This subclass of the TreeView was added to disable treeview node text editing on WM_LBUTTONDBLCLK messages.
    /// </summary>
    public class SmartRenameTreeView : TreeView
    {
        const int WM_LBUTTONDBLCLK = 0x0203;
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_LBUTTONDBLCLK)
            {
                // The double-click is swallowed before the base TreeView sees it, so it never
                // starts label editing or toggles the node.
                m.Result = IntPtr.Zero;
                return;
            }
            base.WndProc(ref m);
        }
    }
}
