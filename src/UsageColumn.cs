/*
 * Read-only column for the types view that lists, for each type directly under a group node, the
 * files using that type, separated by "; ". The same text serves as the sort key, and every setter
 * returns false.
 */
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.SeqEdit.Support;
using DragonNet;

namespace SeqEdit
{
    internal class UsageColumn : VariablesViewColumn
    {
        public UsageColumn(string name, int width, bool inPlaceEditable, int index)
            : base(name, width, inPlaceEditable, index)
        {
        }

        public override bool IsEditable(VariablesViewData data)
        {
            return false;
        }

        public override InputWindowType GetInputWindow(VariablesViewData data)
        {
            // Group and insertion rows get no input window; all other rows get an in-place window,
            // while IsEditable still returns false for them.
            if (data.IsGroupName || data.IsInsertionLine)
            {
                return InputWindowType.None;
            }
            else
            {
                return InputWindowType.InPlaceEditable;
            }
        }

        public override string GetStringValue(VariablesViewData data, TIWValueArgs args)
        {
            if (data.IsInsertionLine || data.IsGroupName)
            {
                return "";
            }
            else
            {
                VariablesViewData parentData = data.GetParentData() as VariablesViewData;
                // Only rows whose parent is a group node are types; deeper fields show an empty
                // string.
                if (!parentData.IsGroupName)
                {
                    return "";
                }

                return GetDisplayString(data.PropertyObject);
            }
        }

        private string GetDisplayString(PropertyObject propertyObject)
        {
            string display = "";
            int nCount = 0;

            // Usage is looked up by type name, and the entry whose display name equals the
            // localized All Types node text is skipped. For example, files Seq1, All Types and
            // Pal2 give "Seq1; Pal2". nCount rather than n decides the separator, so a skipped
            // first entry adds no leading "; ".
            PropertyObjectFile[] files = VariablesView.Engine.GetTypeUsageLocations(propertyObject.Name);
            for (int n = 0; n < files.Length; n++)
            {
                if (files[n].DisplayName != MainForm.RString("SEQEDIT_TYPEPALETTES_DOC", "ALL_TYPES_TREE_NODE"))
                {
                    if (nCount > 0)
                        display += "; ";
                    display += files[n].DisplayName;
                    nCount++;
                }
            }
            return display;
        }


        public override string GetSortString(PropertyObject obj)
        {
            return GetDisplayString(obj);
        }

        public override long GetNumericValue(VariablesViewData data, TIWValueArgs args)
        {
            return 0L;
        }

        public override object GetObjectValue(VariablesViewData data, TIWValueArgs args)
        {
            return null;
        }

        public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
        {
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
