/*
 * Captures a print document's default page settings and printer settings together in one object,
 * reading both from the document once when it is constructed.
 */
using NationalInstruments.TestStand.SeqEdit;
using System.Drawing.Printing;

namespace SeqEdit.SequenceCallGraph
{
    /// <summary>
    /// This class encapsulates a page setup objects.
    /// </summary>
    public class PageSetupInfo
    {
        #region Public Data Members

        public PageSettings mPaperSettings = null;
        public PrinterSettings mPrinterSettings = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Reads both settings directly from the document's properties, so the document passed in
        /// must not be null.
        /// </summary>
        public PageSetupInfo(PrintDocument printDocument)
        {
            mPaperSettings = printDocument.DefaultPageSettings;
            mPrinterSettings = printDocument.PrinterSettings;
        }

        #endregion
    }
}
