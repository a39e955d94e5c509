// Stand-in for the test engine's watch expressions: expressions the engine keeps per sequence file, evaluated in a
// paused sequence context, optionally breaking an execution when they become true or change.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace NationalInstruments.TestStand.Interop.API
{
    public class WatchExpression : PropertyObject
    {
        private string mLastValue;

        public WatchExpression()
        {
            mName = "WatchExpression";
            UniqueWatchId = Guid.NewGuid().ToString("N");
        }

        public string UniqueWatchId { get; private set; }
        public string Expression { get; set; } = "";
        public WatchExpressionBreakType BreakpointType { get; set; }
        public Execution ExecutionScope { get; set; }
        public string SequenceFileScope { get; set; } = "";
        public string SequenceScope { get; set; } = "";
        public bool UseScopingContext { get; set; }

        protected override void CopyExtra(PropertyObject src)
        {
            if (src is WatchExpression w)
            {
                UniqueWatchId = w.UniqueWatchId;
                Expression = w.Expression;
                BreakpointType = w.BreakpointType;
                ExecutionScope = w.ExecutionScope;
                SequenceFileScope = w.SequenceFileScope;
                SequenceScope = w.SequenceScope;
                UseScopingContext = w.UseScopingContext;
            }
        }

        // The context the expression is evaluated in: the nearest frame on the call stack that runs the scoped sequence.
        public SequenceContext GetScopingContext(SequenceContext context)
        {
            if (!UseScopingContext || string.IsNullOrEmpty(SequenceScope)) return null;
            for (SequenceContext c = context; c != null; c = c.Caller)
            {
                if (c.Sequence != null && string.Equals(c.Sequence.Name, SequenceScope, StringComparison.OrdinalIgnoreCase)) return c;
            }
            return null;
        }

        public PropertyObject Evaluate(SequenceContext context, int options)
        {
            SequenceContext ctx = GetScopingContext(context) ?? context;
            PropertyObject value = ExpressionEvaluator.ToPropertyObject(ExpressionEvaluator.Evaluate(Expression, ctx));
            return value;
        }

        public bool BreakpointTriggered(SequenceContext context)
        {
            if (BreakpointType == WatchExpressionBreakType.WEBreakType_NoBreak || context == null || string.IsNullOrWhiteSpace(Expression)) return false;
            if (ExecutionScope != null && ExecutionScope != context.Execution) return false;
            object value;
            try
            {
                value = ExpressionEvaluator.Evaluate(Expression, GetScopingContext(context) ?? context);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
            if (BreakpointType == WatchExpressionBreakType.WEBreakType_WhenTrue) return ToBool(value);
            string text = value is PropertyObject po ? po.GetValString("", 0) : ToStr(value);
            bool changed = mLastValue != null && mLastValue != text;
            mLastValue = text;
            return changed;
        }

        // Lets the user edit the expression; returns true when the dialog was accepted.
        public bool DisplayConfigurationDialog(string dialogTitle, SequenceContext context, int options)
        {
            bool readOnly = (options & 0x1) != 0;
            using (var form = new Form())
            using (var box = new TextBox { Text = Expression, Dock = DockStyle.Top, ReadOnly = readOnly })
            using (var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom })
            using (var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom })
            {
                form.Text = string.IsNullOrEmpty(dialogTitle) ? "Watch Expression" : dialogTitle;
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
                form.StartPosition = FormStartPosition.CenterParent;
                form.ClientSize = new System.Drawing.Size(360, 80);
                // Only the expression text can be edited in this stub's dialog. The library's
                // dialog also sets the break condition and the scope.
                form.Controls.Add(box);
                form.Controls.Add(cancel);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                if (form.ShowDialog() != DialogResult.OK) return false;
                if (!readOnly) Expression = box.Text;
                return true;
            }
        }
    }

    public class WatchExpressions : IEnumerable
    {
        private readonly Engine mEngine;
        private readonly List<WatchExpression> mItems;

        internal WatchExpressions(Engine engine, List<WatchExpression> items)
        {
            mEngine = engine;
            mItems = items;
        }

        public int Count => mItems.Count;

        public WatchExpression this[int index] => mItems[index];

        // Adds a new watch before the given one (at the end when null), scoped to the file.
        public WatchExpression Insert(WatchExpression insertBefore, SequenceFile file, bool scopeToFile)
        {
            var watch = new WatchExpression();
            if (scopeToFile && file != null) watch.SequenceFileScope = file.Path.Length > 0 ? file.Path : file.DisplayName;
            int index = insertBefore == null ? -1 : mItems.IndexOf(insertBefore);
            if (index < 0) mItems.Add(watch); else mItems.Insert(index, watch);
            mEngine.AddWatchExpression(watch, insertBefore);
            return watch;
        }

        public void Remove(WatchExpression watch)
        {
            mItems.Remove(watch);
            mEngine.RemoveWatchExpression(watch);
        }

        public void Clear()
        {
            foreach (var w in mItems.ToArray()) Remove(w);
        }

        public IEnumerator GetEnumerator() => mItems.ToList().GetEnumerator();
    }

    public partial interface IEngine
    {
        int GetWatchExpressionsChangeCount();
    }

    public partial class Engine
    {
        private readonly List<WatchExpression> mWatchExpressions = new List<WatchExpression>();
        private int mWatchExpressionsChangeCount;

        public bool PersistWatchExpressions { get; set; }
        public bool WatchExpressionsEnabled { get; set; } = true;

        public int GetWatchExpressionsChangeCount() => mWatchExpressionsChangeCount;

        // The watches of the file (flag 0x1: also those not scoped to any file); with a context and the context
        // flags (0xE), only those whose sequence scope is empty or the context's sequence.
        public WatchExpressions GetWatchExpressions(SequenceFile file, SequenceContext context, int flags)
        {
            List<WatchExpression> list;
            lock (mWatchExpressions)
            {
                list = mWatchExpressions.Where(w => MatchesFile(w, file, flags) && MatchesContext(w, context, flags)).ToList();
            }
            return new WatchExpressions(this, list);
        }

        private static bool MatchesFile(WatchExpression w, SequenceFile file, int flags)
        {
            if (string.IsNullOrEmpty(w.SequenceFileScope)) return (flags & 0x1) != 0 || file == null;
            if (file == null) return true;
            return string.Equals(w.SequenceFileScope, file.Path, StringComparison.OrdinalIgnoreCase)
                || string.Equals(w.SequenceFileScope, file.DisplayName, StringComparison.OrdinalIgnoreCase);
        }

        private static bool MatchesContext(WatchExpression w, SequenceContext context, int flags)
        {
            if (context == null || (flags & 0xE) == 0 || string.IsNullOrEmpty(w.SequenceScope)) return true;
            return context.Sequence != null && string.Equals(w.SequenceScope, context.Sequence.Name, StringComparison.OrdinalIgnoreCase);
        }

        internal void AddWatchExpression(WatchExpression watch, WatchExpression insertBefore)
        {
            lock (mWatchExpressions)
            {
                int index = insertBefore == null ? -1 : mWatchExpressions.IndexOf(insertBefore);
                if (index < 0) mWatchExpressions.Add(watch); else mWatchExpressions.Insert(index, watch);
                mWatchExpressionsChangeCount++;
            }
        }

        internal void RemoveWatchExpression(WatchExpression watch)
        {
            lock (mWatchExpressions)
            {
                if (mWatchExpressions.Remove(watch)) mWatchExpressionsChangeCount++;
            }
        }

        // True when a watch expression with a break condition asks the execution to pause in this context.
        internal bool WatchBreakDue(SequenceContext context)
        {
            if (!WatchExpressionsEnabled) return false;
            WatchExpression[] watches;
            lock (mWatchExpressions) { watches = mWatchExpressions.ToArray(); }
            bool due = false;
            foreach (var w in watches)
            {
                if (MatchesFile(w, context.SequenceFile, 0x1) && w.BreakpointTriggered(context)) due = true;
            }
            return due;
        }
    }
}
