/*
 * Declares the types nested in the main editor form: a scope guard that pauses window repainting,
 * the editor's mode and lifecycle enums, small data holders for toolbar items and document
 * notifications, and a flags enum for picking kinds of documents. The static fields hold the
 * single form and engine that nested types reach through. The parameterless DisablePainting
 * constructor reads sMainForm, so that field must be set before any such guard is created. A class
 * derived from MarshalByRefObject forwards an outside call to the form's static entry point.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.Misc;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.Utility;

namespace SeqEdit
{
	public partial class MainForm 
        : System.Windows.Forms.Form
        , ITSAppWithworkers
        , ITSApplication
	{
        /// <summary>
        /// Forwards to the analyzer support object, so mAnalyzerSupport must be set before this
        /// property is read.
        /// </summary>
        public AnalyzerDocument AnalyzerDocument { get { return mAnalyzerSupport.AnalyzerDocument; } }

        public const int WM_KEYDOWN = 0x0100;
        public const int WM_SYSKEYDOWN = 0x0104;
        /// <summary>
        /// Static code and nested types such as DisablePainting use this field to reach the form's
        /// MDI client.
        /// </summary>
        private static MainForm sMainForm = null;
        private static Engine sEngine = null;

        /// <summary>
        /// Meant for a using block: the constructor stops redraw and Dispose restores it. Each
        /// instance must be disposed exactly once, or the shared count stays off balance and the
        /// window can stay frozen.
        /// </summary>
        public sealed class DisablePainting : IDisposable
        {
            /// <summary>
            /// Counts the open parameterless guards across all instances, so nested guards pause
            /// the MDI client only on the first one and resume it only on the last. For example,
            /// two nested guards send the stop message when the count goes from 0 to 1, and resume
            /// only when the count falls from 2 back to 0.
            /// </summary>
            static int sUpdatingCount = 0;
            // Set by the constructor that pauses one control, which is redrawn on its own, apart from the count.
            Control mControl;
            const int WM_SETREDRAW = 0xB;

            public DisablePainting(Control control)
            {
                mControl = control;
                // A control with no window handle gets no message, but it is still stored, so
                // Dispose still invalidates it.
                if (control.IsHandleCreated)
                    Win32Interop.WindowsFunction.SendMessage(new HandleRef(control, control.Handle), WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
            }

            public DisablePainting()
            {
                // The count rises even when the MDI client has no handle yet, which keeps the
                // matching Dispose balanced.
                if (sUpdatingCount == 0 && sMainForm.mMdiClient.IsHandleCreated)
                {
                    HandleRef hWndClient = new HandleRef(sMainForm.mMdiClient, sMainForm.mMdiClient.Handle);
                    Win32Interop.WindowsFunction.SendMessage(hWndClient, WM_SETREDRAW, IntPtr.Zero, IntPtr.Zero);
                }
                sUpdatingCount++;
            }

            public void Dispose()
            {
                // A single-control guard resumes and repaints only its own control, then returns
                // before touching the shared count, which it never incremented.
                if (mControl != null)
                {
                    // A nonzero wParam turns redraw back on, and Invalidate(true) then repaints
                    // the control and its children after the time they were not drawn.
                    if (mControl.IsHandleCreated)
                        Win32Interop.WindowsFunction.SendMessage(new HandleRef(mControl, mControl.Handle), WM_SETREDRAW, new IntPtr(-1), IntPtr.Zero);
                    mControl.Invalidate(true);
                    return;
                }
                sUpdatingCount--;
                // Only the outermost guard turns drawing back on; inner guards just decrement the
                // count.
                if (sUpdatingCount == 0 && sMainForm.mMdiClient.IsHandleCreated)
                {
                    HandleRef hWndClient = new HandleRef(sMainForm.mMdiClient, sMainForm.mMdiClient.Handle);
                    Win32Interop.WindowsFunction.SendMessage(hWndClient, WM_SETREDRAW, new IntPtr(-1), IntPtr.Zero);

                    sMainForm.mMdiClient.Invalidate(true);
                }
            }
        }

        public delegate void IdleWorkDelegate();
        private static List<IdleWorkDelegate> sIdleWorkList = new List<IdleWorkDelegate>();

        public enum AppModes
        {
            None = -1,
            Edit = 0,
            Break = 1,
            Run = 2,
            Login = 3,
            Logout = 4
        }

        public enum AppState
        {
            Initializing,
            Normal,
            ShuttingDown,
            Exiting
        }

        /// <summary>
        /// Deriving from MarshalByRefObject lets a caller in another application domain invoke
        /// MainEntryPoint through a proxy instead of a copy of the object.
        /// </summary>
        public class SequenceEditor : MarshalByRefObject
        {
            public void MainEntryPoint() { MainForm.MainEntryPoint(); }
        }

        public class NonCommandToolItemInfo
        {
            public string Caption;
            string mImageName;
            public bool ToggleState;
            public bool Enabled;
            public object Value;
            /// <summary>
            /// The constructor assigns through the ImageName property, so an empty image name is
            /// stored as null just as it is when set later. Value is not set here and stays null
            /// until a caller fills it in.
            /// </summary>
            public NonCommandToolItemInfo(string caption,string imageName,bool toggleState,bool enabled)
            {
                Caption = caption;
                this.ImageName = imageName;
                ToggleState = toggleState;
                Enabled = enabled;
            }

            public string ImageName 
            {
                get { return mImageName; }
                set { if (String.IsNullOrEmpty(value)) mImageName = null; else mImageName = value; }
            }
        }

        private enum CleanupForCloseReason
        {
            Normal,
            ForEndSession,
            ExitApplication,
            RestartingEngine
        }

        private struct NotifyDoc_RefreshViewsData
        {
            public Object mObjToExcludeFromRefreshing;
            public RefreshInfoFlags mFlags;
            public PropertyObjectFile mFile;

            /// <summary>
            /// This overload leaves mFile null; the second overload also records a file.
            /// </summary>
            public NotifyDoc_RefreshViewsData(Object objToExcludeFromRefreshing, RefreshInfoFlags flags)
            {
                mObjToExcludeFromRefreshing = objToExcludeFromRefreshing;
                mFlags = flags;
                mFile = null;
            }

            public NotifyDoc_RefreshViewsData(Object objToExcludeFromRefreshing, RefreshInfoFlags flags, PropertyObjectFile file)
            {
                mObjToExcludeFromRefreshing = objToExcludeFromRefreshing;
                mFlags = flags;
                mFile = file;
            }
        }

        private struct NotifyDoc_TypeAddedOrRemovedData
        {
            public bool mAdded;
            public PropertyObject mType;
            public PropertyObjectFile mFile;

            public NotifyDoc_TypeAddedOrRemovedData(bool added, PropertyObject type, PropertyObjectFile file)
            {
                mAdded = added;
                mType = type;
                mFile = file;
            }
        }

        private struct NotifyDoc_GetModifiedFileHolderListData
        {
            public ArrayList mFileList;
            public bool mIncludeModelFilesOfSequenceFiles;
            public NotifyDoc_GetModifiedFileHolderListData(ArrayList fileList, bool includeModelFilesOfSequenceFiles)
            {
                mFileList = fileList;
                mIncludeModelFilesOfSequenceFiles = includeModelFilesOfSequenceFiles;
            }
        }

        /// <summary>
        /// stop is passed by reference so the handler can set it and the caller can read the new
        /// value afterwards.
        /// </summary>
        public delegate void NotifyDocHandler(ITSDocument document, object data, ref bool stop);

        public enum RefreshWatchKind
        {
            Redraw = 0,
            Evaluate = 1,
            FullRebuild = 2,
        }

        /// <summary>
        /// Each kind is one bit, so kinds can be combined and tested with bitwise AND. AllFileDocs
        /// is 1+2+4+8+16+128+256 = 415, which leaves out ExecutionDoc (32). The last member clears
        /// the GlobalDoc and TemplateDoc bits from AllDocs.
        /// </summary>
        [Flags]
        public enum DocTypes
        {
            SeqFileDoc = 1,
            TypeDoc = 1 << 1,
            UserDoc = 1 << 2,
            GlobalDoc = 1 << 3,
            WorkspaceDoc = 1 << 4,
            ExecutionDoc = 1 << 5,
            TemplateDoc = 1 << 7,
            AnalyzerDoc = 1 << 8,
            AllFileDocs = SeqFileDoc | TypeDoc | UserDoc | GlobalDoc | WorkspaceDoc | TemplateDoc | AnalyzerDoc,
            AllDocs = 511,
            AllDocsExceptGlobalsAndTemplates = AllDocs & ~(GlobalDoc | TemplateDoc),
        }
    }

    // The editor's own UI messages, above the engine's user message base.
    public enum UIMessageCodesEx
    {
        /// <summary>
        /// One above the engine's user message base; any further members would take the next values
        /// in turn.
        /// </summary>
        kMessageUpdateOpenSequenceFilesWithoutChangingUndoRedoItem = UIMessageCodes.UIMsg_UserMessageBase + 1
    }
}
