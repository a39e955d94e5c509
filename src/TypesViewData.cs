/*
 * Adapts a variables-view tree node to a view of type definitions. Under the root sit group
 * containers named by the STD_TYPES, CUSTOM_TYPES and STEP_TYPES resource strings, and their
 * children are root typedefs held in the file's type usage list. The permission properties are
 * each computed once into a CachedBool. Most of them gate edits on the group root's type flags: a
 * type that is both run-time constant and user defined is editable only with the model-design
 * licence option. A paste runs from DoPaste, which picks the target node and index, to InsertData,
 * which unpacks each clipboard format and hands the objects to InsertPropertyObjects.
 */
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using System.Text;

namespace SeqEdit
{
	/// <summary>
	/// This class is used to extend the functionality of the VariablesViewData class.
	/// </summary>
	public class TypesViewData : VariablesViewData
	{
		public TypesViewData(VariablesViewData parentData, PropertyObject thisPropertyObject, VariablesViewNet variablesViewControl)
			: base(parentData, thisPropertyObject, variablesViewControl)
		{
		}

		public override PropertyObjectFile File
		{
			// The file comes from the view's file holder, not from the property object. The cast
			// means this node must belong to a SeqEditVariablesView, or the getter throws
			// InvalidCastException.
			get { return ((SeqEditVariablesView)VariablesViewControl).FileHolder.FileObject; }
		}

		public override bool DisplayWarningOnDelete
		{
			get { return true; }
		}

		/// <summary>
		/// Null means not yet computed. The field is private and assigned only in the getter, so
		/// once set the answer stays fixed for the life of this node.
		/// </summary>
		private CachedBool mIsGroupName;
		public override bool IsGroupName
		{
			get
			{
				if (mIsGroupName == null)
				{
					bool isGroupName = false;
					if (PropertyObject != null)
					{
						// The root counts as a group name, and so does a node with one of the
						// three group names whose parent data is the root. A property with such a
						// name deeper in the tree is not a group name.
						if (this == VariablesViewControl.Root ||
							((PropertyObject.Name == MainForm.RString("VARIABLES_VIEW_CONTROL", "STD_TYPES") ||
							PropertyObject.Name == MainForm.RString("VARIABLES_VIEW_CONTROL", "CUSTOM_TYPES") ||
							PropertyObject.Name == MainForm.RString("VARIABLES_VIEW_CONTROL", "STEP_TYPES")) && GetParentData() == VariablesViewControl.Root))
							isGroupName = true;
					}
					mIsGroupName = new CachedBool(isGroupName);
				}
				return mIsGroupName.Value;
			}
		}

		/// <summary>
		/// Applies the same name test to a bare property object, but compares its parent with the
		/// root's property object, and never treats the root itself as a group name.
		/// </summary>
		protected override bool PropertyIsGroupName(PropertyObject propertyObject)
		{
			bool isGroupName = false;
			if (propertyObject != null)
			{
				if (propertyObject.Name == MainForm.RString("VARIABLES_VIEW_CONTROL", "STD_TYPES") ||
					propertyObject.Name == MainForm.RString("VARIABLES_VIEW_CONTROL", "CUSTOM_TYPES") ||
					propertyObject.Name == MainForm.RString("VARIABLES_VIEW_CONTROL", "STEP_TYPES"))
				{
					if (propertyObject.Parent == VariablesViewControl.Root.PropertyObject)
						isGroupName = true;
				}
			}
			return isGroupName;
		}

		private CachedBool mIsShared;
		public override bool IsShared
		{
			get
			{
				if (mIsShared == null)
				{
					// The root typedef of a group is never reported as shared; every other node
					// uses the base answer.
					if (GetRootObjectInGroup() == this)
						mIsShared = new CachedBool(false);
					else
						mIsShared = new CachedBool(base.IsShared);
				}
				return mIsShared.Value;
			}
		}

		/// <summary>
		/// No property in this view is reported as locked.
		/// </summary>
		protected override bool IsPropertyLocked(PropertyObject propertyObject)
		{
			return false;
		}

		public override bool GetIsEditable(bool excludeFlags, bool excludeAliases)
		{
			VariablesViewData rootData = GetRootObjectInGroup();
			// The caller's excludeAliases is ignored and true is always passed. The flag test
			// passes if the group root is not run-time constant, or not user defined, or the
			// licence option is on. For example, a root with both flags and no licence is
			// read-only.
			return base.GetIsEditable(excludeFlags, true) &&
				   ((rootData.PropertyObject.GetTypeFlags("", 0) & (int)TypeFlags.TypeFlags_RTEConstant) == (int)TypeFlags.TypeFlags_None ||
						   ((rootData.PropertyObject.GetTypeFlags("", 0) & (int)TypeFlags.TypeFlags_IsUserDefined) == (int)TypeFlags.TypeFlags_None ||
							(bool)VariablesViewControl.Engine.GetInternalOption(InternalOptions.InternalOptions_LicensedForModelDesign)));
		}

