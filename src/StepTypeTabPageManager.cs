/*
 * Builds and maintains the step-type tabs of a step settings tab control for the currently
 * selected steps. For a step type, each string in its NI_Data.EditPanels array is parsed into an
 * assembly and class name. The assembly is found through the engine and loaded, and the class is
 * instantiated as an IStepTypeEditPanelSpecification; each of these stages is cached in its own
 * dictionary. RefreshContents turns the resulting specifications into tab pages, created on first
 * use and followed by a shared default panel when needed, then orders, shows and hides them
 * between one leading tab and the trailing tab. Load failures travel as EditPanelLoadException and
 * are reported once per step type, while GetTabs and GetEditSubsteps describe the selection as
 * small read-only records.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.Interop.UI.Support;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;


namespace SeqEdit
{
	/// <summary>
	/// Answers FindLocation by asking the visible type pages in turn. The tab control, translator
	/// and control data passed in are handed to every page it creates.
	/// </summary>
	class StepTypeTabPageManager : ISupportsFindLocation
	{
		public StepTypeTabPageManager(StepSettingsTabCtrl settingsTabCtrl, ITranslator translator, TSControlData controlData)
		{
			mSettingsTabCtrl = settingsTabCtrl;
			mTranslator = translator;
			mControlData = controlData;

			// A single default specification instance is reused, so mEditPanelTable holds at most
			// one default page.
			mDefaultEditPanelTabInfo = new DefaultStepTypeTabInfo(this);
		}

		public bool IsClosed
		{
			get { return mIsClosed; }
			set
			{
				// Only a real change reaches the pages, so assigning the current value again does
				// no work.
				if (mIsClosed != value) {
					mIsClosed = value;
					OnIsClosedChanged();
				}
			}
		}

		protected void OnIsClosedChanged()
		{
			// Pushes the flag to every tab in the type-tab range defined by NumTypeTabs.
			int numberOfTabs = NumTypeTabs;
			for (int stepTypeTabIndex = 0; stepTypeTabIndex < numberOfTabs; ++stepTypeTabIndex) {
				StepTypeTabPageCtrl stepPage = GetStepTypeTabPage(stepTypeTabIndex);
				stepPage.IsClosed = IsClosed;
			}
		}

		/// <summary>
		/// Creates hidden pages for the type's own edit panels ahead of time, without the default
		/// panel and without showing or ordering anything; RefreshContents later reuses them from
		/// mEditPanelTable.
		/// </summary>
		public void CreateStepTypePanel(StepType stepType)
		{
			CreatePanel(stepType);
		}

		void CreatePanel(string stepTypeName)
		{
			// A name that resolves to a definition other than a StepType is ignored.
			PropertyObject stepTypeDefinition = mControlData.Engine.GetTypeDefinition(stepTypeName);
			StepType stepType = stepTypeDefinition as StepType;
			if (stepType != null)
				CreatePanel(stepType);
		}

		void CreatePanel(StepType stepType)
		{
			var stepTypePanels = new List<IStepTypeEditPanelSpecification>();
			AddStepTypeEditPanels(stepTypePanels, stepType);

			foreach (var editPanelSpecification in stepTypePanels) {
				StepTypeTabPageCtrl editPanel;
				// Pages are keyed by specification instance, and instances are cached per class,
				// so step types naming the same class share one page.
				if (!mEditPanelTable.TryGetValue(editPanelSpecification, out editPanel)) {
					editPanel = CreateTypePage(editPanelSpecification);
					mEditPanelTable.Add(editPanelSpecification, editPanel);
				}
			}
		}

		public StepCollection SelectedSteps
		{
			get { return mControlData.StepSettingsControl.SelectedSteps; }
		}

		public void NotifySelectedStepsChanged()
		{
			OnStepSelectionChanged();
		}

		void OnStepSelectionChanged()
		{
			RefreshContents();
		}

		/// <summary>
		/// Builds the list in a fixed order, the step type's own panels first and the default panel
		/// last; InitializeTypeTabs then assigns tab positions in that order. A null step type
		/// yields an empty list, which hides every type tab.
		/// </summary>
		public void RefreshContents()
		{
			var stepTypePanels = new List<IStepTypeEditPanelSpecification>();
			AddStepTypeEditPanels(stepTypePanels, SelectedSteps.StepType);
			AddDefaultStepTypeEditPanel(stepTypePanels, SelectedSteps.StepType);
			InitializeTypeTabs(stepTypePanels);
		}

		public void RefreshAppearance()
		{
			// Only the first NumVisibleTypeTabs positions are refreshed, which relies on
			// InitializeTypeTabs having placed the shown tabs ahead of the hidden ones.
			int numberOfTabs = NumVisibleTypeTabs;
			for (int stepTypeTabIndex = 0; stepTypeTabIndex < numberOfTabs; ++stepTypeTabIndex) {
				StepTypeTabPageCtrl stepPage = GetStepTypeTabPage(stepTypeTabIndex);
				stepPage.RefreshAppearance();
			}
		}

		public Infragistics.Win.UltraWinTabControl.UltraTab FirstStepTypeTab
		{
			get
			{
				if (NumTypeTabs <= 0)
					return null;
				return GetStepTypeTab(0);
			}
		}

		Infragistics.Win.UltraWinTabControl.UltraTab GetStepTypeTab(int index)
		{
			var tab = mSettingsTabCtrl.VisibleTabs[sFirstTypeTabIndex + index];
			return tab;
		}

		StepTypeTabPageCtrl GetStepTypeTabPage(int index)
		{
			// The cast requires the tab at this position to carry a StepTypeTabPageCtrl, as
			// CreateTypePage sets up.
			return (StepTypeTabPageCtrl)GetStepTypeTab(index).TabPage;
		}

		int NumTypeTabs
		{
			// Excludes the leading tab and the one trailing tab: with 5 entries in VisibleTabs
			// this gives 5 - 1 - 1 = 3 type tabs, and with only the two fixed tabs it gives 0, so
			// FirstStepTypeTab returns null.
			get { return mSettingsTabCtrl.VisibleTabs.Count - 1 - sFirstTypeTabIndex; }
		}

		int NumVisibleTypeTabs
		{
			get
			{
				// Counts tabs in the type range whose Visible flag is set, which
				// InitializeTypeTabs sets only for shown panels.
				int visibleCount = 0;
				int numberOfTabs = NumTypeTabs;
				for (int stepTypeTabIndex = 0; stepTypeTabIndex < numberOfTabs; ++stepTypeTabIndex) {
					if (GetStepTypeTab(stepTypeTabIndex).Visible)
						visibleCount++;
				}

				return visibleCount;
			}
		}

		public List<StepTypeTabInformation> GetTabs()
		{
			// One entry per edit panel of the selected step type, without the default panel; the
			// list is empty when SelectedSteps.StepType is null.
			List<StepTypeTabInformation> tabs = new List<StepTypeTabInformation>();
			if (SelectedSteps.StepType != null)
			{
				List<IStepTypeEditPanelSpecification> editPanels = GetEditPanels(SelectedSteps.StepType);
				foreach (IStepTypeEditPanelSpecification panel in editPanels)
				{
					string iconName = panel.IconName;
					string textExpr = panel.TextExpr;
					// The step type name is the fallback label, kept when there is no expression
					// or when evaluating it throws a COMException.
					string text = SelectedSteps.StepType.Name;
					if (textExpr != null)
					{
						// Empty text expressions get accepted but can't be evaluated because
						// its an invalid property.
						SequenceContext context = (SequenceContext)SelectedSteps.EditManager.EditContext;
						try
						{
							// The expression is evaluated in the edit context of the selected
							// steps, and the result is read as a string.
							PropertyObject evaluatedText = (PropertyObject)context.AsPropertyObject().Evaluate(textExpr);
							text = evaluatedText.GetValString("", 0);
						}
						catch (System.Runtime.InteropServices.COMException)
						{
						}
					}

					tabs.Add(new StepTypeTabInformation(text, iconName));
				}
			}

			return tabs;
		}

		public void SelectTab(int tabIndex)
		{
			GetStepTypeTab(tabIndex).Selected = true;
		}

		public List<EditSubstepInformation> GetEditSubsteps()
		{
			List<EditSubstepInformation> editSubsteps = new List<EditSubstepInformation>();
			// Substeps are listed only when exactly one step is selected, so zero or several steps
			// give an empty list. In read-only mode a substep stays enabled only if it supports
			// read-only.
			bool readOnly = SelectedSteps.EditManager.ReadOnly;
			if (SelectedSteps.Count == 1)
			{
				string stepIconName = SelectedSteps[0].StepType.IconName;
				List<SubstepInformation> includedEditSubsteps = DefaultStepTypeSettingsCtrl.GetSubSteps(SelectedSteps);
				foreach (var subStep in includedEditSubsteps)
				{
					bool enabled = !readOnly || subStep.SupportsReadOnly;
					editSubsteps.Add(new EditSubstepInformation(subStep.ButtonText, enabled, stepIconName));
				}
			}

			return editSubsteps;
		}

		public void ExecuteEditSubstep(int index)
		{
			DefaultStepTypeSettingsCtrl.ExecuteEditSubstep(SelectedSteps, index);
		}

		void AddStepTypeEditPanels(List<IStepTypeEditPanelSpecification> stepTypePanels, StepType stepType)
		{
			// A null step type adds nothing.
			if (stepType != null)
			{
				List<IStepTypeEditPanelSpecification> editPanels = GetEditPanels(stepType);
				foreach (var editPanel in editPanels)
					stepTypePanels.Add(editPanel);
			}
		}

		List<IStepTypeEditPanelSpecification> GetEditPanels(StepType stepType)
		{
			List<IStepTypeEditPanelSpecification> editPanels;
			// Computed once per step type and cached, even when loading fails part way.
			if (!mStepTypeTable.TryGetValue(stepType, out editPanels))
			{
				editPanels = new List<IStepTypeEditPanelSpecification>();

				try
				{
					// A step type without the EditPanels property, or with an empty array, gets an
					// empty list.
					if (stepType.AsPropertyObject().Exists(kEditPanelsPath, 0))
					{
						PropertyObject editPanelsList = stepType.AsPropertyObject().GetPropertyObject(kEditPanelsPath, 0);
						if (editPanelsList.GetNumElements() > 0)
						{
							for (int index = 0; index < editPanelsList.GetNumElements(); ++index)
							{
								string specificationToken = editPanelsList.GetValStringByOffset(index, 0);
								IStepTypeEditPanelSpecification editPanelSpecification = GetEditPanelSpecification(specificationToken);
								// Repeated strings naming the same class resolve to the same
								// cached instance, so this keeps one entry per class.
								if (!editPanels.Contains(editPanelSpecification))
									editPanels.Add(editPanelSpecification);
							}
						}
					}
				}
				catch (EditPanelLoadException loadException)
				{
					// The template takes %1 for the step type name and %2 for the failure text.
					string stepTypeSettingsMessage = mTranslator.Translate("EDITPANEL_LOAD_ERROR", "STEP_SETTINGS_MSGS");
					stepTypeSettingsMessage = stepTypeSettingsMessage.Replace("%1", stepType.Name);
					stepTypeSettingsMessage = stepTypeSettingsMessage.Replace("%2", loadException.Message);
					MiscUtil.DisplayErrorMessage(mControlData.Engine, string.Empty, stepTypeSettingsMessage);
				}
				finally
				{
					// Because the add happens in finally, a step type with a bad entry keeps the
					// panels collected before it, and the error dialog is not shown for it again.
					mStepTypeTable.Add(stepType, editPanels);
				}
			}

			return editPanels;
		}

		IStepTypeEditPanelSpecification GetEditPanelSpecification(string editPanelSpecificationString)
		{
			// For example, "A.dll|N.P" splits into 2 parts and uses parts 0 and 1, while
			// "4|A.dll|N.P" splits into 3 and the scan matches the marker at 0, using parts 1 and
			// 2.
			var stepTypeSettingsSpecificationParts = editPanelSpecificationString.Split('|');

			// Parts should contain 2 or more strings.  If there are 2, they are assembly and type.  If 3, the first must
			// be type ("4") and the second and third are assembly and type.
			int assemblyIndex = -1, typeIndex = -1;
			if(stepTypeSettingsSpecificationParts.Length == 2)
			{
				// Old style assembly|type.
				assemblyIndex = 0;
				typeIndex = 1;
			}
			else
			{
				// Scan for 1st item=="type", 2nd item=assemblyName, 3rd item=className.
				for (int i = 0; i + 2 < stepTypeSettingsSpecificationParts.Length; i += 3)
				{
					string editPanelLocationType = stepTypeSettingsSpecificationParts[i];
					if (editPanelLocationType == kStepSettingsType_ExeTypeItem)
					{
						assemblyIndex = i + 1;
						typeIndex = i + 2;
						break;
					}
				}
			}

			if (assemblyIndex == -1)
			{
				string missingPartsMessage = mTranslator.Translate("INCORRECT_EDITPANELS_PROPERTY", "STEP_SETTINGS_MSGS");
				missingPartsMessage = missingPartsMessage.Replace("%1", editPanelSpecificationString);
				throw new EditPanelLoadException(missingPartsMessage);
			}

			string assemblyName = stepTypeSettingsSpecificationParts[assemblyIndex];
			string typeName = stepTypeSettingsSpecificationParts[typeIndex];

			Assembly assembly = GetAssembly(assemblyName);
			// Assembly.GetType returns null rather than throwing when the name is not found, and
			// that null becomes a translated EditPanelLoadException.
			Type editPanelSpecificationType = assembly.GetType(typeName);
			if (editPanelSpecificationType == null) {
				string noClassMessage = mTranslator.Translate("EDITPANEL_CLASS_NOT_FOUND", "STEP_SETTINGS_MSGS");
				noClassMessage = noClassMessage.Replace("%1", typeName);
				noClassMessage = noClassMessage.Replace("%2", assemblyName);
				throw new EditPanelLoadException(noClassMessage);
			}

			IStepTypeEditPanelSpecification stepSettingsSpecification = GetEditPanelSpecification(editPanelSpecificationType);
			return stepSettingsSpecification;
		}

		Assembly GetAssembly(string assemblyName)
		{
			Assembly assembly;
			// Assemblies are cached by name, ignoring case, and only after a successful load, so a
			// name that failed is searched for again on a later request.
			if (!mAssemblyTable.TryGetValue(assemblyName, out assembly)) {
				string assemblyPath;
				bool cancelRequested;
				// The engine searches for the file without prompting the user.
				bool found = mControlData.Engine.FindFile(assemblyName, out assemblyPath, out cancelRequested,
					FindFilePromptOptions.FindFile_PromptDisable, FindFileSearchListOptions.FindFile_AddDirToSrchList_Ask, false, null);
				if (!found) {
					string assemblyNotFoundMessage = mTranslator.Translate("ASSEMBLY_NOT_FOUND", "STEP_SETTINGS_MSGS");
					assemblyNotFoundMessage = assemblyNotFoundMessage.Replace("%1", assemblyName);
					throw new EditPanelLoadException(assemblyNotFoundMessage);
				}

				try {
					assembly = Assembly.LoadFrom(assemblyPath);
				}
				catch (Exception loadException) {
					// Any load failure is rewrapped with only its message kept, so the catch in
					// GetEditPanels handles it.
					throw new EditPanelLoadException(loadException.Message);
				}

				mAssemblyTable.Add(assemblyName, assembly);
			}

			return assembly;
		}

		IStepTypeEditPanelSpecification GetEditPanelSpecification(Type editPanelSpecificationType)
		{
			IStepTypeEditPanelSpecification stepTypeSettingsSpecification;
			// Cached per class, so each class is instantiated at most once per manager.
			if (!mTypeTable.TryGetValue(editPanelSpecificationType, out stepTypeSettingsSpecification)) {
				var stepTypeSettingsSpecificationInterfaceType = typeof(IStepTypeEditPanelSpecification);
				// The class must implement IStepTypeEditPanelSpecification; the message names the
				// class, its assembly and the expected interface.
				if (!stepTypeSettingsSpecificationInterfaceType.IsAssignableFrom(editPanelSpecificationType)) {
					string notInterfaceMessage = mTranslator.Translate("INCORRECT_EDITPANEL_TYPE", "STEP_SETTINGS_MSGS");
					notInterfaceMessage = notInterfaceMessage.Replace("%1", editPanelSpecificationType.Name);
					notInterfaceMessage = notInterfaceMessage.Replace("%2", editPanelSpecificationType.Assembly.FullName);
					notInterfaceMessage = notInterfaceMessage.Replace("%3", stepTypeSettingsSpecificationInterfaceType.AssemblyQualifiedName);
					throw new EditPanelLoadException(notInterfaceMessage);
				}

				try {
					// Activator.CreateInstance needs a public parameterless constructor; a missing
					// one, or a constructor that throws, ends in the catch below.
					stepTypeSettingsSpecification = Activator.CreateInstance(editPanelSpecificationType) as IStepTypeEditPanelSpecification;
				}
				catch (Exception creationException) {
					string creationExceptionMessage = mTranslator.Translate("ERROR_CREATING_TYPE_INSTANCE", "STEP_SETTINGS_MSGS");
					creationExceptionMessage = creationExceptionMessage.Replace("%1", editPanelSpecificationType.FullName);
					creationExceptionMessage = creationExceptionMessage.Replace("%2", creationException.Message);
					throw new EditPanelLoadException(creationExceptionMessage);
				}

				mTypeTable.Add(editPanelSpecificationType, stepTypeSettingsSpecification);
			}

			return stepTypeSettingsSpecification;
		}

		void AddDefaultStepTypeEditPanel(List<IStepTypeEditPanelSpecification> stepTypePanels, StepType stepType)
		{
			bool needsDefaultPanel = false;

			if (stepType != null) {
				// Reads the first selected step, so a non-null step type has to come with at least
				// one selected step.
				var firstSelectedStep = SelectedSteps[0];
				var substepMenuStructure = firstSelectedStep.GetEditSubstepMenuStructure();
				if (substepMenuStructure != null) {
					// The default panel is needed as soon as one edit-substep menu item has
					// HasEditPanel false; with no menu structure, or with every item true, it is
					// left out.
					var editSubstepItems = substepMenuStructure.GetPropertyObject(kMenuItemsPath, 0);
					for (int editSubstepIndex = 0; editSubstepIndex < editSubstepItems.GetNumElements(); editSubstepIndex++) {
						var substepItem = editSubstepItems.GetPropertyObjectByOffset(editSubstepIndex, 0);
						bool hasEditPanel = substepItem.GetValBoolean("HasEditPanel", 0);
						if (!hasEditPanel) {
							needsDefaultPanel = true;
							break;
						}
					}
				}
			}
			
			if (needsDefaultPanel)
				stepTypePanels.Add(mDefaultEditPanelTabInfo);
		}

		void InitializeTypeTabs(List<IStepTypeEditPanelSpecification> stepTypePanels)
		{
			// Shown tabs get consecutive visible positions, starting right after the leading tab.
			int currentTabIndex = sFirstTypeTabIndex;
			foreach (var editPanelSpecification in stepTypePanels) {
				StepTypeTabPageCtrl editPanel;
				if (!mEditPanelTable.TryGetValue(editPanelSpecification, out editPanel)) {
					editPanel = CreateTypePage(editPanelSpecification);
					mEditPanelTable.Add(editPanelSpecification, editPanel);
				}

				// A panel is hidden only when several steps are selected and it is an extended
				// specification with ShowOnMultiSelect false.
				bool needsHide = SelectedSteps.Count > 1 && (editPanelSpecification is StepTypeEditPanelTabInfoEx) && !((StepTypeEditPanelTabInfoEx)editPanelSpecification).ShowOnMultiSelect; 
				if (!needsHide) {
					editPanel.SetVisible(true);
					editPanel.Tab.VisibleIndex = currentTabIndex;
					currentTabIndex++;
					// Hidden pages are not told about the new selection.
					editPanel.NotifySelectedStepsChanged();
				}
				else {
					editPanel.SetVisible(false);
				}
			}

			// For example, with two panels shown, currentTabIndex ends at 3, so the loop below
			// hides type tabs from index 2 on that remain from earlier selections.
			int numberOfTypeTabs = NumTypeTabs;
			// Starts at the count of panels actually shown.
			for (int tabindex = currentTabIndex - sFirstTypeTabIndex; tabindex < numberOfTypeTabs; ++tabindex) {
				StepTypeTabPageCtrl editPanel = GetStepTypeTabPage(tabindex);
				editPanel.SetVisible(false);
			}
		}

		StepTypeTabPageCtrl CreateTypePage(IStepTypeEditPanelSpecification editPanelSpecification)
		{
			var tabCtrl = mSettingsTabCtrl;
			var stepTypeTab = new Infragistics.Win.UltraWinTabControl.UltraTab();
			var stepTypeTabPage = new StepTypeTabPageCtrl();
			stepTypeTabPage.Initialize(mTranslator, mControlData);
			// The name uses the tab count before the add, so it differs for each page created
			// while tabs are only ever added.
			stepTypeTabPage.Name = "TYPE" + tabCtrl.Tabs.Count;
			stepTypeTabPage.Size = mSettingsTabCtrl.TabPageSize;
			// Layout is suspended on both controls while the tab is wired up and added.
			stepTypeTabPage.SuspendLayout();
			tabCtrl.SuspendLayout();

			stepTypeTab.Text = "TYPE";
			stepTypeTab.TabPage = stepTypeTabPage;
			// New pages start hidden, and only InitializeTypeTabs shows them.
			stepTypeTab.Visible = false;
			tabCtrl.Controls.Add(stepTypeTabPage);
			tabCtrl.Tabs.Add(stepTypeTab);
			// The Properties tab stays last, after every type tab, hidden ones too.
			stepTypeTab.VisibleIndex = tabCtrl.Tabs.Count - 2;

			stepTypeTabPage.Visible = false;
			stepTypeTabPage.ResumeLayout(false);
			tabCtrl.ResumeLayout(false);

			stepTypeTabPage.EditPanelSpecification = editPanelSpecification;

			return stepTypeTabPage;
		}

		public LocationSpec FindLocation(string lookupString, PropertyObjectElements element)
		{
			LocationSpec location = null;
			// Searches only the first NumVisibleTypeTabs positions and returns the first non-null
			// result, or null when no page matches.
			int numVisibleTypeTabs = NumVisibleTypeTabs;
			for (int typeIndex = 0; typeIndex < numVisibleTypeTabs; typeIndex++)
			{
				StepTypeTabPageCtrl typeTabPage = GetStepTypeTabPage(typeIndex);
				location = typeTabPage.FindLocation(lookupString, element);
				if (location != null)
					break;
			}
			return location;
		}

		/// <summary>
		/// Carries a translated, user-facing message, which GetEditPanels catches and shows in an
		/// error dialog.
		/// </summary>
		public class EditPanelLoadException : Exception
		{
			public EditPanelLoadException(string message)
				: base(message)
			{
			}
		}

		const string kEditPanelsPath = "NI_Data.EditPanels";
		const string kStepSettingsType_ExeTypeItem = "4";
		const string kMenuItemsPath = "MenuItems";

		/// <summary>
		/// One tab comes before the type tabs, and every type-tab index is offset by it.
		/// </summary>
		static int sFirstTypeTabIndex = 1;

		/// <summary>
		/// These caches live as long as the manager: loaded assemblies by name ignoring case,
		/// specification lists per step type, tab pages per specification instance, and
		/// specification instances per class.
		/// </summary>
		Dictionary<string, Assembly> mAssemblyTable = new Dictionary<string, Assembly>(StringComparer.OrdinalIgnoreCase);
		Dictionary<StepType, List<IStepTypeEditPanelSpecification>> mStepTypeTable = new Dictionary<StepType, List<IStepTypeEditPanelSpecification>>();
		Dictionary<IStepTypeEditPanelSpecification, StepTypeTabPageCtrl> mEditPanelTable = new Dictionary<IStepTypeEditPanelSpecification, StepTypeTabPageCtrl>();
		Dictionary<Type, IStepTypeEditPanelSpecification> mTypeTable = new Dictionary<Type, IStepTypeEditPanelSpecification>();

		StepSettingsTabCtrl mSettingsTabCtrl;
		ITranslator mTranslator;
		TSControlData mControlData;
		bool mIsClosed;
		DefaultStepTypeTabInfo mDefaultEditPanelTabInfo;
	}

	/// <summary>
	/// Read-only description of one edit substep, as GetEditSubsteps reports it.
	/// </summary>
	public class EditSubstepInformation
	{
		public EditSubstepInformation(string text, bool enabled, string iconName)
		{
			mText = text;
			mEnabled = enabled;
			mIconName = iconName;
		}

		public string Text
		{
			get { return mText; }
		}

		public bool Enabled
		{
			get { return mEnabled; }
		}

		public string IconName
		{
			get { return mIconName; }
		}

		private string mText;
		private bool mEnabled;
		private string mIconName;
	}

	/// <summary>
	/// Read-only label and icon for one step-type tab, as GetTabs builds it.
	/// </summary>
	public class StepTypeTabInformation
	{
		public StepTypeTabInformation(string text, string iconName)
		{
			mText = text;
			mIconName = iconName;
		}

		public string Text
		{
			get { return mText; }
		}

		public string IconName
		{
			get { return mIconName; }
		}

		private string mText;
		private string mIconName;
	}
}
