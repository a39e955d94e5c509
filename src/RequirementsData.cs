/*
 * Supplies the row objects behind a grid that lists the requirement strings of the selected steps.
 * RequirementsRootData decides how many rows there are and which object backs each one: one row
 * per existing requirement, then an insert row while editing is allowed, then a fallback row.
 * Every class asks mRequirementsCtrl.RequirementsControl.ShouldBeReadOnly() before offering
 * insertion or accepting dropped text. Typing into the insert row inserts one element through the
 * selected steps' modifying-method invoker, with an undo control, and then refreshes the manager.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DragonNet;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    public class RequirementsRootData : PropertyArrayRootData
    {
        private StepPropRequirementsSettingsCtrl mRequirementsCtrl;

        public RequirementsRootData(StepPropRequirementsSettingsCtrl requirementsCtrl) : base(requirementsCtrl.Manager)
        {
            mRequirementsCtrl = requirementsCtrl;
        }

        /// <summary>
        /// Maps a row index to its backing object. Indices below Count are existing requirements,
        /// Count is the insert row when editable, and anything else gets the incompatible-item row.
        /// For example, with Count 3 and editing allowed, rows 0–2 are requirements, row 3 is the
        /// insert row and row 4 is the fallback.
        /// </summary>
        public override Data CreateChildData(int rowIndex)
        {
            if (rowIndex < CollectionAccessor.Count)
            {
                return CreateRowData(CollectionAccessor[rowIndex]);
            }
            else if (!mRequirementsCtrl.RequirementsControl.ShouldBeReadOnly() && rowIndex == CollectionAccessor.Count)
            {
                // Records where the insert row sits so that OnDragDrop can fall back to this index
                // when a drop lands outside every row.
                mRequirementsCtrl.PropertyControl.InsertRowIndex = rowIndex;
                return new RequirementsInsertRow(mRequirementsCtrl);
            }
            else
            {
                return CreateIncompatibleItemRowData();
            }
        }

        protected override Data CreateRowData(IPropertyObjectAccessor rowAccessor)
        {
            return new RequirementsRowData(mRequirementsCtrl, rowAccessor, this);
        }

        /// <summary>
        /// With editing allowed and room below CountMax, the grid shows Count plus two rows (insert
        /// row and trailing row), e.g. Count 3 and CountMax 10 gives 5. A read-only, full array
        /// defers to the base count. Every other case shows Count plus one.
        /// </summary>
        public override int GetNumChildren()
        {
            if (!mRequirementsCtrl.RequirementsControl.ShouldBeReadOnly() && CollectionAccessor.Count < CollectionAccessor.CountMax)
            {
                return (CollectionAccessor.Count + 2);
            }
            else if (mRequirementsCtrl.RequirementsControl.ShouldBeReadOnly() && CollectionAccessor.Count == CollectionAccessor.CountMax)
            {
                return base.GetNumChildren();
            }
            else
            {
                return (CollectionAccessor.Count + 1);
            }
        }

        public override InsertionType GetInsertionPolicy(InsertionAttributes insertAttributes)
        {
            InsertionType retval = InsertionType.Insert;
            if (mRequirementsCtrl.RequirementsControl.ShouldBeReadOnly())
            {
                retval = InsertionType.None;
            }
            return retval;
        }

        public override void QueryDragEffect(DragEventArgs drgEvent)
        {
            // The root accepts dropped text only as a copy, whereas the requirement rows and the
            // insert row offer all effects.
            if (drgEvent.Data.GetDataPresent(DataFormats.Text) && !mRequirementsCtrl.RequirementsControl.ShouldBeReadOnly())
            {
                drgEvent.Effect = DragDropEffects.Copy;
            }
            else
            {
                base.QueryDragEffect(drgEvent);
            }
        }
    }

    /// <summary>
    /// Backs one existing requirement row and blocks insertion or text drops onto it while the
    /// steps are read-only.
    /// </summary>
    public class RequirementsRowData : PropertyArrayRowData
    {
        private StepPropRequirementsSettingsCtrl mRequirementsCtrl;

        public RequirementsRowData(StepPropRequirementsSettingsCtrl requirementsCtrl, IPropertyObjectAccessor parameterAccessor, Data parentData) 
                              : base(parameterAccessor, parentData)
        {
            mRequirementsCtrl = requirementsCtrl;
        }

        public override InsertionType GetInsertionPolicy(InsertionAttributes insertAttributes)
        {
            InsertionType retval = InsertionType.Insert;
            if (mRequirementsCtrl.RequirementsControl.ShouldBeReadOnly())
            {
                retval = InsertionType.None;
            }
            return retval;
        }

        public override void QueryDragEffect(DragEventArgs drgEvent)
        {
            if (drgEvent.Data.GetDataPresent(DataFormats.Text) && !mRequirementsCtrl.RequirementsControl.ShouldBeReadOnly())
            {
                drgEvent.Effect = DragDropEffects.All;
            }
            else
            {
                base.QueryDragEffect(drgEvent);
            }
        }
    }

    class RequirementsInsertRow : PropertyArrayData
    {
        private StepPropRequirementsSettingsCtrl mRequirementsCtrl;

        public RequirementsInsertRow(StepPropRequirementsSettingsCtrl requirementsCtrl) :
            base(requirementsCtrl.Manager.RootData)
        {
            mRequirementsCtrl = requirementsCtrl;
        }

        /// <summary>
        /// The insert row shows a translated prompt rather than a stored value.
        /// </summary>
        public override string GetStringValue(TIWValueArgs args)
        {
            return mRequirementsCtrl.Translator.Translate("INSERT_REQ_TEXT");
        }

        public override int GetNumChildren()
        {
            return 0;
        }

        public override Data CreateChildData(int num)
        {
            return null;
        }

        public override void MessageItem(ref TIWMsg msg)
        {
            TextInputWindow.GetSink().Message(ref msg);
        }

        public override InputWindow CreateInputWindow(TIWCreate createStruct)
        {
            return new TextInputWindow(createStruct, new TIWEditorArgs(true, false));
        }

        /// <summary>
        /// Inserts the typed text at this row's own index through the shared insert specifier.
        /// Because the insert row sits at index Count, the new requirement is appended. The method
        /// returns true even when read-only, in which case nothing changes.
        /// </summary>
        public override bool SetStringValue(TIWValueArgs args, string str)
        {
            if (!mRequirementsCtrl.RequirementsControl.ShouldBeReadOnly())
            {
                List<int> insertRows = new List<int>();
                insertRows.Add(GetRow());
            
                List<string> vals = new List<string>();
                vals.Add(str);
                
                RequirementsUndoControl undoControl = new RequirementsUndoControl(mRequirementsCtrl.PropertyControl, insertRows,
                                                                          MainForm.RString("STEP_REQUIREMENTS_SETTINGS", "INSERT_REQUIREMENT"));
                ModifyingMethodInvoker invoker = mRequirementsCtrl.SelectedSteps.GetModifyingMethodInvoker(mRequirementsCtrl.PropertyControl.InsertSpecifier);
                invoker.Invoke(undoControl, insertRows, vals);
                mRequirementsCtrl.Manager.Refresh();
            }
            return true;
        }
        
        /// <summary>
        /// Unlike the other row types, the insert row reports Insert without checking read-only
        /// state.
        /// </summary>
        public override InsertionType GetInsertionPolicy(InsertionAttributes insertAttributes)
        {
            return InsertionType.Insert;
        }

        public override void QueryDragEffect(DragEventArgs drgEvent)
        {
            if (drgEvent.Data.GetDataPresent(DataFormats.Text) && !mRequirementsCtrl.RequirementsControl.ShouldBeReadOnly())
            {
                drgEvent.Effect = DragDropEffects.All;
            }
            else
            {
                base.QueryDragEffect(drgEvent);
            }
        }
    }
}