		private CachedBool mIsDeletable;
		public override bool IsDeletable
		{
			get
			{
				if (mIsDeletable == null)
				{
					bool isDeletable = false;
					// Deletion needs the base check and no running executions. The flag test below
					// is skipped for the group root itself.
					VariablesViewData rootData = GetRootObjectInGroup();
					if (GetIsDeletable(true) && VariablesViewControl.NumberRunningExecutions == 0)
					{
						// Same three-way flag rule as GetIsEditable, applied to the group root's
						// type flags.
						if ((this == rootData) ||
                            ((rootData.PropertyObject.GetTypeFlags("", 0) & (int)TypeFlags.TypeFlags_RTEConstant) == (int)TypeFlags.TypeFlags_None ||
									((rootData.PropertyObject.GetTypeFlags("", 0) & (int)TypeFlags.TypeFlags_IsUserDefined) == (int)TypeFlags.TypeFlags_None ||
										(bool)VariablesViewControl.Engine.GetInternalOption(InternalOptions.InternalOptions_LicensedForModelDesign))))
						{
							// Direct children of a group name container can't be deleted in the "All Types" view.
							if (!(GetParentData() as VariablesViewData).IsGroupName ||
								!(((SeqEditVariablesView)VariablesViewControl).FileHolder is AllTypesTypePaletteFileHolder))
								isDeletable = true;
						}
					}
					mIsDeletable = new CachedBool(isDeletable);
				}
				return mIsDeletable.Value;
			}
		}

		private CachedBool mAcceptsInsertions;
		public override bool AcceptsInsertions
		{
			get
			{
				if (mAcceptsInsertions == null)
				{
					bool acceptsInsertions = false;
					// Insertion-line rows never accept insertions.
					if (!IsInsertionLine)
					{
						VariablesViewData rootData = GetRootObjectInGroup();

						bool typeInUse = false;
						var verfiyPropertyIDocObjects = new PropertyObject[] { PropertyObject };
						// typeInUse is set by this call and, further down, blocks insertion into a
						// type that is in use.
						PropertyValueTypes propertyObjectType = MiscUtil.GetPropertyObjectType(PropertyObject, out typeInUse);
						// Only object-valued properties qualify. They must also not carry the
						// root-typedef flag, must be allowed a descriptions edit, must not wrap a
						// SequenceContext and must not be a referenced object.
						if ((PropertyObject.GetFlags("", 0) & (int)PropertyObjectFlags.PropObjFlag_RootTypeDef) == (int)PropertyObjectFlags.PropObjFlag_None &&
							propertyObjectType == PropertyValueTypes.PropValType_Object &&
							VariablesViewControl.OnCanEditFile(new EditingFileEventArgs(this, EditKinds.EditKinds_Descriptions, verfiyPropertyIDocObjects)) &&
							!(PropertyObject.GetPropertyObject("", 0) is SequenceContext) &&
							!IsReferencedObject)
						{
							// In the "All Types" view, group name containers don't accept insertions.
							if (!((VariablesViewControl as TypesView).FileHolder is AllTypesTypePaletteFileHolder) || !IsGroupName)
							{
								// The node must not be an instance of a named type, and no
								// execution may be running.
								if (PropertyObject.GetTypeDefinition("", 0) == null && !typeInUse && VariablesViewControl.NumberRunningExecutions == 0)
								{
									// Flag rule on the group root as elsewhere; shared nodes are
									// refused even when it passes.
									if ((rootData.PropertyObject.GetTypeFlags("", 0) & (int)TypeFlags.TypeFlags_RTEConstant) == (int)TypeFlags.TypeFlags_None ||
										((rootData.PropertyObject.GetTypeFlags("", 0) & (int)TypeFlags.TypeFlags_IsUserDefined) == (int)TypeFlags.TypeFlags_None ||
											(bool)VariablesViewControl.Engine.GetInternalOption(InternalOptions.InternalOptions_LicensedForModelDesign)))
										if (!IsShared)
											acceptsInsertions = true;
								}
							}
						}
					}
					mAcceptsInsertions = new CachedBool(acceptsInsertions);
				}
				return mAcceptsInsertions.Value;
			}
		}

