/*
 * Name column for the types view, supplying cell text, group icons, button clicks and renames.
 * GetStringValue picks text by the element asked for: name buttons get a command label, the extra
 * button gets a protection note, and the name cell shows insertion prompts, an element name or
 * index, or the plain name with an optional shared marker. InputWindowEvent runs the command whose
 * label was chosen by the same array, enum and attributes rules, so the two methods must stay in
 * step. SetStringValue validates a rename as a type name under a group node or as a field name
 * elsewhere, and applies it only after validation passes and the view grants the edit.
 */
using System;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;
using NationalInstruments.TestStand.SeqEdit.Support;
using DragonNet;

namespace SeqEdit
{
	internal class TypesNameColumn : NameColumn
	{
		public TypesNameColumn(string name, int width, bool inPlaceEditable, int index)
            : base(MainForm.GetTSEngine(), name, width, inPlaceEditable, index)
		{
            mAllowEditEnumerators = true;
		}


		public override string GetStringValue(VariablesViewData data, TIWValueArgs args)
		{
			string str;

			// The ids are compared as integers, so any id from NAME_BUTTON_0 through NAME_BUTTON_9
			// inclusive counts as a name button.
			if ((int)args.ControlID >= (int)ElementId.NAME_BUTTON_0 && (int)args.ControlID <= (int)ElementId.NAME_BUTTON_9)
			{
				// This one is the button

				bool nonDefaultAttributesExist = data.HasVisibleAttributesForButton();
				args.ValueContext = ValueContext.Description;

				// For an array with visible attributes, NAME_BUTTON_0 falls through to
				// EDIT_ATTRIBUTES and NAME_BUTTON_1 gets DISPLAY_ARRAY_BOUNDS_DIALOG. Without
				// attributes, every name button gets the array bounds label.
				if (MiscUtil.PropertyObjectIsArray(data.PropertyObject))
				{
					// display Array bounds dialog is the default command for an array
					// if the default command has been disabled by the administrator, then
					// display as the other button
					if (!nonDefaultAttributesExist || args.ControlID == ElementId.NAME_BUTTON_1)
						return MiscUtil.RString(data.VariablesViewControl.Engine,
							"VARIABLES_VIEW_CONTROL", "DISPLAY_ARRAY_BOUNDS_DIALOG");
				}

				// The same button rule applies to enum-typed values and gives the enumerators
				// label.
				if (data.PropertyValueType == PropertyValueTypes.Enum)
				{
					if (!nonDefaultAttributesExist || args.ControlID == ElementId.NAME_BUTTON_1)
						return MiscUtil.RString(data.VariablesViewControl.Engine,
							"VARIABLES_VIEW_CONTROL", "DISPLAY_EDIT_ENUMERATORS_DIALOG");
				}

				return MiscUtil.RString(data.VariablesViewControl.Engine,
					"ATTRIBUTES", "EDIT_ATTRIBUTES");
			}
			else if (args.ControlID == ElementId.EXTRA_BUTTON)
			{
				// Only a root type definition with protection other than None gets a note.
				// Unprotected or non-root rows fall through to the ordinary name text below.
				bool isProtected = (data.PropertyObject.IsRootTypeDefinition && data.PropertyObject.GetTypeDefinitionProtection() != TypeDefinitionProtection.None);
				if (isProtected)
				{
					args.ValueContext = ValueContext.Description;
					if (data.PropertyObject.TypeDefinitionLocked)
						return MiscUtil.RString(data.VariablesViewControl.Engine, "VARIABLES_VIEW_CONTROL", "LOCKED_PASSWORD_PROTECTED_TYPE_INFO");
					else
						return MiscUtil.RString(data.VariablesViewControl.Engine, "VARIABLES_VIEW_CONTROL", "UNLOCKED_PASSWORD_PROTECTED_TYPE_INFO");
				}
			}
			// An insertion line under a group node names a new type, and one elsewhere names a new
			// field. If the parent accepts no insertions, the row shows the empty-line text
			// instead.
			if (data.IsInsertionLine)
			{
				VariablesViewData parentData = (data.GetParentData() as VariablesViewData);
				if (parentData.AcceptsInsertions)
				{
					string fieldOrTypeStr;
					if (parentData.IsGroupName)
					{
						fieldOrTypeStr = MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_DEFAULT_NAME");
					}
					else
					{
						fieldOrTypeStr = MainForm.RString("VARIABLES_VIEW_CONTROL", "FIELD_DEFAULT_NAME");
					}
					str = MainForm.RString("VARIABLES_VIEW_CONTROL", "INSERTION_LINE_TEXT").Replace("%1", fieldOrTypeStr);
				}
				else
				{
					str = MiscUtil.RString(data.VariablesViewControl.Engine, "VARIABLES_VIEW_CONTROL", "EMPTY_LINE_TEXT");
				}
			}
			else if (data.IsArrayElement)
			{
				bool isArray = false;
				bool isObject = false;
				string typeName = "";
				data.PropertyObject.GetType("", 0, out isObject, out isArray, out typeName);
				// An element that is a named object shows its name; otherwise the index text comes from the
				// parent array.
				if (isObject && (data.PropertyObject.Name != ""))
					str = data.PropertyObject.Name;
				else
					str = (data.GetParentData() as VariablesViewData).PropertyObject.GetArrayIndex("", 0, data.Index);
			}
			else
			{
				str = data.PropertyObject.Name;
			}

			// The shared marker is added only in the Display context.
			if ((args.ValueContext == ValueContext.Display) && data.IsShared)
			{
				// For example, a shared item named Foo shows as "Foo " followed by the
				// SHARED_OBJECT text, while in other contexts it stays "Foo".
				str = str + " " +
					MiscUtil.RString(data.VariablesViewControl.Engine, "VARIABLES_VIEW_CONTROL", "SHARED_OBJECT");
			}
			return str;
		}

