// Stand-in for the test engine's UI messages and the engine's UI message queue that the application manager reads.
using System;
using System.Collections.Generic;

namespace NationalInstruments.TestStand.Interop.API
{
    public class UIMessage
    {
        internal UIMessage(UIMessageCodes code, Execution execution, Thread thread, double numericData, string stringData, object activeXData, bool synchronous)
        {
            Event = code;
            Execution = execution;
            Thread = thread;
            NumericData = numericData;
            StringData = stringData ?? "";
            ActiveXData = activeXData;
            IsSynchronous = synchronous;
        }

        public UIMessageCodes Event { get; }
        public Execution Execution { get; }
        public Thread Thread { get; }
        public double NumericData { get; }
        public string StringData { get; }
        public object ActiveXData { get; }
        public bool IsSynchronous { get; }
        public bool IsAcknowledged { get; private set; }

        public void Acknowledge()
        {
            IsAcknowledged = true;
        }
    }

    // The engine keeps posted UI messages (from any thread, often an execution's) in a queue; the application
    // manager takes them with GetUIMessage on its own thread.
    public partial class Engine
    {
        private readonly Queue<UIMessage> mUIMessages = new Queue<UIMessage>();

        public UIMessage GetUIMessage()
        {
            lock (mUIMessages)
            {
                return mUIMessages.Count > 0 ? mUIMessages.Dequeue() : null;
            }
        }

        public void PostUIMessage(Execution execution, Thread thread, UIMessageCodes eventCode, double numericDataParam, string stringDataParam, object activeXDataParam, bool synchronous)
        {
            var msg = new UIMessage(eventCode, execution, thread, numericDataParam, stringDataParam, activeXDataParam, synchronous);
            lock (mUIMessages)
            {
                mUIMessages.Enqueue(msg);
            }
            // A synchronous message posted on the thread that reads the queue is handled before the post returns.
            if (synchronous && mUIMessageReader != null && System.Threading.Thread.CurrentThread.ManagedThreadId == mUIMessageReaderThread)
                mUIMessageReader();
        }

        // Posts a message from an execution's thread and waits (at most a few seconds) until the application manager
        // has handled it, so that the UI knows of the execution before its steps run (and of a sweep before its body runs).
        internal void PostUIMessageAndWait(Execution execution, Thread thread, UIMessageCodes eventCode, double numericData = 0, string stringData = "", object activeXData = null)
        {
            var msg = new UIMessage(eventCode, execution, thread, numericData, stringData, activeXData, true);
            lock (mUIMessages)
            {
                mUIMessages.Enqueue(msg);
            }
            if (mUIMessageReader == null) return;
            if (System.Threading.Thread.CurrentThread.ManagedThreadId == mUIMessageReaderThread)
            {
                mUIMessageReader();
                return;
            }
            DateTime end = DateTime.Now.AddSeconds(5);
            while (!msg.IsAcknowledged && DateTime.Now < end) System.Threading.Thread.Sleep(5);
        }

        private Action mUIMessageReader;
        private int mUIMessageReaderThread;

        // The application manager that reads the queue, on the calling thread.
        internal void SetUIMessageReader(Action reader)
        {
            mUIMessageReader = reader;
            mUIMessageReaderThread = System.Threading.Thread.CurrentThread.ManagedThreadId;
        }
    }
}
