using System.Collections;

using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSUtils;
using System.Collections.Generic;
using NationalInstruments.TestStand.SeqEdit.Support;
using System;

namespace SeqEdit
{
	/// <summary>
	/// Tracks the controls that are in a series edit and combines the undo items pushed
	/// by such a control into a single series undo item.
	/// </summary>
	public static class SeriesEditManager
	{
		public static void Cleanup()
		{
			sCurrentSeriesEditControl = null;
			sCurrentSeriesUndoItem = null;
			sSeriesEditControlList.Clear();
		}

		#region Series Edit Stack Support
		private static ArrayList sSeriesEditControlList = new ArrayList();
		public static void BeginSeriesEdit(IUndoControl control, SeriesEditType seriesEditType)
		{
			// A new series always begins with no undo item, so the first push creates a new series
			// item.
			sCurrentSeriesUndoItem = null;
			sCurrentSeriesEditControl = control;
			sCurrentSeriesEditType = seriesEditType;
			// The list may hold the same control more than once; Remove takes out only one entry
			// per EndSeriesEdit.
			sSeriesEditControlList.Add(control);
		}

		public static void EndSeriesEdit(IUndoControl control)
		{
			sCurrentSeriesUndoItem = null;
			sCurrentSeriesEditControl = null;
			sSeriesEditControlList.Remove(control);
		}

		public static bool RevertSeriesEdit(IUndoControl control)
		{
			bool success = false;
			// Only the control that owns the current series can revert it, and only after an item
			// has been pushed.
			if (sCurrentSeriesEditControl == control)
			{
				if (sCurrentSeriesUndoItem != null)
				{
					sCurrentSeriesUndoItem.Revert();
					success = true;
				}
			}
			return success;
		}

		public static bool InSeriesEdit(IUndoControl control)
		{
			return sSeriesEditControlList.Contains(control);
		}

		//
		// If the control pushing this undo item is the same as the previously pushed one, then
		// add the undo item to the current series undo item.
		// Otherwise start a new series undo item.  A series undo item
		// consists of one or more StepSettingsUndoItems appended into an
		// ISeriesEditUndoItem instance which implements the TestStand IUndoItem interface.
		//
		static private SeriesEditType sCurrentSeriesEditType = SeriesEditType.SimpleValueChange;
		public static void PushUndoItem(IUndoControl control, StepSettingsUndoItem undoItem)
		{
			bool startNewSeriesEdit = false;
			if (sCurrentSeriesUndoItem != null)
			{
				// If this undo item's origin is from a different control then begin a new series
				if (control != sCurrentSeriesEditControl)
				{
					startNewSeriesEdit = true;
				}
				else
				{
					int undoItemsCount = sCurrentSeriesUndoItem.UndoStack.UndoItems.Count;

					// If the number of undo items changed since the series undo item was pushed, we need to start
					// a new series edit.
					startNewSeriesEdit = !(undoItemsCount == sCurrentSeriesUndoItemStackIndex);
				}
			}


			// The series type is the one set by the most recent BeginSeriesEdit, whichever control
			// began it.
			if (startNewSeriesEdit || sCurrentSeriesUndoItem == null)
			{
				switch (sCurrentSeriesEditType)
				{
					case SeriesEditType.SimpleValueChange:
						sCurrentSeriesUndoItem = new SeriesValueChangeUndoItem(undoItem);
						break;
					case SeriesEditType.MultipleEdits:
						sCurrentSeriesUndoItem = new SeriesMultipleEditsUndoItem(undoItem);
						break;
				}
				sCurrentSeriesEditControl = control;
				MainForm.GetTSEngine().PostUIMessage(null, null, UIMessageCodes.UI_MSG_PUSH_UNDO_ITEM, 0.0D, null, sCurrentSeriesUndoItem, true);
				// The stack count is read after the post, so it includes the series item when the
				// message is handled synchronously.
				sCurrentSeriesUndoItemStackIndex = sCurrentSeriesUndoItem.UndoStack.UndoItems.Count;
			}
			else
				sCurrentSeriesUndoItem.Append(undoItem);
		}

		public static void OnSelectionChanged()
		{
			// If the step selection changes we must force the series to start over--this is because
			// the current property edit items respond to changes on all steps so would have to create one
			// item per step and ensure the series have the same steps selected during subsequent series.
			// Resetting the undo series item on step selection changes avoids this complexity.
			RestartCurrentSeriesEdit();
		}
		#endregion

		#region Series Edit Stack Support

