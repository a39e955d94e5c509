// Stand-in for the vendor's key-state helper (Win32.GetKeyState), answered from the Windows Forms keyboard and mouse state.
using System.Windows.Forms;

namespace NationalInstruments.TestStand.Utility
{
    public static class Win32
    {
        private const short Pressed = unchecked((short)0x8000);
        private const short Toggled = 0x1;

        // Bit 0x8000: the key is down; bit 0x1: a lock key is on.
        public static short GetKeyState(int virtualKey)
        {
            // Unlike the Windows GetKeyState function, this answers only modifier, mouse and lock
            // keys, with every other key reading 0. It gives lock keys only the toggle bit, never
            // the down bit, and reports a left or right key whenever either side is down.
            Keys key = (Keys)virtualKey;
            bool down;
            switch (key)
            {
                case Keys.ControlKey:
                case Keys.LControlKey:
                case Keys.RControlKey:
                    down = (Control.ModifierKeys & Keys.Control) != 0;
                    break;
                case Keys.ShiftKey:
                case Keys.LShiftKey:
                case Keys.RShiftKey:
                    down = (Control.ModifierKeys & Keys.Shift) != 0;
                    break;
                case Keys.Menu:
                case Keys.LMenu:
                case Keys.RMenu:
                    down = (Control.ModifierKeys & Keys.Alt) != 0;
                    break;
                case Keys.LButton:
                    down = (Control.MouseButtons & MouseButtons.Left) != 0;
                    break;
                case Keys.RButton:
                    down = (Control.MouseButtons & MouseButtons.Right) != 0;
                    break;
                case Keys.MButton:
                    down = (Control.MouseButtons & MouseButtons.Middle) != 0;
                    break;
                case Keys.CapsLock:
                case Keys.NumLock:
                case Keys.Scroll:
                    return Control.IsKeyLocked(key) ? Toggled : (short)0;
                default:
                    down = false;
                    break;
            }
            return down ? Pressed : (short)0;
        }
    }
}
