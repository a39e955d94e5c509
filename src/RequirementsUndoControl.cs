/*
 * Undo bookkeeping for one requirements edit: holds the panel, the affected rows and a
 * description. The undo location points at the stored rows. The redo location is read from the
 * panel's selection at the moment it is requested, so it reflects whatever is selected then.
 */
using System.Collections.Generic;
using NationalInstruments.TestStand.SeqEdit.Support;

namespace SeqEdit
{
    public class RequirementsUndoControl : IUndoControl
    {
        private PropertyPanelControl mPropertyPanelControl;
        private IList<int> mRows;
        private string mCommandDescription;

        public RequirementsUndoControl(PropertyPanelControl propertyPanelControl, IList<int> rows, string description)
        {
            mPropertyPanelControl = propertyPanelControl;
            // The list is stored by reference, so later changes by the caller to that same list
            // show up in the undo location.
            mRows = rows;
            mCommandDescription = description;
        }

        #region IUndoControl Members

        public bool HasDistinctRedoLocation
        {
            get { return true; }
        }

        public LocationSpec GetUndoLocation()
        {
            LocationSpec undoLocation = new LocationSpec(mPropertyPanelControl);
            undoLocation.AppendLocation(mRows);
            return undoLocation;
        }

        public LocationSpec GetRedoLocation()
        {
            LocationSpec redoLocation = new LocationSpec(mPropertyPanelControl);
            // Uses the live selection instead of stored rows, which is why HasDistinctRedoLocation
            // returns true.
            redoLocation.AppendLocation(mPropertyPanelControl.SelectedRows.CreateOrderedIndexList());
            return redoLocation;
        }

        public string CommandDescription
        {
            get {return mCommandDescription;}
            set {mCommandDescription = value;}
        }

        #endregion
    }
}