		private interface ISeriesEditUndoItem : IUndoItem
		{
			void Revert();
			void Append(StepSettingsUndoItem undoItem);

		}

		/// <summary>
		/// Clears the current series edit undo item
		/// </summary>
		public static void RestartCurrentSeriesEdit()
		{
			sCurrentSeriesUndoItem = null;
		}

		private class SeriesMultipleEditsUndoItem : ISeriesEditUndoItem
		{
			private bool mRevertingUndo;
			private List<StepSettingsUndoItem> mUndoItems = new List<StepSettingsUndoItem>();
			public SeriesMultipleEditsUndoItem(StepSettingsUndoItem undoItem)
			{
				mUndoItems.Add(undoItem);
			}

			public void Revert()
			{
				// The flag is consumed by the Undo that the stack calls, telling the items not to
				// refresh for a revert.
				mRevertingUndo = true;
				// The undo goes through the document's stack so the stack stays consistent with
				// the reverted item.
				mUndoItems[mUndoItems.Count - 1].EditManager.Document.UndoStack.Undo();
			}

			public void Append(StepSettingsUndoItem undoItem)
			{
				mUndoItems.Add(undoItem);
			}

			public bool CanRedo
			{
				get
				{
					bool canRedo = true;
					foreach (StepSettingsUndoItem undoItem in mUndoItems)
					{
						if (!undoItem.CanRedo)
						{
							canRedo = false;
							break;
						}
					}
					return canRedo;
				}
			}

			public bool CanUndo
			{
				get
				{
					bool canUndo = true;
					foreach (StepSettingsUndoItem undoItem in mUndoItems)
					{
						if (!undoItem.CanUndo)
						{
							canUndo = false;
							break;
						}
					}
					return canUndo;
				}
			}

			public PropertyObjectFile EditedFile
			{
				get
				{
					return mUndoItems[0].EditedFile;
				}
			}

			public PropertyObject[] EditedObjects
			{
				get
				{
					// Objects from later items are added only once, in first-seen order.
					List<PropertyObject> editedObjectList = new List<PropertyObject>(mUndoItems[0].EditedObjects);
					for (int i = 1; i < mUndoItems.Count; i++)
					{
						foreach (PropertyObject propertyObject in mUndoItems[i].EditedObjects)
						{
							if (!editedObjectList.Contains(propertyObject))
								editedObjectList.Add(propertyObject);
						}
					}
					return editedObjectList.ToArray();
				}
			}

			public int PostEditChangeCount
			{
				get
				{
					return mUndoItems[mUndoItems.Count - 1].PostEditChangeCount;			
				}
			}

			public Locations PostEditLocations
			{
				get
				{
					return mUndoItems[mUndoItems.Count - 1].PostEditLocations;
				}
			}

			public int PreEditChangeCount
			{
				get
				{
					return mUndoItems[0].PreEditChangeCount;
				}
			}

			public Locations PreEditLocations
			{
				get
				{
					return mUndoItems[0].PreEditLocations;
				}
			}

			public void Redo()
			{
				if (mUndoItems.Count > 0)
					mUndoItems[0].VerifyChangeCount(false);
				for (int i = 0; i < mUndoItems.Count; i++)
				{
					mUndoItems[i].Execute(false, true);
				}
				RestartCurrentSeriesEdit();
			}

			public string RedoDescription
			{
				get
				{
					return mUndoItems[0].RedoDescription;
				}
			}

			public EditKinds RedoEditKind
			{
				get
				{
					return mUndoItems[0].RedoEditKind;
				}
			}

			public bool RefreshEnabled
			{
				get
				{
					return mUndoItems[0].RefreshEnabled;
				}
				set
				{
					foreach (StepSettingsUndoItem undoItem in mUndoItems)
					{
						undoItem.RefreshEnabled = value;
					}
				}
			}

			public void Undo()
			{
				if (mUndoItems.Count > 0)
					mUndoItems[mUndoItems.Count - 1].VerifyChangeCount(true);
				// Items are undone newest first so each restores the state the next one expects.
				for (int i = mUndoItems.Count - 1; i >= 0; i--)
				{
					mUndoItems[i].Execute(true, !mRevertingUndo);
				}
				mRevertingUndo = false;

				RestartCurrentSeriesEdit();
			}

			public string UndoDescription
			{
				get
				{
					return mUndoItems[0].UndoDescription;
				}
			}

			public EditKinds UndoEditKind
			{
				get
				{
					return mUndoItems[0].UndoEditKind;
				}
			}