		private CachedBool mIsRenameable;
		public override bool IsRenameable
		{
			get
			{
				if (mIsRenameable == null)
				{
					bool isRenameable = false;
					var rootData = GetRootObjectInGroup();

					// The group root uses its own list of conditions; nested properties use the
					// base check plus the flag rule.
					if (this == rootData)
					{
						var verfiyPropertyIDocObjects = new PropertyObject[] { PropertyObject };
						// Renaming the group root requires all of these: not in the standard types
						// group, not an insertion line or group name, and no root-typedef or
						// hidden-root flag. It must also be an object allowed a name edit, with no
						// running execution. It must have no typedef or be the root typedef, and
						// its parent must be absent or be neither an instance nor a root typedef.
						// Finally it must be editable, not a container result, and either not
						// run-time constant or licensed. Unlike the other checks, this one does
						// not consult the user-defined flag.
						if (GroupName != MainForm.RString("VARIABLES_VIEW_CONTROL", "STD_TYPES") &&
							!IsInsertionLine &&
							(PropertyObject.GetFlags("", 0) & (int)PropertyObjectFlags.PropObjFlag_RootTypeDef) == (int)PropertyObjectFlags.PropObjFlag_None &&
							!IsGroupName &&
							VariablesViewControl.OnCanEditFile(new EditingFileEventArgs(this, EditKinds.EditKinds_Name, verfiyPropertyIDocObjects)) &&
							IsObject && VariablesViewControl.NumberRunningExecutions == 0 &&
							(PropertyObject.GetFlags("", 0) & (int)PropertyObjectFlags.PropObjFlag_HideTypeDefRoot) == (int)PropertyObjectFlags.PropObjFlag_None &&
							(PropertyObject.GetTypeDefinition("", 0) == null || PropertyObject.GetTypeDefinition("", 0).IsRootTypeDefinition) &&
							(PropertyObject.Parent == null ||
							 (PropertyObject.Parent.GetTypeDefinition("", 0) == null &&
							  (PropertyObject.Parent.GetFlags("", 0) & (int)PropertyObjectFlags.PropObjFlag_RootTypeDef) == (int)PropertyObjectFlags.PropObjFlag_None)) &&
							 IsEditable &&
							 (PropertyObject.GetFlags("", 0) & (int)PropertyObjectFlags.PropObjFlag_ContainerResult) == (int)PropertyObjectFlags.PropObjFlag_None &&
							 ((PropertyObject.GetTypeFlags("", 0) & (int)TypeFlags.TypeFlags_RTEConstant) == (int)TypeFlags.TypeFlags_None ||
						      (bool)VariablesViewControl.Engine.GetInternalOption(InternalOptions.InternalOptions_LicensedForModelDesign)))
							isRenameable = true;
					}
					else
					{
						// Nested properties defer to the base rename check with no running
						// executions.
						if (GetIsRenameable(true) && VariablesViewControl.NumberRunningExecutions == 0)
						{
							if ((rootData.PropertyObject.GetTypeFlags("", 0) & (int)TypeFlags.TypeFlags_RTEConstant) == (int)TypeFlags.TypeFlags_None ||
								((rootData.PropertyObject.GetTypeFlags("", 0) & (int)TypeFlags.TypeFlags_IsUserDefined) == (int)TypeFlags.TypeFlags_None ||
									(bool)VariablesViewControl.Engine.GetInternalOption(InternalOptions.InternalOptions_LicensedForModelDesign)))
							{
								// A direct child of a group name container can only be renamed
								// if the type isn't used by other types or by the file/container.
								if (!(GetParentData() as VariablesViewData).IsGroupName ||
									(!TypesView.TypeUsageListHasTypeInstance(File.TypeUsageList, PropertyObject.Name) &&
									!(File as PropertyObject).ContainsTypeInstance("", 0, PropertyObject.Name)))
									isRenameable = true;
							}
						}
					}
					mIsRenameable = new CachedBool(isRenameable);
				}
				return mIsRenameable.Value;
			}
		}

