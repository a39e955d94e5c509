/*
 * Provides a diagram view for a sequence call graph in one of two modes, fixed at construction:
 * the main graph view or a legend view. In main mode, files dropped on the view go to the main
 * form. Dropped sequence data is unserialized through the TestStand engine and passed to the
 * document's updater, which replaces the call-graph node under the drop point. Printing draws a
 * header and footer on each page and applies the paper and printer settings kept in the document,
 * which PageSetup edits. Save combines the graph, the updater's legend bitmap and a caption with
 * the path and date into one PNG or BMP file. A small overview class at the end keeps its zoom at
 * one fixed scale.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using Northwoods.Go;
using IGoCollection = Northwoods.Go.IGoCollection;


namespace SeqEdit.SequenceCallGraph {
    [Serializable]
    public class SeqCallGraphGoView : GoView, IHelpSupport {
        /// <summary>
        /// Selects between main-graph and legend behaviour in tool choice, zoom, file name, drag
        /// and drop, and printing.
        /// </summary>
        private bool mIsLegendView = false;
        /// <summary>
        /// Used by the Filename getter only in legend mode; in main mode the name comes from the
        /// root sequence file.
        /// </summary>
        private string mFilename = null;
        /// <summary>
        /// The only zoom the DocScale setter accepts when this is a legend view.
        /// </summary>
        private float mLegendScale = 1.0f;
        /// <summary>
        /// Holds the result of the last main-view print dialog, exposed through
        /// GraphPrintDialogResult; it stays Cancel until such a dialog has been shown.
        /// </summary>
        private DialogResult mGraphPrintDialogResult;

        public SeqCallGraphGoView(SequenceCallGraphDocument documentOwner, bool isLegendView)
            : base() {
            DocumentOwner = documentOwner;
            mIsLegendView = isLegendView;
            //Change up some of the configurable properties
            DisableKeys = GoViewDisableKeys.All & ~GoViewDisableKeys.CtrlDownNormalResize & ~GoViewDisableKeys.CtrlUpResetToBounds & ~GoViewDisableKeys.Tab & ~GoViewDisableKeys.ShiftTab;
            // Widens the selection handle pen by 2 beyond its default width.
            BoundingHandlePenWidth += 2.0f;
            PrimarySelectionColor = Color.Blue;
            NoFocusSelectionColor = Color.Blue;
            SecondarySelectionColor = Color.MediumBlue;
            AllowInsert = false;
            mGraphPrintDialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// The main view gets the TSGoToolManager for mouse and keyboard handling, while the legend
        /// keeps the base library's default tool.
        /// </summary>
        public override IGoTool CreateDefaultTool() {
            if (!mIsLegendView)
                return new TSGoToolManager(this);
            else
                return base.CreateDefaultTool();
        }

        /// <summary>
        /// Every cast of Document to SeqCallGraphGoDocument in this class relies on this override.
        /// </summary>
        public override GoDocument CreateDocument() {
            return new SeqCallGraphGoDocument();
        }

        //scale the view without changing the document scale
        public override float DocScale {
            get {
                return base.DocScale;
            }
            set {
                // In legend mode any zoom other than mLegendScale (1.0) is ignored, so the legend
                // stays at full size; the main view accepts every value.
                if (mLegendScale == value || !mIsLegendView)
                    base.DocScale = value;
            }
        }

        #region SeqCallGraphGoView Members

        /// <summary>
        /// Set once in the constructor and never reassigned.
        /// </summary>
        public SequenceCallGraphDocument DocumentOwner { get; }

        public string Filename {
            get {
                // In main mode the name is the root sequence file's path, or its display name when
                // the path is empty, for example when the file has never been saved.
                if (!mIsLegendView) {
                    SeqCallGraphGoDocument seqCallGraphGoDoc = Document as SeqCallGraphGoDocument;
                    string path = seqCallGraphGoDoc.SeqCallGraphUpdater.CurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument.SequenceFile.Path;
                    if (string.IsNullOrEmpty(path))
                        path = seqCallGraphGoDoc.SeqCallGraphUpdater.CurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument.SequenceFile.AsPropertyObjectFile().DisplayName;
                    return path;
                } else
                    return mFilename;
            }
            // Writes mFilename in either mode, although only the legend getter reads it back.
            set => mFilename = value;
        }

        protected override IGoCollection DoExternalDrop(DragEventArgs evt) {
            // The legend view takes no custom drops and leaves them to the base behaviour.
            if (mIsLegendView)
                return base.DoExternalDrop(evt);
            //We support dragging and dropping files and sequences into this view.
            if (evt.Data.GetDataPresent(DataFormats.FileDrop))
                MainForm.GetMainForm().DropFile(evt);
            else if (evt.Data.GetDataPresent(DataFormats.GetFormat("SeqEditor Sequence Binary").Name)) {
                TypeUsageList enumerator;
                // Copies the whole stream into a byte array, then decodes it as UTF-16 text for
                // the engine's unserializer.
                MemoryStream dataStream = evt.Data.GetData(DataFormats.GetFormat("SeqEditor Sequence Binary").Name) as MemoryStream;
                byte[] bytes = new byte[dataStream.Length];
                dataStream.Read(bytes, 0, (int)dataStream.Length);
                //Must Unicode so extended ASCII is not lost.
                UnicodeEncoding enc = new UnicodeEncoding();
                string str = enc.GetString(bytes);
                // Type conflicts during unserialization are resolved by prompting the user; the
                // last object returned is used as the sequence description.
                PropertyObject[] retobjects = MainForm.GetTSEngine().UnserializeObjectsAndTypes(str, out enumerator, 0, TypeConflictHandlerTypes.ConflictHandler_Prompt);
                // The drop point arrives in screen coordinates; GetGoObjectAtPoint converts it to
                // document coordinates before picking.
                GoObject insertNode = GetGoObjectAtPoint(new Point(evt.X, evt.Y));
                InsertSequence(retobjects[retobjects.Length - 1], insertNode);
            }
            // Returns the current selection as the collection of dropped objects.
            return Selection;
        }

        public GoObject GetGoObjectAtPoint(Point screenPnt) {
            // Converts screen coordinates to view client coordinates, then to document
            // coordinates, so PickObject sees the same units as the document's objects.
            Point viewPnt = PointToClient(screenPnt);
            PointF docPnt = ConvertViewToDoc(viewPnt);
            return Document.PickObject(docPnt, true);
        }

        protected override void DoExternalDrag(DragEventArgs evt) {
            if (!mIsLegendView) {
                // Rejects the drag unless a later check allows it: files anywhere, and sequence
                // data only over a ByExp_NormalNode.
                evt.Effect = DragDropEffects.None;
                //We support dragging files and sequences into this view.
                if (evt.Data.GetDataPresent(DataFormats.FileDrop))
                    evt.Effect = DragDropEffects.Copy;
                else if (evt.Data.GetDataPresent(DataFormats.GetFormat("SeqEditor Sequence Binary").Name)) {
                    GoObject dropNode = GetGoObjectAtPoint(new Point(evt.X, evt.Y));
                    if (dropNode is ByExp_NormalNode) {
                        evt.Effect = DragDropEffects.Copy;
                    }
                }
            }
        }

        /// <summary>
        /// This method inserts the sequence passed in and places in the location of goObjectToReplace on the GoView.
        /// </summary>
        /// <param name="sequenceInfo">The Sequence information</param>
        /// <param name="goObjectToReplace">The Go Object to replace.</param>
        private void InsertSequence(PropertyObject sequenceInfo, GoObject goObjectToReplace) {
            // Finds the open sequence file window by the stored file path first, then falls back
            // to the numeric file ID if the path finds nothing.
            SequenceFileDocument sequenceInfoSequenceFileDoc = MainForm.GetMainForm().FindSequenceFileForm(sequenceInfo.GetValString("SEQUENCE_FILE_PATH", 0));
            if (sequenceInfoSequenceFileDoc == null)
                sequenceInfoSequenceFileDoc = MainForm.GetMainForm().FindSequenceFileForm((int)sequenceInfo.GetValNumber("SEQUENCE_FILE_ID", 0));

            // When neither lookup finds an open file, the drop has no effect.
            if (sequenceInfoSequenceFileDoc != null) {
                Sequence sequence = null;
                SequenceFile sequenceFile = sequenceInfoSequenceFileDoc.SequenceFile;
                PropertyObject SeqInfo = sequenceInfo.GetPropertyObject("SEQUENCE_IDS", 0);
                // Only the first entry of SEQUENCE_IDS is used, so a drop carrying several
                // sequences inserts just the first one.
                int id = (int)SeqInfo.GetValNumberByOffset(0, 0);
                bool sequenceFound = false;
                //Now get the sequence
                for (int seqIndex = 0; seqIndex < sequenceFile.NumSequences; seqIndex++) {
                    sequence = sequenceFile.GetSequence(seqIndex);
                    if (sequence.Id == id) {
                        sequenceFound = true;
                        break;
                    }
                }
                if (sequenceFound) {
                    SeqCallGraphGoDocument seqCallGraphGoDoc = Document as SeqCallGraphGoDocument;
                    SeqCallGraphUpdater seqCallGraphUpdater = seqCallGraphGoDoc.SeqCallGraphUpdater;
                    ByExp_NormalNode normalNodeParent = goObjectToReplace as ByExp_NormalNode;
                    // Calls the updater's ReplaceNode once for each source node linked to the
                    // target node, passing the chosen sequence each time.
                    foreach (NormalNode normalNodeChild in ((GoNode)normalNodeParent).Sources) {
                        seqCallGraphUpdater.ReplaceNode(sequenceFile, sequence, normalNodeParent, normalNodeChild);
                    }
                }
            }
        }

        /// <summary>
        /// Brings up the page setup dialog and associates it with a SeqCallGraphGoView.
        /// </summary>
        public void PageSetup() {
            SeqCallGraphGoDocument seqCallGraphGoDoc = Document as SeqCallGraphGoDocument;
            PageSetupInfo pageSetupInfo = seqCallGraphGoDoc.PageSetupInformation;
            // The dialog edits the settings objects stored in the document's page setup, which are
            // then written back to the document after it closes.
            PageSetupDialog pageSetupDlg = new PageSetupDialog();

            pageSetupDlg.Document = new PrintDocument();
            pageSetupDlg.PageSettings = pageSetupInfo.mPaperSettings;
            pageSetupDlg.PrinterSettings = pageSetupInfo.mPrinterSettings;

            pageSetupDlg.ShowDialog();
            pageSetupInfo.mPaperSettings = pageSetupDlg.PageSettings;
            pageSetupInfo.mPrinterSettings = pageSetupDlg.PrinterSettings;

            // Reassigns the page setup to the document so later print and preview calls read the
            // edited values.
            seqCallGraphGoDoc.PageSetupInformation = pageSetupInfo;
        }

        /// <summary>
        /// Draws extra printing information for the decoration.
        /// </summary>
        /// <param name="g">The Graphics object associated with the view for the graph.</param>
        /// <param name="e">The Print Page Event Argument.</param>
        /// <param name="hpnum">The horizontal page number.</param>
        /// <param name="hpmax">The horizontal maximum page.</param>
        /// <param name="vpnum">The vertical page number.</param>
        /// <param name="vpmax">The vertical maximum page.</param>
        protected override void PrintDecoration(Graphics g, PrintPageEventArgs e, int hpnum, int hpmax, int vpnum, int vpmax) {
            //First we draw the filename at the top just like Notepad would.
            string filename = Utility.CompactPath(Filename, 100);
            // The header text sits at the left margin, centred vertically in the top margin: with
            // MarginBounds.Y 100 and text height 14, y = PageBounds.Y + 50 - 7 = PageBounds.Y +
            // 43.
            SizeF filenameSize = g.MeasureString(filename, Font);
            PointF pointToPlacefilename = new PointF(e.MarginBounds.X, e.PageBounds.Y + (e.MarginBounds.Y / 2) - (filenameSize.Height / 2));
            g.DrawString(filename, Font, Brushes.Black, pointToPlacefilename);
            string today = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
            SizeF todaySize = g.MeasureString(today, Font);
            // Right-aligns the date and time with the right margin, on the same baseline as the
            // file name.
            PointF pointToPlaceToday = new PointF(e.MarginBounds.Right - todaySize.Width, pointToPlacefilename.Y);
            g.DrawString(today, Font, Brushes.Black, pointToPlaceToday);
            //Draw a line underneath the filename
            PointF point1 = new PointF(pointToPlacefilename.X, pointToPlacefilename.Y + filenameSize.Height + 1);
            PointF point2 = new PointF(e.MarginBounds.Right, point1.Y);
            g.DrawLine(Pens.Black, point1, point2);
            //Next we place the current page number at the bottom.
            string pageNum;
            if (!mIsLegendView)
                pageNum = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "PAGE_NUMBER");
            else
                pageNum = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LEGEND_PAGE");
            // Page coordinates are shown 1-based as column,row: hpnum 0 and vpnum 2 give "1,3".
            pageNum = pageNum + " " + MiscUtil.IntToString(hpnum + 1, true) + "," + MiscUtil.IntToString(vpnum + 1, true);
            SizeF pageNumSize = g.MeasureString(pageNum, Font);
            int y = e.MarginBounds.Bottom;
            // h is the bottom margin height; with page height 1100 and margin bottom 1000, the
            // text is centred around y = 1050. The integer halving drops any odd unit.
            int h = e.PageBounds.Height - y;
            PointF pagePointToPlaceFileName = new PointF(e.MarginBounds.Right - pageNumSize.Width, y + (h / 2) - (pageNumSize.Height / 2));
            g.DrawString(pageNum, Font, Brushes.Black, pagePointToPlaceFileName);
            //Draw a 'Generated by SeqEdit' text line as well.
            string generatedBy = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "GENERATED_BY");
            // The %1 placeholder in the resource string is replaced with the engine's version
            // string.
            generatedBy = generatedBy.Replace("%1", MainForm.GetTSEngine().VersionString);
            pageNumSize = g.MeasureString(generatedBy, Font);
            // The second footer text goes at the left margin, on the same line as the page number.
            pagePointToPlaceFileName = new PointF(e.MarginBounds.X, pagePointToPlaceFileName.Y);
            g.DrawString(generatedBy, Font, Brushes.Black, pagePointToPlaceFileName);
            // This rule is drawn one unit above the footer text, mirroring the header rule below
            // the file name.
            point1 = new PointF(e.MarginBounds.X, pagePointToPlaceFileName.Y - 1);
            point2 = new PointF(e.MarginBounds.Right, point1.Y);
            g.DrawLine(Pens.Black, point1, point2);
        }

        protected override void PrintPreviewShowDialog(PrintDocument pd) {
            SeqCallGraphGoDocument seqCallGraphGoDoc = Document as SeqCallGraphGoDocument;
            PageSetupInfo pageSetupInfo = seqCallGraphGoDoc.PageSetupInformation;
            PrintPreviewDialog printPreviewDlg = new PrintPreviewDialog();
            printPreviewDlg.UseAntiAlias = true;
            printPreviewDlg.Document = pd;
            // Preview uses the same stored paper and printer settings as printing, so the preview
            // matches the printed pages.
            pd.DefaultPageSettings = pageSetupInfo.mPaperSettings;
            pd.PrinterSettings = pageSetupInfo.mPrinterSettings;
            // Doubles the preview window's default size while keeping its position, and sets the
            // zoom to 60%.
            printPreviewDlg.Bounds = new Rectangle(printPreviewDlg.Bounds.X, printPreviewDlg.Bounds.Y, printPreviewDlg.Bounds.Width * 2, printPreviewDlg.Bounds.Height * 2);
            printPreviewDlg.PrintPreviewControl.Zoom = .6;
            printPreviewDlg.ShowDialog();
        }

        public DialogResult GraphPrintDialogResult => mGraphPrintDialogResult;

        protected override DialogResult PrintShowDialog(PrintDocument pd) {
            if (!mIsLegendView) {
                SeqCallGraphGoDocument seqCallGraphGoDoc = Document as SeqCallGraphGoDocument;
                PageSetupInfo pageSetupInfo = seqCallGraphGoDoc.PageSetupInformation;
                pd.DefaultPageSettings = pageSetupInfo.mPaperSettings;
                pd.PrinterSettings = pageSetupInfo.mPrinterSettings;
                //Show the print dialog and check the results.
                mGraphPrintDialogResult = base.PrintShowDialog(pd);
                return mGraphPrintDialogResult;
            } else {
                //Just hope for the best for the legend print!
                pd.DefaultPageSettings = SequenceCallGraphDocument.DefaultPageSetupInfo.mPaperSettings;
                pd.PrinterSettings = SequenceCallGraphDocument.DefaultPageSetupInfo.mPrinterSettings;
                return DialogResult.OK;
            }
        }

        /// <summary>
        /// This function performs all the GUI operations associated with gettting a filepath to save a file to.
        /// </summary>
        /// <returns>Returns the path to save.</returns>
        private string GetFilePathToSaveGraph(out bool saveAsPNG) {
            string[] filesSelected, pathsSelected;
            int options = 4291;
            int win32Flags = 4;
            // Passed by reference: it starts at 1 and receives the filter the user chose; filter 1
            // is PNG, and any other value means bitmap.
            object fileTypeIndex = 1;
            object directoryHistoryList = Type.Missing;
            string filters = "PNG (*.png)|*.png|Bitmap Files (*.bmp)|*.bmp||";
            string fileName = Filename;
            saveAsPNG = true;
            // When the dialog is cancelled, an empty string is returned and Save exits without
            // writing.
            if (MainForm.GetTSEngine().DisplayFileDialog("", "", fileName, out filesSelected, out pathsSelected, options, "png", win32Flags, filters, Type.Missing, ref fileTypeIndex, ref directoryHistoryList)) {
                saveAsPNG = ((int)fileTypeIndex == 1);
                return pathsSelected[0];
            }
            return "";
        }

        /// <summary>
        /// This function saves a callgraph to a specific file.
        /// </summary>
        /// <param name="filePath">The path of the file to save the callgraph to.</param>
        public void Save(string filePath) {
            // Only the file dialog can switch the format to bitmap; when a caller passes a path,
            // the image is written as PNG whatever its extension.
            bool saveAsPNG = true;
            Stream ostr = null;
            if (string.IsNullOrEmpty(filePath)) {
                filePath = GetFilePathToSaveGraph(out saveAsPNG);
                if (string.IsNullOrEmpty(filePath))
                    return;
            }
            try {
                // Create replaces the contents of an existing file, so only the new image remains
                // in it.
                ostr = File.Create(filePath);
                if (ostr != null) {
                    //Get the bitmap that represents what's on the view screen.
                    SeqCallGraphGoDocument seqCallGraphGoDoc = Document as SeqCallGraphGoDocument;
                    string path = seqCallGraphGoDoc.SeqCallGraphUpdater.CurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument.SequenceFile.Path;
                    string today = DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                    Bitmap graphBitmap = GetBitmapFromCollection(Document);
                    Bitmap legendBitmap = seqCallGraphGoDoc.SeqCallGraphUpdater.GetLegendBitmap();
                    Graphics g = Graphics.FromImage(graphBitmap);
                    // Worked example: graph 800x600 and legend 200x300 give height 600 and width
                    // 800 + 200 + 5 = 1005.
                    int height = (graphBitmap.Height > legendBitmap.Height) ? graphBitmap.Height : legendBitmap.Height;
                    //The height is the max of the graphBitmap and the legendBitmap
                    //The width is just the width of both the bitmaps added togehter plus a 5 unit buffer.
                    int width = graphBitmap.Width + legendBitmap.Width + 5;
                    using (Font boldFont = new Font(MainForm.GetMainForm().Font, FontStyle.Bold)) {
                        if (string.IsNullOrEmpty(path))
                            path = seqCallGraphGoDoc.SeqCallGraphUpdater.CurrentSeqCallGraphDisplayInfo.RootSequenceFileDocument.SequenceFile.AsPropertyObjectFile().DisplayName;
                        Size textSize = new Size(width, height);
                        //Measure the size of the text.
                        textSize = TextRenderer.MeasureText(g, path, boldFont, textSize, TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
                        //Figure out where to draw the text at.
                        Rectangle textRect = new Rectangle(1, 5, textSize.Width, textSize.Height);
                        Size textSize2 = new Size(width, height);
                        textSize2 = TextRenderer.MeasureText(g, today, boldFont, textSize2, TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
                        // The width needed to fit the path and the date on one row, with 6 units
                        // between them; with text widths 300 and 120 this is 426.
                        int textRenderWidth = textSize.Width + textSize2.Width + 6;
                        // Adds the caption height and 20 units of spacing to the image height: 600
                        // + 16 + 20 = 636 for 16-unit-high text.
                        int textRenderHeight = height + textRect.Height + 20;
                        //Now we need to create our bitmap .
                        int goViewWidth = (width > textRenderWidth) ? width : textRenderWidth;
                        // The image is as wide as the wider of images and caption, plus one unit:
                        // 1006 x 636 in the example.
                        Bitmap finalBitmap = new Bitmap(goViewWidth + 1, textRenderHeight);
                        Graphics finalG = Graphics.FromImage(finalBitmap);
                        // Fills the image with the window background so any area not covered by
                        // the graph, legend or text is not transparent.
                        finalG.Clear(SystemColors.Window);
                        //Draw the text at the top of the picture.
                        Rectangle todayRect = new Rectangle(goViewWidth - textSize2.Width - 1, 5, textSize2.Width, textSize2.Height);
                        TextRenderer.DrawText(finalG, path, boldFont, textRect, SystemColors.WindowText, SystemColors.Window, TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
                        TextRenderer.DrawText(finalG, today, boldFont, todayRect, SystemColors.WindowText, SystemColors.Window, TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
                        //Draw a line
                        PointF point1 = new PointF(textRect.X, textRect.Y + textRect.Height + 1);
                        PointF point2 = new PointF(goViewWidth, point1.Y);
                        finalG.DrawLine(Pens.Black, point1, point2);
                        //Draw the images associated with the chart, and save it as either a png file or bitmap file.
                        finalG.DrawImage(graphBitmap, 1, textSize.Height + 15);
                        finalG.DrawImage(legendBitmap, graphBitmap.Width + 4, textSize.Height + 15);
                        ImageFormat formatToSaveAs = ((saveAsPNG) ? ImageFormat.Png : ImageFormat.Bmp);
                        finalBitmap.Save(ostr, formatToSaveAs);
                    }
                }
            } finally {
                // Closes the file stream even if drawing or saving throws; a file already created
                // is kept, though it may be empty or incomplete.
                if (ostr != null)
                    ostr.Close();
            }
        }

        #endregion

        #region IHelpSupport Members

        /// <summary>
        /// No help file path is supplied; only the numeric help ID is given.
        /// </summary>
        public string HelpFilePath => string.Empty;

        public int HelpID => 9911;

        #endregion

    }

    #region SeqCallGoOverview

    [Serializable]
    public class SeqCallGoOverview : GoOverview {
        /// <summary>
        /// The only zoom this overview accepts; the constructor applies it.
        /// </summary>
        private float mOverviewScale = 0.2f;
        public SeqCallGoOverview()  {
            DocScale = mOverviewScale;
        }

        //scale the view without changing the document scale
        public override float DocScale {
            get {
                return base.DocScale;
            }
            set {
                // Any other zoom request is ignored, so the overview stays at 0.2 of the
                // document's size.
                if (mOverviewScale == value)
                    base.DocScale = value;
            }
        }
    }

    #endregion

}
