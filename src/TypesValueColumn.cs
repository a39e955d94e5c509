/*
 * Value column for the types view that commits typed text or picked items as the values of type
 * fields. Both setters first ask the view for edit permission. They then write the value, tell the
 * main form that the group's root type changed, and report the edit while the view's
 * ExcludeFromRefreshing flag is on. When permission is refused, both return true without writing
 * anything.
 */
using System;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;
using DragonNet;

namespace SeqEdit
{
	internal class TypesValueColumn : ValueColumn
	{
		public TypesValueColumn(string name, int width, bool inPlaceEditable, int index)
            : base(name, width, inPlaceEditable, index)
		{
		}

		public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
		{
            PropertyObject[] propObjs = new PropertyObject[1] { data.PropertyObject };
            if (data.VariablesViewControl.OnEditingFile(new EditingFileEventArgs(
                data, EditKinds.typeValue, propObjs)))
            {
                try
                {
                    // Numeric and Boolean text is written with SetValString using different option
                    // values. Enum values are not set from text here, and other types get no
                    // write, but the change notifications below still run.
                    switch (MiscUtil.GetPropertyObjectType(data.PropertyObject))
                    {
                        case PropertyValueTypes.Numeric:
                            data.PropertyObject.SetValString("", 0, str);
                            break;
                        case PropertyValueTypes.Boolean:
                            data.PropertyObject.SetValString("", 64, str);
                            break;
                        case PropertyValueTypes.Enum:
                            break;
                    }

                    // Must do this so the main tree reflects the change
                    MainForm.GetMainForm().NotifyTypeChanged(
                        data.GetRootObjectInGroup().PropertyObject.GetPropertyObject("", 0));

                    ((TypesView)data.VariablesViewControl).ExcludeFromRefreshing = true;
                    data.VariablesViewControl.OnFileEdited(new FileEditedEventArgs(true, data, EditKinds.typeValue, propObjs));
                    ((TypesView)data.VariablesViewControl).ExcludeFromRefreshing = false;
                    return true;
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    // A COM failure from the write or the notifications is shown to the user and
                    // the method returns false; other exception types are not caught here.
                    MainForm.DisplayException(ex);
                }
                return false;
            }
            return true;
		}

		/// <summary>
		/// Enum rows either take the picked item directly or, when itemData is null, open a dialog
		/// on a clone and copy it back on OK. Every other row is treated as Boolean with an int
		/// item, where 0 means false and any other value means true.
		/// </summary>
		public override bool SetObjectValue(VariablesViewData data, object itemData, TIWValueArgs args)
		{
            PropertyObject[] propObjs = new PropertyObject[1] { data.PropertyObject };
            if (data.VariablesViewControl.OnEditingFile(new EditingFileEventArgs(
                data, EditKinds.typeValue, propObjs)))
            {
                if (data.PropertyValueType == PropertyValueTypes.Enum)
                {
                    if (itemData == null)
                    {
                        // ask user to pick one
                        PropertyObject enumDefault = data.PropertyObject.Clone("", 0x28000000);
                        Form dlg = new EditEnumValueDialog(enumDefault, data.VariablesViewControl.Engine);
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            data.PropertyObject.SetValVariant("", 0x18, enumDefault);
                            // Enum writes refresh the view right away, before the change
                            // notifications below.
                            data.VariablesViewControl.RefreshViews(false);
                        }
                    }
                    else
                    {
                        data.PropertyObject.SetValVariant("", 0, itemData);
                        data.VariablesViewControl.RefreshViews(false);
                    }
                }
                else
                {
                    if ((int)itemData == 0)
                    {
                        data.PropertyObject.SetValBoolean("", 0, false);
                    }
                    else
                    {
                        data.PropertyObject.SetValBoolean("", 0, true);
                    }
                }

                // Must do this so the main tree reflects the change
                MainForm.GetMainForm().NotifyTypeChanged(
                    data.GetRootObjectInGroup().PropertyObject.GetPropertyObject("", 0));

                ((TypesView)data.VariablesViewControl).ExcludeFromRefreshing = true;
                data.VariablesViewControl.OnFileEdited(new FileEditedEventArgs(true,
                    data, EditKinds.typeValue, propObjs));
                ((TypesView)data.VariablesViewControl).ExcludeFromRefreshing = false;
            }
            return true;
        }
	}
}