		/// <summary>
		/// Only group rows get an image, chosen by comparing the group's name with the localized
		/// STEP_TYPES and CUSTOM_TYPES strings. Any other group name gets the standard types icon,
		/// and non-group rows get -1. IndexOfKey also yields -1 when a key is absent.
		/// </summary>
		public override int GetGroupImage(VariablesViewData data)
		{
			int image = -1;

			if (data.IsGroupName)
			{
				if (data.PropertyObject.Name == MainForm.RString("VARIABLES_VIEW_CONTROL","STEP_TYPES" ))
				{
					image = TSImages.ImageList.Images.IndexOfKey("ni_steptypes.ico");
				}
				else if (data.PropertyObject.Name == MainForm.RString("VARIABLES_VIEW_CONTROL","CUSTOM_TYPES" ))
				{
					image = TSImages.ImageList.Images.IndexOfKey("ni_CustomTypes.ico");
				}
				else
				{
					image = TSImages.ImageList.Images.IndexOfKey("ni_stdtypes.ico");
				}
			}
			return image;
		}

		/// <summary>
		/// Acts only on left mouse-up. The branch order mirrors GetStringValue: array bounds, then
		/// enumerators, then attributes, with the same NAME_BUTTON_1 rule once non-default
		/// attributes exist.
		/// </summary>
		public override void InputWindowEvent(VariablesViewData data, TIWEvent iwEvent)
		{
			if ((iwEvent.Event == EventType.MouseUp) && ((iwEvent.EventData as MouseEventArgs).Button == MouseButtons.Left))
			{
				bool isArray = false;

				bool nonDefaultAttributesExist = data.HasVisibleAttributesForButton();
 
                bool isEnum = data.PropertyValueType == PropertyValueTypes.Enum;

				MiscUtil.GetPropertyObjectType(data.PropertyObject, out isArray);

				if (isArray && (!nonDefaultAttributesExist || iwEvent.ControlID == ElementId.NAME_BUTTON_1))
				{
                    PropertyObject[] propObjs = new PropertyObject[1] { data.PropertyObject };
                    // Array bounds editing needs an editable row and the view's permission;
                    // otherwise the click does nothing.
                    if (data.IsEditable &&
                        data.VariablesViewControl.OnEditingFile(new EditingFileEventArgs(
                        data, EditKinds.consoleOp, propObjs)))
                    {

                        VariablesViewNet.VariablesViewUndoItemCreator undoCreator = new VariablesViewNet.VariablesViewUndoItemCreator(
                            EditKinds.consoleOp, data.File, MiscUtil.RString(data.VariablesViewControl.Engine,
                            "VARIABLES_VIEW_CONTROL", "PROPERTY_CHANGE"), data.VariablesViewControl.Engine,
                            data.VariablesViewControl.SupportUndo);
                        // BeginEdit runs on the object before the dialog, and EndEdit runs only if
                        // the dialog returns true. The edit notification and the undo item follow
                        // only when HaveEditsBeenMade is true.
                        undoCreator.BeginEdit(data.PropertyObject.GetPropertyObject("", 0));

                        try
                        {
                            if (data.PropertyObject.DisplayArrayBoundsDialog("", 0))
                            {
                                undoCreator.EndEdit();
                                if (undoCreator.HaveEditsBeenMade)
                                {
                                    data.VariablesViewControl.OnFileEdited(new FileEditedEventArgs(false, data, EditKinds.consoleOp, propObjs));
                                    undoCreator.CreateAndPostUndoItem(0, data.ApplicationSite, data.LocationDetails);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            //Display the exception to the user
                            MiscUtil.DisplayException(data.VariablesViewControl.Engine, ex);
                        }
                    }
				}
				else if (isEnum && (!nonDefaultAttributesExist || iwEvent.ControlID == ElementId.NAME_BUTTON_1))
				{
					EditEnumeratorsDialog dlg = new EditEnumeratorsDialog(data);
					if (dlg.ShowDialog() == DialogResult.OK)
					{
                        // On OK, all of the main form's views refresh with TypePaletteChanged; on
                        // Cancel nothing is refreshed.
                        MainForm.GetMainForm().RefreshAllViews(null, RefreshInfoFlags.TypePaletteChanged);
						return;
					}
				}
				else
				{
					// Reached for any left mouse-up that matched neither branch above.
					data.VariablesViewControl.EditAttributes(data);
				}

			}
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
		/// A rename identical to the current name, case included, returns false with no action.
		/// Otherwise the new name is validated and either applied with edit notifications or
		/// rejected with a warning.
		/// </summary>
		public override bool SetStringValue(VariablesViewData data, string str, TIWValueArgs args)
		{
			// Field name
			bool matchesIgnoreCase = MiscUtil.StringEqualsIgnoreCase(str, data.PropertyObject.Name);
			if (str != data.PropertyObject.Name) // the case sensitive check alllows us to rename "foo" to "Foo"
			{
                string msg = "";
                bool toggleVisible = false;
                // Under a group node the row is a type, so the name is checked against the file's
                // type usage list using the case-insensitive match. Rows anywhere else are fields,
                // checked by the property object itself.
                if ((data.GetParentData() as VariablesViewData).IsGroupName)
                {
                    // Renaming a type 
                    msg = data.File.TypeUsageList.ValidateNewTypeName(str, matchesIgnoreCase, out toggleVisible);
                }
                else
                {
					msg = data.PropertyObject.ValidateNewName(str, data.IsArrayElement, out toggleVisible);
                }

				// A true toggleVisible is taken as acceptance and the rename is applied; false
				// shows msg as a warning.
				if (toggleVisible)
				{
                    PropertyObject[] propObjs = new PropertyObject[1] { data.PropertyObject };
                    if (data.VariablesViewControl.OnEditingFile(new EditingFileEventArgs(
                        data, EditKinds.typeName, propObjs)))
                    {
						data.PropertyObject.GetPropertyObject("", 0).Name = str;
						data.PropertyObject.Name = str;
						// Must do this so the main tree reflects the change
						MainForm.GetMainForm().NotifyTypeChanged(
							data.GetRootObjectInGroup().PropertyObject.GetPropertyObject("", 0));
                        data.VariablesViewControl.OnFileEdited(new FileEditedEventArgs(true, data, EditKinds.typeName, propObjs));
					}

					// must return true to prevent refresh of all data. Otherwise the pasted
					// string will not reappear in cell.
					return true;
				}
				else
				{
					// For a type rename, the warning is rebuilt to list the files already using
					// the name. For example, files A, B and C give "A, B" plus the final separator
					// plus "C" in the plural message, while a single file A gives "A" in
					// TYPE_NAME_EXISTS. Field renames, or names no file uses, keep the validation
					// message.
					PropertyObjectFile[] opList = data.VariablesViewControl.Engine.GetTypeUsageLocations(str);
					if (((data.GetParentData() as VariablesViewData).IsGroupName) && (opList.Length > 0))
					{
						string opStr = "";
						opStr += opList[0].DisplayName;
						int i;
						for (i = 1; i < opList.Length; i++)
						{
							if (i == (opList.Length - 1))
							{
								opStr = opStr + MainForm.RString("VARIABLES_VIEW_CONTROL", "USAGE_LIST_FINAL_SEPERATOR") + opList[i].DisplayName;
							}
							else
							{
								opStr += ", " + opList[i].DisplayName;
							}
						}
						if (opList.Length > 1)
						{
							msg = MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_NAME_EXISTS_PLURAL").Replace("%1", str).Replace("%2", opStr);
						}
						else
						{
							msg = MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_NAME_EXISTS").Replace("%1", str).Replace("%2", opStr);
						}
					}
					MessageBox.Show(msg, MainForm.RString("VARIABLES_VIEW_CONTROL", "INVALID_NAME"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			return false; // must return false to bring old value back if we reject new value.
		}
	}
}
