// Stand-in for the test engine's output messages: messages that executions and tools post for the output pane.
using System;
using System.Collections;
using System.Collections.Generic;

namespace NationalInstruments.TestStand.Interop.API
{
    [Flags]
    public enum OutputMessagesFlags
    {
        OutputMessagesFlags_NoOptions = 0,
        OutputMessagesFlags_DoNotDisplay = 0x1
    }

    public class OutputMessage
    {
        private readonly Engine mEngine;

        internal OutputMessage(Engine engine, string message, string category, OutputMessageSeverityTypes severity)
        {
            mEngine = engine;
            Message = message ?? "";
            Category = category ?? "";
            Severity = severity;
            TimeStamp = DateTime.Now;
        }

        public string Message { get; set; }
        public string Category { get; set; }
        public OutputMessageSeverityTypes Severity { get; set; }
        public DateTime TimeStamp { get; set; }
        public string IconName { get; set; } = "";
        public uint TextColor { get; set; }
        public Locations FileLocations { get; set; }
        public Locations ExecutionLocations { get; set; }

        // Hands the message to the engine, which passes it to the UI in a UIMsg_OutputMessages message.
        public void Post()
        {
            var batch = new OutputMessages();
            batch.Add(this);
            mEngine.PostUIMessage(null, null, UIMessageCodes.UIMsg_OutputMessages, 0, "", batch, false);
        }
    }

    public class OutputMessages : IEnumerable
    {
        private readonly List<OutputMessage> mItems = new List<OutputMessage>();

        public int Count { get { lock (mItems) { return mItems.Count; } } }

        public OutputMessage this[int index] { get { lock (mItems) { return mItems[index]; } } }

        public void Add(OutputMessage message)
        {
            lock (mItems) { mItems.Add(message); }
        }

        public void Remove(int index)
        {
            lock (mItems) { mItems.RemoveAt(index); }
        }

        public void Clear()
        {
            lock (mItems) { mItems.Clear(); }
        }

        public void CopyMessagesToCollection(OutputMessages destination)
        {
            OutputMessage[] items;
            lock (mItems) { items = mItems.ToArray(); }
            foreach (var m in items) destination.Add(m);
        }

        public IEnumerator GetEnumerator()
        {
            lock (mItems) { return mItems.ToArray().GetEnumerator(); }
        }
    }

    public partial class Engine
    {
        public OutputMessages NewOutputMessages()
        {
            return new OutputMessages();
        }

        public OutputMessage NewOutputMessage(string message, string category, OutputMessageSeverityTypes severity)
        {
            return new OutputMessage(this, message, category, severity);
        }
    }
}
