// Stand-in for the vendor's AutoWaitCursor: shows a cursor for the life of a using block and puts the previous one back.
using System;
using System.Windows.Forms;

namespace NationalInstruments.TestStand.TSUtils
{
    public sealed class AutoWaitCursor : IDisposable
    {
        private readonly Cursor mPreviousCursor;
        private bool mDisposed;

        public AutoWaitCursor() : this(Cursors.WaitCursor)
        {
        }

        public AutoWaitCursor(Cursor cursor)
        {
            mPreviousCursor = Cursor.Current;
            Cursor.Current = cursor;
        }

        public void Dispose()
        {
            if (!mDisposed)
            {
                Cursor.Current = mPreviousCursor;
                mDisposed = true;
            }
        }
    }
}
