/*
 * Builds a legend inside a GoView's document by stacking rows down one column: a heading and a
 * colored swatch per sequence file, a heading and a sample link per link type found in a graph
 * layer, then a heading and an icon per sequence type. Every row position comes from the shared
 * mCurrentPoint, which each position call moves down, so the order in which rows are added sets
 * their vertical order. UpdateLegend clears the document and resets that point before rebuilding,
 * and GetLegendBitmap renders whatever the document then holds. In hidden-legend mode, file labels
 * get a shortened folder path and a measured size instead of a tooltip.
 */
namespace SeqEdit.SequenceCallGraph
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using Interop = NationalInstruments.TestStand.Interop.API;
	using Northwoods.Go;

	internal class SeqCallLegendUpdater
	{
		#region Private Fields

		private const int LabelOffset = 5;

		private Northwoods.Go.GoView mLegendGoViewCtl;
		private Northwoods.Go.GoDocument mLegendGoDocument;

		/// <summary>
		/// Cursor for the next row; only Y ever changes, so every row starts at X 10.
		/// </summary>
		private PointF mCurrentPoint = new PointF(10, 0);
		/// <summary>
		/// Fixed at construction; changes how sequence file labels are built.
		/// </summary>
		private bool mUsingHiddenLegend;

		private readonly SizeF StandardLinkSize = new SizeF(35, 15);
		private readonly SizeF StandardCaptionSize = new SizeF(200, 15);
		protected readonly SizeF StandardImageSize = new SizeF(16, 16);
		protected readonly SizeF StandardNodeSize = new SizeF(30, 15);
		protected readonly SizeF StandardHeadingSize = new SizeF(200, 25);
		/// <summary>
		/// Distance each row moves down the cursor; all row sizes are 25 or less, so rows of
		/// standard height do not overlap.
		/// </summary>
		private const int verticalSpacing = 20;

		#endregion

		#region Constructors
		public SeqCallLegendUpdater(GoView legendGoViewCtl, bool isHiddenLegend)
		{
			mLegendGoViewCtl = legendGoViewCtl;
			this.mLegendGoDocument = mLegendGoViewCtl.Document;
			this.mUsingHiddenLegend = isHiddenLegend;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// The order of calls fixes the layout; the lone CalculateNextIconPosition calls leave a
		/// blank 20-unit gap between sections. Traced from Y 0: file heading at 5, two file rows at
		/// 25 and 45, gap to 65, link heading at 70.
		/// </summary>
		public void UpdateLegend(Dictionary<SequenceFileInfoKey, TSSequenceFileInfo> sequenceFileInfo, GoLayer layer)
		{
			this.Clear();
			this.AddLegendForSequenceFiles(sequenceFileInfo);
			this.CalculateNextIconPosition();
			this.AddLegendForLinks(layer);
			this.CalculateNextIconPosition();
			this.AddLegendForNodeIcons();
			// Resets the view to 100% zoom centered on the document's extent so the rebuilt legend
			// is in view.
			this.mLegendGoViewCtl.RescaleWithCenter(1.0f, this.mLegendGoViewCtl.DocExtentCenter);
		}

		/// <summary>
		/// Renders the document's current contents, so call it after UpdateLegend.
		/// </summary>
		public Bitmap GetLegendBitmap()
		{
			return mLegendGoViewCtl.GetBitmapFromCollection(mLegendGoDocument);
		}
		#endregion Public methods

		#region Private/Protected methods
		/// <summary>
		/// Every caller passes true, so each heading sits only 5 units below the current cursor
		/// rather than a full row below.
		/// </summary>
		private void AddHeading(string headingText, bool firstHeading)
		{
			PointF position = firstHeading ? CalculateFirstIconPosition() : CalculateNextIconPosition();

			GoText headingGoText = new GoText();
			headingGoText.Text = headingText;
			headingGoText.Font = new Font(MainForm.GetMainForm().Font, FontStyle.Bold);
			headingGoText.FontSize += 2;
			headingGoText.Bounds = new RectangleF(position, StandardHeadingSize);
			headingGoText.AutoResizes = true;
			headingGoText.Selectable = false;
			headingGoText.Movable = false;

			headingGoText.Editable = false;

			this.mLegendGoDocument.Add(headingGoText);

		}
		private void AddLegendForLinks(GoLayer layer)
		{
			bool hasMultipleSequenceCallsLink = false;
			// In case of a mixed link type, we need to add legend items for every link type in the call link, since we use different colors
			// to show the various link types.
			List<LinkTypes> linkTypes = new List<LinkTypes>();
			// Collects each distinct LinkType in first-seen order (inserting at Count appends) and
			// notes whether any link carries more than one step link entry.
			foreach (GoObject graphObj in layer)
			{
				TSLabeledNormalLink theLink = graphObj as TSLabeledNormalLink;
				if (theLink != null)
				{
					// We show one call with N normal links to indicate that we have multiple calls between the same step pair but using the same link type.
					if (!hasMultipleSequenceCallsLink)
					{
						hasMultipleSequenceCallsLink = theLink.SequenceCallStepLinkInfoList.Count > 1;
					}
					if (!linkTypes.Contains(theLink.LinkType))
					{
						linkTypes.Insert(linkTypes.Count, theLink.LinkType);
					}
				}
			}
			// The heading appears only if the layer holds at least one labeled link; with none,
			// this section adds no rows.
			if (linkTypes.Count > 0)
			{
				this.AddHeading(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LEGEND_SEQUENCE_CALLS"), true);
			}
			foreach (LinkTypes linkType in linkTypes)
			{
				this.AddLegendLinkInfo(linkType, false);
			}
			// A mixed link type will create multiple calls between the same step pair but using the same link type that's why we need to add more info to the legend.
			if (hasMultipleSequenceCallsLink)
			{
				// Adds one extra row that reuses the Normal pen with an N-calls label, placed
				// after all per-type rows.
				this.AddLegendLinkInfo(LinkTypes.Normal, true);
			}
		}

		/// <summary>
		/// Draws a short arrowed sample link in the pen used for that link type, then a caption to
		/// its right.
		/// </summary>
		private void AddLegendLinkInfo(LinkTypes linkType, bool nCallsLink)
		{
			GoLabeledLink graphLegendLinkSample = new GoLabeledLink();
			graphLegendLinkSample.Pen = TSLabeledNormalLink.AssignPen(linkType);
			graphLegendLinkSample.Resizable = false;
			graphLegendLinkSample.Relinkable = false;
			graphLegendLinkSample.ToArrow = true;
			graphLegendLinkSample.AvoidsNodes = true;
			graphLegendLinkSample.Movable = false;
			graphLegendLinkSample.Reshapable = true; // Needed to make sure that the link does not get displayed at its default location (it will therefore not show up at all).
			graphLegendLinkSample.Deletable = false;
			graphLegendLinkSample.Selectable = false;
			graphLegendLinkSample.Bounds = new RectangleF(CalculateNextIconPosition(), StandardLinkSize);
			// The sample runs horizontally across the middle of its bounds; for bounds at (10, 70)
			// sized 35x15, the points are (10, 77.5) and (45, 77.5).
			graphLegendLinkSample.RealLink.AddPoint(graphLegendLinkSample.Bounds.X, graphLegendLinkSample.Bounds.Y + (graphLegendLinkSample.Bounds.Height / 2));
			graphLegendLinkSample.RealLink.AddPoint(graphLegendLinkSample.Bounds.X + StandardLinkSize.Width, graphLegendLinkSample.Bounds.Y + (graphLegendLinkSample.Bounds.Height / 2));

			if (nCallsLink)
			{
				GoText graphItemCallCountText = new GoText();
				graphItemCallCountText.Selectable = false;
				graphItemCallCountText.Editable = false;
				graphItemCallCountText.Clipping = true;
				graphItemCallCountText.StringTrimming = StringTrimming.EllipsisPath;
				graphItemCallCountText.TransparentBackground = true;
				graphItemCallCountText.Text = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_N_CALLS");
				graphLegendLinkSample.MidLabel = graphItemCallCountText;
				graphLegendLinkSample.MidLabelCentered = true;
			}
			this.mLegendGoDocument.Add(graphLegendLinkSample);

			GoTextWithToolTip graphLegendLinkDescription = new GoTextWithToolTip();
			if (!nCallsLink)
			{
				graphLegendLinkDescription.Text = GetLinkDescription(linkType);
			}
			else
			{
				graphLegendLinkDescription.Text = MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_N_CALLS_DESCRIPTION");
			}

			// Centers the 15-unit caption height on the vertical midpoint of the link's bounds.
			float height = graphLegendLinkSample.Bounds.Top + ((graphLegendLinkSample.Bounds.Bottom - graphLegendLinkSample.Bounds.Top) / 2) - StandardCaptionSize.Height / 2;

			graphLegendLinkDescription.Bounds = new RectangleF(new PointF(graphLegendLinkSample.Bounds.Right + LabelOffset, height), StandardCaptionSize);
			this.mLegendGoDocument.Add(graphLegendLinkDescription);
		}
		/// <summary>
		/// Maps each link type to its localized caption; any type not listed gets an empty caption.
		/// </summary>
		private static string GetLinkDescription(LinkTypes linkType)
		{
			switch (linkType)
			{
				case LinkTypes.Normal:
					return MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_NORMAL");
				case LinkTypes.NewThread:
					return MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_NEW_THREAD");
				case LinkTypes.NewExecution:
					return MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_NEW_EXECUTION");
				case LinkTypes.Remote:
					return MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_REMOTE");
				case LinkTypes.ByExp_Normal:
					return MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_BY_EXPRESSION");
				case LinkTypes.ByExp_NewThread:
					return MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_BY_EXPRESSION_NEW_THREAD");
				case LinkTypes.ByExp_NewExecution:
					return MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_BY_EXPRESSION_NEW_EXECUTION");
				case LinkTypes.ByExp_Remote:
					return MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_BY_EXPRESSION_REMOTE");
				case LinkTypes.MultipleSequenceCalls:
					return MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LINK_MULTIPLE_TYPE_CALLS");
			default:
					return "";
			}

		}

		/// <summary>
		/// Adds one row per value of the SequenceTypes enumeration, in the order Enum.GetValues
		/// returns them.
		/// </summary>
		private void AddLegendForNodeIcons()
		{
			this.AddHeading(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LEGEND_SEQUENCES"), true);
			String[] nodeIconPathOrder = { "NI_UIControls\\SeqNorml.ico",
										"NI_UIControls\\SeqExePt.ico",
										"NI_UIControls\\SeqCalbk.ico",
										"NI_UIControls\\SeqCfgPt.ico",
										"NI_UIControls\\SeqReserved.ico"};

			// Each case picks the icon key by index in nodeIconPathOrder, and any type without a
			// case uses the normal-sequence icon at index 0; the icon is then fetched from the
			// shared image list by that key's position.
			foreach (Interop.SequenceTypes seqType in Enum.GetValues(typeof(Interop.SequenceTypes)))
			{

				GoImage sampleImage = new GoImage();
				sampleImage.Selectable = false;
				sampleImage.Movable = false;
				sampleImage.Size = StandardImageSize;
				sampleImage.Bounds = new RectangleF(CalculateNextIconPosition(), StandardImageSize);
				sampleImage.Alignment = GoObject.TopLeft;
				int imageIndex;
				switch (seqType)
				{
					case Interop.SequenceTypes.SeqType_Callback:
						imageIndex = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.IndexOfKey(nodeIconPathOrder[2]);
						break;
					case Interop.SequenceTypes.SeqType_CfgEntryPoint:
						imageIndex = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.IndexOfKey(nodeIconPathOrder[3]);
						break;
					case Interop.SequenceTypes.SeqType_ExeEntryPoint:
						imageIndex = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.IndexOfKey(nodeIconPathOrder[1]);
						break;
					case Interop.SequenceTypes.SeqType_Reserved:
						imageIndex = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.IndexOfKey(nodeIconPathOrder[4]);
						break;
					default:
						imageIndex = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.IndexOfKey(nodeIconPathOrder[0]);
						break;
				}
				sampleImage.Image = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images[imageIndex];
				this.mLegendGoDocument.Add(sampleImage);

				GoText graphLegendNodeDescription = new GoText();
				graphLegendNodeDescription.Text = GetSequenceCallIconDescription(seqType);
				graphLegendNodeDescription.Font = MainForm.GetMainForm().Font;
				// The caption starts LabelOffset to the right of the icon and shares its top edge.
				graphLegendNodeDescription.Bounds = new RectangleF(new PointF(sampleImage.Bounds.Right + LabelOffset, sampleImage.Bounds.Top), StandardCaptionSize);
				graphLegendNodeDescription.AutoResizes = true;
				graphLegendNodeDescription.Selectable = false;
				graphLegendNodeDescription.Movable = false;
				graphLegendNodeDescription.Editable = false;
				graphLegendNodeDescription.Alignment = GoObject.TopLeft;
				this.mLegendGoDocument.Add(graphLegendNodeDescription);
			}
		}
		/// <summary>
		/// Any sequence type not listed, including normal sequences, gets the normal caption.
		/// </summary>
		private static string GetSequenceCallIconDescription(Interop.SequenceTypes sequenceType)
		{
			switch (sequenceType)
			{
				case Interop.SequenceTypes.SeqType_Callback:
					return MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQ_TYPE_CALLBACK");
				case Interop.SequenceTypes.SeqType_CfgEntryPoint:
					return MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQ_TYPE_CONFIG_ENTRY_POINT");
				case Interop.SequenceTypes.SeqType_ExeEntryPoint:
					return MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQ_TYPE_EXECUTION_ENTRY_POINT");
				case Interop.SequenceTypes.SeqType_Reserved:
					return MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQ_TYPE_RESERVED_CALLBACK");
				default:
					return MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "SEQ_TYPE_NORMAL");
			}
		}

		private void AddLegendForSequenceFiles(Dictionary<SequenceFileInfoKey, TSSequenceFileInfo> sequenceFileInfo)
		{
			this.AddHeading(MainForm.RString("SEQEDIT_CALL_GRAPH_DOC", "LEGEND_SEQUENCE_FILES"), true);
			// Rows follow the dictionary's enumeration order; each row is a swatch filled with the
			// file's background brush plus a label.
			foreach (TSSequenceFileInfo seqFileInfo in sequenceFileInfo.Values)
			{

				// New Execution entry points are always added at the separate column for each spawned execution. We don't want them to show up in legend.
				if (!seqFileInfo.AllSequencesRunInANewExecution)
				{
					GoRectangle orangeCell = new GoRectangle();
					orangeCell.Selectable = false;
					orangeCell.Movable = false;
					orangeCell.Bounds = new RectangleF(CalculateNextIconPosition(), StandardNodeSize);
					orangeCell.Brush = seqFileInfo.BackgroundBrush;
					this.mLegendGoDocument.Add(orangeCell);
					GoTextWithToolTip txt = new GoTextWithToolTip();
					// Visible legend: a fixed-size caption with the absolute path as tooltip, and
					// a hover area spanning swatch, gap and caption. With the swatch at X 10 and
					// width 30, the hover area runs from X 10 for 30 + 5 + 200 = 235 units, 15
					// units high.
					if (!this.mUsingHiddenLegend)
					{
						txt.Text = seqFileInfo.DisplayName;
						txt.SetToolTipText(seqFileInfo.SeqFileAbsolutePath);
						txt.Bounds = new RectangleF(new PointF(orangeCell.Bounds.Right + LabelOffset, orangeCell.Bounds.Top), StandardCaptionSize);
						txt.SetToolTipBounds(new RectangleF(orangeCell.Bounds.X, orangeCell.Bounds.Y, orangeCell.Bounds.Width + LabelOffset + StandardCaptionSize.Width, StandardCaptionSize.Height)); // set to whole element size
					}
					else
					{
						// Hidden legend: no tooltip; the directory is compacted so the name plus "
						// (" and ")" fits about 100 characters. A 20-character name leaves 100 -
						// 20 - 3 = 77 characters for the path.
						txt.Text = seqFileInfo.DisplayName;
						if (!String.IsNullOrEmpty(seqFileInfo.SeqFileAbsolutePath))
						{
							string path = System.IO.Path.GetDirectoryName(seqFileInfo.SeqFileAbsolutePath);
							int sequenceFileNameDisplayedLength = txt.Text.Length;
							const int maxTotalLengthForSequenceFileName = 100;
							const int spacesAndParanthesisLength = 3;
							int maxNonFileOnlyPartOfPath = maxTotalLengthForSequenceFileName - sequenceFileNameDisplayedLength - spacesAndParanthesisLength;
							path = Utility.CompactPath(path, maxNonFileOnlyPartOfPath);
							txt.Text += " (" + path + ")";
						}
						
						// Bounds are sized to the measured text in the main form's font instead of
						// the standard caption size.
						SizeF size = MainForm.GetMainForm().CreateGraphics().MeasureString(txt.Text, MainForm.GetMainForm().Font);
						txt.Bounds = new RectangleF(new PointF(orangeCell.Bounds.Right + LabelOffset, orangeCell.Bounds.Top), size);
					}
					this.mLegendGoDocument.Add(txt);
				}
			}
		}
		/// <summary>
		/// Moves the cursor down 5 units; used only for headings.
		/// </summary>
		private PointF CalculateFirstIconPosition()
		{
			mCurrentPoint = new PointF(this.mCurrentPoint.X, this.mCurrentPoint.Y + LabelOffset);
			return mCurrentPoint;
		}
		/// <summary>
		/// Moves the cursor down one full row of 20 units before returning it, so callers get the
		/// new position.
		/// </summary>
		private PointF CalculateNextIconPosition()
		{
			mCurrentPoint = new PointF(this.mCurrentPoint.X, this.mCurrentPoint.Y + verticalSpacing);
			return mCurrentPoint;
		}
		#endregion Private/Protected methods

		#region Internal methods
		/// <summary>
		/// Empties the document and puts the cursor back at its starting point so the next build
		/// starts from the top.
		/// </summary>
		internal void Clear()
		{
			this.mLegendGoDocument.Clear();
			mCurrentPoint = new PointF(10, 0);
		}

		#endregion Internal methods
	}
}
