/*
 * Grid control that edits a step's requirement list: cut, copy, paste, delete, select-all,
 * drag-and-drop, and free-text insertion. Each edit becomes an insert or remove specifier call,
 * run through the selected steps' modifying-method invoker with a RequirementsUndoControl,
 * followed by a manager refresh. The control owns both specifier instances, and the insert row
 * reuses InsertSpecifier from here. RequirementsCtrl must be assigned before any editing member
 * runs, since ShouldBeReadOnly and the edit paths dereference it. In the grid, index Count is the
 * insert row and indices above it are non-editable extra rows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DragonNet;
using DragonNet.WndPropertyPanel;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    public class RequirementsPropertyControl : PropertyPanelControl, IEditSupport
    {
        private StepPropRequirementsSettingsCtrl mRequirementsCtrl;
        private int mInsertRowIndex;
        private RequirementsRemoveMethodSpecifier mRemoveSpecifier;
        private RequirementsInsertMethodSpecifier mInsertSpecifier;

        public RequirementsPropertyControl()
        {
            mRemoveSpecifier = new RequirementsRemoveMethodSpecifier();
            mInsertSpecifier = new RequirementsInsertMethodSpecifier();
            // Hooks selection changes so a multi-row selection can be collapsed when it reaches
            // the insert row.
            SelectedRowChanging += RequirementsPropertyControl_SelectedRowChanging;
        }
        
        public StepPropRequirementsSettingsCtrl RequirementsCtrl
        {
            set { mRequirementsCtrl = value; }
        }

        /// <summary>
        /// Set by RequirementsRootData when it creates the insert row; OnDragDrop uses it as the
        /// target when the drop point is on no row.
        /// </summary>
        public virtual int InsertRowIndex
        {
            get { return mInsertRowIndex; }
            set { mInsertRowIndex = value; }
        }

        public virtual RequirementsRemoveMethodSpecifier RemoveSpecifier
        {
            get { return mRemoveSpecifier; }
        }

        public virtual RequirementsInsertMethodSpecifier InsertSpecifier
        {
            get { return mInsertSpecifier; }
        }
        #region IEditSupport Members

        public virtual bool CanCut()
        {
            return !IsNonEditableLineSelected(true, true, true);
        }

        /// <summary>
        /// Copying changes nothing, so read-only state is not checked here, but the insert row and
        /// rows beyond it still block the command.
        /// </summary>
        public virtual bool CanCopy()
        {
            return !IsNonEditableLineSelected(false, true, true);
        }

        /// <summary>
        /// Pasting is allowed with the insert row selected, since the text is then inserted at that
        /// index and so appended.
        /// </summary>
        public virtual bool CanPaste()
        {
            return !IsNonEditableLineSelected(true, false, true);
        }

        public virtual bool CanDelete()
        {
            return !IsNonEditableLineSelected(true, true, true);
        }

        public virtual bool CanRename()
        {
            return false;
        }

        public virtual bool CanSelectAll()
        {
            return true;
        }

        public virtual bool CanDrag()
        {
            return !IsNonEditableLineSelected(true, true, true);
        }

        /// <summary>
        /// The grid is read-only when the edit manager is read-only or when the
        /// "TS.Requirements.Links" property of the selected steps cannot be edited.
        /// </summary>
        public virtual bool ShouldBeReadOnly()
        {
            return (mRequirementsCtrl.SelectedSteps.EditManager.ReadOnly ||
                !mRequirementsCtrl.SelectedSteps.GetPropertyAccessor("TS.Requirements.Links",
                                                                      PropertyObjectElements.SimpleType).IsEditable);
        }

        /// <summary>
        /// Copies first, then removes the selected rows as one undoable cut. When read-only,
        /// nothing is copied either.
        /// </summary>
        public virtual void DoCut()
        {
            if (!ShouldBeReadOnly())
            {
                DoCopy();

                IList<int> rows = SelectedRows.CreateOrderedIndexList();
                RequirementsUndoControl undoControl = new RequirementsUndoControl(this, rows,
                                                                            MainForm.RString("STEP_REQUIREMENTS_SETTINGS", "CUT_REQUIREMENT"));
                ModifyingMethodInvoker invoker = mRequirementsCtrl.SelectedSteps.GetModifyingMethodInvoker(mRemoveSpecifier);
                invoker.Invoke(undoControl, rows);
                mRequirementsCtrl.Manager.Refresh();
            }
        }

        public virtual void DoCopy()
        {
            CopyRowsToClipboard(SelectedRows);
        }

        /// <summary>
        /// Pasted entries go in at the last selected row, pushing that row down, or at index 0 when
        /// nothing is selected. InsertData enforces the read-only check.
        /// </summary>
        public virtual void DoPaste()
        {
            int index = 0;
            if (SelectedRows.IsAnyRowSelected)
            {
                index = SelectedRows.LastSelectedRow;
            }

            InsertData(Clipboard.GetDataObject(), index, MainForm.RString("STEP_REQUIREMENTS_SETTINGS", "PASTE_REQUIREMENT"));
        }

        public virtual void DoDelete()
        {
            if (!ShouldBeReadOnly())
            {
                IList<int> rows = SelectedRows.CreateOrderedIndexList();
                RequirementsUndoControl undoControl = new RequirementsUndoControl(this, rows,
                                                                            MainForm.RString("STEP_REQUIREMENTS_SETTINGS", "DELETE_REQUIREMENT"));
                ModifyingMethodInvoker invoker = mRequirementsCtrl.SelectedSteps.GetModifyingMethodInvoker(mRemoveSpecifier);
                invoker.Invoke(undoControl, rows);
                mRequirementsCtrl.Manager.Refresh();
            }
        }
        
        public virtual void DoRename()
        {
        }

        /// <summary>
        /// Passes Count-1 as the end, so the range stops before the insert row at index Count. An
        /// empty list leaves nothing selected.
        /// </summary>
        public virtual void DoSelectAll()
        {
            SelectedRows.Clear();
            int numRequirements = mRequirementsCtrl.Manager.RootData.CollectionAccessor.Count;
            if (numRequirements > 0)
            {
                SelectedRows.AddRange(0, numRequirements -1);
            }
        }

        #endregion

        /// <summary>
        /// Each flag turns on one test. For example, with Count 3, selecting row 3 hits the insert
        /// row test, and a last selected row of 4 hits the extra-row test.
        /// </summary>
        protected virtual bool IsNonEditableLineSelected(bool checkReadOnly, bool checkInsertRow, bool checkSpecialRow)
        {
            if (checkReadOnly && ShouldBeReadOnly())
            {
                return true;
            }

            if (checkInsertRow && SelectedRows.IsRowSelected(mRequirementsCtrl.Manager.RootData.CollectionAccessor.Count))
            {
                return true;
            }

            if (checkSpecialRow && SelectedRows.LastSelectedRow > mRequirementsCtrl.Manager.RootData.CollectionAccessor.Count)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Joins the values of the given rows with newlines into one text item, the same format
        /// InsertData splits on when pasting.
        /// </summary>
        protected virtual void CopyRowsToClipboard(ICollection<int> copyRows)
        {
            string text = "";
            foreach (int row in copyRows)
            {
                if (!String.IsNullOrEmpty(text))
                {
                    text += "\n";
                }
                text += mRequirementsCtrl.Manager.RootData.CollectionAccessor[row].GetPropertyAccessor(PropertyObjectCollectionBase.GetPropertySpecifier("", PropertyObjectElements.SimpleType)).Value;
            }
            Clipboard.SetData(DataFormats.Text, text);
        }

        /// <summary>
        /// Converts the drop point from screen to client coordinates to find the target row. The
        /// Copy bit is tested before Move, so a source allowing both takes the copy branch.
        /// </summary>
        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);

            Point pt = new Point(drgevent.X, drgevent.Y);
            pt = PointToClient(pt);
            int row = GetRowFromPoint(pt);
            if(row < 0)
            {
                row = InsertRowIndex;
            }

            if ((drgevent.AllowedEffect & DragDropEffects.Copy) != 0)
            {
                using (new WndPropertyPanel.AutoUpdate(this))
                {
                    RequirementsUndoControl undoControl = new RequirementsUndoControl(this, SelectedRows.CreateOrderedIndexList(),
                                                                            MainForm.RString("STEP_REQUIREMENTS_SETTINGS", "INSERT_REQUIREMENT"));
                    // BeginEdit wraps the insertion in one enclosing undoable edit; if it returns
                    // false, nothing is inserted.
                    if (mRequirementsCtrl.SelectedSteps.EditManager.BeginEdit(undoControl))
                    {
                        InsertData(drgevent.Data, row, MainForm.RString("STEP_REQUIREMENTS_SETTINGS", "INSERT_REQUIREMENT"));
                        mRequirementsCtrl.SelectedSteps.EditManager.EndEdit();
                    }
                }
            }
            else if ((drgevent.AllowedEffect & DragDropEffects.Move) != 0)
            {
                string dragText = "";
                IList<int> drgRows = SelectedRows.CreateOrderedIndexList();
                
                // The drop point has to be moved up to the first row in the selection.
                int destRow = row;
                int numDrgRows = drgRows.Count;
                while(drgRows.Contains(destRow-1))
                {
                    --destRow;
                }

                // Counts the dragged rows above the target. Removing them first shifts the target
                // up by that many. For example, dragging rows [1,2] to row 5 counts 2, and the
                // target becomes 3.
                int rowsBeneath = 0;
                for (int i = 0; i < numDrgRows; ++i)
                {
                    if (!String.IsNullOrEmpty(dragText))
                    {
                        dragText += "\n";
                    }
                    dragText += mRequirementsCtrl.Manager.RootData.CollectionAccessor[drgRows[i]].GetPropertyAccessor(PropertyObjectCollectionBase.GetPropertySpecifier("", PropertyObjectElements.SimpleType)).Value;
                    if (destRow > drgRows[i])
                    {
                        ++rowsBeneath;
                    }
                }
                // For example, with [a..f], rows [1,2] and drop row 5: deletion gives [a,d,e,f]
                // and inserting b,c at 3 gives [a,d,e,b,c,f]. Dropping the same rows at row 3
                // backs up to 1 and leaves the order unchanged.
                destRow -= rowsBeneath;

                using (new WndPropertyPanel.AutoUpdate(this))
                {
                    RequirementsUndoControl enclosingUndo = new RequirementsUndoControl(this, drgRows,
                                                                            MainForm.RString("STEP_REQUIREMENTS_SETTINGS", "MOVE_REQUIREMENT"));
                    // Removal and reinsertion run inside one enclosing edit, so undo treats the
                    // move as a single step.
                    if (mRequirementsCtrl.SelectedSteps.EditManager.BeginEdit(enclosingUndo))
                    {
                        //Delete Drag Rows
                        RequirementsUndoControl undoControl = new RequirementsUndoControl(this, drgRows,
                                                                            MainForm.RString("STEP_REQUIREMENTS_SETTINGS", "CUT_REQUIREMENT"));
                        ModifyingMethodInvoker invoker = mRequirementsCtrl.SelectedSteps.GetModifyingMethodInvoker(mRemoveSpecifier);
                        invoker.Invoke(undoControl, drgRows);

                        //Insert Rows at drop point
                        DataObject dropData = new DataObject(DataFormats.Text, dragText);
                        InsertData(dropData, destRow, MainForm.RString("STEP_REQUIREMENTS_SETTINGS", "INSERT_REQUIREMENT"));

                        mRequirementsCtrl.SelectedSteps.EditManager.EndEdit();
                    }
                }
            }
        }

        /// <summary>
        /// Splits text into requirements and inserts them at consecutive rows starting at
        /// insertionIndex, clamped to at least 0. It does nothing unless the data holds text and
        /// the grid is editable.
        /// </summary>
        public void InsertData(IDataObject data, int insertionIndex, string description)
        {
            if (data.GetDataPresent(DataFormats.Text) && !ShouldBeReadOnly())
            {
                if (insertionIndex < 0)
                {
                    insertionIndex = 0;
                }

                string text = data.GetData(DataFormats.Text) as string;

                // A match is either "(cf. X)", capturing X, or a run starting with a
                // non-whitespace character and ending before a comma or line break. It is
                // case-insensitive. For example, "A, B\n(cf. C)" yields A, B and C.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(
                    @"\(cf. (?<requirement>[^,\n\r^)]*)\)|(?<requirement>[^,\s\n\r][^,\n\r]*)"
                    ,  System.Text.RegularExpressions.RegexOptions.IgnoreCase); 
                System.Text.RegularExpressions.MatchCollection matchCollection = regex.Matches(text);

                List<int> rows = new List<int>();
                List<string> requirements = new List<string>();

                int addedPropCount = matchCollection.Count;
                for (int i = 0; i < addedPropCount; ++i)
                {
                    rows.Add(i+insertionIndex);
                    requirements.Add(matchCollection[i].Groups["requirement"].Value);
                }

                // The undo location is the selection current at call time, not the rows being
                // inserted.
                RequirementsUndoControl undoControl = new RequirementsUndoControl(mRequirementsCtrl.PropertyControl, SelectedRows.CreateOrderedIndexList(),
                                                                                  description);
                ModifyingMethodInvoker invoker = mRequirementsCtrl.SelectedSteps.GetModifyingMethodInvoker(mRequirementsCtrl.PropertyControl.InsertSpecifier);
                invoker.Invoke(undoControl, rows, requirements);
                // Refreshes before highlighting so the new rows exist in the grid, then selects
                // exactly the inserted rows.
                mRequirementsCtrl.Manager.Refresh();
                using (NewAutoSelectionUpdater())
                {
                    SelectedRows.Clear();
                    for (int i = 0; i < addedPropCount; ++i)
                    {
                        SelectedRows.SetRowHilite(insertionIndex + i, true);
                    }
                    mRequirementsCtrl.Manager.Refresh();
                }
            }
        }

        /// <summary>
        /// When a Ctrl- or Shift-extended multi-row selection includes the insert row, the
        /// selection collapses to that row alone, so the insert row is not edited together with
        /// requirement rows.
        /// </summary>
        private void RequirementsPropertyControl_SelectedRowChanging(object sender, SelectionChangedEventArgs e)
        {
            if (SelectedRows.MultipleRowsSelected)
            {
                if (e.ModifierKeys == Keys.Control ||
                    e.ModifierKeys == Keys.Shift)
                {
                    int insertRow = mRequirementsCtrl.Manager.RootData.CollectionAccessor.Count;
                    if (SelectedRows.Contains(insertRow))
                    {
                        SelectedRows.Clear();
                        SelectedRows.Add(insertRow);
                    }
                }
            }
        }
    }
}
