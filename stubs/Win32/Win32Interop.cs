// Stand-in for the vendor's Win32 helper library (Win32Interop): the window, process and file calls done in managed code.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using stdole;

namespace Win32Interop
{
    public enum GR_GuiObjectType
    {
        GR_GDIOBJECTS = 0,
        GR_USEROBJECTS = 1
    }

    public enum WindowsMessages
    {
        WM_MDIACTIVATE = 0x0222
    }

    public static class WindowsFunction
    {
        // The message goes to the window procedure of the control that owns the handle.
        public static IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            Control control = hWnd.Wrapper as Control ?? Control.FromHandle(hWnd.Handle);
            // A handle that no control of this process owns gives zero in this stub, whereas Win32
            // SendMessage delivers the message to any window.
            if (control == null)
                return IntPtr.Zero;
            Message message = Message.Create(control.Handle, msg, wParam, lParam);
            control.WindowTarget.OnMessage(ref message);
            return message.Result;
        }

        public static IntPtr GetFocus()
        {
            // Win32 GetFocus gives the focused window of the calling thread; this stub takes the
            // first open form that holds a focused control, and gives zero when the focus lies
            // outside the forms' control trees.
            Control focused = null;
            foreach (Form form in Application.OpenForms)
            {
                focused = FindFocused(form);
                if (focused != null)
                    break;
            }
            return focused == null ? IntPtr.Zero : focused.Handle;
        }

        private static Control FindFocused(Control control)
        {
            if (control.Focused)
                return control;
            foreach (Control child in control.Controls)
            {
                Control found = FindFocused(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        public static void RestoreWindowIfMinimized(Form form)
        {
            if (form != null && form.WindowState == FormWindowState.Minimized)
                form.WindowState = FormWindowState.Normal;
        }

        public static IntPtr GetCurrentProcess()
        {
            return Process.GetCurrentProcess().Handle;
        }

        // Only this process can be ended; it exits at once with the given code.
        public static bool TerminateProcess(IntPtr processHandle, uint exitCode)
        {
            if (processHandle != Process.GetCurrentProcess().Handle)
                return false;
            Environment.Exit((int)exitCode);
            return true;
        }

        // Window objects are counted as the created window handles of the open forms; Mono keeps no per-process
        // GDI table, so GDI objects are counted the same way (one device context per window).
        public static uint GetGuiResources(HandleRef process, GR_GuiObjectType type)
        {
            // The type argument is ignored and any other process gives 0, whereas Win32
            // GetGuiResources counts GDI and USER objects separately for the process the handle
            // names.
            if (process.Handle != Process.GetCurrentProcess().Handle)
                return 0;
            uint count = 0;
            foreach (Form form in Application.OpenForms)
                count += CountHandles(form);
            return count;
        }

        private static uint CountHandles(Control control)
        {
            uint count = control.IsHandleCreated ? 1u : 0u;
            foreach (Control child in control.Controls)
                count += CountHandles(child);
            return count;
        }

        public static IPictureDisp ImageToOleIcon(Image image)
        {
            return image == null ? null : new StdPicture(image);
        }

        // Icons are told apart by file extension, except for files that carry their own icon.
        public static string GetIconUniqueKey(string filePath)
        {
            string extension = Path.GetExtension(filePath ?? string.Empty).ToLowerInvariant();
            if (extension == ".exe" || extension == ".ico" || extension == ".lnk" || extension.Length == 0)
                return (filePath ?? string.Empty).ToLowerInvariant();
            return extension;
        }

        public static Icon GetIconAssociatedWithFile(string filePath)
        {
            if (!File.Exists(filePath))
                return null;
            try
            {
                return Icon.ExtractAssociatedIcon(filePath);
            }
            catch (Exception e) when (e is ArgumentException || e is IOException || e is NotImplementedException)
            {
                return null;
            }
        }

        // Shortens the path to fewer than maxChars characters by putting "..." in place of middle folders.
        public static bool PathCompactPathEx(StringBuilder result, string path, int maxChars, int flags)
        {
            result.Length = 0;
            if (path.Length < maxChars)
            {
                result.Append(path);
                return true;
            }
            int limit = maxChars - 1;
            int sep = Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/'));
            string fileName = sep >= 0 ? path.Substring(sep) : path;
            if (fileName.Length + 3 > limit)
            {
                string name = fileName.TrimStart('\\', '/');
                result.Append(limit <= 3 ? "...".Substring(0, Math.Max(0, limit)) : name.Substring(0, limit - 3) + "...");
                return true;
            }
            result.Append(path.Substring(0, limit - 3 - fileName.Length)).Append("...").Append(fileName);
            return true;
        }

        // Undecorates Visual C++ names of the form ?name@scope1@scope2@@... to scope2::scope1::name (the name part only);
        // 0 when the symbol is not decorated that way.
        public static int UnDecorateSymbolName(string decoratedName, StringBuilder undecoratedName, int maxLength, int flags)
        {
            // The flags are ignored in this stub, whereas Win32 UnDecorateSymbolName uses them to
            // choose which parts of the name it undecorates.
            if (string.IsNullOrEmpty(decoratedName) || decoratedName[0] != '?' || decoratedName.Length < 2 || decoratedName[1] == '?')
                return 0;
            int end = decoratedName.IndexOf("@@", StringComparison.Ordinal);
            if (end < 0)
                return 0;
            string[] parts = decoratedName.Substring(1, end - 1).Split('@');
            string name = string.Join("::", parts.Reverse());
            if (name.Length >= maxLength)
                name = name.Substring(0, maxLength - 1);
            undecoratedName.Length = 0;
            undecoratedName.Append(name);
            return name.Length;
        }
    }

    public static class TEFwk
    {
        public static bool IsValidRegularExpression(string pattern, out string errorMessage)
        {
            try
            {
                new Regex(pattern ?? string.Empty);
                errorMessage = string.Empty;
                return true;
            }
            catch (ArgumentException e)
            {
                errorMessage = e.Message;
                return false;
            }
        }

        // Reads the machine field of the DLL's PE header and compares its bitness with this process.
        public static bool DLLIsWrongBitness(string dllPath)
        {
            try
            {
                using (BinaryReader reader = new BinaryReader(File.OpenRead(dllPath)))
                {
                    if (reader.BaseStream.Length < 0x40 || reader.ReadUInt16() != 0x5A4D)
                        return false;
                    reader.BaseStream.Position = 0x3C;
                    int peOffset = reader.ReadInt32();
                    if (peOffset < 0 || peOffset + 6 > reader.BaseStream.Length)
                        return false;
                    reader.BaseStream.Position = peOffset;
                    if (reader.ReadUInt32() != 0x00004550)
                        return false;
                    ushort machine = reader.ReadUInt16();
                    bool is64 = machine == 0x8664 || machine == 0xAA64 || machine == 0x0200;
                    bool is32 = machine == 0x014C;
                    return Environment.Is64BitProcess ? is32 : is64;
                }
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}
