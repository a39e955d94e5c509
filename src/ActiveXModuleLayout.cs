/*
 * Saves the widths of the six columns in the ActiveX module settings grid and puts them back
 * again. It is serializable, so a layout can be stored and restored. It is built from a live
 * column collection, or with fixed default widths. SetLayout writes the stored widths back onto a
 * collection by column id.
 */
using System;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace SeqEdit
{
	[Serializable]
	public class ActiveXModuleLayout
	{
		public int mNameColumnWidth;
		public int mTypeColumnWidth;
		public int mDirectionColumnWidth;
		public int mDefaultColumnWidth;
		public int mLogColumnWidth;
		public int mValueColumnWidth;

		/// <summary>
		/// Takes a snapshot of the current width of each column, looked up by its id, so that
		/// SetLayout can restore it later.
		/// </summary>
		public ActiveXModuleLayout( DragonNet.HeaderManager.ColumnCollection columns )
		{
			mNameColumnWidth = columns.GetColumnById( StepActiveXModuleSettingsCtrl.ColumnId.Name ).Width;
			mTypeColumnWidth = columns.GetColumnById( StepActiveXModuleSettingsCtrl.ColumnId.Type ).Width;
			mDirectionColumnWidth = columns.GetColumnById( StepActiveXModuleSettingsCtrl.ColumnId.Direction ).Width;
			mLogColumnWidth = columns.GetColumnById( StepActiveXModuleSettingsCtrl.ColumnId.Log ).Width;
			mDefaultColumnWidth = columns.GetColumnById( StepActiveXModuleSettingsCtrl.ColumnId.Default ).Width;
			mValueColumnWidth = columns.GetColumnById( StepActiveXModuleSettingsCtrl.ColumnId.Value ).Width;
		}

		/// <summary>
		/// Restores every stored width onto the matching column id, which is the reverse of the
		/// capturing constructor.
		/// </summary>
		public void SetLayout( DragonNet.HeaderManager.ColumnCollection columns )
		{
			columns.GetColumnById( StepActiveXModuleSettingsCtrl.ColumnId.Name ).Width = mNameColumnWidth;
			columns.GetColumnById( StepActiveXModuleSettingsCtrl.ColumnId.Type ).Width = mTypeColumnWidth;
			columns.GetColumnById( StepActiveXModuleSettingsCtrl.ColumnId.Direction ).Width = mDirectionColumnWidth;
			columns.GetColumnById( StepActiveXModuleSettingsCtrl.ColumnId.Log ).Width = mLogColumnWidth;
			columns.GetColumnById( StepActiveXModuleSettingsCtrl.ColumnId.Default ).Width = mDefaultColumnWidth;
			columns.GetColumnById( StepActiveXModuleSettingsCtrl.ColumnId.Value ).Width = mValueColumnWidth;
		}

		public ActiveXModuleLayout()
		{
			SetDefaultValues();
		}

		/// <summary>
		/// Deserialization does not run the constructor, so the defaults are set here before the
		/// stream fills the fields; any width missing from older saved data keeps its default.
		/// </summary>
		[OnDeserializing]
		private void OnDeserializing( StreamingContext context )
		{
			SetDefaultValues();
		}

		private void SetDefaultValues()
		{
			mNameColumnWidth = 145;
			mTypeColumnWidth = 200;
			mDirectionColumnWidth = 70;
			mDefaultColumnWidth = 70;
			mLogColumnWidth = 45;
			mValueColumnWidth = 250;
		}
	}
}