		public override void DoPaste()
		{
			VariablesViewData dataObjectToInsertInto = null;
			// A group container always receives the paste itself. Another node receives it only
			// when inserting below, when it accepts insertions and when it is expanded; otherwise
			// the paste goes to its parent.
			if (IsGroupName ||
				(VariablesViewNet.InsertBelow && AcceptsInsertions && IsExpanded()))
				dataObjectToInsertInto = this;
			else
				dataObjectToInsertInto = GetParentData() as VariablesViewData;

			if (dataObjectToInsertInto.AcceptsCurrentClipboardDataForInsertion())
			{
				// Reads the current system clipboard, so the data is whatever was last placed
				// there.
				IDataObject idataObject = Clipboard.GetDataObject();
				int newIndex;
				// Chooses the index. An insertion line under a group appends at NumTypes. A
				// self-target gets -1 when inserting below, else 0; for a group container
				// InsertPropertyObjects then raises -1 to 0, so the paste lands first. A group
				// parent uses this type's position in the type list, and any other parent uses
				// this node's Index.
				if (IsInsertionLine && dataObjectToInsertInto.IsGroupName)
					newIndex = dataObjectToInsertInto.File.TypeUsageList.NumTypes;
				else if (dataObjectToInsertInto == this)
				{
					if (VariablesViewNet.InsertBelow)
						newIndex = -1;
					else
						newIndex = 0;
				}
				else if (dataObjectToInsertInto.IsGroupName)
					newIndex = dataObjectToInsertInto.File.TypeUsageList.GetTypeIndex(PropertyObject.Name);
				else
					newIndex = Index;
				dataObjectToInsertInto.InsertData(idataObject, newIndex);
			}
		}

		protected override void ChangeType(PropertyValueTypes type, string typeName, bool isArray)
		{
			// Comparing change counts shows whether the base actually modified the file. If the
			// change is cancelled, the count is unchanged and no notification is sent.
			int oldChangeCount = File.ChangeCount;
			base.ChangeType(type, typeName, isArray);
			if (oldChangeCount != File.ChangeCount)
			{
				// The notification names the group's root type, not this nested property, so
				// listeners see the whole typedef as changed.
				MainForm.GetMainForm().NotifyTypeChanged(GetRootObjectInGroup().PropertyObject.GetPropertyObject("", 0));
			}
		}

		public override VariablesViewLocationDetails InsertPropertyObject(PropertyObject data, int insertionIndex, VariablesViewNet.VariablesViewUndoItemCreator undoItemCreator, Locations locations)
		{
			PropertyObject thisPropObj = PropertyObject.GetPropertyObject("", 0);
			// Registers the types used by the incoming data in the file's list before the data
			// itself is inserted.
			File.TypeUsageList.AddUsedTypes(data);
			if (IsGroupName)
			{
				TypeCategories category;
				// Any group name other than the standard or custom name falls through to the
				// step-type category.
				if (thisPropObj.Name == MainForm.RString("VARIABLES_VIEW_CONTROL", "STD_TYPES"))
					category = TypeCategories.TypeCategories_Std;
				else if (thisPropObj.Name == MainForm.RString("VARIABLES_VIEW_CONTROL", "CUSTOM_TYPES"))
					category = TypeCategories.TypeCategories_Custom;
				else
					category = TypeCategories.TypeCategories_StepType;
				// Inserting below moves the index one past the target. It is not moved when
				// already at NumTypes, so an append stays an append: with 4 types, index 3 becomes
				// 4, but index 4 stays 4.
				if (VariablesViewNet.InsertBelow && insertionIndex < File.TypeUsageList.NumTypes)
					insertionIndex++;
				File.TypeUsageList.InsertType(data, insertionIndex, category);
				// Marks the new entry at that same index as attached to the file.
				File.TypeUsageList.SetIsTypeAttachedToFile(insertionIndex, true);
				MainForm.GetMainForm().NotifyTypeAddedOrRemoved(true, data, File);
			}
			else
			{
				// Same below-insertion shift, bounded by the sub-property count, for ordinary
				// containers.
				if (VariablesViewNet.InsertBelow && insertionIndex < thisPropObj.GetNumSubProperties(""))
					insertionIndex++;
				thisPropObj.InsertSubProperty("", 0, insertionIndex, data);
				MainForm.GetMainForm().NotifyTypeChanged(GetRootObjectInGroup().PropertyObject.GetPropertyObject("", 0));
			}

			// Records the inserted item so the view can navigate to it; the returned details are
			// always empty.
			locations.AddTypeLocationByObject(File, data, PropertyObjectElements.PropertyObjectElements_Name, 0, -1);
			return new VariablesViewLocationDetails();
		}

