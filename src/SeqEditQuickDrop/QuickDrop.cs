/*
 * Builds a searchable palette of insertable items for the active sequence file document and
 * inserts whichever item the user picks. The constructor records which pane had focus.
 * LaunchQuickDrop then gathers step types, sequences and callbacks, variable types, templates and,
 * on 64-bit engines, I/O configuration steps into one item list and shows it in a QuickDropUI with
 * a preselected group per pane. A pick is dispatched by item type to an insert method, which works
 * out the position in the steps list or variables panel and then starts a rename. The static
 * mSequencePresent flag, set once per launch, gates the step, template-step and I/O items and the
 * Locals and Parameters groups.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.IOConfigurationFramework;
using NationalInstruments.TestStand.IOConfigurationUI;
using DragonNet;
using DragonNet.WndPropertyPanel;
using SeqEdit;

namespace SeqEditQuickDrop
{
    /// <summary>
    /// One instance serves one launch. It is created while a sequence file document is the active
    /// MDI child, then LaunchQuickDrop is called once, and all later methods read the fields that
    /// launch fills in.
    /// </summary>
    class QuickDrop
    {
        #region Constants

        /// <summary>
        /// Resource category passed to every MiscUtil.RString lookup for this feature's labels,
        /// prefixes and error text.
        /// </summary>
        internal const string ResourceCategory = "QUICK_DROP";

        /// <summary>
        /// Option value passed to every Clone call here, so template, sequence, variable and I/O
        /// configuration copies are all made the same way.
        /// </summary>
        private const int CloneOptions = 0x28000000;

        // Step groups
        internal enum ItemType { Steps, Sequences, Variables, Template, IOConfiguration };
        internal enum StepGroup { Setup, Main, Cleanup };
        /// <summary>
        /// The member names double as the keys of mVariableGroups, because insertion code looks
        /// groups up with the UI's SelectedVariableGroup.ToString().
        /// </summary>
        internal enum VariableGroup { Locals, Parameters, FileGlobals, StationGlobals };
        /// <summary>
        /// Pairs a localized type label with its value type; the value type only picks the icon for
        /// the standard variable items.
        /// </summary>
        private struct standardVariable
        {
            internal string name;
            internal PropertyValueTypes propValueType;
        }

        #endregion

        #region Internal Member variables

        /// <summary>
        /// Static, so QuickDropGetVariableGroups (itself static) can read it; LaunchQuickDrop sets
        /// it before any list is built, and every builder after it depends on that order.
        /// </summary>
        internal static bool mSequencePresent;

        /// <summary>
        /// The document captured in the constructor; every insert goes through it, so the palette
        /// acts on the document that was active at launch.
        /// </summary>
        private SequenceFileDocument mSeqFileDoc;
        private PropertyObjectFile mPropertyObjectFile;
        private QuickDropUI mQuickDropUI;
        private List<QuickDropItem> mQuickDropItems;
        /// <summary>
        /// Replaced by the UI's pick; the new instance set in the constructor only keeps the field
        /// from being null.
        /// </summary>
        private QuickDropItem mSelectedItem;
        /// <summary>
        /// Group name of the variables row that is selected or focused; it is recomputed before
        /// each variable insert, so the launch-time value only drives the preselected group.
        /// </summary>
        private string mCurrentSelectedGroup;
        /// <summary>
        /// Group index reported by the UI; QuickDropGetStepDropIndex compares it with the numeric
        /// values of StepGroups to choose Setup, Main or Cleanup.
        /// </summary>
        private int mSelectedGroupIndex;
        /// <summary>
        /// Maps a VariableGroup name to the group identifier compared against row group names; the
        /// position of a value in Values is also used as the UI group index.
        /// </summary>
        private Dictionary<string, string> mVariableGroups;
        /// <summary>
        /// Defaults to Steps, so a launch from any pane other than sequences or variables behaves
        /// like a launch from the steps list.
        /// </summary>
        private ItemType mLaunchedPane = ItemType.Steps;
        
        #endregion

        #region Private propeties
        /// <summary>
        /// Asked of the engine again on each read, so the menu reflects the current hidden-property
        /// setting and the current file.
        /// </summary>
        private PropertyObject StepMenuStructure
        {
            get
            {
                int configFlags = 0;
                // The flag value 8 is passed only when hidden properties are turned off; otherwise
                // no flags are passed.
                if (!MainForm.GetTSEngine().ShowHiddenProperties)
                {
                    configFlags = 8;
                }
                return MainForm.GetTSEngine().GetInsertStepMenuStructure(mPropertyObjectFile, configFlags);
            }
        }
        /// <summary>
        /// Built the same way as StepMenuStructure, including the same flag rule, but from the
        /// engine's insert-variable menu.
        /// </summary>
        private PropertyObject VariableMenuStructure
        {
            get
            {
                int configFlags = 0;
                if (!MainForm.GetTSEngine().ShowHiddenProperties)
                {
                    configFlags = 8;
                }
                return MainForm.GetTSEngine().GetInsertVariableMenuStructure(mPropertyObjectFile, configFlags);
            }
        }
        /// <summary>
        /// Root of the first templates file's data; QuickDropGetTemplateItems walks it recursively
        /// from here.
        /// </summary>
        private static PropertyObject TemplatePropertyObject
        {
            get
            {
                return MainForm.GetTSEngine().GetTemplatesFile(0).Data.GetPropertyObject("Root", 
                         (int) PropertyOptions.PropOption_NoOptions);
            }
        }

        #endregion

        #region Constructor

        internal QuickDrop()
        {
            // The cast uses as, so the focus checks below need the active MDI child to be a
            // sequence file document.
            mSeqFileDoc = MainForm.GetMainForm().ActiveMdiChild as SequenceFileDocument;
            // The pane is judged by the focused control at launch. LaunchQuickDrop uses it to
            // preselect a group, and the step and variable inserts use it when choosing where to
            // drop.
            if (mSeqFileDoc.ActiveControl == mSeqFileDoc.mStepsListContainer)
            {
                mLaunchedPane = ItemType.Steps;
            }
            else if (mSeqFileDoc.ActiveControl == mSeqFileDoc.mSequencesListContainer)
            {
                mLaunchedPane = ItemType.Sequences;
            }
            else if (mSeqFileDoc.VariablesViewControl.WndPropertyPanel.Focused)
            {
                mLaunchedPane = ItemType.Variables;
            }
            // The collections start empty here; LaunchQuickDrop fills them.
            mQuickDropItems = new List<QuickDropItem>();
            mSelectedItem = new QuickDropItem();
            mVariableGroups = new Dictionary<string, string>();
        }

        #endregion

        #region Private Methods

        internal void LaunchQuickDrop()
        {
            bool operationSucceeded = true;
            // Captured at launch, so later property reads build their menus against this file.
            mPropertyObjectFile = MainForm.GetMainForm().ActiveDocument.PropertyObjectFile;
            // Must be set before the list builders run, because the variable group list, the
            // template filter and the I/O gate all read this static flag.
            mSequencePresent = mSeqFileDoc.mSeqFileMgr.Sequence != null;
            if(mSequencePresent)
            {
                // Step items are offered only when a sequence is open, since a step needs a
                // sequence to go into.
                mQuickDropItems.AddRange(QuickDropGetStepItems());
            }
            mQuickDropItems.AddRange(QuickDropGetSequenceItems());
            mVariableGroups = QuickDropGetVariableGroups();
            mCurrentSelectedGroup = GetCurrentSelectedGroup();
            // Items are appended in a fixed order: steps, sequences, variables, templates, I/O
            // configurations. Each builder sorts its own part or not; the list as a whole is never
            // sorted.
            mQuickDropItems.AddRange(QuickDropGetVariableItems());
            List<QuickDropItem> templates = new List<QuickDropItem>();
            // The helper adds into the list passed in and returns that same list, so the recursion
            // can share one accumulator.
            mQuickDropItems.AddRange(QuickDropGetTemplateItems(TemplatePropertyObject, templates));
            // I/O configuration steps need both a 64-bit engine and an open sequence.
            if(MainForm.GetTSEngine().Is64Bit && mSequencePresent)
            {
                mQuickDropItems.AddRange(QuickDropGetIOConfigurations());
            }
            if(operationSucceeded)
            {
                // One preselected group index per pane, indexed by ItemType; only Steps (0),
                // Sequences (1) and Variables (2) have a slot, and Sequences always stays at 0.
                int[] selectedIndexes = new int[3];
                switch(mLaunchedPane)
                {
                    case ItemType.Steps:
                        // Uses the numeric value of the StepGroups group under the steps cursor as
                        // the UI group index, the same correspondence QuickDropGetStepDropIndex
                        // reverses.
                        selectedIndexes[(int)ItemType.Steps] = (int)CurrentStepGroup;
                        break;
                    case ItemType.Variables:
                        // Position of the current group among the group values. For example, with
                        // a sequence open the values are Locals, Parameters, FileGlobals,
                        // StationGlobals, so FileGlobals gives 2; a group that is not found (-1)
                        // falls back to 0.
                        selectedIndexes[(int)ItemType.Variables] = mVariableGroups.Values.ToList().IndexOf(mCurrentSelectedGroup) >= 0 ? mVariableGroups.Values.ToList().IndexOf(mCurrentSelectedGroup) : 0;
                        break;
                }
                // Insertion runs inside the using block because the variable and template inserts
                // read mQuickDropUI.SelectedVariableGroup, which must happen before the dialog is
                // disposed.
                using(mQuickDropUI = new QuickDropUI())
                {
                    mQuickDropUI.Font = MainForm.GetMainForm().Font;
                    mQuickDropUI.PopulateAndLaunch(mQuickDropItems, selectedIndexes, mLaunchedPane);
                    // A cancelled palette leaves IsItemSelected false, and nothing is inserted.
                    if (mQuickDropUI.IsItemSelected)
                    {
                        mSelectedItem = mQuickDropUI.SelectedItem;
                        mSelectedGroupIndex = mQuickDropUI.SelectedGroupIndex;
                        QuickDropInsertSelectedItem();
                    }
                }
            }
        }

        private void QuickDropInsertSelectedItem()
        {
            // Each case makes sure the pane that receives the item is active, before or after
            // inserting, so the rename below targets the right control.
            switch (mSelectedItem.ItemType)
            {
                case ItemType.Steps:
                    QuickDropInsertStep();
                    // The steps list gets focus only after the insert, so the step lands at the
                    // position computed from the cursor as it stood at launch.
                    mSeqFileDoc.ActiveControl = mSeqFileDoc.mStepsListContainer;
                    break;

                case ItemType.Sequences:
                    // The pane is shown first so the new sequence can then be selected in a
                    // visible list.
                    mSeqFileDoc.ShowSequencesPane();
                    QuickDropInsertSequence();
                    break;

                case ItemType.Variables:
                    mSeqFileDoc.ShowVariablesPane();
                    QuickDropInsertVariable();
                    break;

                case ItemType.Template:
                    QuickDropInsertTemplate(mSelectedItem);
                    break;
                
                case ItemType.IOConfiguration:
                    QuickDropInsertIOConfigurationStep();
                    break;
            }
            // After any insert, a rename starts on the deepest active control that implements
            // IEditSupport; nothing happens if there is none.
            IEditSupport edit = MiscUtil.GetDeepestActiveControlWithType<IEditSupport>();
            if (edit != null)
            {
                edit.DoRename();
            }
        }

        private static System.Drawing.Image GetIcon(string fileName)
        {
            // Stays null, and is returned as null, when no engine is present or none of the three
            // candidate files exists.
            System.Drawing.Image bitmap = null;
            // Get the icon path from built-in icons directory.
            if (MainForm.GetTSEngine() != null)
            {
                // The file is looked up under an Icons subfolder of the engine's icons path; a
                // built-in icon wins over a custom icon of the same name.
                string filePath = MainForm.GetTSEngine().GetTestStandPath(TestStandPaths.TestStandPath_IconsFolder) + "\\Icons\\" + fileName;
                if (File.Exists(filePath))
                {
                    bitmap = new System.Drawing.Bitmap(filePath);

                }
                // Get the icon path from custom icon directory.
                filePath = MainForm.GetTSEngine().GetTestStandPath(TestStandPaths.TestStandPath_CustomIconsFolder) + "\\Icons\\" + fileName;
                // The custom folder is tried only when the built-in lookup found nothing.
                if (bitmap == null && File.Exists(filePath))
                {
                    bitmap = new System.Drawing.Bitmap(filePath);
                }

                if (bitmap == null)
                {
                    // Use the default icon if custom icon files are unavailable.
                    filePath = MainForm.GetTSEngine().GetTestStandPath(TestStandPaths.TestStandPath_CustomIconsFolder) + "\\Icons\\Unknown.ico";
                    if (File.Exists(filePath))
                    {                       
                        bitmap = new System.Drawing.Bitmap(filePath);
                    }
                }
            }

            return bitmap;
        }

        /// <summary>
        /// Flattens the whole insert-step menu, submenus included, into one list sorted by display
        /// name.
        /// </summary>
        private List<QuickDropItem> QuickDropGetStepItems()
        {
            List<QuickDropItem> stepItems = new List<QuickDropItem>();
            // FetchStepItems fills the given list and returns it, so the assignment keeps the same
            // list.
            stepItems = FetchStepItems(StepMenuStructure, stepItems);
            return stepItems.OrderBy(i => i.Name).ToList();
        }

        /// <summary>
        /// Recursive walk of a menu structure. Submenus are entered depth-first and their leaves go
        /// into the same accumulator; each leaf adds one item or one item per adapter.
        /// </summary>
        private List<QuickDropItem> FetchStepItems(PropertyObject menuStructure, List<QuickDropItem> stepItems)
        {
            PropertyObject menuStructureItem = menuStructure.GetPropertyObject("MenuItems", (int)PropertyOptions.PropOption_NoOptions);
            int numMenuItems = menuStructureItem.GetNumElements();
            for (int menuIndex = 0; menuIndex < numMenuItems; menuIndex++)
            {
                PropertyObject menuItem = menuStructureItem.GetPropertyObjectByOffset(menuIndex, (int)PropertyOptions.PropOption_NoOptions);
                // Submenu nodes become no items themselves; only the leaves they contain do.
                if (menuItem.GetValBoolean("IsSubMenu", (int)PropertyOptions.PropOption_NoOptions))
                {
                    FetchStepItems(menuItem, stepItems);
                    continue;
                }
                string menuItemName = menuItem.GetValString("Name", (int)PropertyOptions.PropOption_NoOptions);
                string itemName = menuItem.Name;
                PropertyObject myStep = MainForm.GetTSEngine().GetTypeDefinition(itemName);
                StepType stepType = myStep as StepType;
                // A step type with no designated adapter gets one entry per visible adapter; a
                // step type bound to an adapter gets a single entry.
                if (string.IsNullOrEmpty(stepType.DesignatedAdapter))
                {
                    // The display text is passed first and the type name third, matching
                    // CreateAdapterSpecificStepItems' parameter order.
                    stepItems.AddRange(CreateAdapterSpecificStepItems(menuItemName, stepType, itemName, stepType.IconName));
                }
                else
                {
                    // Arguments go in as (type name, display text), matching CreateStepItems'
                    // parameters.
                    stepItems.AddRange(CreateStepItems(itemName, menuItemName));
                }
            }
            return stepItems;
        }
                
        /// <summary>
        /// Prefers the step type's own icon, then the icon of its designated adapter. It returns
        /// null when the type has neither. Any exception during lookup falls back to NoneAdp.ico.
        /// </summary>
        private static System.Drawing.Image GetStepIcon(StepType stepType)
        {
            System.Drawing.Image icon = null;
            try
            {
                if (!string.IsNullOrEmpty(stepType.IconName))
                {
                    icon = GetIcon(stepType.IconName);
                }
                else if (!string.IsNullOrEmpty(stepType.DesignatedAdapter))
                {
                    Adapter adapter = MainForm.GetTSEngine().GetAdapterByKeyName(stepType.DesignatedAdapter);
                    icon = TSImages.ImageList.Images[MiscUtil.GetAdapterIconIndex(stepType, adapter)];
                }
            }
            catch
            {
                icon = GetIcon("NoneAdp.ico");
            }
            return icon;
        }

        /// <summary>
        /// Returns a one-item list so it can be merged with AddRange like the adapter-specific
        /// builder. The item carries an empty adapter key, which QuickDropInsertStep takes as the
        /// signal to use InsertNewStep.
        /// </summary>
        private static List<QuickDropItem> CreateStepItems(string typeStep, string itemName)
        {
            List<QuickDropItem> quickDropItems = new List<QuickDropItem>();
            PropertyObject myStep = MainForm.GetTSEngine().GetTypeDefinition(typeStep);
            StepType stepType = myStep as StepType;
            System.Drawing.Image icon = GetStepIcon(stepType);
            quickDropItems.Add(new QuickDropItem(itemName, ItemType.Steps, ItemType.Steps, icon, String.Empty, typeStep, false, false));
            return quickDropItems;
        }

        /// <summary>
        /// Builds one item per non-hidden adapter for a step type with no designated adapter. Each
        /// item carries that adapter's key name, so QuickDropInsertStep can create the step for
        /// that adapter.
        /// </summary>
        private static List<QuickDropItem> CreateAdapterSpecificStepItems(string itemName, StepType stepType,
            string typename, string iconName)
        {
            List<QuickDropItem> quickDropItems = new List<QuickDropItem>();
            int numAdapters = MainForm.GetTSEngine().NumAdapters;
            for (int index = 0; index < numAdapters; index++)
            {
                Adapter adapter = MainForm.GetTSEngine().GetAdapter(index);
                if (adapter.Hidden)
                {
                    continue;
                }
                string name = itemName;
                string adapterDisplayName = adapter.DisplayName;
                // Ampersands are removed from the menu text before the adapter's display name is
                // put in front. For example, adapter "C/C++ DLL" and menu text "&Action" give
                // "C/C++ DLL Action".
                name = adapterDisplayName + " " + name.Replace("&", "");
                System.Drawing.Image icon;
                // A step type icon, when set, wins over the adapter icon.
                if (!string.IsNullOrEmpty(iconName))
                {
                    icon = GetIcon(iconName);
                }
                else
                {
                    icon = TSImages.ImageList.Images[MiscUtil.GetAdapterIconIndex(stepType, adapter)];
                }
                quickDropItems.Add(new QuickDropItem(name, ItemType.Steps, ItemType.Steps, icon,
                  adapter.KeyName, typename, false, false));
            }
            return quickDropItems;
        }

        /// <summary>
        /// Converts the steps list cursor into the step group under it; the index within the group
        /// is discarded.
        /// </summary>
        private StepGroups CurrentStepGroup
        {
            get
            {
                StepGroups group;
                int index;
                int itemIndex = mSeqFileDoc.StepsList.CtlCursor;
                mSeqFileDoc.StepsList.ItemIndexToStep(itemIndex, out group, out index);
                return group;
            }
        }

        /// <summary>
        /// Offers a "new sequence" entry plus every reserved and model callback that the file does
        /// not yet define, so existing callbacks are never offered twice.
        /// </summary>
        private List<QuickDropItem> QuickDropGetSequenceItems()
        {
            string icon;
            // The same resource text is compared against the picked name in
            // QuickDropInsertSequence to tell the new-sequence entry from a callback name.
            string seqNormal = MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "NEW_SEQUENCE");
            string[] reservedSequences = mSeqFileDoc.SequenceFile.GetReservedCallbackNames();
            string[] modelSequence = mSeqFileDoc.SequenceFile.GetModelCallbackNames();
            List<QuickDropItem> sequencesItems = new List<QuickDropItem>();
            icon = "NI_UIControls\\SeqNorml.ico";
            sequencesItems.Add(new QuickDropItem(seqNormal, ItemType.Sequences, ItemType.Sequences,
                GetIcon(icon), null, null, false, false));

            foreach (string seq in reservedSequences)
            {
                // A callback already present in the file is left out.
                if (!mSeqFileDoc.SequenceFile.SequenceNameExists(seq))
                {
                    icon = "NI_UIControls\\SeqReserved.ico";
                    sequencesItems.Add(new QuickDropItem(seq, ItemType.Sequences, ItemType.Sequences,
                        GetIcon(icon), null, null, false, false));
                }
            }
            foreach (string seq in modelSequence)
            {
                if (!mSeqFileDoc.SequenceFile.SequenceNameExists(seq))
                {
                    icon = "NI_UIControls\\SeqCalbk.ico";
                    sequencesItems.Add(new QuickDropItem(seq, ItemType.Sequences, ItemType.Sequences,
                        GetIcon(icon), null, null, false, false));
                }
            }
            // Sorting by name moves the new-sequence entry in among the callbacks instead of
            // keeping it first.
            sequencesItems = sequencesItems.OrderBy(i => i.Name).ToList();
            return sequencesItems;
        }

        /// <summary>
        /// Builds two items for each variable type: a scalar and an array. Standard types come
        /// first in their fixed order, then named custom types from the insert-variable menu; this
        /// list is not sorted.
        /// </summary>
        private List<QuickDropItem> QuickDropGetVariableItems()
        {
            List<standardVariable> stdVariableTypes = GetStandardVariableTypes();
            List<QuickDropItem> quickDropItems = new List<QuickDropItem>();
            // Localized prefix put in front of the type name to label array items; the type name
            // itself is still passed on as the menu structure name.
            string arrVar = MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "ARRAY_PREFIX");
            for (int i = 0; i < stdVariableTypes.Count; i++)
            {
                string tempNew = stdVariableTypes[i].name;
                string iconName = GetVariableIconName(stdVariableTypes[i].propValueType, PropertyRepresentations.REPRESENTATION_NONE);

                quickDropItems.Add(new QuickDropItem(tempNew, ItemType.Variables, ItemType.Variables,
                    GetIcon(iconName), String.Empty, tempNew, false, false));
                // Same type as the scalar item above, with a prefixed label, the array icon and
                // the first of the two trailing flags set to true.
                quickDropItems.Add(new QuickDropItem(arrVar + tempNew, ItemType.Variables, ItemType.Variables,
                    GetIcon("ni_array.ico"), String.Empty, tempNew, true, false));
            }
            List<string> customVarList = GetCustomVariableTypes(VariableMenuStructure);
            for (int i = 0; i < customVarList.Count; i++)
            {
                string tempNew = customVarList[i];
                // Custom types set the second trailing flag to true on both the scalar and the
                // array item, unlike the standard types.
                quickDropItems.Add(CreateCustomVariableItems(tempNew));
                quickDropItems.Add(new QuickDropItem(arrVar + tempNew, ItemType.Variables, ItemType.Variables,
                    GetIcon("ni_array.ico"), String.Empty, tempNew, true, true));
            }
            return quickDropItems;
        }

        /// <summary>
        /// Returns the five standard types in fixed order: number, string, boolean, reference,
        /// container. Reusing one struct variable works because List.Add stores a copy of the
        /// struct value, so later edits to temp do not change earlier entries.
        /// </summary>
        private static List<standardVariable> GetStandardVariableTypes()
        {
            List<standardVariable> stdVariableTypes = new List<standardVariable>();
            standardVariable temp;
            temp = new standardVariable();
            temp.name = MiscUtil.RString(MainForm.GetTSEngine(), "OBJECT TYPES", "Num");
            temp.propValueType = PropertyValueTypes.PropValType_Number;
            stdVariableTypes.Add(temp);
            temp.name = MiscUtil.RString(MainForm.GetTSEngine(), "OBJECT TYPES", "Str");
            temp.propValueType = PropertyValueTypes.PropValType_String;
            stdVariableTypes.Add(temp);
            temp.name = MiscUtil.RString(MainForm.GetTSEngine(), "OBJECT TYPES", "Bool");
            temp.propValueType = PropertyValueTypes.PropValType_Boolean;
            stdVariableTypes.Add(temp);
            temp.name = MiscUtil.RString(MainForm.GetTSEngine(), "OBJECT TYPES", "Ref");
            temp.propValueType = PropertyValueTypes.PropValType_Reference;
            stdVariableTypes.Add(temp);
            temp.name = MiscUtil.RString(MainForm.GetTSEngine(), "OBJECT TYPES", "Obj");
            temp.propValueType = PropertyValueTypes.PropValType_Container;
            stdVariableTypes.Add(temp);
            return stdVariableTypes;
        }

        /// <summary>
        /// Flattens the insert-variable menu depth-first and returns the property name of every
        /// leaf, which is the type name later passed to GetTypeDefinition.
        /// </summary>
        private List<string> GetCustomVariableTypes(PropertyObject menuStructure)
        {
            List<string> customVariables = new List<string>();
            PropertyObject menuStructureItem = menuStructure.GetPropertyObject("MenuItems", (int)PropertyOptions.PropOption_NoOptions);
            int numMenuItems = menuStructureItem.GetNumElements();
            for (int menuIndex = 0; menuIndex < numMenuItems; menuIndex++)
            {
                PropertyObject menuItem = menuStructureItem.GetPropertyObjectByOffset(menuIndex, (int)PropertyOptions.PropOption_NoOptions);
                if (menuItem.GetValBoolean("IsSubMenu", (int)PropertyOptions.PropOption_NoOptions))
                {
                    customVariables.AddRange(GetCustomVariableTypes(menuItem));
                    continue;
                }
                string itemName = menuItem.Name;
                customVariables.Add(itemName);
            }
            return customVariables;
        }

        private static QuickDropItem CreateCustomVariableItems(string itemName)
        {
            // The icon is chosen from the type definition's value type and representation, so a
            // named numeric type can show the signed or unsigned integer icon.
            PropertyObject myVariable = MainForm.GetTSEngine().GetTypeDefinition(itemName);
            PropertyObjectType variableType = myVariable.Type;
            PropertyValueTypes valueType = variableType.ValueType;
            PropertyRepresentations representation = variableType.Representation;
            string iconName = GetVariableIconName(valueType, representation);
            return new QuickDropItem(itemName, ItemType.Variables, ItemType.Variables,
                GetIcon(iconName), String.Empty, itemName, false, true);
        }

        /// <summary>
        /// Maps a value type, and for numbers also the representation, to an icon file name. Any
        /// other combination, such as a number with an unlisted representation, returns an empty
        /// string, and GetIcon then falls back to Unknown.ico.
        /// </summary>
        private static string GetVariableIconName(PropertyValueTypes valueType, PropertyRepresentations representation)
        {
            string iconName = String.Empty;
            switch (valueType)
            {
                case PropertyValueTypes.PropValType_Array:
                    iconName = "ni_array.ico";
                    break;
                case PropertyValueTypes.PropValType_Boolean:
                    iconName = "bool.ico";
                    break;
                case PropertyValueTypes.PropValType_Container:
                    iconName = "object.ico";
                    break;
                case PropertyValueTypes.PropValType_Enum:
                    iconName = "ni_enum.ico";
                    break;
                case PropertyValueTypes.PropValType_Number:
                    switch (representation)
                    {
                        case PropertyRepresentations.REPRESENTATION_SIGNED_INT:
                            iconName = "ni_int64.ico";
                            break;
                        case PropertyRepresentations.REPRESENTATION_UNSIGNED_INT:
                            iconName = "ni_uint64.ico";
                            break;
                        case PropertyRepresentations.REPRESENTATION_NONE:
                            iconName = "num.ico";
                            break;
                    }
                    break;
                case PropertyValueTypes.PropValType_Reference:
                    iconName = "ni_ref.ico";
                    break;
                case PropertyValueTypes.PropValType_String:
                    iconName = "str.ico";
                    break;
            }

            return iconName;
        }

        /// <summary>
        /// Without an open sequence only FileGlobals and StationGlobals exist, so the value
        /// positions used as UI indexes shift. FileGlobals is 2 with a sequence and 0 without.
        /// </summary>
        private static Dictionary<string, string> QuickDropGetVariableGroups()
        {
            Dictionary<string, string> variableGroups = new Dictionary<string, string>();
            if (mSequencePresent)
            {
                variableGroups.Add(VariableGroup.Locals.ToString(), "Locals");
                variableGroups.Add(VariableGroup.Parameters.ToString(), "Parameters");
            }
            variableGroups.Add(VariableGroup.FileGlobals.ToString(), "FileGlobals");
            variableGroups.Add(VariableGroup.StationGlobals.ToString(), "StationGlobals");
            return variableGroups;
        }

        /// <summary>
        /// Reads the group of the selected variables row, or of row 0 when nothing is selected. A
        /// row with an empty GroupName is treated as a group row itself, so its Identifier is used
        /// instead.
        /// </summary>
        private string GetCurrentSelectedGroup()
        {
            SequenceFileDocument.SeqFileVariablesView varView = mSeqFileDoc.VariablesViewControl;
            // The as cast, together with the row 0 fallback, means the panel is expected to hold
            // at least one VariablesViewData row.
            VariablesViewData selectedRow = varView.WndPropertyPanel.FirstSelectedItem as VariablesViewData;
            if (selectedRow == null)
            {
                selectedRow = varView.WndPropertyPanel.GetRowData(0) as VariablesViewData;
            }

            bool isNullOrEmpty = string.IsNullOrEmpty(selectedRow.GroupName);
            // Stores into the field as well as returning it; LaunchQuickDrop assigns the same
            // value again.
            mCurrentSelectedGroup = isNullOrEmpty ? selectedRow.Identifier : selectedRow.GroupName;
            return mCurrentSelectedGroup;
        }

        /// <summary>
        /// Recursive walk of the templates tree. Nodes whose comment marks a category are descended
        /// into; every other node becomes one template item whose sub type (step, sequence or
        /// variable) tells QuickDropInsertTemplate where it goes.
        /// </summary>
        private List<QuickDropItem> QuickDropGetTemplateItems(PropertyObject templateObject, List<QuickDropItem> templates)
        {
            if (templateObject.Comment == "NI_TEMPLATE_CATEGORY")
            {
                int numCategories = templateObject.GetNumElements();
                for (int tempIndex = 0; tempIndex < numCategories; tempIndex++)
                {
                    PropertyObject template = templateObject.GetPropertyObjectByOffset(tempIndex, (int)PropertyOptions.PropOption_NoOptions);
                    QuickDropGetTemplateItems(template, templates);
                }
            }
            else
            {
                // Reads the node as a property object so its runtime type can be tested as Step or
                // Sequence.
                PropertyObject tempObject = templateObject.GetPropertyObject("", (int)PropertyOptions.PropOption_NoOptions);
                string tempName = tempObject.Name;
                string tempPrefix = MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "TEMPLATE_PREFIX");
                // Step templates are offered only when a sequence is open, the same rule that
                // gates plain step items.
                if ((tempObject is Step) && mSequencePresent)
                {
                    Step step = tempObject as Step;
                    templates.Add(new QuickDropItem(tempPrefix + tempName, tempObject, ItemType.Template,ItemType.Steps,
                        GetIcon(step.IconName)));
                }
                else if (tempObject is Sequence)
                {
                    string icon = "NI_UIControls\\SeqNorml.ico";
                    templates.Add(new QuickDropItem(tempPrefix + tempName, tempObject, ItemType.Template, ItemType.Sequences, 
                        GetIcon(icon))); 
                }
                else if (!(tempObject is Step))
                {
                    PropertyValueTypes valueType = tempObject.Type.ValueType;
                    PropertyRepresentations representation = tempObject.Type.Representation;
                    string iconName = GetVariableIconName(valueType, representation);
                    templates.Add(new QuickDropItem(tempPrefix + tempName, tempObject, ItemType.Template, ItemType.Variables,
                        GetIcon(iconName)));
                }
            }
            return templates;
        }

        /// <summary>
        /// Turns each configuration known to the I/O configuration manager into a ready-made step.
        /// The step is built now, at palette time, and only cloned when picked.
        /// </summary>
        private List<QuickDropItem> QuickDropGetIOConfigurations()
        {
            List<QuickDropItem> cofigurations = new List<QuickDropItem>();
            IReadOnlyList<string> configList = IOConfigurationManager.GetInstance(MainForm.GetTSEngine()).GetListOfConfiguration();
            foreach (string configItem in configList)
            {
                // Each configuration name is resolved relative to the import depot path, and that
                // same path keys both the step build and the configuration lookup.
                string devPath = System.IO.Path.Combine(IOConfigsConstants.ImportDepotPath, configItem);
                Step step = StepInsertCtrlNet.IOConfigurationsViewNet.AddConfigurationToStep(devPath, MainForm.GetTSEngine());
                PropertyObject obj = step as PropertyObject;
                IOConfiguration ioConfig;
                IOConfigurationManager.GetInstance(MainForm.GetTSEngine()).TryGetIOConfiguration(devPath, out ioConfig);
                string iconPath = ioConfig.IconPath;
                string err;
                // The icon path is resolved to an index into the shared image list, which supplies
                // the palette image.
                int index = IOConfigUIHelper.GetIconIndex(MainForm.GetTSEngine(), iconPath, out err);
                // The label is the configuration's file name without its extension; for example
                // "Bench.cfg" is listed as "Bench".
                string setup = System.IO.Path.GetFileNameWithoutExtension(configItem);
                System.Drawing.Image icon = TSImages.ImageList.Images[index];
                cofigurations.Add(new QuickDropItem(setup, obj, ItemType.IOConfiguration, ItemType.Steps, icon));
            }

            return cofigurations;
        }

        /// <summary>
        /// Inserts a plain step at the position QuickDropGetStepDropIndex chooses. Items with no
        /// adapter key go through the document's InsertNewStep by type name; adapter-specific items
        /// are built with the engine and then inserted.
        /// </summary>
        private void QuickDropInsertStep()
        {
            QuickDropItem source = mSelectedItem;
            // The drop index is computed, and the group's selection bit cleared, even when the
            // empty-name check below then returns.
            int index = QuickDropGetStepDropIndex();

            if (string.IsNullOrEmpty(source.Name))
            {
                return;
            }
            if (string.IsNullOrEmpty(source.AdapterKeyName))
            {
                mSeqFileDoc.InsertNewStep(index, source.MenuStructureName, false);
            }
            else
            {
                Step newStep = MainForm.GetTSEngine().NewStep(source.AdapterKeyName, source.MenuStructureName);
                StepType newStepType = newStep.StepType;
                // The step type's default name is used when it has one; otherwise the step is
                // named after its type name.
                newStep.Name = (string.IsNullOrEmpty(newStepType.GetDefaultName()) ? source.MenuStructureName : newStepType.GetDefaultName());
                mSeqFileDoc.InsertStep(newStep, index, false);
            }
        }

        /// <summary>
        /// Chooses where a new step goes. Launched from the steps list with the cursor in the
        /// chosen group, it goes just after the cursor; otherwise it is appended at the end of that
        /// group.
        /// </summary>
        private int QuickDropGetStepDropIndex()
        {
            int insertionIndex;
            StepGroups selectedIndex = CurrentStepGroup;
            StepGroups group = StepGroups.StepGroup_Cleanup;

            // Maps the UI group index back to StepGroups by comparing numeric values; an index
            // matching no group leaves Cleanup as the target.
            for (StepGroups item = StepGroups.StepGroup_Setup; item <= StepGroups.StepGroup_Cleanup; item++)
            {
                if (mSelectedGroupIndex == (int)item)
                {
                    group = item;
                    break;
                }
            }
            // Clear the selected Steps before the Add
            switch (group)
            {
                case StepGroups.StepGroup_Setup:
                    mSeqFileDoc.mSeqFileMgr.SelectedSteps.SelectionFlags &= ~64;
                    break;
                case StepGroups.StepGroup_Main:
                    mSeqFileDoc.mSeqFileMgr.SelectedSteps.SelectionFlags &= ~128;
                    break;
                case StepGroups.StepGroup_Cleanup:
                    mSeqFileDoc.mSeqFileMgr.SelectedSteps.SelectionFlags &= ~256;
                    break;
            }
            int numSteps = mSeqFileDoc.mSeqFileMgr.Sequence.GetNumSteps(group);
            // List position of the group's first step; adding the step count gives the line just
            // after its last step.
            int mainStepsGroupIndex = mSeqFileDoc.StepsList.StepToItemIndex(group, 0);
            if ((selectedIndex == group) && (mLaunchedPane == ItemType.Steps))
            {
                int currentIndex = mSeqFileDoc.StepsList.CtlCursor;
                // Example: first step at list index 5 with 3 steps, so the end line is 8. A cursor
                // on 6 inserts at 7, while a cursor on 8 (the end line) inserts at 8 itself, which
                // is still inside the group.
                if (currentIndex == mainStepsGroupIndex + numSteps)
                {
                    insertionIndex = currentIndex;
                }
                else
                {
                    insertionIndex = (currentIndex + 1);
                }
            }
            else
            {
                // A launch from another pane, or a chosen group other than the cursor's, always
                // appends at the end line, 8 in the example above.
                insertionIndex = (mainStepsGroupIndex + numSteps);
            }
            return insertionIndex;
        }

        /// <summary>
        /// Tells the two kinds of sequence item apart by name: the localized new-sequence label
        /// creates an empty sequence, and any other name is a callback that gets an override
        /// sequence.
        /// </summary>
        private void QuickDropInsertSequence()
        {
            string tempNew = mSelectedItem.Name;
            string seqNormal = MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "NEW_SEQUENCE");
            int seqIndex;
            // The comparison ignores case, so it matches the label built in
            // QuickDropGetSequenceItems however it is cased.
            if (MiscUtil.StringEqualsIgnoreCase(tempNew, seqNormal))
            {
                string seqNewName = MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "NEW_SEQUENCE_NAME");
                Sequence seq = MainForm.GetTSEngine().NewSequence();
                if (!mSeqFileDoc.SequenceFile.SequenceNameExists(seqNewName))
                {
                    seq.Name = seqNewName;
                }
                else
                {
                    seq.Name = GetUniqueSequenceName(seqNewName);
                }
                // Uses the launch-time flag: the new sequence goes right after the active
                // sequence, or first when no sequence was open.
                if (mSequencePresent)
                {
                    seqIndex = mSeqFileDoc.mSeqFileMgr.Sequence.SequenceIndex + 1;
                }
                else
                {
                    seqIndex = 0;
                }
                mSeqFileDoc.InsertSequence(seq, seqIndex);
                mSeqFileDoc.SelectNewActiveSequence(seq, false);
            }
            else
            {
                // The callback override is created and selected here; only the new-sequence branch
                // calls InsertSequence itself.
                Sequence cbSeq = mSeqFileDoc.SequenceFile.CreateCallbackOverrideSequence(tempNew, true);
                mSeqFileDoc.SelectNewActiveSequence(cbSeq, false);
            }            
        }

        /// <summary>
        /// Appends _2, _3 and so on until the file has no sequence of that name. For example, with
        /// "Seq" and "Seq_2" taken, it returns "Seq_3". The loop only stops on a free name.
        /// </summary>
        private string GetUniqueSequenceName(string name)
        {
            string seqName = string.Empty;
            int num = 2;

            while (true)
            {
                // The number is formatted with a fixed en-US culture so the suffix does not depend
                // on the user's regional settings.
                string temp = num.ToString("G", CultureInfo.CreateSpecificCulture("en-US"));
                seqName = name + '_' + temp;
                if (!mSeqFileDoc.SequenceFile.SequenceNameExists(seqName))
                {
                    break;
                }
                num++;
            }
            return seqName;
        }

        /// <summary>
        /// Inserts a variable, either into the focused container when it belongs to the chosen
        /// group or at the end of the chosen group otherwise. Every refusal is raised as an
        /// InvalidOperationException with localized text and shown by the catch at the end.
        /// </summary>
        private void QuickDropInsertVariable()
        {
            VariablesViewData focusedRow = mSeqFileDoc.VariablesViewControl.WndPropertyPanel.GetRowData(mSeqFileDoc.VariablesViewControl.FocusCellRow) as VariablesViewData;
            string tempNew = mSelectedItem.Name;
            bool isArray = mSelectedItem.IsArray;
            bool isNamedType = mSelectedItem.IsNamedType;
            // The UI group name is translated to its group identifier through mVariableGroups, so
            // the comparison below is between identifiers.
            string dropGroup = mVariableGroups[mQuickDropUI.SelectedVariableGroup.ToString()];
            // Recomputed from the focused row, not the launch-time selection, because the focused
            // row decides the insertion point.
            mCurrentSelectedGroup = string.IsNullOrEmpty(focusedRow.GroupName) ? focusedRow.Identifier : focusedRow.GroupName;
            bool isSameGroup = dropGroup == mCurrentSelectedGroup;
            try
            {
                VariablesViewData selectedRow = null;
                if (isSameGroup)
                {
                    // A group row or an expanded row is itself the container; a collapsed leaf row
                    // hands insertion to its parent.
                    if (focusedRow.IsGroupName || focusedRow.IsExpanded())
                    {
                        selectedRow = focusedRow;
                    }
                    else
                    {
                        selectedRow = focusedRow.GetParentData() as VariablesViewData;
                    }

                    // When the focused row can take an array element, the pick must match the
                    // array's element type, and one element is added instead of a new variable.
                    if (focusedRow.CanInsertArrayElement)
                    {
                        List<string> stdVariables = new List<string>();
                        GetStandardVariableTypes().ForEach(i => { stdVariables.Add(i.name); });

                        // An insertion line has no type of its own, so the type comes from its
                        // container row; for arrays and insertion lines the element type is
                        // compared.
                        PropertyObjectType selectedType = focusedRow.IsInsertionLine ? selectedRow.PropertyObject.Type : focusedRow.PropertyObject.Type;
                        string selectedVariableType = (focusedRow.IsArray || focusedRow.IsInsertionLine) ?
                                                        selectedType.ElementType.DisplayString : selectedType.DisplayString;
                        // Standard types compare by their localized display label; any other type
                        // switches to its type name when it has one, matching the names custom
                        // items carry.
                        if (!stdVariables.Contains(selectedVariableType))
                        {
                            string selectedVariableTypeName = (focusedRow.IsArray || focusedRow.IsInsertionLine) ?
                                                                selectedType.ElementType.TypeName : selectedType.TypeName;
                            selectedVariableType = string.IsNullOrEmpty(selectedVariableTypeName) ? selectedVariableType : selectedVariableTypeName;
                        }

                        // A missing property object, or bit 1 set in its flags, stops the insert
                        // with the not-editable message.
                        if (selectedRow.PropertyObject == null || ((selectedRow.PropertyObject.GetFlags("", 0) & 1) != 0))
                        {
                            string pobjInvalidOperation = MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_INVALID_OPERATION");
                            pobjInvalidOperation += MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_INSERTION_ERROR");
                            pobjInvalidOperation += MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_NOT_EDITABLE");
                            // %1 in the message text is replaced with the container's lookup path,
                            // as built by GetPropertyObjectPathExpression.
                            pobjInvalidOperation = pobjInvalidOperation.Replace("%1", GetPropertyObjectPathExpression(selectedRow));
                            throw new InvalidOperationException(pobjInvalidOperation);
                        }

                        // Compared with the picked item's own name, exactly and with case; for
                        // example, picking a string type for a numeric array raises the mismatch
                        // message naming both types.
                        if (!string.Equals(selectedVariableType, tempNew))
                        {
                            string pobjInvalidOperation = MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_INVALID_OPERATION");
                            pobjInvalidOperation += MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_INSERTION_INTO_ARRAY_ERROR");
                            pobjInvalidOperation = pobjInvalidOperation.Replace("%1", GetPropertyObjectPathExpression(selectedRow));
                            pobjInvalidOperation = pobjInvalidOperation.Replace("%2", tempNew);
                            pobjInvalidOperation = pobjInvalidOperation.Replace("%3", selectedVariableType);
                            throw new InvalidOperationException(pobjInvalidOperation);
                        }
                        mSeqFileDoc.VariablesViewControl.DoInsertArrayElement();                       
                    }
                    else
                    {
                        if (selectedRow.AcceptsInsertions)
                        {
                            // The menu item carries the type name as its text and is only a
                            // vehicle for CreateNewVariableAndInsert; the using disposes it
                            // afterwards.
                            using (MenuItem menu = new MenuItem(mSelectedItem.MenuStructureName))
                            {
                                mSeqFileDoc.VariablesViewControl.CreateNewVariableAndInsert(menu, isArray, isNamedType);
                            }
                        }                         
                        else
                        {
                            // The checks below run in a fixed order and only the first match adds
                            // its reason, so each refusal gives one specific cause.
                            PropertyObject[] selectedPropObject = new PropertyObject[] { selectedRow.PropertyObject };
                            PropertyObject templateObject = selectedRow.PropertyObject.GetTypeDefinition("", (int)PropertyOptions.PropOption_NoOptions);
                            // A row counts as a named type when its type has a name or its type
                            // definition is itself a type definition.
                            bool isNamedTypeDef = !(selectedRow.PropertyObject.Type.TypeName == string.Empty) ||
                                                    ((templateObject != null) ? templateObject.IsTypeDefinition : false);
                            string pobjInvalidOperation = MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_INVALID_OPERATION");
                            pobjInvalidOperation += MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_INSERTION_ERROR");
                            if (selectedRow.PropertyObject == null || ((selectedRow.PropertyObject.GetFlags("", 0) & 1) != 0))
                            {
                                pobjInvalidOperation += MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_NOT_EDITABLE");
                            }
                            else if (isNamedTypeDef)
                            {
                                pobjInvalidOperation += MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_INSERTION_INTO_NAMED_TYPE");
                            }
                            else if (!(selectedRow.VariablesViewControl.OnCanEditFile(new EditingFileEventArgs(selectedRow, EditKinds.EDIT_ARRAY_INSERT_ELEMENT, selectedPropObject))))
                            {
                                pobjInvalidOperation += MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "FILE_NOT_EDITABLE");
                            }
                            else if (selectedRow.PropertyObject.GetPropertyObject("", (int)PropertyOptions.PropOption_NoOptions) is SequenceContext)
                            {
                                pobjInvalidOperation += MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_IS_SEQUENCE_CONTEXT");
                            }
                            else if (selectedRow.IsReferencedObject)
                            {
                                pobjInvalidOperation += MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_IS_REFERENCED_OBJECT");
                            }
                            else if (selectedRow.IsShared)
                            {
                                pobjInvalidOperation += MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_IS_SHARED");
                            }
                            else if (selectedRow.IsLocked)
                            {
                                pobjInvalidOperation += MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_IS_LOCKED");
                            }
                            else if (selectedRow.PropertyObject.IsTypeDefinition)
                            {
                                pobjInvalidOperation += MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_IS_TYPE_DEFINITION");
                            }
                            else if (selectedRow.IsAliasOrAliasArrayElement)
                            {
                                pobjInvalidOperation += MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "VARIABLE_IS_ALIAS");
                            }
                            else
                            {
                                // Used when none of the specific reasons apply.
                                pobjInvalidOperation += MiscUtil.RString(MainForm.GetTSEngine(), ResourceCategory, "INSERTION_NOT_ALLOWED");
                            }
                            string pobjExpression = GetPropertyObjectPathExpression(selectedRow);
                            pobjInvalidOperation = pobjInvalidOperation.Replace("%1", pobjExpression);
                            throw new InvalidOperationException(pobjInvalidOperation);
                        }
                    }
                }
                else
                {
                    // The variable goes at the end of the chosen group, so the focus is moved to
                    // that group's last row before the same create-and-insert call as above.
                    selectedRow = SetFocusAtEndOfGroup(dropGroup);
                    using (MenuItem menu = new MenuItem(mSelectedItem.MenuStructureName))
                    {
                        mSeqFileDoc.VariablesViewControl.CreateNewVariableAndInsert(menu, isArray, isNamedType);
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                // Only InvalidOperationException is caught and shown; any other exception
                // propagates to the caller.
                MainForm.DisplayException(ex);
            }
        }

        /// <summary>
        /// Builds the lookup expression of a row, shown in error messages, by walking from the row
        /// up through its parents and prefixing one segment per level. For example, the element at
        /// index 2 of an array "arr" under Locals gives "[2]", then "arr[2]" (no separator before
        /// '['), then "Locals.arr[2]".
        /// </summary>
        protected virtual string GetPropertyObjectPathExpression(VariablesViewData data)
        {
            string result = "";
            bool isObjectType = false;
            bool useNameAsIndex = false;
            VariablesViewData varData = data;
            PropertyObject propertyObject = (data.GetParentData() as VariablesViewData)?.PropertyObject;
            VariablesViewNet variablesView = new VariablesViewNet();
            // Decided once from the starting row's parent and applied to the whole walk: segments
            // are appended only when that parent is not a reference, and the result is wrapped in
            // "*( )".
            bool isParentReference = propertyObject != null && propertyObject.Type.ValueType == PropertyValueTypes.PropValType_Reference;
            while (varData != variablesView.Root)
            {
                // Tells whether this object's array elements are addressed by name rather than by
                // number.
                MiscUtil.GetPropertyObjectType(varData.PropertyObject, out isObjectType, out useNameAsIndex);
                bool hasNoParent = varData.PropertyObject.Parent == null;
                string str = string.Empty;
                if (!varData.IsArrayElement)
                {
                    str = varData.PropertyObject.Name;
                }
                else if (useNameAsIndex && varData.PropertyObject.Name != "")
                {
                    // Backslashes are doubled before quotes are escaped, so the backslash added
                    // for a quote is not doubled again; a name a"b becomes ["a\"b"].
                    str = "[\"" + varData.PropertyObject.Name.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"]";
                }
                else if (!hasNoParent)
                {
                    // Numbered elements take their index text from the parent array; an element
                    // with no parent adds no segment.
                    str = varData.PropertyObject.Parent.GetArrayIndex("", 0, varData.Index);
                }
                if (str != "" && !isParentReference)
                {
                    // A separator goes in only when something follows and it does not already
                    // start with an index bracket.
                    if (result != "" && result[0] != '[')
                    {
                        // The joining operator depends on the current level's own value type: "->"
                        // after a reference and "." otherwise.
                        if (varData.PropertyObject.Type.ValueType == PropertyValueTypes.PropValType_Reference)
                        {
                            result = "->" + result;
                        }
                        else
                        {
                            result = "." + result;
                        }
                    }
                    result = str + result;
                }
                varData = (varData.GetParentData() as VariablesViewData);
            }
            if (isParentReference)
            {
                result = "*(" + result + ")";
            }
            return result;
        }

        /// <summary>
        /// Moves the focus to the last row of the given group and returns the data of that row.
        /// </summary>
        private VariablesViewData SetFocusAtEndOfGroup(string newGroup)
        {
            // Example, assuming GetNumExpandedChildren counts child rows: Locals at row 0 with
            // expanded rows 1 and 2, Parameters at row 3. Starting on row 1 with target Locals,
            // the focus jumps to 0+2+1 = 3, Parameters has no GroupName so the walk stops, and the
            // step back returns row 2.
            VariablesViewData selectedData, group;
            bool appendToLastGroup = false;
            bool isLastGroup = false;
            int dataItemsCount;
            string currentGroup;
            WndPropertyPanel varPanel = mSeqFileDoc.VariablesViewControl.WndPropertyPanel;

            selectedData = mSeqFileDoc.VariablesViewControl.WndPropertyPanel.GetRowData(mSeqFileDoc.VariablesViewControl.FocusCellRow) as VariablesViewData;
            // Walks group by group from the focused row. Each pass jumps the focus past the
            // current top-level group: its row, plus its expanded children, plus one. The loop
            // stops once the target group has been passed and the next row is not a group member.
            // If the focus runs past the last line, it wraps to row 0, so the walk can continue
            // from the top when the target group lies above the start point; past the target
            // group it stays there, and the step back below lands on the last line.
            while (!isLastGroup)
            {
                currentGroup = string.IsNullOrEmpty(selectedData.GroupName) ? selectedData.Identifier : selectedData.GroupName;
                // Set once, the first time the walk enters the target group, and never cleared.
                if (newGroup == currentGroup && !appendToLastGroup)
                {
                    appendToLastGroup = true;
                }

                group = selectedData;
                // Climbs to the top-level group row, the one with an empty GroupName, so the jump
                // skips the whole group.
                while (!string.IsNullOrEmpty(group.GroupName))
                {
                    group = group.GetParentData() as VariablesViewData;
                }
                varPanel.FocusCellRow = group.GetRow() + group.GetNumExpandedChildren() + 1;
                selectedData = mSeqFileDoc.VariablesViewControl.WndPropertyPanel.GetRowData(mSeqFileDoc.VariablesViewControl.FocusCellRow) as VariablesViewData;

                if (appendToLastGroup)
                {
                    // A null row (past the end) or another top-level group row ends the walk once
                    // the target has been reached.
                    if (selectedData == null || string.IsNullOrEmpty(selectedData.GroupName))
                    {
                        isLastGroup = true;
                    }
                }
                
                dataItemsCount = varPanel.GetNumberOfLines();
                if (!isLastGroup && mSeqFileDoc.VariablesViewControl.FocusCellRow >= dataItemsCount)
                {
                    varPanel.FocusCellRow = 0;
                    selectedData = mSeqFileDoc.VariablesViewControl.WndPropertyPanel.GetRowData(0) as VariablesViewData;
                }
            }
            // Row 0 is never stepped back from, so the result is row 0 when the focus sits there.
            if (varPanel.FocusCellRow != 0)
            {
                varPanel.FocusCellRow -= 1;
            }
            selectedData = mSeqFileDoc.VariablesViewControl.WndPropertyPanel.GetRowData(mSeqFileDoc.VariablesViewControl.FocusCellRow) as VariablesViewData;
            return selectedData;
        }

        /// <summary>
        /// Inserts a copy of a template according to its sub type. The template object itself is
        /// never inserted, so the same template can be dropped again.
        /// </summary>
        private void QuickDropInsertTemplate(QuickDropItem itemToDrop)
        {
            int insertIndex;
            switch (itemToDrop.SubType)
            {
                case ItemType.Steps:
                    // Copy and generate a new unique step ID for the new step 
                    Step step = itemToDrop.Object.Clone("", CloneOptions) as Step;
                    // Uses the same drop index as plain steps and then focuses the steps list.
                    step.CreateNewUniqueStepId();
                    insertIndex = QuickDropGetStepDropIndex();
                    mSeqFileDoc.InsertStep(step, insertIndex, false);
                    mSeqFileDoc.ActiveControl = mSeqFileDoc.mStepsListContainer;
                    break;
                case ItemType.Sequences:
                    Sequence sequence = itemToDrop.Object.Clone("", CloneOptions) as Sequence;
                    // Unlike the new-sequence path, this checks the active sequence now instead of
                    // the launch-time flag; the copy goes after it, or first when there is none.
                    if (mSeqFileDoc.mSeqFileMgr.Sequence != null)
                    {
                        insertIndex = mSeqFileDoc.mSeqFileMgr.Sequence.SequenceIndex + 1;
                    }
                    else
                    {
                        insertIndex = 0;
                    }
                    // A clashing copy is renamed with GetUniqueSequenceName, for example "Test" to
                    // "Test_2".
                    if (mSeqFileDoc.SequenceFile.SequenceNameExists(sequence.Name))
                    {
                        sequence.Name = GetUniqueSequenceName(sequence.Name);
                    }
                    mSeqFileDoc.InsertSequence(sequence, insertIndex);
                    mSeqFileDoc.SelectNewActiveSequence(sequence, false);
                    mSeqFileDoc.ShowSequencesPane();
                    break;
                case ItemType.Variables:
                    VariablesViewData focusedItem = mSeqFileDoc.VariablesViewControl.WndPropertyPanel.GetRowData(mSeqFileDoc.VariablesViewControl.FocusCellRow) as VariablesViewData;
                    PropertyObject newItem = itemToDrop.Object.Clone("", CloneOptions) as PropertyObject;
                    // Same UI-to-identifier mapping as QuickDropInsertVariable, compared with the
                    // focused row's group.
                    string dropGroup = mVariableGroups[mQuickDropUI.SelectedVariableGroup.ToString()];
                    mCurrentSelectedGroup = string.IsNullOrEmpty(focusedItem.GroupName) ? focusedItem.Identifier : focusedItem.GroupName;
                    mSeqFileDoc.ShowVariablesPane();
                    if (mCurrentSelectedGroup != dropGroup)
                    {
                        focusedItem = SetFocusAtEndOfGroup(dropGroup);
                    }
                    // A group row, or a collapsed group that is the last row reached, is expanded
                    // and walked again, so the copy lands among its children rather than beside
                    // the group.
                    if (focusedItem.IsGroupName)
                    {
                        focusedItem.Expand();
                        focusedItem = SetFocusAtEndOfGroup(dropGroup);
                    }
                    VariablesViewData parentData = focusedItem.GetParentData() as VariablesViewData;
                    // The copy is inserted into the focused row's parent at the focused row's own
                    // index, after the parent adjusts the copy's name for insertion.
                    insertIndex = focusedItem.Index;
                    parentData.UpdateNameForInsert(newItem);
                    parentData.InsertPropertyObject(newItem, insertIndex);
                    break;
            }
        }

        /// <summary>
        /// Inserts a copy of the step prebuilt for the picked I/O configuration, with a new unique
        /// step ID so repeated drops do not share an ID. It uses the same position logic as plain
        /// steps and then focuses the steps list.
        /// </summary>
        private void QuickDropInsertIOConfigurationStep()
        {
            Step step = mSelectedItem.Object.Clone("", CloneOptions) as Step;
            step.CreateNewUniqueStepId();
            int insertIndex = QuickDropGetStepDropIndex();
            mSeqFileDoc.InsertStep(step, insertIndex, false);
            mSeqFileDoc.ActiveControl = mSeqFileDoc.mStepsListContainer;
        }

    }
        #endregion
}
