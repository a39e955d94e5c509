/*
 * Shows a fixed, non-editable, non-selectable text element whose tooltip text and hover area are
 * set apart from the text it draws. Callers supply both through SetToolTipText and
 * SetToolTipBounds, and GetToolTip and ContainsPoint answer from those stored values.
 */
using System;
using System.Drawing;
using System.Diagnostics.CodeAnalysis;
using Northwoods.Go;

namespace SeqEdit.SequenceCallGraph
{
	/// <summary>
	/// This "subclasses" GoText to provide custom tooltips
	/// that are shown over a custom bounds area.
	/// </summary>
	[SuppressMessage("Microsoft.Interoperability", "CA1405:ComVisibleTypeBaseTypesShouldBeComVisible")]
	public sealed class GoTextWithToolTip : GoText
	{
		private string mToolTipText;
		private RectangleF mToolTipBounds;

		#region Constructors

		public GoTextWithToolTip():
			base()
		{
			this.Font = MainForm.GetMainForm().Font;
			this.Clipping = true;
			this.StringTrimming = StringTrimming.EllipsisPath;
			this.AutoResizes = false;
			this.AutoRescales = false;
			this.Multiline = true;
			this.Selectable = false;
			this.Movable = false;
			this.Editable = false;
			this.Alignment = TopLeft;
		}
		#endregion

		#region Public methods
		/// <summary>
		/// Returns the stored text whatever view asks, so it is null until SetToolTipText is
		/// called.
		/// </summary>
		public override string GetToolTip(GoView view)
		{
			return mToolTipText;
		}

		public void SetToolTipBounds(RectangleF toolTipBounds)
		{
			mToolTipBounds = toolTipBounds;
		}

		public void SetToolTipText(string toolTipText)
		{
			mToolTipText = toolTipText;
		}
		#endregion

		#region Overrides

		/// <summary>
		/// Hit testing ignores the drawn text bounds and uses only the stored rectangle; the
		/// default rectangle has zero size, so no point matches until SetToolTipBounds is called.
		/// </summary>
		public override bool ContainsPoint(PointF p)
		{
			return mToolTipBounds.Contains(p);
		}
		#endregion
	}
}