		// Return true if you can add properties or types to property
		public override bool AcceptsDataObjectForInsertion(IDataObject dataObject)
		{
			// File drops are accepted before any other check, even on nodes that refuse
			// insertions.
			if (dataObject.GetDataPresent(DataFormats.FileDrop))
				return true;
			if (AcceptsInsertions)
			{
				if ((IsGroupName))
				{
					// Standard type data is acceptable if at least one unserialized type name is
					// not already in the file's type list. Null or empty data yields false.
					if (PropertyObject.Name == MainForm.RString("VARIABLES_VIEW_CONTROL", "STD_TYPES"))
					{
						bool dataOk = false;
						if (dataObject.GetDataPresent(typeof(TypesView.StandardTypeClipboardData)))
						{
							PropertyObject[] data = null;
							TypeUsageList tUL;
							TypesView.StandardTypeClipboardData clipboardData = (dataObject.GetData(typeof(TypesView.StandardTypeClipboardData))) as TypesView.StandardTypeClipboardData;
							data = clipboardData.UnserializePropertyObjects(out tUL, VariablesViewControl.Engine);
							if (data != null)
							{
								for (int i = 0; i < data.Length; ++i)
								{
									// insure the list does not already contain the type, a type with that name and not the same type as the cut or copied type
									if (File.TypeUsageList.GetTypeIndex(data[i].Name) == (int)TypeIndexes.TypeIndexes_NoType)
									{
										dataOk = true;
									}
								}
							}
						}
						return dataOk;
					}
					else if (PropertyObject.Name == MainForm.RString("VARIABLES_VIEW_CONTROL", "CUSTOM_TYPES"))
						return dataObject.GetDataPresent(typeof(TypesView.CustomTypeClipboardData)) || dataObject.GetDataPresent(typeof(TypesView.StandardTypeClipboardData));
					else
						return dataObject.GetDataPresent(typeof(TypesView.StepTypeClipboardData));
				}
				else
					return dataObject.GetDataPresent(DataFormats.GetFormat("SeqEditor Variable Binary").Name);              
			}
			return false;
		}

