/*
 * Version column for the types view that shows and edits the version of root type definitions.
 * Non-root rows show an empty string, and group and insertion rows get no input window. Editing
 * writes TypeVersion after the view grants permission, then notifies the main form and the view,
 * and finally lets the row refresh its parent for sorting. The numeric and object setters always
 * return false.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.SeqEdit.Support;
using DragonNet;

namespace SeqEdit
{
    internal class VersionColumn : VariablesViewColumn
    {
        public VersionColumn(string name, int width, bool inPlaceEditable, int index)
            : base(name, width, inPlaceEditable, index)
        {
        }

        public override InputWindowType GetInputWindow(VariablesViewData data)
        {
            if (data.IsGroupName || data.IsInsertionLine)
            {
                return InputWindowType.None;
            }
            else
            {
                return InputWindowType.InPlaceEditable;
            }
        }

        public override bool IsEditable(VariablesViewData data)
        {
            return data.IsEditable;
        }

        public override string GetStringValue(VariablesViewData data, TIWValueArgs args)
        {
            if (data.IsInsertionLine || data.IsGroupName)
            {
                return "";
            }
            else
            {
                return GetDisplayString(data.PropertyObject, args.ValueContext);
            }
        }

        private string GetDisplayString(PropertyObject propertyObject, ValueContext valueContext)
        {
            if (propertyObject.IsRootTypeDefinition)
            {
                // When this type flag bit is set and the context is EditText, a version V is shown
                // as "V " followed by the TYPE_MODIFIED text. Other contexts show the version
                // alone.
                bool modified = ((propertyObject.GetTypeFlags("", 0) & 0x4000000) != 0);
                if ((valueContext == ValueContext.EditText) && modified)
                {
                    return propertyObject.TypeVersion + " " + MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_MODIFIED");
                }
                else
                {
                    return propertyObject.TypeVersion;
                }
            }
            else
            {
                return "";
            }
        }


        public override string GetSortString(PropertyObject obj)
        {
            // Sorting uses the EditText form, so the TYPE_MODIFIED suffix is part of the sort key.
            return GetDisplayString(obj, ValueContext.EditText);
        }

        public override long GetNumericValue(VariablesViewData data, TIWValueArgs args)
        {
            return 0L;
        }

        public override object GetObjectValue(VariablesViewData data, TIWValueArgs args)
        {
            return null;
        }

        /// <summary>
        /// Returns true both when permission is refused and after a successful write. Only a COM
        /// failure, which is shown to the user, returns false.
        /// </summary>
        public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
        {
            try
            {
                PropertyObject[] propObjs = new PropertyObject[1] { data.PropertyObject };
                if (data.VariablesViewControl.OnEditingFile(new EditingFileEventArgs(data, EditKinds.typeVersion, propObjs)))
                {
                    data.PropertyObject.TypeVersion = str;
                    // Must do this so the main tree reflects the change
                    MainForm.GetMainForm().NotifyTypeChanged(
                        data.GetRootObjectInGroup().PropertyObject.GetPropertyObject("", 0));

                    data.VariablesViewControl.OnFileEdited(
                        new FileEditedEventArgs(true, data, EditKinds.typeVersion, propObjs));

                    // Called last, after the view has been told of the edit, and passed this
                    // column so the parent can be refreshed when the list is sorted by it.
                    data.RefreshParentIfSortingThisColumn(this);
                }
                return true;
            }
            catch (System.Runtime.InteropServices.COMException ex)
            {
                MainForm.DisplayException(ex);
            }
            return false;
        }

        public override bool SetNumericValue(VariablesViewData data, long dwValue, TIWValueArgs args)
        {
            return false;
        }

        public override bool SetObjectValue(VariablesViewData data, object itemData, TIWValueArgs args)
        {
            return false;
        }
    }
}
