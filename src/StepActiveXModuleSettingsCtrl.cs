/*
 * Provides a Windows Forms panel for editing the automation call settings of the selected steps:
 * the server, the object reference expression, the class and interface, the action, the member,
 * the create-object option and a grid of call parameters. The settings form a cascade. Server
 * selection fills the class list, the class fills the action list, and the action and class
 * together fill the member list. Each CommittingValue handler first clears the values downstream
 * of its control, and each CommittedValue handler then refills the downstream lists and records
 * the current settings. RefreshContents rebuilds everything from the selected steps; while it
 * runs, mRefreshingContents suppresses the message boxes that the fill methods would otherwise
 * show. The last edited settings are kept in mLastConfiguration, and NotifyOfInsertStep applies
 * them to a newly inserted step that still has default settings.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.Controls;
using NationalInstruments.TestStand.Interop.UI;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;
using DragonNet;
using InputWindow = DragonNet.InputWindow;
using TSComboBox = NationalInstruments.TestStand.SeqEdit.Support.TSComboBox;
using TSComboBoxItem = NationalInstruments.TestStand.SeqEdit.Support.TSComboBoxItem;

namespace SeqEdit
{
	/// <summary>
	/// Settings panel for steps whose module is an ActiveX module. Initialize binds each editing
	/// control to a property specifier, so control values map onto step properties instead of being
	/// copied by hand.
	/// </summary>
	internal class StepActiveXModuleSettingsCtrl : ModuleUI.StepModuleSettingsCtrlBase, IHelpSupport
	{
		/// <summary>
		/// Item data attached to each class combo entry. It pairs the coclass with the interface
		/// whose members are listed; the coclass is null for entries that name a bare interface.
		/// </summary>
		private class ClassData
		{
			public ActiveXCoClass mCoClass;
			public ActiveXInterface mInterface;

			public ClassData(ActiveXCoClass coClass, ActiveXInterface itf)
			{
				mCoClass = coClass;
				mInterface = itf;
			}
		}
		/// <summary>
		/// Snapshot of the server id, object reference expression, class and interface names and
		/// create flag. NotifyOfInsertStep uses it to carry the last edited settings onto a newly
		/// inserted step.
		/// </summary>
		private class ActiveXCallConfiguration
		{
			public string mServerId = "";
			public string mObjectReference = "";
			public StepActiveXModuleSettingsCtrl.CoClassAndInterfaceName mCoClassAndInterfaceName = StepActiveXModuleSettingsCtrl.CoClassAndInterfaceName.EmptyValue;
			public bool mCreateObject;

			/// <summary>
			/// Reached only through GetDefaultConfiguration, so a default instance holds empty
			/// strings, CoClassAndInterfaceName.EmptyValue and false; NotifyOfInsertStep compares
			/// against exactly these values.
			/// </summary>
			private ActiveXCallConfiguration()
			{
			}
			/// <summary>
			/// Copies each of the four fields from rhs.
			/// </summary>
			public ActiveXCallConfiguration(ActiveXCallConfiguration rhs)
			{
				mServerId = rhs.mServerId;
				mObjectReference = rhs.mObjectReference;
				mCoClassAndInterfaceName = rhs.mCoClassAndInterfaceName;
				mCreateObject = rhs.mCreateObject;
			}
			public ActiveXCallConfiguration(string serverId, string objectReference, string coClassName, string interfaceName, bool createObject)
			{
				mServerId = serverId;
				mObjectReference = objectReference;
				mCoClassAndInterfaceName = new CoClassAndInterfaceName(coClassName, interfaceName);
				mCreateObject = createObject;
			}
			/// <summary>
			/// Returns a fresh default instance on every call, so callers can compare against it
			/// with Equals.
			/// </summary>
			public static ActiveXCallConfiguration GetDefaultConfiguration()
			{
				return new ActiveXCallConfiguration();
			}

			/// <summary>
			/// Value equality over all four fields. The server ids are compared with string.Equals,
			/// which is ordinal and case-sensitive.
			/// </summary>
			public override bool Equals(object obj)
			{
				// Reference shortcut for comparing an instance with itself.
				if (this == obj) return true;
				ActiveXCallConfiguration cfg = obj as ActiveXCallConfiguration;
				if (cfg == null) return false;
				// The class and interface part relies on CoClassAndInterfaceName.Equals comparing
				// both name strings.
				return mServerId.Equals(cfg.mServerId) && mCoClassAndInterfaceName.Equals(cfg.mCoClassAndInterfaceName) &&
					mObjectReference.Equals(cfg.mObjectReference) && mCreateObject == cfg.mCreateObject;
			}

			public override int GetHashCode()
			{
				return base.GetHashCode ();
			}
		}

		/// <summary>
		/// Created in InitializeParameterPanel; binds each ColumnId column of mParameters to a cell
		/// binder for the call parameters.
		/// </summary>
		private ActiveXPropertyPanelManager mPropertyPanelManager;
		private System.ComponentModel.IContainer components;
		private PropertyPanelControl mParameters;
		private TSLabel mServerLabel;
		private TSComboBox mServerCombo;
		private TSExprTextBox mObjRefExpr;
		private TSLabel mObjRefLabel;
		private TSLabel mClassLabel;
		private TSComboBox mActionCombo;
		private TSComboBox mMemberCombo;
		/// <summary>
		/// Invariant-culture, case-insensitive comparer used to match server ids against the MRU
		/// list, mNiServerIds and AdapterApiGuid, so ids that differ only in letter case still
		/// match.
		/// </summary>
		private IComparer mServerIdComparer = new CaseInsensitiveComparer(System.Globalization.CultureInfo.InvariantCulture);
		/// <summary>
		/// Set in Initialize and cleared in Dispose.
		/// </summary>
		private ActiveXAdapter mAdapter;
		/// <summary>
		/// Adapter configuration read from Engine.ConfigFile; holds the server MRU list under
		/// ServerIdMruLookupString.
		/// </summary>
		private AdapterCfg mAdapterCfg;
		/// <summary>
		/// True only while RefreshContents runs. FillActionComboBox and FillClassComboBox check it
		/// to skip the message boxes they show on user-driven changes.
		/// </summary>
		private bool mRefreshingContents;
		/// <summary>
		/// Member name captured in mActionCombo_CommittingValue so that mActionCombo_CommittedValue
		/// can reselect it under the new action type.
		/// </summary>
		private string mLastMemberName;
		private TSComboBox mClassCombo;
		/// <summary>
		/// Adapter setting in force at the last server list fill; RefreshContents refills the list
		/// when the adapter setting no longer matches it.
		/// </summary>
		private bool mShowActiveXControls;
		/// <summary>
		/// Holds the three GUID constants, added in Initialize. Servers with these ids that are not
		/// already in the MRU list are placed in the top group of the server combo.
		/// </summary>
		private ArrayList mNiServerIds = new ArrayList();
		/// <summary>
		/// Servers.RefreshCount at the last fill. A larger count seen later makes RefreshContents
		/// refill the list and reload the selected type library.
		/// </summary>
		private int mServerRefreshCount;
		/// <summary>
		/// True only during RefreshServersAndPrototype. It makes RefreshContents also refresh the
		/// server collection and reload the call settings and the prototype.
		/// </summary>
		private bool mRefreshingServersAndPrototype;

		/// <summary>
		/// Key of the server MRU string array in the adapter configuration; AddToServerMruList
		/// keeps at most MaxServerMruSize entries under it.
		/// </summary>
		private const string ServerIdMruLookupString = "_AutomationAdp_ServerMRUList";
		private const int MaxServerMruSize = 5;
		private const string TSApiGuid = "{B2794EF3-C0B6-11D0-939C-0020AF68E893}";
		private const string AdapterApiGuid = "{EF21FE18-AC69-42da-AFBA-673D73B93C2F}";
		private const string SessionMgrApiGuid = "{8AB74EE0-6C57-11D3-8DE1-006097053485}";

		/// <summary>
		/// Bit masks tested against the flag values reported for libraries, types, interface
		/// implementations and functions. The two Ofn masks are passed to the file dialog in
		/// mBrowserButton_Click.
		/// </summary>
		private const int LibFlagRestricted = 0x1;
		private const int LibFlagControl = 0x2;
		private const int TypeFlagCanCreate = 0x2;
		private const int TypeFlagDual = 0x40;
		private const int TypeFlagDispatchable = 0x1000;
		private const int ImplTypeFlagSource = 0x2;
		private const int ImplTypeFlagRestricted = 0x4;
		private const int FuncFlagRestricted = 0x1;
		private const int OfnHideReadOnly = 0x4;
		private const int OfnFileMustExist = 0x1000;

		/// <summary>
		/// Prompt texts for the member combo, swapped by RefreshMemberComboUnspecifiedValueText
		/// according to the selected action.
		/// </summary>
		private string mSelectMethod;
		private string mSelectProperty;
		/// <summary>
		/// Translated format for server combo entries; AddToServerCombo replaces %1 with the
		/// display name and %2 with the version string.
		/// </summary>
		private string mServerFormatString;
		private TSCheckBox mCreateObjectCheckBox;
		private TSButton mBrowseTypeLibButton;
		private TSButton mServerInfoButton;
		private TSButton mRefreshButton;
		private TSButton mClassHelpButton;
		private TSButton mMemberHelpButton;
		private TSButton mCreateOptionsButton;
		/// <summary>
		/// Id returned by NewModelessForm for the create options panel; stays -1 until Initialize
		/// runs.
		/// </summary>
		private int mCreateOptionsPanelId = -1;
		private TSErrorProvider mMemberNameErrorProvider;
		/// <summary>
		/// Settings of the last committed edit, updated by StoreConfiguration after each committed
		/// change.
		/// </summary>
		private ActiveXCallConfiguration mLastConfiguration = ActiveXCallConfiguration.GetDefaultConfiguration();

		public StepActiveXModuleSettingsCtrl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Releases the designer components and drops the references to the adapter and its
		/// configuration before the base class disposes.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
					components.Dispose();
				mAdapter = null;
				mAdapterCfg = null;
			}

			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepActiveXModuleSettingsCtrl));
			this.mParameters = new NationalInstruments.TestStand.SeqEdit.Support.PropertyPanelControl();
			this.mServerLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mServerCombo = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
			this.mObjRefExpr = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
			this.mObjRefLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mClassLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
			this.mClassCombo = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
			this.mActionCombo = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
			this.mMemberCombo = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
			this.mCreateObjectCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
			this.mBrowseTypeLibButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mServerInfoButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mRefreshButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mClassHelpButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mMemberHelpButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mCreateOptionsButton = new NationalInstruments.TestStand.SeqEdit.Support.TSButton();
			this.mMemberNameErrorProvider = new NationalInstruments.TestStand.SeqEdit.Support.TSErrorProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.mServerCombo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mObjRefExpr)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mClassCombo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mActionCombo)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.mMemberCombo)).BeginInit();
			this.SuspendLayout();
			// 
			// mParameters
			// 
			this.mParameters.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mParameters.BackColor = System.Drawing.SystemColors.Window;
			this.mParameters.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.mParameters.Location = new System.Drawing.Point(8, 113);
			this.mParameters.Name = "mParameters";
			this.mParameters.ScrollPosition = new System.Drawing.Point(0, 0);
			this.mParameters.Size = new System.Drawing.Size(736, 109);
			this.mParameters.TabIndex = 16;
			// 
			// mServerLabel
			// 
			this.mServerLabel.Location = new System.Drawing.Point(8, 13);
			this.mServerLabel.Name = "mServerLabel";
			this.mServerLabel.Size = new System.Drawing.Size(132, 13);
			this.mServerLabel.TabIndex = 0;
			this.mServerLabel.Text = "AUTOMATION_SERVER:";
			// 
			// mServerCombo
			// 
			this.mServerCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mServerCombo.CommandDescription = "SELECT_SERVER";
			this.mServerCombo.HighlightNonDefaultValues = false;
			this.mServerCombo.Location = new System.Drawing.Point(176, 10);
			this.mServerCombo.Name = "mServerCombo";
			this.mServerCombo.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mServerCombo.OcxState")));
			this.mServerCombo.Size = new System.Drawing.Size(386, 19);
			this.mServerCombo.TabIndex = 1;
			this.mServerCombo.CommittedValue += new System.EventHandler(this.mServerCombo_CommittedValue);
			this.mServerCombo.CommittingValue += new System.ComponentModel.CancelEventHandler(this.mServerCombo_CommittingValue);
			this.mServerCombo.LostFocus += new System.EventHandler(this.mServerCombo_LostFocus);
			// 
			// mObjRefExpr
			// 
			this.mObjRefExpr.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mObjRefExpr.CommandDescription = "EDIT_OBJECT_REFERENCE";
			this.mObjRefExpr.DisplayString = "";
			this.mObjRefExpr.Location = new System.Drawing.Point(176, 35);
			this.mObjRefExpr.Name = "mObjRefExpr";
			this.mObjRefExpr.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mObjRefExpr.OcxState")));
			this.mObjRefExpr.Size = new System.Drawing.Size(386, 19);
			this.mObjRefExpr.TabIndex = 6;
			this.mObjRefExpr.CommittedValue += new System.EventHandler(this.mObjRefExpr_CommittedValue);
			// 
			// mObjRefLabel
			// 
			this.mObjRefLabel.Location = new System.Drawing.Point(8, 38);
			this.mObjRefLabel.Name = "mObjRefLabel";
			this.mObjRefLabel.Size = new System.Drawing.Size(122, 13);
			this.mObjRefLabel.TabIndex = 5;
			this.mObjRefLabel.Text = "OBJECT_REFERENCE:";
			// 
			// mClassLabel
			// 
			this.mClassLabel.Location = new System.Drawing.Point(8, 63);
			this.mClassLabel.Name = "mClassLabel";
			this.mClassLabel.Size = new System.Drawing.Size(91, 13);
			this.mClassLabel.TabIndex = 7;
			this.mClassLabel.Text = "OBJECT_CLASS:";
			// 
			// mClassCombo
			// 
			this.mClassCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mClassCombo.CommandDescription = "SELECT_CLASS";
			this.mClassCombo.HighlightNonDefaultValues = false;
			this.mClassCombo.Location = new System.Drawing.Point(176, 60);
			this.mClassCombo.Name = "mClassCombo";
			this.mClassCombo.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mClassCombo.OcxState")));
			this.mClassCombo.Size = new System.Drawing.Size(386, 19);
			this.mClassCombo.TabIndex = 8;
			this.mClassCombo.CommittedValue += new System.EventHandler(this.mClassCombo_CommittedValue);
			this.mClassCombo.CommittingValue += new System.ComponentModel.CancelEventHandler(this.mClassCombo_CommittingValue);
			// 
			// mActionCombo
			// 
			this.mActionCombo.CommandDescription = "SELECT_ACTION";
			this.mActionCombo.HighlightNonDefaultValues = false;
			this.mActionCombo.Location = new System.Drawing.Point(8, 85);
			this.mActionCombo.Name = "mActionCombo";
			this.mActionCombo.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mActionCombo.OcxState")));
			this.mActionCombo.Size = new System.Drawing.Size(160, 19);
			this.mActionCombo.TabIndex = 12;
			this.mActionCombo.CommittedValue += new System.EventHandler(this.mActionCombo_CommittedValue);
			this.mActionCombo.CommittingValue += new System.ComponentModel.CancelEventHandler(this.mActionCombo_CommittingValue);
			// 
			// mMemberCombo
			// 
			this.mMemberCombo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.mMemberCombo.CommandDescription = "SELECT_MEMBER";
			this.mMemberCombo.HighlightNonDefaultValues = false;
			this.mMemberCombo.Location = new System.Drawing.Point(176, 85);
			this.mMemberCombo.Name = "mMemberCombo";
			this.mMemberCombo.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mMemberCombo.OcxState")));
			this.mMemberCombo.Size = new System.Drawing.Size(386, 19);
			this.mMemberCombo.TabIndex = 13;
			this.mMemberCombo.CommittedValue += new System.EventHandler(this.mMemberCombo_CommittedValue);
			this.mMemberCombo.CommittingValue += new System.ComponentModel.CancelEventHandler(this.mMemberCombo_CommittingValue);
			// 
			// mCreateObjectCheckBox
			// 
			this.mCreateObjectCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mCreateObjectCheckBox.CommandDescription = "CHANGE_CREATE_OBJECT";
			this.mCreateObjectCheckBox.Location = new System.Drawing.Point(598, 61);
			this.mCreateObjectCheckBox.Name = "mCreateObjectCheckBox";
			this.mCreateObjectCheckBox.Size = new System.Drawing.Size(116, 17);
			this.mCreateObjectCheckBox.TabIndex = 10;
			this.mCreateObjectCheckBox.Text = "CREATE_OBJECT";
			this.mCreateObjectCheckBox.UseVisualStyleBackColor = true;
			this.mCreateObjectCheckBox.CommittedValue += new System.EventHandler(this.mCreateObjectCheckBox_CommittedValue);
			// 
			// mBrowseTypeLibButton
			// 
			this.mBrowseTypeLibButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mBrowseTypeLibButton.CommandDescription = "BROWSE_FOR_TYPELIB";
			this.mBrowseTypeLibButton.ImageKey = "BROWSE";
			this.mBrowseTypeLibButton.Location = new System.Drawing.Point(568, 7);
			this.mBrowseTypeLibButton.MaximumSize = new System.Drawing.Size(24, 24);
			this.mBrowseTypeLibButton.MinimumSize = new System.Drawing.Size(24, 24);
			this.mBrowseTypeLibButton.Name = "mBrowseTypeLibButton";
			this.mBrowseTypeLibButton.Size = new System.Drawing.Size(24, 24);
			this.mBrowseTypeLibButton.TabIndex = 2;
			this.mBrowseTypeLibButton.Text = "B";
			this.mBrowseTypeLibButton.ToolTipText = "BROWSE_FOR_TYPELIB";
			this.mBrowseTypeLibButton.UseVisualStyleBackColor = true;
			this.mBrowseTypeLibButton.Click += new System.EventHandler(this.mBrowserButton_Click);
			// 
			// mServerInfoButton
			// 
			this.mServerInfoButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mServerInfoButton.CommandDescription = "SERVER_INFORMATION";
			this.mServerInfoButton.ImageKey = "HELP";
			this.mServerInfoButton.Location = new System.Drawing.Point(598, 7);
			this.mServerInfoButton.MaximumSize = new System.Drawing.Size(24, 24);
			this.mServerInfoButton.MinimumSize = new System.Drawing.Size(24, 24);
			this.mServerInfoButton.Name = "mServerInfoButton";
			this.mServerInfoButton.Size = new System.Drawing.Size(24, 24);
			this.mServerInfoButton.TabIndex = 3;
			this.mServerInfoButton.Text = "S";
			this.mServerInfoButton.ToolTipText = "SERVER_INFORMATION";
			this.mServerInfoButton.UseVisualStyleBackColor = true;
			this.mServerInfoButton.Click += new System.EventHandler(this.mServerInfoButton_Click);
			// 
			// mRefreshButton
			// 
			this.mRefreshButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mRefreshButton.CommandDescription = "RELOAD_PROTOTYPE";
			this.mRefreshButton.ImageKey = "REFRESH";
			this.mRefreshButton.Location = new System.Drawing.Point(628, 7);
			this.mRefreshButton.MaximumSize = new System.Drawing.Size(24, 24);
			this.mRefreshButton.MinimumSize = new System.Drawing.Size(24, 24);
			this.mRefreshButton.Name = "mRefreshButton";
			this.mRefreshButton.Size = new System.Drawing.Size(24, 24);
			this.mRefreshButton.TabIndex = 4;
			this.mRefreshButton.Text = "R";
			this.mRefreshButton.ToolTipText = "RELOAD_SERVERS_AND_MEMBER";
			this.mRefreshButton.UseVisualStyleBackColor = true;
			this.mRefreshButton.Click += new System.EventHandler(this.mRefreshButton_Click);
			// 
			// mClassHelpButton
			// 
			this.mClassHelpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mClassHelpButton.CommandDescription = "CLASS_HELP";
			this.mClassHelpButton.ImageKey = "HELP";
			this.mClassHelpButton.Location = new System.Drawing.Point(568, 57);
			this.mClassHelpButton.MaximumSize = new System.Drawing.Size(24, 24);
			this.mClassHelpButton.MinimumSize = new System.Drawing.Size(24, 24);
			this.mClassHelpButton.Name = "mClassHelpButton";
			this.mClassHelpButton.Size = new System.Drawing.Size(24, 24);
			this.mClassHelpButton.TabIndex = 9;
			this.mClassHelpButton.Text = "C";
			this.mClassHelpButton.ToolTipText = "CLASS_HELP";
			this.mClassHelpButton.UseVisualStyleBackColor = true;
			this.mClassHelpButton.Click += new System.EventHandler(this.mClassHelpButton_Click);
			// 
			// mMemberHelpButton
			// 
			this.mMemberHelpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mMemberHelpButton.CommandDescription = "MEMBER_HELP";
			this.mMemberHelpButton.ImageKey = "HELP";
			this.mMemberHelpButton.Location = new System.Drawing.Point(568, 82);
			this.mMemberHelpButton.MaximumSize = new System.Drawing.Size(24, 24);
			this.mMemberHelpButton.MinimumSize = new System.Drawing.Size(24, 24);
			this.mMemberHelpButton.Name = "mMemberHelpButton";
			this.mMemberHelpButton.Size = new System.Drawing.Size(24, 24);
			this.mMemberHelpButton.TabIndex = 14;
			this.mMemberHelpButton.Text = "M";
			this.mMemberHelpButton.ToolTipText = "MEMBER_HELP";
			this.mMemberHelpButton.UseVisualStyleBackColor = true;
			this.mMemberHelpButton.Click += new System.EventHandler(this.mMemberHelp_Click);
			// 
			// mCreateOptionsButton
			// 
			this.mCreateOptionsButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.mCreateOptionsButton.CommandDescription = "CREATE_OPTIONS";
			this.mCreateOptionsButton.ImageKey = "CREATE";
			this.mCreateOptionsButton.Location = new System.Drawing.Point(720, 57);
			this.mCreateOptionsButton.MaximumSize = new System.Drawing.Size(24, 24);
			this.mCreateOptionsButton.MinimumSize = new System.Drawing.Size(24, 24);
			this.mCreateOptionsButton.Name = "mCreateOptionsButton";
			this.mCreateOptionsButton.Size = new System.Drawing.Size(24, 24);
			this.mCreateOptionsButton.TabIndex = 11;
			this.mCreateOptionsButton.Text = "O";
			this.mCreateOptionsButton.ToolTipText = "CREATE_OPTIONS";
			this.mCreateOptionsButton.UseVisualStyleBackColor = true;
			this.mCreateOptionsButton.Click += new System.EventHandler(this.mCreateOptionsButton_Click);
			// 
			// mMemberNameErrorProvider
			// 
			this.mMemberNameErrorProvider.BlinkingRate = 250;
			this.mMemberNameErrorProvider.CommandDescription = "RELOAD_PROTOTYPE";
			this.mMemberNameErrorProvider.ControlName = "mMemberNameErrorProvider";
			this.mMemberNameErrorProvider.Press += new System.EventHandler(this.mMemberNameErrorProvider_Press);
			// 
			// StepActiveXModuleSettingsCtrl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScrollMinSize = new System.Drawing.Size(490, 180);
			this.Controls.Add(this.mCreateOptionsButton);
			this.Controls.Add(this.mMemberHelpButton);
			this.Controls.Add(this.mClassHelpButton);
			this.Controls.Add(this.mRefreshButton);
			this.Controls.Add(this.mServerInfoButton);
			this.Controls.Add(this.mBrowseTypeLibButton);
			this.Controls.Add(this.mCreateObjectCheckBox);
			this.Controls.Add(this.mMemberCombo);
			this.Controls.Add(this.mActionCombo);
			this.Controls.Add(this.mClassCombo);
			this.Controls.Add(this.mClassLabel);
			this.Controls.Add(this.mObjRefLabel);
			this.Controls.Add(this.mObjRefExpr);
			this.Controls.Add(this.mServerCombo);
			this.Controls.Add(this.mServerLabel);
			this.Controls.Add(this.mParameters);
			this.Name = "StepActiveXModuleSettingsCtrl";
			this.ResourceStringCategory = "STEP_MODULE_ACTIVEX_SETTINGS";
			((System.ComponentModel.ISupportInitialize)(this.mServerCombo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mObjRefExpr)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mClassCombo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mActionCombo)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.mMemberCombo)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Order matters here. mAdapterCfg, mNiServerIds and mAdapter are all read by
		/// FillServerComboBox, so they are set before it runs. InitializeParameterPanel creates
		/// mPropertyPanelManager, which RefreshContents uses.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();

			// The designer gives the buttons one-letter texts; these are cleared so that only the
			// images assigned next are shown.
			mBrowseTypeLibButton.Text = "";
			mServerInfoButton.Text = "";
			mRefreshButton.Text = "";
			mClassHelpButton.Text = "";
			mMemberHelpButton.Text = "";
			mCreateOptionsButton.Text = "";

			mBrowseTypeLibButton.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_Browse.ico"];
			mServerInfoButton.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_Help.ico"];
			mRefreshButton.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_Refresh.ico"];
			mClassHelpButton.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_Help.ico"];
			mMemberHelpButton.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_Help.ico"];
			mCreateOptionsButton.Image = TSImages.ImageList.Images["NI_SequenceEditor\\StepSettings\\ni_Constructor.ico"];

			// The error icon sits to the right of the member help button; UpdateErrorProvider sets
			// its message.
			mMemberNameErrorProvider.Initialize(Translator);
			mMemberNameErrorProvider.SetIconAlignment(mMemberHelpButton, ErrorIconAlignment.MiddleRight);

			// Server ids match regardless of letter case, consistent with mServerIdComparer.
			mServerCombo.CaseSensitive = false;

			mAdapterCfg = new AdapterCfg(Engine.ConfigFile);

			// These ids are matched in FillServerComboBox to lift these servers into the top group
			// of the list.
			mNiServerIds.Add(TSApiGuid);
			mNiServerIds.Add(AdapterApiGuid);
			mNiServerIds.Add(SessionMgrApiGuid);

			// The direct cast throws if the adapter found under this key name is not an
			// ActiveXAdapter.
			mAdapter = (ActiveXAdapter) Engine.GetAdapterByKeyName("Automation Adapter");

			// The converter turns any typed text into EmptyValue, so free text typed into the
			// class combo never names a class.
			mClassCombo.ValueConverter = new ClassComboBoxValueConverter();

			// Each control reads and writes step data through its specifier; the class combo and
			// the create checkbox use the nested specifiers defined below.
			mServerCombo.PropertySpecifier = ActiveXModuleCollection.ServerIdSpecifier;
			mObjRefExpr.PropertySpecifier = ActiveXModuleCollection.ActiveXReferenceExprSpecifier;
			mClassCombo.PropertySpecifier = new CoClassAndInterfaceNameSpecifier();
			mActionCombo.PropertySpecifier = ActiveXModuleCollection.MemberTypeSpecifier;
			mMemberCombo.PropertySpecifier = ActiveXModuleCollection.MemberNameSpecifier;
			mCreateObjectCheckBox.PropertySpecifier = new CreateObjectPropertySpecifier();

			// Empty class names then count as unspecified and show the prompt text instead of a
			// blank entry.
			mClassCombo.UnspecifiedValue = CoClassAndInterfaceName.EmptyValue;
			mServerCombo.UnspecifiedValueText = Translator.Translate("SELECT_A_SERVER");
			mClassCombo.UnspecifiedValueText = Translator.Translate("SELECT_AN_OBJECT_CLASS");
			mActionCombo.UnspecifiedValueText = Translator.Translate("SELECT_AN_ACTION");

			// Only one of these two texts is shown at a time;
			// RefreshMemberComboUnspecifiedValueText picks between them.
			mSelectMethod = Translator.Translate("SELECT_A_METHOD");
			mSelectProperty = Translator.Translate("SELECT_A_PROPERTY");

			mServerFormatString = Translator.Translate("SERVER_LIST_ITEM_FORMAT_STRING");

			InitializeParameterPanel();
			// Passes false, so the combo value is not refreshed here; RefreshContents refreshes it
			// once steps are selected.
			FillServerComboBox(false);

			string createOptionsTitle = Translator.Translate("CREATE_OPTIONS", "ACTIVEX_CREATE_OPTIONS_PANEL");
			// The delegate decides whether the create options panel applies to the current
			// selection; it returns true only when the create flag reads true.
			mCreateOptionsPanelId = NewModelessForm(createOptionsTitle, typeof(ActiveXCreateOptionsPanel),
				new PropertyLocationTable.BoolDelegate(this.CreateOptionsPanelAppliesToSelectedSteps));
		}

		/// <summary>
		/// StepTypes call this method right after the panel is brought up when a step is inserted.
		/// </summary>
		public override void NotifyOfInsertStep()
		{
			// When the panel is hidden, the controls are rebound to the inserted step first, so
			// SetConfiguration writes to that step.
			if(!IsVisibleToUser)
				RefreshContents(RefreshReasons.SelectionChanged);

			// Only a step whose settings still equal the defaults receives the remembered
			// settings, so a step inserted with its own settings keeps them.
			if(GetConfiguration().Equals(ActiveXCallConfiguration.GetDefaultConfiguration()))
			{
				// The copy is put back afterwards. This keeps mLastConfiguration at its pre-insert
				// values even if handlers run by SetConfiguration call StoreConfiguration in
				// between.
				ActiveXCallConfiguration swap = new ActiveXCallConfiguration(mLastConfiguration);
				SetConfiguration(mLastConfiguration);
				mLastConfiguration = swap;
			}
		}

		protected override void RegisterForGotoLocation()
		{
			// Commit edit sessions using Goto Location.
			RegisterControlForGotoLocation(mServerCombo);
			// Registers each editing control and the parameter grid manager, so Goto Location
			// commits their open edit sessions.
			RegisterControlForGotoLocation(mObjRefExpr);
			RegisterControlForGotoLocation(mClassCombo);
			RegisterControlForGotoLocation(mActionCombo);
			RegisterControlForGotoLocation(mMemberCombo);
			RegisterControlForGotoLocation(mCreateObjectCheckBox);
			RegisterControlForGotoLocation(mPropertyPanelManager);
		}

		public override void RefreshAppearance()
		{
			base.RefreshAppearance ();
			// Enable states depend on the current selections and on read-only mode, so they are
			// recomputed whenever the appearance is refreshed.
			UpdateEnable();
		}

		private bool ReadOnly
		{
			// True when the edit manager of the selected steps forbids changes.
			get {return SelectedSteps.EditManager.ReadOnly;}
		}

		/// <summary>
		/// Derives all enable states from the current combo selections. The member combo and the
		/// parameter grid are disabled when the action is "do not call" or no action is selected.
		/// </summary>
		private void UpdateEnable()
		{
			ActiveXModuleMemberTypes selType = GetSelectedMemberType();
			bool isMember = selType != ActiveXModuleMemberTypes.ActiveXMemberNotCalled;
			mMemberCombo.Enabled = isMember;
			mParameters.Enabled = isMember;

			ActiveXServer server = mServerCombo.SelectedItemData as ActiveXServer;
			ActiveXCoClass coClass = GetSelectedCoClass();
			ActiveXInterface itf = GetSelectedInterface();
			ActiveXMember member = mMemberCombo.SelectedItemData as ActiveXMember;

			bool isServer = server != null;
			bool isCoClass = coClass != null;
			bool isInterface = itf != null;
			bool isMemberItem = member != null;

			mServerInfoButton.Enabled = isServer;
			// The help buttons are enabled only when the interface or member has a help file path
			// or a documentation string to show, matching the two branches of DisplayHelp.
			mClassHelpButton.Enabled = isInterface && (itf.HelpFilePath.Length != 0 || itf.Documentation.Length != 0);
			// Bare interface entries have no coclass, so there is nothing to create and the
			// checkbox is disabled.
			mCreateObjectCheckBox.Enabled = isCoClass;
			// Only a fully checked box counts; an indeterminate state leaves the options button
			// disabled.
			mCreateOptionsButton.Enabled = (mCreateObjectCheckBox.CheckState == CheckState.Checked) && ! ReadOnly;
			mMemberHelpButton.Enabled = isMemberItem && (member.HelpFilePath.Length != 0 || member.Documentation.Length != 0);
			mRefreshButton.Enabled = ! ReadOnly;
			mBrowseTypeLibButton.Enabled = ! ReadOnly;
			// An empty object reference is accepted only while Create Object is checked.
			mObjRefExpr.AllowEmpty = (mCreateObjectCheckBox.CheckState == CheckState.Checked);

			// Keeps the modeless create options panel in step with the new state.
			RefreshModelessForm(mCreateOptionsPanelId);
		}

		/// <summary>
		/// Predicate for the create options panel. It stays false unless the selected steps hold an
		/// ActiveXModuleCollection, and otherwise returns whatever the create-object accessor
		/// yields through the same specifier as the checkbox.
		/// </summary>
		private bool CreateOptionsPanelAppliesToSelectedSteps(StepCollection selectedSteps)
		{
			bool createNew = false;
			ActiveXModuleCollection modules = selectedSteps.Modules as ActiveXModuleCollection;
			if(modules != null)
			{
				IPropertyValueAccessor createObjectAccessor = selectedSteps.GetPropertyAccessor(mCreateObjectCheckBox.PropertySpecifier);
				createObjectAccessor.TryGetValue(out createNew);
			}
			return createNew;
		}

		/// <summary>
		/// No selection (index -1) is treated like "do not call", so callers need no separate empty
		/// case.
		/// </summary>
		private ActiveXModuleMemberTypes GetSelectedMemberType()
		{
			if(mActionCombo.SelectedIndex < 0) return ActiveXModuleMemberTypes.ActiveXMemberNotCalled;
			return (ActiveXModuleMemberTypes)mActionCombo.SelectedValue;
		}

		/// <summary>
		/// Returns null when no class entry is selected or the entry is a bare interface.
		/// </summary>
		private ActiveXCoClass GetSelectedCoClass()
		{
			ClassData classData = mClassCombo.SelectedItemData as ClassData;
			return classData != null ? classData.mCoClass : null;
		}

		/// <summary>
		/// Returns null only when no class entry is selected.
		/// </summary>
		private ActiveXInterface GetSelectedInterface()
		{
			ClassData classData = mClassCombo.SelectedItemData as ClassData;
			return classData != null ? classData.mInterface : null;
		}

		/// <summary>
		/// Dual interfaces and interfaces that are not dispatchable use their vtable members; only
		/// dispatch-only interfaces use their dispatch members. For example, flags 0x1040 or 0
		/// select VTableMembers, and 0x1000 selects DispatchMembers.
		/// </summary>
		private static ActiveXMembers GetInterfacesMembers(ActiveXInterface itf)
		{
			bool dual = (itf.TypeFlags & TypeFlagDual) != 0;
			bool dispatchable = (itf.TypeFlags & TypeFlagDispatchable) != 0;
			if(dual || !dispatchable)
				return itf.VTableMembers;
			else
				return itf.DispatchMembers;
		}

		/// <summary>
		/// Returns null when no class is selected; callers treat that as "no members known".
		/// </summary>
		private ActiveXMembers GetSelectedMembers()
		{
			ActiveXInterface itf = GetSelectedInterface();
			if (itf != null)
				return GetInterfacesMembers(itf);
			return null;
		}

		/// <summary>
		/// Rebuilds the action list. With no class selected every action is offered; otherwise only
		/// the actions for which the interface has at least one unrestricted member are offered.
		/// </summary>
		private void FillActionComboBox()
		{
			mActionCombo.Items.Clear();

			ActiveXMembers members = GetSelectedMembers();

			// All four flags start true only when members is null, so with no class selected every
			// action type is listed.
			bool hasMethods = members == null;
			bool hasGets = hasMethods;
			bool hasSets = hasMethods;
			bool hasPutRefs = hasMethods;
			if (members != null)
			{
				foreach (ActiveXMember member in members)
				{
					if(!IsMemberRestricted(member))
					{
						switch (member.MemberType)
						{
							case ActiveXModuleMemberTypes.ActiveXMemberMethod:
								hasMethods = true;
								break;
							case ActiveXModuleMemberTypes.ActiveXMemberPropGet:
								hasGets = true;
								break;
							case ActiveXModuleMemberTypes.ActiveXMemberPropSet:
								hasSets = true;
								break;
							case ActiveXModuleMemberTypes.ActiveXMemberPropPutRef:
								hasPutRefs = true;
								break;
						}
						// Stops scanning once all four action types have been seen, since further
						// members cannot add any.
						if (hasMethods && hasGets && hasSets && hasPutRefs)
							break;
					}
				}
			}

			// "Do not call" is always offered, so the list is never empty.
			mActionCombo.Items.InsertItem(-1, new TSComboBoxItem("MEMBER_TYPE_DO_NOT_CALL", ActiveXModuleMemberTypes.ActiveXMemberNotCalled));
			if (hasMethods)
				mActionCombo.Items.InsertItem(-1, new TSComboBoxItem("MEMBER_TYPE_METHOD", ActiveXModuleMemberTypes.ActiveXMemberMethod));
			if (hasGets)
				mActionCombo.Items.InsertItem(-1, new TSComboBoxItem("MEMBER_TYPE_GET_PROP", ActiveXModuleMemberTypes.ActiveXMemberPropGet));
			if (hasSets)
				mActionCombo.Items.InsertItem(-1, new TSComboBoxItem("MEMBER_TYPE_SET_PROP", ActiveXModuleMemberTypes.ActiveXMemberPropSet));
			if (hasPutRefs)
				mActionCombo.Items.InsertItem(-1, new TSComboBoxItem("MEMBER_TYPE_SET_REF_PROP", ActiveXModuleMemberTypes.ActiveXMemberPropPutRef));

			// Item texts are resource keys; Localize translates them within this panel's string
			// category.
			mActionCombo.Localize(ResourceStringCategory);
			mActionCombo.RefreshControlValue();

			// A count of 1 means only "do not call" was added, so the selected class has no
			// callable unrestricted member. The message is skipped during refreshes.
			if (!mRefreshingContents && mActionCombo.Items.Count == 1)
			{
				string msg = Translator.Translate("NO_MEMBERS_IN_CLASS", "AUTOMATION_ADAPTER");
				Engine.DisplayMessageBox("", msg, MsgBoxTypes.MsgBoxOkOnly, 0, 0);
			}
		}

		/// <summary>
		/// Builds the entry text from the translated format; if the format were "%1 %2", a server
		/// named Lib with version 1.0 would show as "Lib 1.0". The value is the server id, and the
		/// item data is the server object read by the other methods.
		/// </summary>
		private void AddToServerCombo(int index, ActiveXServer server)
		{
			string txt = mServerFormatString.Replace("%1", server.DisplayName);
			txt = txt.Replace("%2", server.VersionString);
			mServerCombo.Items.Insert(index, txt, -1, server.Id).ItemData = server;
		}

		private void FillServerComboBox()
		{
			FillServerComboBox(true);
		}

		/// <summary>
		/// Rebuilds the server list. All servers that pass the filters are appended in enumeration
		/// order. Servers found in the MRU list and the NI id list are then also inserted at the
		/// top. With MRU [X, Y] and NI servers T and S, the final order is X, Y, T, S, then a
		/// separator and the full list.
		/// </summary>
		private void FillServerComboBox(bool refreshServerCombo)
		{
			mServerCombo.Items.Clear();

			// Cached so that RefreshContents can detect a later change of this adapter setting.
			mShowActiveXControls = mAdapter.ShowActiveXControlsWhenSpecifyingModule;

			string[] mruList = mAdapterCfg.GetStringArray(ServerIdMruLookupString);
			// Indexed by MRU position, so MRU servers keep their MRU order whatever order the
			// adapter enumerates them in; ids that are not found leave null slots.
			ActiveXServer[] mruServers = new ActiveXServer[mruList.Length];
			ArrayList niServers = new ArrayList();

			ActiveXServers servers = mAdapter.Servers;
			// Recorded before the loop; RefreshContents compares later counts with this value.
			mServerRefreshCount = servers.RefreshCount;

			int serversCount = servers.Count;
			for(int i = 0 ; i < serversCount ; ++i)
			{
				ActiveXServer server = servers[i];

				// Restricted libraries are never listed, and control libraries are listed only
				// when the adapter setting allows them.
				bool action = (server.LibraryFlags & LibFlagRestricted) != 0;
				if(action)
					continue;

				action = (server.LibraryFlags & LibFlagControl) != 0;
				if(action && !mShowActiveXControls)
					continue;

				// Libraries whose path is a valid path ending in .oca are skipped.
				action = !TSPath.HasInvalidPathChars(server.Path) && TSPath.HasExtension(server.Path, ".oca");
				if(action)
					continue;

				string id = server.Id;

				// A server in the MRU list takes its MRU slot and is not also collected among the
				// NI servers, so it appears only once in the top group.
				int pos = MiscUtil.Find(mruList, id, mServerIdComparer);
				if (pos >= 0)
				{
					mruServers[pos] = server;
				}
				else
				{
					action = MiscUtil.Find(mNiServerIds, id, mServerIdComparer) >= 0;
					if(action)
						niServers.Add(server);
				}

				// Every server that passed the filters is also appended to the full list,
				// including those that go in the top group.
				AddToServerCombo(-1, server);
			}

			// The separator sits on the first full-list entry; the inserts that follow push it
			// down, so it ends up below the top group.
			if(mServerCombo.Items.Count > 0)
				mServerCombo.Items[0].HasSeparatorAbove = true;

			int niStart = 0;
			for (int j = 0 ; j < niServers.Count ; ++j)
				AddToServerCombo(niStart + j, (ActiveXServer) niServers[j]);

			for (int j = 0 ; j < mruServers.Length ; ++j)
				if (mruServers[j] != null)
					AddToServerCombo(j, mruServers[j]);

			// FillServerComboBox() passes true so the displayed value is re-resolved against the
			// new items; Initialize passes false.
			if (refreshServerCombo)
				mServerCombo.RefreshControlValue();
		}

		/// <summary>
		/// Lists the classes of the selected server in two groups. First come the interfaces of
		/// each creatable coclass that are neither source nor restricted, shown as "CoClass
		/// (Interface)". Then come the server's other interfaces, shown by name alone, skipping
		/// those only used for typedefs.
		/// </summary>
		private void FillClassComboBox()
		{
			mClassCombo.Items.Clear();

			ActiveXServer server = mServerCombo.SelectedItemData as ActiveXServer;
			if (server != null)
			{
				ArrayList coClassNames = new ArrayList();

				ActiveXCoClasses coClasses = server.CoClasses;
				int numCoClasses = coClasses.Count;
				for(int i = 0 ; i < numCoClasses ; i++)
				{
					ActiveXCoClass coClass = coClasses[i];

					bool hCoClass = (coClass.TypeFlags & TypeFlagCanCreate) != 0;
					if (!hCoClass)
						continue;

					ActiveXInterfaces interfaces = coClass.Interfaces;
					int numCoClassItfs = interfaces.Count;
					for (int j = 0 ; j < numCoClassItfs ; j++)
					{
						ActiveXInterface itf = interfaces[j];
						string interfaceName = itf.Name;

						// Implementation flags are looked up by the interface's index within the
						// coclass, so j must index both collections.
						int implTypesFlags = coClass.GetInterfaceImplementationTypeFlags(j);
						bool isSourceInterface = (implTypesFlags & ImplTypeFlagSource) != 0;
						bool isRestrictedInterface = (implTypesFlags & ImplTypeFlagRestricted) != 0;
						bool hClassInterface = ! isSourceInterface && ! isRestrictedInterface;

						// The same name pair serves as the item text and the item value; ClassData
						// carries the objects that the getters return.
						if (hClassInterface)
							mClassCombo.Items.Insert(-1, new CoClassAndInterfaceName(coClass.Name, interfaceName).ToString(), -1,
								new CoClassAndInterfaceName(coClass.Name, interfaceName)).ItemData = new ClassData(coClass, itf);

						// Source interfaces are recorded even though they are not offered, so the
						// second loop does not list them as bare interfaces either.
						if (hClassInterface || isSourceInterface)
							coClassNames.Add(interfaceName);
					}
				}

				// BinarySearch below requires the sorted list.
				coClassNames.Sort();

				// Number of coclass entries; the first bare interface entry, if any, lands at this
				// index.
				int itfStart = mClassCombo.Items.Count;
				ActiveXInterfaces interfaces2 = server.Interfaces;
				int numItfs = interfaces2.Count;
				for(int i = 0 ; i < numItfs ; ++i)
				{
					ActiveXInterface itf = interfaces2[i];

					string name = itf.Name;

					bool isCoClass = coClassNames.BinarySearch(name) >= 0;
					if(isCoClass)
						continue;

					if(itf.ForTypedefOnly)
						continue;

					// An empty coclass name makes ToString show the interface name alone.
					CoClassAndInterfaceName temp = new CoClassAndInterfaceName("", name);

					NationalInstruments.TestStand.Interop.Controls.TSComboBoxItem cbItem =
						mClassCombo.Items.Insert(-1, temp.ToString(), -1, temp);
					cbItem.ItemData = new ClassData(null, itf);
				}

				// A separator is drawn only when both groups have entries.
				bool has1 = itfStart > 0;
				bool has2 = mClassCombo.Items.Count > itfStart;
				if(has1 && has2)
					mClassCombo.Items[itfStart].HasSeparatorAbove = true;

				// Messages appear only for user-driven fills. A server with no interfaces gets one
				// message. A server with interfaces but no coclasses gets another, except the
				// server whose id matches AdapterApiGuid.
				if(!mRefreshingContents)
				{
					if (server.Interfaces.Count == 0)
					{
						string msg = Translator.Translate("NO_AUTOMATION_OBJECTS_IN_TYPE_LIB", "AUTOMATION_ADAPTER");
						Engine.DisplayMessageBox("", msg, MsgBoxTypes.MsgBoxOkOnly, 0, 0);
					}
					else if(server.CoClasses.Count == 0 && mServerIdComparer.Compare(server.Id, AdapterApiGuid) != 0)
					{
						string msg = Translator.Translate("NO_TOP_LEVEL_OBJECTS_IN_TYPE_LIB", "AUTOMATION_ADAPTER");
						Engine.DisplayMessageBox("", msg, MsgBoxTypes.MsgBoxOkOnly, 0, 0);
					}
				}
			}

			mClassCombo.RefreshControlValue();
		}

		private static bool IsMemberRestricted(ActiveXMember member)
		{
			// Restricted members are excluded from every action list, member list and member
			// lookup in this panel.
			return (member.FunctionFlags & FuncFlagRestricted) != 0;
		}

		/// <summary>
		/// Lists the unrestricted members of the selected action type. Members that report
		/// parameter type warnings are left out, and their warnings are concatenated into the
		/// return value. The list stays empty when no class is selected or the action is "do not
		/// call".
		/// </summary>
		private string FillMemberCombo()
		{
			string warnings = "";

			mMemberCombo.Items.Clear();

			ActiveXInterface itf= GetSelectedInterface();
			ActiveXModuleMemberTypes memberType = GetSelectedMemberType();
			if(itf != null && memberType != ActiveXModuleMemberTypes.ActiveXMemberNotCalled)
			{
				ActiveXMembers members = GetInterfacesMembers(itf);
				int numMembers = members.Count;
				for(int i = 0 ; i < numMembers ; ++i)
				{
					ActiveXMember member = members[i];

					bool action = IsMemberRestricted(member);
					if(action)
						continue;

					action = member.MemberType != memberType;
					if(action)
						continue;

					string memberWarnings = member.ParameterTypeWarnings;
					// The member name is both the text and the value; GetMember matches on the
					// same name.
					if (memberWarnings.Length == 0)
						mMemberCombo.Items.Insert(-1, member.Name, -1, member.Name).ItemData = member;
					else
						warnings += memberWarnings;
				}
			}

			mMemberCombo.RefreshControlValue();
			return warnings;
		}

		/// <summary>
		/// Shows one exclamation box with a translated header followed by all collected warnings,
		/// only when there are any.
		/// </summary>
		private void FillMemberComboAndDisplayWarnings()
		{
			string warnings = FillMemberCombo();
			if (warnings.Length > 0)
			{
				warnings = Translator.Translate("NOT_TS_COMPAT_MSG", "AUTOMATION_ADAPTER") + warnings;
				MainForm.MsgBox(warnings, MessageBoxIcon.Exclamation);
			}
		}

		/// <summary>
		/// Methods get the method prompt; every other action, including "do not call", gets the
		/// property prompt.
		/// </summary>
		private void RefreshMemberComboUnspecifiedValueText()
		{
			mMemberCombo.UnspecifiedValueText =
				(GetSelectedMemberType() == ActiveXModuleMemberTypes.ActiveXMemberMethod) ? mSelectMethod : mSelectProperty;
		}
	
		/// <summary>
		/// Sets the error icon beside the member help button. A prototype mismatch takes precedence
		/// over call settings that differ from the loaded type library; each message has a
		/// read-only variant, and the message is empty when neither applies.
		/// </summary>
		private void UpdateErrorProvider()
		{
			bool mismatch = CheckParametersIncompatibility();
			// This panel is serving double duty - it indicates both prototype incompatibility
			// and the selected typelib info being incompatible with the loaded typelib.
			mParameters.ReadOnly = mismatch;

			string message = string.Empty;
			// ReadOnly is passed to SetError together with the message.
			bool readOnly = ReadOnly;
			if (mismatch)
				message = Translator.Translate(readOnly ? "PROTOTYPE_MISMATCH_TOOLTIP_READONLY" : "PROTOTYPE_MISMATCH_TOOLTIP");
			else
			{
				bool incompatible = CheckCallSettingsIncompatibility();
				if (incompatible)
					message = Translator.Translate(readOnly ? "TYPELIBINFO_INCOMPATIBLE_TOOLTIP_READONLY" :
						"TYPELIBINFO_INCOMPATIBLE_TOOLTIP");
			}
			mMemberNameErrorProvider.SetError(mMemberHelpButton, message, readOnly);
		}

		/// <summary>
		/// Treats a value that cannot be read the same as a reported mismatch.
		/// </summary>
		private bool CheckParametersIncompatibility()
		{
			ActiveXModuleCollection modules = SelectedSteps.Modules as ActiveXModuleCollection;
			bool mismatch;
			return !modules.IsPrototypeIncompatibleAccessor.TryGetValue(out mismatch) || mismatch;
		}

		/// <summary>
		/// Checks the current combo selections against each selected step's Call properties and
		/// returns true at the first difference. Parts with no selection are not compared.
		/// </summary>
		private bool CheckCallSettingsIncompatibility()
		{
			// Return whether any selected step differs from the current typelib info and selections.
			ActiveXServer server = mServerCombo.SelectedItemData as ActiveXServer;
			ActiveXCoClass coClass = GetSelectedCoClass();
			ActiveXInterface itf = GetSelectedInterface();
			ActiveXMember member = mMemberCombo.SelectedItemData as ActiveXMember;
			foreach (Step step in SelectedSteps)
			{
				PropertyObject callPo = step.Module.AsPropertyObject().GetPropertyObject("Call", 0);
				if (server != null)
				{
					string serverId = callPo.GetValString("Server", 0);
					string vers = callPo.GetValString("TypeLibVersion", 0);
					int locale = (int) callPo.GetValNumber("TypeLibLocale", 0);
					// The server matches only when the id, the version string and the locale all
					// match.
					if (server.Id != serverId || server.VersionString != vers || server.LocaleId != locale)
						return true;
				}
				if (coClass != null)
				{
					string coClassId = callPo.GetValString("CoClass", 0);
					string coClassName = callPo.GetValString("CoClassName", 0);
					if (coClass.Id != coClassId || coClass.Name != coClassName)
						return true;
				}
				if(itf != null)
				{
					string itfId = callPo.GetValString("Interface", 0);
					string itfName = callPo.GetValString("InterfaceName", 0);
					if (itf.Id != itfId || itf.Name != itfName)
						return true;
				}
				if(member != null)
				{
					int dispId = (int) callPo.GetValNumber("Member", 0);
					// The stored index is scaled to bytes for comparison with VTableOffset; for
					// example, index 7 gives 56 where IntPtr.Size is 8.
					int offset = ((int) callPo.GetValNumber("VTableIndex", 0)) * IntPtr.Size;
					ActiveXModuleMemberTypes memberType = (ActiveXModuleMemberTypes) (int) callPo.GetValNumber("MemberType", 0);
					if (member.DispatchId != dispId || member.VTableOffset != offset || member.MemberType != memberType)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Called after each committed edit so the next inserted step can reuse these settings.
		/// </summary>
		private void StoreConfiguration()
		{
			mLastConfiguration = GetConfiguration();
		}

		/// <summary>
		/// Reads only the first selected step; the create flag is true for every option except
		/// UseExisting.
		/// </summary>
		private ActiveXCallConfiguration GetConfiguration()
		{
			ActiveXModule mod = SelectedSteps[0].Module as ActiveXModule;
			return new ActiveXCallConfiguration(mod.ServerId, mod.ActiveXReferenceExpr, mod.CoClassName, mod.InterfaceName,
				mod.CreateOption != ActiveXModuleCreateOptions.UseExisting);
		}

		/// <summary>
		/// Writes the server, object reference, class and create flag in that order; the action,
		/// the member and the parameters are not carried over.
		/// </summary>
		private void SetConfiguration(ActiveXCallConfiguration cfg)
		{
			mServerCombo.SetControlValue(cfg.mServerId);
			mObjRefExpr.SetControlValue(cfg.mObjectReference);
			mClassCombo.SetControlValue(cfg.mCoClassAndInterfaceName);
			mCreateObjectCheckBox.SetControlValue(cfg.mCreateObject);
			UpdateEnable();
		}

		/// <summary>
		/// Rebuilds the panel from the selected steps. If requested, it first refreshes the server
		/// collection. It refills the server list when the control setting changed or the servers
		/// were refreshed, reloads the module data, refreshes the grid and controls, loads the type
		/// library when needed, and finally refills the class, action and member lists.
		/// </summary>
		protected override void RefreshContents(RefreshReasons refreshReason)
		{
			try
			{
				mRefreshingContents = true;

				// The cast assumes the selected steps hold ActiveX modules.
				ActiveXModuleCollection amods = SelectedSteps.Modules as ActiveXModuleCollection;

				if (mRefreshingServersAndPrototype)
					mAdapter.Servers.Refresh();

				// Computed before FillServerComboBox updates mServerRefreshCount, so the type
				// library load below still sees that the servers changed.
				bool fillServers = mAdapter.Servers.RefreshCount > mServerRefreshCount;
				if (mShowActiveXControls != mAdapter.ShowActiveXControlsWhenSpecifyingModule || fillServers)
					FillServerComboBox();

				// Expressions in the object reference box are checked against the current edit
				// context.
				mObjRefExpr.Context = SelectedSteps.EditManager.EditContext as PropertyObject;

				amods.ReloadServerInvoker.Invoke();
				if (mRefreshingServersAndPrototype)
				{
					// Only the explicit refresh path reloads the call settings and the prototype;
					// ordinary refreshes just reload the server.
					amods.ReloadCallSettingsInvoker.Invoke();
					amods.LoadPrototypeInvoker.Invoke();
				}

				// Cached log cell data is cleared for every parameter so that the grid refresh
				// below reads current values.
				PropertyPanelCellBinder logCellBinder = mPropertyPanelManager.GetPropertyPanelCell(ColumnId.Log) as PropertyPanelCellBinder;
				for (int i = 0; i < amods.Parameters.Count; i++)
					amods.Parameters[i].GetPropertyAccessor(logCellBinder.PropertySpecifier).ClearCachedData();
				mParameters.Context = SelectedSteps.EditManager.EditContext as PropertyObject;
				mPropertyPanelManager.RefreshContents(amods.Parameters);

				mServerCombo.RefreshControlValue();
				mObjRefExpr.RefreshControlValue();
				mClassCombo.RefreshControlValue();
				mActionCombo.RefreshControlValue();
				// The prompt is updated before the member value is refreshed, so an empty member
				// shows the prompt matching the action.
				RefreshMemberComboUnspecifiedValueText();
				mMemberCombo.RefreshControlValue();
				mCreateObjectCheckBox.RefreshControlValue();

				// The load result is ignored here; a failure is reported by
				// LoadTypeLibraryOfSelectedServer itself.
				if ((refreshReason & RefreshReasons.SelectionChanged) != 0 || fillServers)
					LoadTypeLibraryOfSelectedServer();

				FillClassComboBox();
				FillActionComboBox();
				FillMemberCombo();
				UpdateErrorProvider();
				UpdateEnable();
			}
			finally
			{
				// Cleared in finally, so an exception cannot leave later fills silenced.
				mRefreshingContents = false;
			}
		}

		/// <summary>
		/// Returns true when no server is selected or its type library loads; on an exception it
		/// shows the error and returns false.
		/// </summary>
		private bool LoadTypeLibraryOfSelectedServer()
		{
			ActiveXServer server = mServerCombo.SelectedItemData as ActiveXServer;
			if (server != null)
			{
				try
				{
					server.LoadTypeLibrary();
				}
				catch (Exception ex)
				{
					MainForm.DisplayException(ex);
					return false;
				}
			}
			return true;
		}

		private void mServerCombo_CommittingValue(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Short-circuits left to right: a failed type library load cancels the change before
			// the member and class are cleared, and a failed clear cancels the change as well.
			e.Cancel = !LoadTypeLibraryOfSelectedServer() ||
				!mMemberCombo.SetControlValue("") ||
				!mClassCombo.SetControlValue(CoClassAndInterfaceName.EmptyValue);
		}

		private void mServerCombo_CommittedValue(object sender, System.EventArgs e)
		{
			// Refills the downstream lists in cascade order, because the member list depends on
			// both the class and the action.
			FillClassComboBox();
			FillActionComboBox();
			FillMemberComboAndDisplayWarnings();
			UpdateEnable();
			StoreConfiguration();
		}

		private void AddToServerMruList(string serverId)
		{
			mAdapterCfg.InsertStringIntoArray(ServerIdMruLookupString, serverId, true, MaxServerMruSize);
		}

		private void mServerCombo_LostFocus(object sender, System.EventArgs e)
		{
			// Only an entry above index 0 is recorded; refilling then moves it into the MRU group
			// at the top.
			if(mServerCombo.SelectedIndex > 0)
			{
				string serverId = (string) mServerCombo.SelectedValue;
				AddToServerMruList(serverId);
				FillServerComboBox();
			}
		}

		private void mObjRefExpr_CommittedValue(object sender, System.EventArgs e)
		{
			StoreConfiguration();
		}

		private void mClassCombo_CommittingValue(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Clearing the member before the class changes keeps a member from a previous class
			// from staying selected.
			if(!mMemberCombo.SetControlValue(""))
			{
				e.Cancel = true;
				return;
			}
			
			// A bare interface entry has no coclass to create, so Create Object is forced off; the
			// change is cancelled if that write fails.
			if(GetSelectedCoClass() == null && !mCreateObjectCheckBox.SetControlValue(false))
			{
				e.Cancel = true;
				return;
			}
		}

		private void mClassCombo_CommittedValue(object sender, System.EventArgs e)
		{
			FillActionComboBox();
			FillMemberComboAndDisplayWarnings();

			// If the new class has no member of the current action type, the action falls back to
			// "do not call".
			if (!HasMemberOfType(GetSelectedMemberType()))
				mActionCombo.SetControlValue(ActiveXModuleMemberTypes.ActiveXMemberNotCalled);
			UpdateEnable();
			StoreConfiguration();
		}

		private bool HasMemberOfType(ActiveXModuleMemberTypes memberType)
		{
			// Returns false when no class is selected.
			ActiveXMembers members = GetSelectedMembers();
			if (members != null)
			{
				foreach (ActiveXMember member in members)
					if(!IsMemberRestricted(member) && member.MemberType == memberType)
						return true;
			}
			return false;
		}

		private ActiveXMember GetMember(ActiveXModuleMemberTypes memberType, string memberName)
		{
			// Looks up by action type and exact, case-sensitive name among unrestricted members;
			// returns null when there is no match or no class.
			ActiveXMembers members = GetSelectedMembers();
			if (members != null)
			{
				foreach (ActiveXMember member in members)
					if(!IsMemberRestricted(member) && member.MemberType == memberType && member.Name.Equals(memberName))
						return member;
			}
			return null;
		}

		private void mActionCombo_CommittingValue(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Captured before the member is cleared below; null when nothing was selected.
			mLastMemberName = mMemberCombo.SelectedValue as string;

			if (!mMemberCombo.SetControlValue(""))
			{
				e.Cancel = true;
				return;
			}
		}

		private void mActionCombo_CommittedValue(object sender, System.EventArgs e)
		{
			FillMemberComboAndDisplayWarnings();
			// Restores the earlier member when the new action type has one with the same name; for
			// example, switching a property from get to set keeps it selected.
			if (mLastMemberName != null && GetMember(GetSelectedMemberType(), mLastMemberName) != null)
				mMemberCombo.SetControlValue(mLastMemberName);
			RefreshMemberComboUnspecifiedValueText();
			mMemberCombo.RefreshControlValue();
			UpdateEnable();
		}

		private void mMemberCombo_CommittingValue(object sender, System.ComponentModel.CancelEventArgs e)
		{
		}

		private void mMemberCombo_CommittedValue(object sender, System.EventArgs e)
		{
			ActiveXModuleCollection mods = (ActiveXModuleCollection) SelectedSteps.Modules;
			// Loads the prototype of the chosen member into the modules, then rebinds the grid to
			// the new parameter list.
			mods.LoadPrototypeInvoker.Invoke(mMemberCombo);
			mPropertyPanelManager.RefreshContents(mods.Parameters);

			UpdateEnable();
			StoreConfiguration();
		}

		protected override void OnCreatedModelessForm(int formIndex, StepSettingsForm form)
		{
			// Allow the user to resize the panel horizontally.
			form.FormBorderStyle = FormBorderStyle.Sizable;
			// Only horizontal resizing is enabled.
			form.AllowsHorizontalResizing = true;
		}

		private void mCreateObjectCheckBox_CommittedValue(object sender, System.EventArgs e)
		{
			UpdateEnable();
			// The create options panel applies only while the flag is set, so it is refreshed when
			// the flag changes.
			RefreshModelessForm(mCreateOptionsPanelId);
			StoreConfiguration();
		}

		/// <summary>
		/// Returns a packaged object containing the column configuration of the active X module property panel.
		/// </summary>
		public ActiveXModuleLayout GetLayout()
		{
			// Packs the current column configuration of the parameter grid.
			return new ActiveXModuleLayout(mParameters.Columns);
		}

		/// <summary>
		/// Configures the columns of the active X module property panel.
		/// </summary>
		/// <param name="layout">
		/// The packaged object containing the column configuration to use.
		/// </param>
		public void SetLayout(ActiveXModuleLayout layout)
		{
			// Applies a saved column configuration to the parameter grid.
			layout.SetLayout(mParameters.Columns);
		}

		/// <summary>
		/// Lets the user pick a type library file. The first chosen file is registered; on failure
		/// the error is shown and nothing changes. On success the new id is added to the MRU list,
		/// the list is refilled, and the new server is selected.
		/// </summary>
		private void mBrowserButton_Click(object sender, System.EventArgs e)
		{
			string filter = Translator.Translate("TLB_FILES") + " (*.tlb; *.dll; *.olb; *.ocx; *.exe)|*.tlb; *.dll; *.olb; *.ocx; *.exe" +
				"|" + Translator.Translate("ALL_FILES", "COMMON_DLG") + " (*.*)|*.*|" + "|";
			string dlgTitle = Translator.Translate("SELECT_TLB");
			string[] fileNames, filePaths;
			int dialogOptions = 131;
			int win32Flags = OfnFileMustExist | OfnHideReadOnly;
			object empty = Type.Missing;
			if (Engine.DisplayFileDialog(dlgTitle, "", "", out fileNames, out filePaths,
					dialogOptions, "", win32Flags, filter, empty, ref empty, ref empty))
			{
				bool exists;
				string serverId;
				ActiveXServers servers = mAdapter.Servers;
				try
				{
					serverId = servers.RegisterTypeLibrary(filePaths[0], out exists);
				}
				catch (Exception exc)
				{
					MainForm.DisplayException(exc);
					return;
				}
				AddToServerMruList(serverId);
				FillServerComboBox();
				mServerCombo.SetControlValue(serverId);
			}
		}

		private void mServerInfoButton_Click(object sender, System.EventArgs e)
		{
			// The direct cast expects a selected server; UpdateEnable enables this button only
			// when one exists.
			ActiveXServer activeXServer = (ActiveXServer) mServerCombo.SelectedItemData;
			using (ServerInfoDialog infoDlg = new ServerInfoDialog(Engine, activeXServer))
				infoDlg.ShowDialog(this);
		}

		/// <summary>
		/// Runs a full refresh inside an edit session started for the given control, with
		/// mRefreshingServersAndPrototype set for exactly that call. EndEdit runs only when
		/// BeginEdit succeeded.
		/// </summary>
		private void RefreshServersAndPrototype(IUndoControl button)
		{
			using (new AutoWaitCursor())
			{
				if (SelectedSteps.EditManager.BeginEdit(button))
				{
					try
					{
						mRefreshingServersAndPrototype = true;
						RefreshContents(RefreshReasons.External);
					}
					finally
					{
						mRefreshingServersAndPrototype = false;
					}

					SelectedSteps.EditManager.EndEdit();
				}
			}
		}

		private void mRefreshButton_Click(object sender, System.EventArgs e)
		{
			RefreshServersAndPrototype(mRefreshButton);
		}

		/// <summary>
		/// A help file takes precedence; otherwise the documentation string is shown in a box
		/// titled with the name. Nothing happens when both are empty.
		/// </summary>
		private void DisplayHelp(string helpFilePath, int helpContext, string name, string doc)
		{
			if (helpFilePath.Length > 0)
				NationalInstruments.TestStand.TSUtils.TSHelpManager.DisplayHelpTopic(Engine, this, helpFilePath, helpContext);
			else if (doc.Length > 0)
			{
				string caption = Translator.Translate("HELP_STRING_DLG_TITLE", "AUTOMATION_ADAPTER");
				caption = caption.Replace("%1", name);
				MainForm.MsgBox(this, doc, caption, MessageBoxIcon.Information);
			}
		}

		private void mClassHelpButton_Click(object sender, System.EventArgs e)
		{
			ActiveXInterface itf = GetSelectedInterface();
			// Reached only when UpdateEnable found an interface with help to show.
			DisplayHelp(itf.HelpFilePath, itf.HelpContext, itf.Name, itf.Documentation);
		}

		private void mMemberHelp_Click(object sender, System.EventArgs e)
		{
			ActiveXMember activeXMemberInfo = mMemberCombo.SelectedItemData as ActiveXMember;
			DisplayHelp(activeXMemberInfo.HelpFilePath, activeXMemberInfo.HelpContext, activeXMemberInfo.Name, activeXMemberInfo.Documentation);
		}

		private void mCreateOptionsButton_Click(object sender, System.EventArgs e)
		{
			ShowForm(mCreateOptionsPanelId);
		}

		private void mMemberNameErrorProvider_Press(object sender, System.EventArgs e)
		{
			// Has the same effect as the refresh button, using the blinking control of the error
			// icon for the edit session.
			RefreshServersAndPrototype(mMemberNameErrorProvider.GetBlinkingControl(mMemberHelpButton));
		}

		#region IHelpSupport Members

		public string HelpFilePath
		{
			get
			{
				return string.Empty;
			}
		}

		public int HelpID
		{
			get
			{
				return 9300;
			}
		}

		#endregion

		/// <summary>
		/// Ids of the parameter grid columns, added in this order by InitializeParameterPanel and
		/// used as keys by mPropertyPanelManager.
		/// </summary>
		public enum ColumnId
		{
			Name,
			Type,
			Direction,
			Log,
			Default,
			Value
		}

		/// <summary>
		/// Static texts set by each InitializeParameterPanel call and read by
		/// DirectionStringPropertySpecifier; all instances share them.
		/// </summary>
		private static string sDirectionInText;
		private static string sDirectionOutText;
		private static string sDirectionInOutText;

		/// <summary>
		/// Creates the six columns with default widths, builds a cell binder for each, and
		/// registers them with a new mPropertyPanelManager. The name, type and direction cells are
		/// labels, not editors.
		/// </summary>
		private void InitializeParameterPanel()
		{
			sDirectionInText = Translator.Translate("DIRECTION_IN");
			sDirectionOutText = Translator.Translate("DIRECTION_OUT");
			sDirectionInOutText = Translator.Translate("DIRECTION_INOUT");

			ActiveXModuleLayout defaultLayout = new ActiveXModuleLayout();
			mParameters.Columns.Add(Translator.Translate("NAME_COLUMN"), defaultLayout.mNameColumnWidth, true, (int)ColumnId.Name);
			mParameters.Columns.Add(Translator.Translate("TYPE_COLUMN"), defaultLayout.mTypeColumnWidth, false, (int)ColumnId.Type);
			mParameters.Columns.Add(Translator.Translate("DIRECTION_COLUMN"), defaultLayout.mDirectionColumnWidth, false, (int)ColumnId.Direction);
			mParameters.Columns.Add(Translator.Translate("LOG_COLUMN"), defaultLayout.mLogColumnWidth, true, (int)ColumnId.Log);
			mParameters.Columns.Add(Translator.Translate("DEFAULT_COLUMN"), defaultLayout.mDefaultColumnWidth, true, (int)ColumnId.Default);
			mParameters.Columns.Add(Translator.Translate("VALUE_COLUMN"), defaultLayout.mValueColumnWidth, true, (int)ColumnId.Value);

			// Parameter Name.
			ParameterNameCellBinder nameCellBinder = new ParameterNameCellBinder(mParameters, new ActiveXParameterParameterDisplayNamePropertySpecifier(),
				null);
			nameCellBinder.TextBoxProperties.IsLabel = true;
			
			// Parameter Type.
			TextBoxPropertyPanelCellBinder typeDisplayCell = new TextBoxPropertyPanelCellBinder(new ActiveXParameterDisplayTypePropertySpecifier(),
				null);
			typeDisplayCell.TextBoxProperties.IsLabel = true;

			// Parameter Direction.
			TextBoxPropertyPanelCellBinder directionCell = new TextBoxPropertyPanelCellBinder(new DirectionStringPropertySpecifier(), null);
			directionCell.TextBoxProperties.IsLabel = true;

			// Default column.
			CheckBoxPropertyPanelCellBinder defaultCellBinder = new ParameterUseDefaultCellBinder(
				new ParameterUseDefaultPropertySpecifier(),"CHANGE_DEFAULT");
			// Each created default checkbox gets a commit handler, so the grid refreshes after the
			// value expression is changed.
			defaultCellBinder.ControlCreated += new PropertyPanelCellBinder.ControlCreatedEventHandler(defaultCellBinder_ControlCreated);

			// Parameter Log Data.
			LogCellBinder logCellBinder = new LogCellBinder();
			
			// Parameter Value.
			ParamValueCellBinder valueCellBinder = new ParamValueCellBinder(new ParameterValuePropertySpecifier(), "CHANGE_VALUE");
			// Supplies per-parameter evaluation rules to the value cells.
			valueCellBinder.GetEvaluationArgs += new ExprTextBoxPropertyPanelCellBinder.GetEvaluationArgsEventHandler(this.valueCellBinder_GetEvaluationArgs);

			mPropertyPanelManager = new ActiveXPropertyPanelManager(mParameters);
			// Lookup string of the parameter array for the panel manager.
			mPropertyPanelManager.ArrayLookupString = "TS.SData.Call.Parameters";
			mPropertyPanelManager.AddColumn(ColumnId.Name, nameCellBinder);
			mPropertyPanelManager.AddColumn(ColumnId.Type, typeDisplayCell);
			mPropertyPanelManager.AddColumn(ColumnId.Direction, directionCell);
			mPropertyPanelManager.AddColumn(ColumnId.Log, logCellBinder);
			mPropertyPanelManager.AddColumn(ColumnId.Default, defaultCellBinder);
			mPropertyPanelManager.AddColumn(ColumnId.Value, valueCellBinder);
			mPropertyPanelManager.RootData = new ActiveXParameterRootData(mPropertyPanelManager);

			mParameters.PrepareContextMenu += new PrepareContextMenuEventHandler(this.parametersPropertyPanel_PrepareContextMenu);
		}

		private void parametersPropertyPanel_PrepareContextMenu(object sender, PrepareContextMenuEventArgs e)
		{
			// The value column gets no context menu; the other columns keep theirs.
			switch (e.EventColumnId)
			{
				case (int)ColumnId.Value:
					e.ContextMenu = null;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Panel manager with the name, type and value columns passed to its base constructor.
		/// </summary>
		private class ActiveXPropertyPanelManager : ParameterArrayPropertyPanelManager
		{
			public ActiveXPropertyPanelManager(PropertyPanelControl propertyPanelControl) : base(propertyPanelControl,
				ColumnId.Name, ColumnId.Type, ColumnId.Value)
			{
			}
		}

		private class ActiveXParameterRootData : ParameterArrayRootData
		{
			public ActiveXParameterRootData(ActiveXPropertyPanelManager propertyPanelManager) : base(propertyPanelManager)
			{
			}
		}

		/// <summary>
		/// Value cell that edits enum input parameters through an inline combo of the enum item
		/// names and all other parameters through a plain expression box. The style is reapplied
		/// before each window is created and before each message.
		/// </summary>
		private class ParamValueCellBinder : ExprTextBoxPropertyPanelCellBinder
		{
			public ParamValueCellBinder(
				IPropertySpecifier propertySpecifier, string commandDescription) : base(propertySpecifier, commandDescription)
			{
			}

			private static bool IsEnumParam(ActiveXParameterAccessor parameterAccessor)
			{
				string enumTypeName = parameterAccessor.EnumTypeNameAccessor.Value as String;
				// A parameter counts as an enum when it has a non-empty enum type name.
				return !MiscUtil.IsEmpty(enumTypeName);
			}

			private static IEnumerable GetEnumItems(ActiveXParameterAccessor parameterAccessor)
			{
				ArrayList items = new ArrayList();
				// Yields an empty list when the enum values cannot be read as a PropertyObject
				// array.
				PropertyObject[] enumValues = parameterAccessor.EnumValuesAccessor.Value as PropertyObject[];
				if(enumValues != null)
					foreach (PropertyObject enumItem in enumValues)
						items.Add(new TSComboBoxItem(enumItem.Name));
				return items;
			}

			private void UpdateProperties(ActiveXParameterAccessor parameterAccessor)
			{
				object direction = parameterAccessor.DirectionAccessor.Value;
				// Bit 1 of the direction marks an input, the same bit
				// DirectionStringPropertySpecifier reads.
				bool isIn = direction != null && ((int)direction & 1) != 0;
				if(IsEnumParam(parameterAccessor) && isIn)
				{
					ExprTextBoxProperties.Style = ExpressionEditStyles.ExprEditStyleInlineComboBoxSuggestAppend;
					ExprTextBoxProperties.ComboBoxItems = GetEnumItems(parameterAccessor);
				}
				else
					ExprTextBoxProperties.Style = ExpressionEditStyles.ExprEditStyleExpressionTextBox;
			}

			private static ActiveXParameterAccessor GetParameterAccessor(IPropertySource propertySource)
			{
				ActiveXParameterAccessor parameterAccessor = propertySource as ActiveXParameterAccessor;
				return parameterAccessor;
			}

			public override InputWindow CreateInputWindow(TIWCreate createStruct, IPropertySource propertySource)
			{
				UpdateProperties(GetParameterAccessor(propertySource));
				return base.CreateInputWindow(createStruct, propertySource);
			}

			public override void MessageItem(ref TIWMsg msg, IPropertySource propertySource)
			{
				UpdateProperties(GetParameterAccessor(propertySource));
				base.MessageItem(ref msg, propertySource);
			}

			protected override TSError CheckExpression(IPropertySource propertySource, ExpressionEvaluationArgs evaluationArgs, Expression expression, out string errorMessage)
			{
				// The parameter mapping is checked only when the base expression check passes, and
				// its error replaces the success code.
				TSError tsError = base.CheckExpression(propertySource, evaluationArgs, expression, out errorMessage);
				if (tsError == TSError.TS_OK)
				{
					ActiveXParameterAccessor parameterAccessor = propertySource as ActiveXParameterAccessor;

					if (IsParameterMappingInvalid(parameterAccessor, out errorMessage))
					{
						tsError = TSError.TS_E_ACTIVEX_INVALID_PARAMETER_MAPPING;
					}
				}
				return tsError;
			}
			
		}

		/// <summary>
		/// Sets evaluation rules for a value cell: enum values become extra constants, valid types
		/// come from the parameter, and an empty value is allowed for parameters that are not
		/// inputs or are optional. For example, direction 2 allows empty, direction 1 non-optional
		/// does not, and direction 3 optional does.
		/// </summary>
		private void valueCellBinder_GetEvaluationArgs(object sender, GetEvaluationArgsEventArgs e)
		{
			ActiveXParameterAccessor parameterAccessor = e.PropertySource as ActiveXParameterAccessor;
			
			PropertyObject[] enumValues = parameterAccessor.EnumValuesAccessor.Value as PropertyObject[];

			if(enumValues != null)
				e.EvaluationArgs.AdditionalConstants = enumValues;

			e.EvaluationArgs.ValidEvaluationTypes = parameterAccessor.ValidEvaluationTypesAccessor.Value as EvaluationTypes;

			int direction;
			bool parameterIsInput = parameterAccessor.DirectionAccessor.TryGetValue<int>(out direction) && ((direction & 1) != 0);
			bool isOptional;
			if(!parameterAccessor.IsOptionalAccessor.TryGetValue<bool>(out isOptional))
				isOptional = false;
			e.EvaluationArgs.AllowEmpty = !parameterIsInput | isOptional;
		}

		/// <summary>
		/// Returns true only when the flag reads true; the description is read only in that case
		/// and is empty otherwise.
		/// </summary>
		private static bool IsParameterMappingInvalid(ActiveXParameterAccessor parameterAccessor, out string description)
		{
			bool isInvalid = false;
			description = "";

			IPropertyValueAccessor isParameterMappingInvalidPropertyAccessor = parameterAccessor.GetPropertyAccessor(ActiveXParameterIsParameterMappingInvalidSpecifier);
			if(isParameterMappingInvalidPropertyAccessor.TryGetValue<bool>(out isInvalid) && isInvalid)
			{
				IPropertyValueAccessor parameterMappingInvalidDescriptionAccessor = parameterAccessor.GetPropertyAccessor(ActiveXParameterInvalidParameterMappingDescriptionSpecifier);
				parameterMappingInvalidDescriptionAccessor.TryGetValue<string>(out description);
			}
			return isInvalid;
		}


		/// <summary>
		/// Created on first use and then shared.
		/// </summary>
		private static StepActiveXModuleSettingsCtrl.ActiveXParameterIsParameterMappingInvalidPropertySpecifier sActiveXParameterIsParameterMappingInvalidSpecifier;
		private static StepActiveXModuleSettingsCtrl.ActiveXParameterIsParameterMappingInvalidPropertySpecifier ActiveXParameterIsParameterMappingInvalidSpecifier
		{
			get
			{
				if (sActiveXParameterIsParameterMappingInvalidSpecifier == null)
				{
					sActiveXParameterIsParameterMappingInvalidSpecifier = new StepActiveXModuleSettingsCtrl.ActiveXParameterIsParameterMappingInvalidPropertySpecifier();
				}
				return sActiveXParameterIsParameterMappingInvalidSpecifier;
			}
		}

		/// <summary>
		/// Read-only computed property that reports whether the parameter's mapping is invalid.
		/// SetValue and the undo methods do nothing, and there is no default.
		/// </summary>
		private class ActiveXParameterIsParameterMappingInvalidPropertySpecifier : PropertySpecifierBase, IPropertySpecifier
		{
			public ActiveXParameterIsParameterMappingInvalidPropertySpecifier() : base(null, new string[] { })
			{
			}

			public object GetValue(object rootProperty)
			{
				ActiveXParameter parameter = rootProperty as ActiveXParameter;
				string message;
				return parameter.IsParameterMappingInvalid(out message);
			}

			public object GetDefaultValue(object rootProperty)
			{
				return null;
			}

			public bool IsEditable(object rootProperty)
			{
				return this.IsPropertyEditable(rootProperty);
			}

			public void SetValue(object rootProperty, object newValue)
			{
			}

			public object GetStateForUndo(object rootProperty)
			{
				return null;
			}

			public void RestoreStateForUndo(object rootProperty, object stateObject)
			{
			}
		}

		/// <summary>
		/// Read-only computed property that returns the mapping error text produced by the same
		/// call as the flag specifier.
		/// </summary>
		private class ActiveXParameterInvalidParameterMappingDescriptionPropertySpecifier : PropertySpecifierBase, IPropertySpecifier
		{
			public ActiveXParameterInvalidParameterMappingDescriptionPropertySpecifier() : base(null, new string[] { })
			{
			}

			public object GetValue(object rootProperty)
			{
				ActiveXParameter parameter = rootProperty as ActiveXParameter;
				string message;
				parameter.IsParameterMappingInvalid(out message);
				return message;
			}

			public object GetDefaultValue(object rootProperty)
			{
				return null;
			}

			public bool IsEditable(object rootProperty)
			{
				return this.IsPropertyEditable(rootProperty);
			}

			public void SetValue(object rootProperty, object newValue)
			{
			}

			public object GetStateForUndo(object rootProperty)
			{
				return null;
			}

			public void RestoreStateForUndo(object rootProperty, object stateObject)
			{
			}
		}

		/// <summary>
		/// Created on first use and then shared.
		/// </summary>
		private static StepActiveXModuleSettingsCtrl.ActiveXParameterInvalidParameterMappingDescriptionPropertySpecifier sActiveXParameterInvalidParameterMappingDescriptionSpecifier;
		private static StepActiveXModuleSettingsCtrl.ActiveXParameterInvalidParameterMappingDescriptionPropertySpecifier ActiveXParameterInvalidParameterMappingDescriptionSpecifier
		{
			get
			{
				if (sActiveXParameterInvalidParameterMappingDescriptionSpecifier == null)
				{
					sActiveXParameterInvalidParameterMappingDescriptionSpecifier = new StepActiveXModuleSettingsCtrl.ActiveXParameterInvalidParameterMappingDescriptionPropertySpecifier();
				}
				return sActiveXParameterInvalidParameterMappingDescriptionSpecifier;
			}
		}

		private void defaultCellBinder_ControlCreated(object sender, ControlCreatedEventArgs e)
		{
			// Subscribes to each checkbox the default column creates.
			TSCheckBox defaultPropertyCheckBox = e.Control as TSCheckBox;
			defaultPropertyCheckBox.CommittedValue += new EventHandler(this.DefaultCheckBox_CommittedValue);
		}

		private void DefaultCheckBox_CommittedValue(object sender, EventArgs e)
		{
			// The refresh is delayed until after the commit completes.
			mPropertyPanelManager.DelayRefresh();
		}

		private class ActiveXParameterParameterDisplayNamePropertySpecifier : ActiveXParameterParameterNamePropertySpecifier
		{
			/// <summary>
			/// Optional parameters get their name inserted as %1 into a translated marker text.
			/// </summary>
			public override object GetValue(object paramObject)
			{
				string name = (string) base.GetValue(paramObject);
				if (GetActiveXParameter(paramObject).IsOptional)
					name = MiscUtil.RString(MainForm.GetTSEngine(), "STEP_MODULE_ACTIVEX_SETTINGS", "PARAMETER_OPTIONAL").Replace("%1", name);
				return name;
			}
		}

		private class ParameterUseDefaultPropertySpecifier : ActiveXParameterUseDefaultPropertySpecifier
		{
			/// <summary>
			/// Turning UseDefault on also copies the default value into the value expression;
			/// turning it off leaves the expression as it is.
			/// </summary>
			public override void SetValue(object paramObject, object newValue)
			{
				bool useDefault = (bool) newValue;
				ActiveXParameter param = GetActiveXParameter(paramObject);
				param.UseDefault = useDefault;
				if(useDefault)
					param.ValueExpr = param.DefaultValue;
			}

			/// <summary>
			/// Captures both the flag and the expression, since SetValue may change both and undo
			/// must restore both.
			/// </summary>
			public override object GetStateForUndo(object paramObject)
			{
				ActiveXParameter param = GetActiveXParameter(paramObject);
				return new UndoInfo(param.UseDefault, param.ValueExpr);
			}

			public override void RestoreStateForUndo(object paramObject, object stateObject)
			{
				ActiveXParameter param = GetActiveXParameter(paramObject);
				UndoInfo undoInfo = (UndoInfo) stateObject;
				param.UseDefault = undoInfo.UseDefault;
				param.ValueExpr = undoInfo.ValueExpr;
			}

			private class UndoInfo
			{
				public bool UseDefault;
				public string ValueExpr;

				public UndoInfo(bool useDefault, string valueExpr)
				{
					this.UseDefault = useDefault;
					this.ValueExpr = valueExpr;
				}
			}
		}

		/// <summary>
		/// Default checkbox cell that is hidden for parameters whose default value is an empty
		/// string: no window is created and messages are ignored. A default that is not a string
		/// still gets a checkbox.
		/// </summary>
		private class ParameterUseDefaultCellBinder : CheckBoxPropertyPanelCellBinder
		{
			public ParameterUseDefaultCellBinder(IPropertySpecifier propertySpecifier,
				string commandDescription) : base(propertySpecifier, commandDescription)
			{
			}

			private static bool HasNoDefaultValue(ActiveXParameterAccessor parameterAccessor)
			{
				string defaultStr = parameterAccessor.DefaultValueAccessor.Value as String;
				return defaultStr != null && defaultStr.Length == 0;
			}

			public override InputWindow CreateInputWindow(TIWCreate createStruct, IPropertySource propertySource)
			{
				if (HasNoDefaultValue(propertySource as ActiveXParameterAccessor))
					return null;
				return base.CreateInputWindow (createStruct, propertySource);
			}

			public override void MessageItem(ref TIWMsg msg, IPropertySource propertySource)
			{
				if (!HasNoDefaultValue(propertySource as ActiveXParameterAccessor))
					base.MessageItem (ref msg, propertySource);
			}
		}

		private class ParameterValuePropertySpecifier : ActiveXParameterValueExprPropertySpecifier, IPropertySpecifier
		{
			/// <summary>
			/// Reads the parameter's UseDefault flag.
			/// </summary>
			private bool UsesDefault(object paramObject)
			{
				ActiveXParameter param = GetActiveXParameter(paramObject);
				return param.UseDefault;
			}

			public override bool IsEditable(object paramObject)
			{
				// While the default is used, the value cell is not editable.
				if(UsesDefault(paramObject))
					return false;
				return base.IsEditable (paramObject);
			}
		}
		//-----------------
		// Nested classes.
		//-----------------
		private class DirectionStringPropertySpecifier : ActiveXParameterDirectionPropertySpecifier
		{
			/// <summary>
			/// Maps the direction bits to text: 3 gives the in/out text, 1 in, 2 out, and 0 an
			/// empty string.
			/// </summary>
			public override object GetValue(object paramObject)
			{
				int param = GetActiveXParameter(paramObject).Direction;

				string str = string.Empty;
				bool isIn = ((param & 1) != 0);
				bool isOut = ((param & 2) != 0);
				if(isIn && isOut)
					str = sDirectionInOutText;
				else if(isIn)
					str = sDirectionInText;
				else if(isOut)
					str = sDirectionOutText;

				return str;
			}
		}

		/// <summary>
		/// Converter used by the class combo, so typed text never becomes a class selection.
		/// </summary>
		private class ClassComboBoxValueConverter : TSComboBox.ComboBoxValueConverter
		{
			public override object ConvertComboBoxTextToPropertyValue(String comboText)
			{
				return CoClassAndInterfaceName.EmptyValue;
			}
		}

		/// <summary>
		/// Value pair of coclass and interface names used as the class combo value and the step
		/// property value. For example, ("C", "I") shows as "C (I)" and ("", "I") as "I".
		/// </summary>
		private class CoClassAndInterfaceName
		{
			public string CoClassName;
			public string InterfaceName;

			/// <summary>
			/// Returns a new instance on each read; comparisons rely on Equals, not on reference
			/// identity.
			/// </summary>
			public static CoClassAndInterfaceName EmptyValue
			{ get { return new CoClassAndInterfaceName("", ""); } }

			public CoClassAndInterfaceName(string coClassName, string interfaceName)
			{
				this.CoClassName = coClassName;
				this.InterfaceName = interfaceName;
			}

			public override string ToString()
			{
				if (CoClassName.Length > 0)
					return CoClassName + " (" + InterfaceName + ")";
				else
					return InterfaceName;
			}

			public override bool Equals(object obj)
			{
				if (this == obj) return true;
				CoClassAndInterfaceName name = obj as CoClassAndInterfaceName;
				if (name == null) return false;
				return CoClassName == name.CoClassName && InterfaceName == name.InterfaceName;
			}

			public override int GetHashCode()
			{
				return base.GetHashCode ();
			}
		}

		/// <summary>
		/// Binds the class combo to the coclass and interface names of a step, with the related
		/// Call paths passed as extra paths. SetValue writes only the two names to the module. Undo
		/// captures and restores the names, the ids and the interface type directly from
		/// TS.SData.Call.
		/// </summary>
		private class CoClassAndInterfaceNameSpecifier : StepPropertySpecifier, IPropertySpecifier
		{
			public CoClassAndInterfaceNameSpecifier()
				: base("TS.SData.Call.CoClassName", new string[] { "TS.SData.Call.CoClass",
				"TS.SData.Call.InterfaceName", "TS.SData.Call.Interface", "TS.SData.Call.InterfaceType" })
			{
			}

			public object GetValue(object stepObject)
			{
				ActiveXModule module = (ActiveXModule) GetStep(stepObject).Module;
				return new CoClassAndInterfaceName(module.CoClassName, module.InterfaceName);
			}

			public void SetValue(object stepObject, object newValue)
			{
				ActiveXModule module = (ActiveXModule) GetStep(stepObject).Module;
				CoClassAndInterfaceName val = (CoClassAndInterfaceName) newValue;
				module.CoClassName = val.CoClassName;
				module.InterfaceName = val.InterfaceName;
			}

			public object GetStateForUndo(object stepObject)
			{
				return new UndoData((PropertyObject) stepObject);
			}

			public void RestoreStateForUndo(object stepObject, object stateObject)
			{
				UndoData data = (UndoData) stateObject;
				data.Set((PropertyObject) stepObject);
			}

			public bool IsEditable(object stepObject)
			{
				return IsPropertyEditable(stepObject);
			}

			public override bool HasDefaultValue
			{
				get { return false; }
			}

			public object GetDefaultValue(object stepObject)
			{
				return null;
			}

			private class  UndoData
			{
				private string mCoClassName;
				private string mCoClassId;
				private string mInterfaceName;
				private string mInterfaceId;
				private int mInterfaceType;

				public UndoData(PropertyObject step)
				{
					PropertyObject callPo = step.GetPropertyObject("TS.SData.Call", 0);
					mCoClassName = callPo.GetValString("CoClassName", 0);
					mCoClassId = callPo.GetValString("CoClass", 0);
					mInterfaceName = callPo.GetValString("InterfaceName", 0);
					mInterfaceId = callPo.GetValString("Interface", 0);
					mInterfaceType = (int) callPo.GetValNumber("InterfaceType", 0);
				}

				public void Set(PropertyObject step)
				{
					PropertyObject callPo = step.GetPropertyObject("TS.SData.Call", 0);
					callPo.SetValString("CoClassName", 0, mCoClassName);
					callPo.SetValString("CoClass", 0, mCoClassId);
					callPo.SetValString("InterfaceName", 0, mInterfaceName);
					callPo.SetValString("Interface", 0, mInterfaceId);
					callPo.SetValNumber("InterfaceType", 0, mInterfaceType);
				}
			}
		}

		/// <summary>
		/// Presents the create option as a bool: true writes AlwaysCreateLocal, false writes
		/// UseExisting, and any stored option other than UseExisting reads as true. Undo stores and
		/// restores the raw option, so undo returns the exact earlier option rather than its bool
		/// form.
		/// </summary>
		private class CreateObjectPropertySpecifier : ActiveXModuleCreateOptionPropertySpecifier
		{
			public override object GetValue(object stepObject)
			{
				ActiveXModuleCreateOptions createOption = (ActiveXModuleCreateOptions) base.GetValue (stepObject);
				return createOption != ActiveXModuleCreateOptions.UseExisting;
			}

			public override void SetValue(object stepObject, object newValue)
			{
				ActiveXModuleCreateOptions options = (bool) newValue ? ActiveXModuleCreateOptions.AlwaysCreateLocal : ActiveXModuleCreateOptions.UseExisting;
				base.SetValue (stepObject, options);
			}

			public override bool HasDefaultValue
			{
				get
				{
					return true;
				}
			}

			public override object GetDefaultValue(object stepObject)
			{
				return false;
			}

			public override object GetStateForUndo(object stepObject)
			{
				return base.GetValue (stepObject);
			}

			public override void RestoreStateForUndo(object stepObject, object stateObject)
			{
				base.SetValue (stepObject, stateObject);
			}
		}
	}
}