		protected override void InsertPropertyObjects(PropertyObject[] propObject, int insertionIndex, VariablesViewNet.VariablesViewUndoItemCreator undoItemCreator, Locations locations, VariablesViewLocationsDetails locationsDetails)
		{
			// If we are not a sub-tab, do the normal InsertPropertyObject().
			if (!IsGroupName)
			{
				// Refuses the whole batch if any pasted object contains an instance of the group's
				// root type. Pasting a field of type T into T shows an error and inserts nothing.
				var rootObjectToInsertInto = GetRootObjectInGroup();
				var rootTypeName = rootObjectToInsertInto.PropertyObject.Name;
				foreach (var newObject in propObject)
				{
					if (newObject.ContainsTypeInstance("", 0, rootTypeName))
					{
						MiscUtil.DisplayErrorMessage(VariablesViewControl.Engine,
													 MiscUtil.RString(VariablesViewControl.Engine, "VARIABLES_VIEW_CONTROL", "TYPE_CAN_NOT_BE_ADDED_CAPTION"),
													 MiscUtil.RString(VariablesViewControl.Engine, "VARIABLES_VIEW_CONTROL", "TYPE_CAN_NOT_BE_ADDED").Replace("%1", newObject.Name).Replace("%2", rootTypeName));
						return;
					}
				}
				base.InsertPropertyObjects(propObject, insertionIndex, undoItemCreator, locations, locationsDetails);
			}
			// We are a sub-tab, so we have to do something a little different.
			else
			{
                // Collects every type actually inserted, so the finally block can register their
                // used types even if the loop stops part way.
                var dataToFixup = new List<PropertyObject>();
                try
				{
					bool warningWasDisplayed = false;
					// The below-insertion shift happens once, before the loop. Each insertion then
					// advances the index, so with index 2 and three types they land at 3, 4 and 5
					// in paste order.
					if (VariablesViewNet.InsertBelow && insertionIndex < File.TypeUsageList.NumTypes)
						insertionIndex++;
					string groupName = PropertyObject.GetPropertyObject("", 0).Name;
					TypeCategories category;
					if (groupName == MainForm.RString("VARIABLES_VIEW_CONTROL", "STD_TYPES"))
						category = TypeCategories.TypeCategories_Std;
					else if (groupName == MainForm.RString("VARIABLES_VIEW_CONTROL", "CUSTOM_TYPES"))
						category = TypeCategories.TypeCategories_Custom;
					else
						category = TypeCategories.TypeCategories_StepType;
					for (int i = 0; i < propObject.Length; ++i)
					{
						// An engine-level typedef with the same name signals a possible conflict
						// outside this file.
						PropertyObject existingType = VariablesViewControl.Engine.GetTypeDefinition(propObject[i].Name);
						bool alreadyModelConflict = (existingType != null);
						bool alreadyInList = !(File.TypeUsageList.GetTypeIndex(propObject[i].Name) == (int)TypeIndexes.TypeIndexes_NoType);
						// Handles three conditions: Type already exists in local file, conflicting type already exists in local file, or has a global conflict.
						if (alreadyInList || !alreadyModelConflict)
						{
							// Pasting into the standard types group needs the licence option;
							// without it, the item is skipped silently.
							if (PropertyObject.Name != MainForm.RString("VARIABLES_VIEW_CONTROL", "STD_TYPES") || (bool)VariablesViewControl.Engine.GetInternalOption(InternalOptions.InternalOptions_LicensedForModelDesign))
							{
								bool validatedNameUpdate = false;
								// When validation fails, the returned string is shown as the
								// warning text.
								string updatedName = File.TypeUsageList.ValidateNewTypeName(propObject[i].Name, false, out validatedNameUpdate);
								string propObjectName = propObject[i].Name;
								if (!validatedNameUpdate)
								{
									// An item not already in the list, or one with an empty name,
									// is renamed to the default type name and validated again. The
									// warning appears only for the first case.
									if (!alreadyInList || propObject[i].Name == "")
									{
										if (!alreadyInList)
											MessageBox.Show(updatedName, MiscUtil.RString(VariablesViewControl.Engine, "VARIABLES_VIEW_CONTROL", "INVALID_NAME"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
										propObject[i].Name = MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_DEFAULT_NAME");
										File.TypeUsageList.ValidateNewTypeName(propObject[i].Name, false, out validatedNameUpdate);
									}
								}
								updatedName = propObject[i].Name;
								int nameAttempt = 2;
								// Appends a counter until the name validates. If "Foo" is taken
								// the loop tries "Foo_2", then "Foo_3", and so on.
								while (!validatedNameUpdate)
								{
									updatedName = propObject[i].Name + "_" + MiscUtil.IntToString(nameAttempt, false);
									File.TypeUsageList.ValidateNewTypeName(updatedName, false, out validatedNameUpdate);
									nameAttempt++;
								}
								propObject[i].Name = updatedName;
								PropertyObject newType;
								// A renamed item is inserted as a new type created from the pasted
								// one; an unrenamed item is inserted as is and marked attached.
								if (propObject[i].Name != propObjectName)
								{
									newType = File.TypeUsageList.CreateAndInsertNewTypeFromExisting(propObject[i], insertionIndex, category, 0);
								}
								else
								{
									newType = propObject[i];
									File.TypeUsageList.InsertType(newType, insertionIndex, category);
									File.TypeUsageList.SetIsTypeAttachedToFile(insertionIndex, true);
								}
								MainForm.GetMainForm().NotifyTypeAddedOrRemoved(true, newType, File);
								locations.AddTypeLocationByObject(File, newType, PropertyObjectElements.PropertyObjectElements_Name, 0, -1);
                                dataToFixup.Add(newType);
                                insertionIndex++;
							}
						}
						// If there is a pre-existing typedef that matches the new data...
						else if (existingType.IsEqualTo(propObject[i], (int)ObjectComparisonFlags.ObjectComparisonFlags_SquashCase))
						{
							File.TypeUsageList.InsertType(existingType, insertionIndex, category);
							File.TypeUsageList.SetIsTypeAttachedToFile(insertionIndex, true);
							MainForm.GetMainForm().NotifyTypeAddedOrRemoved(true, existingType, File);
							locations.AddTypeLocationByObject(File, existingType, PropertyObjectElements.PropertyObjectElements_Name, 0, -1);
                            dataToFixup.Add(existingType);
                            insertionIndex++;
                            // The attach warning dialog is offered at most once per call, however
                            // many items attach.
                            if (!warningWasDisplayed)
                            {
								warningWasDisplayed = true;
								PasteAttachesTypeWarningDlg.DisplayWarningIfNecessary(MainForm.GetConfigFile());
							}
						}
						// If there is a typedef on the model side that matches by name but conflicts in internals, inform the user.
						else
						{
							// A same-named engine typedef that differs is reported and skipped;
							// the loop goes on with the next item.
							MiscUtil.DisplayErrorMessage(VariablesViewControl.Engine,
														 MiscUtil.RString(VariablesViewControl.Engine, "VARIABLES_VIEW_CONTROL", "INVALID_TYPE_PASTE"),
														 MiscUtil.RString(VariablesViewControl.Engine, "VARIABLES_VIEW_CONTROL", "TYPE_CONFLICT_ON_PASTE").Replace("%1", propObject[i].Name));
						}
					}
				}
				finally
                {
                   foreach (var obj in dataToFixup)
                   {
                       File.TypeUsageList.AddUsedTypes(obj);
                   }
				}
			}
		}

		public override IUndoItem InsertData(IDataObject data, int insertionIndex)
		{
			// Suspends panel updates for the whole paste. EndUpdate is called on both the normal
			// path and the COM exception path.
			VariablesViewControl.WndPropertyPanel.BeginUpdate();
			try
			{
				var verfiyPropertyIDocObjects = new PropertyObject[] { PropertyObject };
				// Nothing is inserted unless the file edit is approved, but the panel update is
				// still closed.
				if (VariablesViewControl.OnEditingFile(new EditingFileEventArgs(this, EditKinds.EditKinds_Descriptions, verfiyPropertyIDocObjects)))
				{
					// Every insertion appends to this one Locations, so the view can go to all new
					// items at the end.
					var locations = VariablesViewControl.Engine.NewLocations();
					locations.UserData = LocationDetails;
					VariablesViewLocationsDetails locationsDetails = new VariablesViewLocationsDetails();
					PropertyObject[] newPropertyObjects = null;

					if (data.GetDataPresent(DataFormats.GetFormat("SeqEditor Variable Binary").Name))
					{
						MemoryStream ms = (data.GetData(DataFormats.GetFormat("SeqEditor Variable Binary").Name)) as MemoryStream;
						if (AcceptsDataObjectForInsertion(data))
						{
							// The stream bytes are decoded as UTF-16 text, then unserialized with
							// conflicting types skipped and disallowed objects removed.
							Byte[] memByte = new Byte[ms.Length];
							ms.Read(memByte, 0, (int)ms.Length);
							UnicodeEncoding uniEncoding = new UnicodeEncoding();
							string s = uniEncoding.GetString(memByte);
							TypeUsageList tUL;
							newPropertyObjects = VariablesViewControl.Engine.UnserializeObjectsAndTypes(s, out tUL, 0, TypeConflictHandlerTypes.TypeConflictHandlerTypes_Skip);
							newPropertyObjects = RemoveDisallowedObjectsForInsertData(newPropertyObjects);
							InsertPropertyObjects(newPropertyObjects, insertionIndex, null, locations, locationsDetails);
						}
					}
					// Each format is checked on its own, so data carrying several formats is
					// inserted once per format. Each is wrapped in a new DataObject so the
					// acceptance check sees only that format.
					if (data.GetDataPresent(typeof(TypesView.StandardTypeClipboardData)))
					{
						TypesView.StandardTypeClipboardData clipboardData = data.GetData(typeof(TypesView.StandardTypeClipboardData)) as TypesView.StandardTypeClipboardData;
						IDataObject idataObject = new DataObject(clipboardData);
						if (AcceptsDataObjectForInsertion(idataObject))
						{
							TypeUsageList tUL;
							newPropertyObjects = clipboardData.UnserializePropertyObjects(out tUL, VariablesViewControl.Engine);
							InsertPropertyObjects(newPropertyObjects, insertionIndex, null, locations, locationsDetails);
						}
					}
					if (data.GetDataPresent(typeof(TypesView.CustomTypeClipboardData)))
					{
						TypesView.CustomTypeClipboardData clipboardData = data.GetData(typeof(TypesView.CustomTypeClipboardData)) as TypesView.CustomTypeClipboardData;
						IDataObject idataObject = new DataObject(clipboardData);
						if (AcceptsDataObjectForInsertion(idataObject))
						{
							TypeUsageList tUL;
							newPropertyObjects = clipboardData.UnserializePropertyObjects(out tUL, VariablesViewControl.Engine);
							InsertPropertyObjects(newPropertyObjects, insertionIndex, null, locations, locationsDetails);
						}
					}
					if (data.GetDataPresent(typeof(TypesView.StepTypeClipboardData)))
					{
						TypesView.StepTypeClipboardData clipboardData = data.GetData(typeof(TypesView.StepTypeClipboardData)) as TypesView.StepTypeClipboardData;
						IDataObject idataObject = new DataObject(clipboardData);
						if (AcceptsDataObjectForInsertion(idataObject))
						{
							TypeUsageList tUL;
							newPropertyObjects = clipboardData.UnserializePropertyObjects(out tUL, VariablesViewControl.Engine);
							InsertPropertyObjects(newPropertyObjects, insertionIndex, null, locations, locationsDetails);
						}
					}

					// Because the pasting is a series of insertions, we have to fire the
					// FileEdited event here, after we've inserted all the the new types into
					// the list.
					VariablesViewControl.OnFileEdited(new FileEditedEventArgs(false, this, EditKinds.EditKinds_Descriptions, verfiyPropertyIDocObjects));
					// Navigates to every item recorded during the insertions above.
					VariablesViewControl.GotoLocation(locations);
				}
				VariablesViewControl.WndPropertyPanel.EndUpdate();
			}
			catch (System.Runtime.InteropServices.COMException e)
			{
				VariablesViewControl.WndPropertyPanel.EndUpdate();
				MiscUtil.DisplayException(VariablesViewControl.Engine, e);
			}
			// No undo item is produced for a paste.
			return null;
		}

		/// <summary>
		/// Tries to delete a root level type definition by its name.
		/// </summary>
		/// <param name="typeName">The name of the typedef to attempt to delete.</param>
		/// <param name="file">The file containing the root typedef. This is used for finding the TypeUsageList entry.</param>
		/// <param name="errorMessages">A string containing any error messages that may have occurred while attempting to delete the typedef.</param>
		public static void DeleteRootTypedefByName(string typeName, PropertyObjectFile file, ref string errorMessages)
		{
			// Make sure the type is not used by any of the other types
			string[] typesReferencingThis;
			// The type is deleted only if no other type in the list and nothing in the file holds
			// an instance of it. The check against other types runs first.
			if (!TypesView.TypeUsageListHasTypeInstance(file.TypeUsageList, typeName, out typesReferencingThis))
			{
				// Make sure the type is not used by the sequence file
				if (!((PropertyObject)file).ContainsTypeInstance("", 0, typeName))
				{
					// Now delete this type
					int typeIndex = file.TypeUsageList.GetTypeIndex(typeName);
					// Removes the entry at its list index; the removed typedef is what listeners
					// are told about.
					PropertyObject removedType = file.TypeUsageList.RemoveType(typeIndex);
					MainForm.GetMainForm().NotifyTypeAddedOrRemoved(false, removedType, file);
				}
				else
				{
					// Create an error message to accumulate
					string errorMsg = MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_CANNOT_BE_DELETED_DUE_TO_DEPENDENCY_IN_FILE");
					errorMsg = errorMsg.Replace("%1", typeName);

					// Append it to the errorMessages object
					if (!string.IsNullOrEmpty(errorMessages))
					{
						// Messages are separated by a blank line, so two failures build
						// "first\n\nsecond".
						errorMessages += "\n\n";
					}
					errorMessages += errorMsg;
				}
			}
			else
			{
				// Create an error message to accumulate
				string errorMsg = MainForm.RString("VARIABLES_VIEW_CONTROL", "TYPE_CANNOT_BE_DELETED_DUE_TO_DEPENDENCY_IN_OTHER_TYPES");
				errorMsg = errorMsg.Replace("%1", typeName);
				// %2 becomes the referencing type names joined by commas, for example "A, B".
				errorMsg = errorMsg.Replace("%2", string.Join(", ", typesReferencingThis));

				// Append it to the errorMessages object
				if (!string.IsNullOrEmpty(errorMessages))
				{
					errorMessages += "\n\n";
				}
				errorMessages += errorMsg;
			}
		}

		public override void DeletePropertyObject(int index, VariablesViewNet.VariablesViewUndoItemCreator undoItemCreator)
		{
			// Nested properties delete through the base, and the group's root type is then
			// reported as changed.
			if (!IsGroupName)
			{
				base.DeletePropertyObject(index, undoItemCreator);
				MainForm.GetMainForm().NotifyTypeChanged(GetRootObjectInGroup().PropertyObject.GetPropertyObject("", 0));
			}
			else
			{
				// For a group container, the index selects the typedef by sub-property position.
				// Any refusal is shown in one stop dialog.
				string theTypeName = PropertyObject.GetNthSubProperty("", index, 0).Name;
				string errorMessages = string.Empty;
				DeleteRootTypedefByName(theTypeName, File, ref errorMessages);
				if (!string.IsNullOrEmpty(errorMessages))
				{
					MessageBox.Show(errorMessages, MiscUtil.RString(VariablesViewControl.Engine, "VARIABLES_VIEW_CONTROL", "TYPE_CANNOT_BE_DELETED_CAPTION"), MessageBoxButtons.OK, MessageBoxIcon.Stop);
				}
			}
		}

		public override bool HasLocation(Location location, out bool propertyIsHidden, out List<int> indices)
		{
			// A location counts as present only if the view yields indices and none of them is the
			// no-type marker.
			indices = VariablesViewControl.BuildIndicesForGotoLocation(File, location, out propertyIsHidden);
			return ((indices.Count > 0) && !indices.Contains((int)TypeIndexes.TypeIndexes_NoType));
		}
	}
}