			public UndoStack UndoStack
			{
				get
				{
					return mUndoItems[0].UndoStack;
				}
				set
				{
					mUndoItems[0].UndoStack = value;
				}
			}
		}

		/// <summary>
		/// Defines a single undo item for the StepSettingsControl easily accommodating a series of edits to
		/// a single value that otherwise would create a single undo item per change to the value.
		/// </summary>
		private class SeriesValueChangeUndoItem : ISeriesEditUndoItem
		{
			private StepSettingsUndoItem mFirstEditUndoItem;
			private StepSettingsUndoItem mLastEditUndoItem;

			private bool mRevertingUndo;

			public SeriesValueChangeUndoItem(StepSettingsUndoItem firstEditUndoItem)
			{
				mFirstEditUndoItem = firstEditUndoItem;
				mLastEditUndoItem = firstEditUndoItem;
			}

			/// <summary>
			/// Only the last item is kept; undo uses the first item's old value and redo the last
			/// item's new value, skipping the middle edits.
			/// </summary>
			public void Append(StepSettingsUndoItem undoItem)
			{
				mLastEditUndoItem = undoItem;
			}

			public void Revert()
			{
				mRevertingUndo = true;
				mLastEditUndoItem.EditManager.Document.UndoStack.Undo();
			}

			// The following methods are the required methods to implement Undo/Redo so we implement
			// ISeriesEditUndoItem which is derived from IUndoItem.
			public NationalInstruments.TestStand.Interop.API.EditKinds UndoEditKind
			{
				get
				{
					return mFirstEditUndoItem.UndoEditKind;
				}
			}

			public bool CanUndo
			{
				get
				{
					return mFirstEditUndoItem.CanUndo;
				}
			}

			public void Undo()
			{
				mLastEditUndoItem.VerifyChangeCount(true);
				// Undoing the first item restores the value from before the whole series.
				mFirstEditUndoItem.Execute(true, !mRevertingUndo);
				mRevertingUndo = false;
				RestartCurrentSeriesEdit();
			}

			public string UndoDescription
			{
				get
				{
					return mFirstEditUndoItem.UndoDescription;
				}
			}

			public NationalInstruments.TestStand.Interop.API.EditKinds RedoEditKind
			{
				get
				{
					return mLastEditUndoItem.RedoEditKind;
				}
			}

			public bool CanRedo
			{
				get
				{
					return mLastEditUndoItem.CanRedo;
				}
			}

			public void Redo()
			{
				mFirstEditUndoItem.VerifyChangeCount(false);
				// Redoing the last item alone yields the final value of the series.
				mLastEditUndoItem.Execute(false, true);
				RestartCurrentSeriesEdit();
			}

			public string RedoDescription
			{
				get
				{
					return mLastEditUndoItem.RedoDescription;
				}
			}

			public UndoStack UndoStack
			{
				get
				{
					return mFirstEditUndoItem.UndoStack;
				}
				set 
				{
					mFirstEditUndoItem.UndoStack = value;
				}
			}

			public PropertyObjectFile EditedFile
			{
				get
				{
					return mFirstEditUndoItem.EditedFile;
				}
			}

			public bool RefreshEnabled
			{
				get
				{
					return mFirstEditUndoItem.RefreshEnabled;
				}
				set
				{
					mFirstEditUndoItem.RefreshEnabled = value;
				}
			}

			public PropertyObject[] EditedObjects
			{
				get
				{
					return mFirstEditUndoItem.EditedObjects;
				}
			}

			public NationalInstruments.TestStand.Interop.API.Locations PreEditLocations
			{
				get
				{
					return mFirstEditUndoItem.PreEditLocations;
				}
			}

			public NationalInstruments.TestStand.Interop.API.Locations PostEditLocations
			{
				get
				{
					// Taken from the first item, unlike the post-edit change count, which comes
					// from the last.
					return mFirstEditUndoItem.PostEditLocations;
				}
			}

			public int PreEditChangeCount
			{
				get
				{
					return mFirstEditUndoItem.PreEditChangeCount;
				}
			}

			public int PostEditChangeCount
			{
				get
				{
					return mLastEditUndoItem.PostEditChangeCount;
				}
			}
		}

		static private SeriesEditManager.ISeriesEditUndoItem sCurrentSeriesUndoItem;
		/// <summary>
		/// The stack count captured right after the series item was posted; a different count later
		/// means other items were pushed on top.
		/// </summary>
		static private int sCurrentSeriesUndoItemStackIndex;
		#endregion

		#region Member Variables
		static private IUndoControl sCurrentSeriesEditControl;
		#endregion
	}
}
