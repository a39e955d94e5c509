/*
 * Provides the step settings panel that edits switching properties for the selected steps: an
 * enable check box, a virtual device expression, an operation, connect and disconnect route
 * expressions, and the multiconnect, order, lifetime and debounce options. Initialize binds each
 * control to a step property and fills the enumeration combo boxes. RefreshContents reloads the
 * values and then calls EnableControls, so controls that don't apply to the current operation are
 * disabled. The drop-down lists are filled when their boxes gain focus, using names from a lazily
 * created session manager. The last device, multiconnect mode and lifetime are kept in a per-user
 * registry key and offered again when switching is turned on for a step with no device.
 */
namespace SeqEdit
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Diagnostics;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;

    using Microsoft.Win32;

    using NationalInstruments.SessionMgr.Interop;
    using NationalInstruments.TestStand.Interop.API;
    using NationalInstruments.TestStand.SeqEdit.Support;
    using NationalInstruments.TestStand.TSUtils;

    using stdole;

    /// <summary>
    /// The controls write to the steps through the SelectedSteps accessors and property specifiers,
    /// and the committed-value handlers react to those edits.
    /// </summary>
    internal class StepPropSwitchSettingsCtrl : StepPropBaseSettingsCtrl, IHelpSupport
    {
        public StepPropSwitchSettingsCtrl() : base()
        {
            // Layout stays suspended while the designer code and the font scaling run, so the
            // control is laid out only once, at ResumeLayout.
            this.SuspendLayout();

            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            this.UpdateAutoScaleMode(new SizeF(6F, 13F), AutoScaleMode.Font);

            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            // The components container exists only when the designer created one, so a null
            // container is skipped.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Besides placing the controls, this wires the CommittingValue, CommittedValue, Enter and
        /// ButtonClick handlers below, and it links each editor to its label. The combo boxes and
        /// expression boxes load their initial state from the OcxState resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StepPropSwitchSettingsCtrl));
            this.mEnableSwitchingCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
            this.tsGroupBox1 = new NationalInstruments.TestStand.SeqEdit.Support.TSGroupBox();
            this.panel1 = new NationalInstruments.TestStand.SeqEdit.Support.TSPanel();
            this.mMulticonnectModeLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mDisconnectRouteLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mMulticonnectModeComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            this.mConnectRouteLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mOperationLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mOperationOrderComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            this.mOperationOrderLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mVirtualDeviceLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.mVirtualDeviceExprTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            this.mDisconnectRouteExprTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            this.mConnectRouteExprTextBox = new NationalInstruments.TestStand.SeqEdit.Support.TSExprTextBox();
            this.mOperationComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            this.mWaitForDebounceCheckBox = new NationalInstruments.TestStand.SeqEdit.Support.TSCheckBox();
            this.mConnectionLifetimeComboBox = new NationalInstruments.TestStand.SeqEdit.Support.TSComboBox();
            this.mConnectionLifetimeLabel = new NationalInstruments.TestStand.SeqEdit.Support.TSLabel();
            this.tsGroupBox1.SuspendLayout();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mMulticonnectModeComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mOperationOrderComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mVirtualDeviceExprTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mDisconnectRouteExprTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mConnectRouteExprTextBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mOperationComboBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mConnectionLifetimeComboBox)).BeginInit();
            this.SuspendLayout();
            // 
            // mEnableSwitchingCheckBox
            // 
            this.mEnableSwitchingCheckBox.CommandDescription = "CHANGE_ENABLE_SWITCHING";
            this.mEnableSwitchingCheckBox.Location = new System.Drawing.Point(16, 4);
            this.mEnableSwitchingCheckBox.Name = "mEnableSwitchingCheckBox";
            this.mEnableSwitchingCheckBox.Size = new System.Drawing.Size(136, 17);
            this.mEnableSwitchingCheckBox.TabIndex = 0;
            this.mEnableSwitchingCheckBox.Text = "ENABLE_SWITCHING";
            this.mEnableSwitchingCheckBox.UseVisualStyleBackColor = true;
            this.mEnableSwitchingCheckBox.CommittingValue += new System.ComponentModel.CancelEventHandler(this.mEnableSwitchingCheckBox_CommittingValue);
            this.mEnableSwitchingCheckBox.CommittedValue += new System.EventHandler(this.mEnableSwitchingCheckBox_CommittedValue);
            // 
            // tsGroupBox1
            // 
            this.tsGroupBox1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.tsGroupBox1.Controls.Add(this.panel1);
            this.tsGroupBox1.Location = new System.Drawing.Point(4, 4);
            this.tsGroupBox1.Name = "tsGroupBox1";
            this.tsGroupBox1.Size = new System.Drawing.Size(592, 220);
            this.tsGroupBox1.TabIndex = 31;
            this.tsGroupBox1.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.Controls.Add(this.mMulticonnectModeLabel);
            this.panel1.Controls.Add(this.mDisconnectRouteLabel);
            this.panel1.Controls.Add(this.mMulticonnectModeComboBox);
            this.panel1.Controls.Add(this.mConnectRouteLabel);
            this.panel1.Controls.Add(this.mOperationLabel);
            this.panel1.Controls.Add(this.mOperationOrderComboBox);
            this.panel1.Controls.Add(this.mVirtualDeviceLabel);
            this.panel1.Controls.Add(this.mVirtualDeviceExprTextBox);
            this.panel1.Controls.Add(this.mDisconnectRouteExprTextBox);
            this.panel1.Controls.Add(this.mConnectRouteExprTextBox);
            this.panel1.Controls.Add(this.mOperationComboBox);
            this.panel1.Controls.Add(this.mWaitForDebounceCheckBox);
            this.panel1.Controls.Add(this.mConnectionLifetimeComboBox);
            this.panel1.Controls.Add(this.mConnectionLifetimeLabel);
            this.panel1.Controls.Add(this.mOperationOrderLabel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 16);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(586, 201);
            this.panel1.TabIndex = 46;
            // 
            // mMulticonnectModeLabel
            // 
            this.mMulticonnectModeLabel.Location = new System.Drawing.Point(29, 108);
            this.mMulticonnectModeLabel.Name = "mMulticonnectModeLabel";
            this.mMulticonnectModeLabel.Size = new System.Drawing.Size(130, 13);
            this.mMulticonnectModeLabel.TabIndex = 40;
            this.mMulticonnectModeLabel.Text = "MULTICONNECT_MODE";
            // 
            // mDisconnectRouteLabel
            // 
            this.mDisconnectRouteLabel.Location = new System.Drawing.Point(29, 83);
            this.mDisconnectRouteLabel.Name = "mDisconnectRouteLabel";
            this.mDisconnectRouteLabel.Size = new System.Drawing.Size(121, 13);
            this.mDisconnectRouteLabel.TabIndex = 39;
            this.mDisconnectRouteLabel.Text = "DISCONNECT_ROUTE";
            // 
            // mMulticonnectModeComboBox
            // 
            this.mMulticonnectModeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mMulticonnectModeComboBox.CommandDescription = "CHANGE_MULTICONNECT_MODE";
            this.mMulticonnectModeComboBox.Label = this.mMulticonnectModeLabel;
            this.mMulticonnectModeComboBox.Location = new System.Drawing.Point(251, 106);
            this.mMulticonnectModeComboBox.Name = "mMulticonnectModeComboBox";
            this.mMulticonnectModeComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mMulticonnectModeComboBox.OcxState")));
            this.mMulticonnectModeComboBox.Size = new System.Drawing.Size(323, 19);
            this.mMulticonnectModeComboBox.TabIndex = 5;
            this.mMulticonnectModeComboBox.CommittedValue += new System.EventHandler(this.mMulticonnectModeComboBox_CommittedValue);
            // 
            // mConnectRouteLabel
            // 
            this.mConnectRouteLabel.Location = new System.Drawing.Point(29, 58);
            this.mConnectRouteLabel.Name = "mConnectRouteLabel";
            this.mConnectRouteLabel.Size = new System.Drawing.Size(103, 13);
            this.mConnectRouteLabel.TabIndex = 38;
            this.mConnectRouteLabel.Text = "CONNECT_ROUTE";
            // 
            // mOperationLabel
            // 
            this.mOperationLabel.Location = new System.Drawing.Point(29, 33);
            this.mOperationLabel.Name = "mOperationLabel";
            this.mOperationLabel.Size = new System.Drawing.Size(70, 13);
            this.mOperationLabel.TabIndex = 37;
            this.mOperationLabel.Text = "OPERATION";
            // 
            // mOperationOrderComboBox
            // 
            this.mOperationOrderComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mOperationOrderComboBox.CommandDescription = "CHANGE_OPERATION_ORDER";
            this.mOperationOrderComboBox.Label = this.mOperationOrderLabel;
            this.mOperationOrderComboBox.Location = new System.Drawing.Point(251, 131);
            this.mOperationOrderComboBox.Name = "mOperationOrderComboBox";
            this.mOperationOrderComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mOperationOrderComboBox.OcxState")));
            this.mOperationOrderComboBox.Size = new System.Drawing.Size(323, 19);
            this.mOperationOrderComboBox.TabIndex = 6;
            // 
            // mOperationOrderLabel
            // 
            this.mOperationOrderLabel.Location = new System.Drawing.Point(29, 133);
            this.mOperationOrderLabel.Name = "mOperationOrderLabel";
            this.mOperationOrderLabel.Size = new System.Drawing.Size(115, 13);
            this.mOperationOrderLabel.TabIndex = 41;
            this.mOperationOrderLabel.Text = "OPERATION_ORDER";
            // 
            // mVirtualDeviceLabel
            // 
            this.mVirtualDeviceLabel.Location = new System.Drawing.Point(29, 8);
            this.mVirtualDeviceLabel.Name = "mVirtualDeviceLabel";
            this.mVirtualDeviceLabel.Size = new System.Drawing.Size(98, 13);
            this.mVirtualDeviceLabel.TabIndex = 36;
            this.mVirtualDeviceLabel.Text = "VIRTUAL_DEVICE";
            // 
            // mVirtualDeviceExprTextBox
            // 
            this.mVirtualDeviceExprTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mVirtualDeviceExprTextBox.CommandDescription = "CHANGE_VIRTUAL_DEVICE";
            this.mVirtualDeviceExprTextBox.Label = this.mVirtualDeviceLabel;
            this.mVirtualDeviceExprTextBox.Location = new System.Drawing.Point(251, 6);
            this.mVirtualDeviceExprTextBox.Name = "mVirtualDeviceExprTextBox";
            this.mVirtualDeviceExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mVirtualDeviceExprTextBox.OcxState")));
            this.mVirtualDeviceExprTextBox.Size = new System.Drawing.Size(323, 19);
            this.mVirtualDeviceExprTextBox.TabIndex = 1;
            this.mVirtualDeviceExprTextBox.CommittedValue += new System.EventHandler(this.mVirtualDeviceExprTextBox_CommittedValue);
            this.mVirtualDeviceExprTextBox.ButtonClick += new NationalInstruments.TestStand.Interop.UI.Ax._ExpressionEditEvents_ButtonClickEventHandler(this.mVirtualDeviceExprTextBox_ButtonClick);
            this.mVirtualDeviceExprTextBox.Enter += new System.EventHandler(this.mVirtualDeviceExprTextBox_Enter);
            // 
            // mDisconnectRouteExprTextBox
            // 
            this.mDisconnectRouteExprTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mDisconnectRouteExprTextBox.CommandDescription = "CHANGE_DISCONNECT_ROUTE";
            this.mDisconnectRouteExprTextBox.Label = this.mDisconnectRouteLabel;
            this.mDisconnectRouteExprTextBox.Location = new System.Drawing.Point(251, 81);
            this.mDisconnectRouteExprTextBox.Name = "mDisconnectRouteExprTextBox";
            this.mDisconnectRouteExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mDisconnectRouteExprTextBox.OcxState")));
            this.mDisconnectRouteExprTextBox.Size = new System.Drawing.Size(323, 19);
            this.mDisconnectRouteExprTextBox.TabIndex = 4;
            this.mDisconnectRouteExprTextBox.Enter += new System.EventHandler(this.mDisconnectRouteExprTextBox_Enter);
            // 
            // mConnectRouteExprTextBox
            // 
            this.mConnectRouteExprTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mConnectRouteExprTextBox.CommandDescription = "CHANGE_CONNECT_ROUTE";
            this.mConnectRouteExprTextBox.Label = this.mConnectRouteLabel;
            this.mConnectRouteExprTextBox.Location = new System.Drawing.Point(251, 56);
            this.mConnectRouteExprTextBox.Name = "mConnectRouteExprTextBox";
            this.mConnectRouteExprTextBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mConnectRouteExprTextBox.OcxState")));
            this.mConnectRouteExprTextBox.Size = new System.Drawing.Size(323, 19);
            this.mConnectRouteExprTextBox.TabIndex = 3;
            this.mConnectRouteExprTextBox.Enter += new System.EventHandler(this.mConnectRouteExprTextBox_Enter);
            // 
            // mOperationComboBox
            // 
            this.mOperationComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mOperationComboBox.CommandDescription = "CHANGE_OPERATION";
            this.mOperationComboBox.Label = this.mOperationLabel;
            this.mOperationComboBox.Location = new System.Drawing.Point(251, 31);
            this.mOperationComboBox.Name = "mOperationComboBox";
            this.mOperationComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mOperationComboBox.OcxState")));
            this.mOperationComboBox.Size = new System.Drawing.Size(323, 19);
            this.mOperationComboBox.TabIndex = 2;
            this.mOperationComboBox.CommittedValue += new System.EventHandler(this.mOperationComboBox_CommittedValue);
            // 
            // mWaitForDebounceCheckBox
            // 
            this.mWaitForDebounceCheckBox.CommandDescription = "CHANGE_WAIT_FOR_DEBOUNCE";
            this.mWaitForDebounceCheckBox.Location = new System.Drawing.Point(251, 179);
            this.mWaitForDebounceCheckBox.Name = "mWaitForDebounceCheckBox";
            this.mWaitForDebounceCheckBox.Size = new System.Drawing.Size(148, 17);
            this.mWaitForDebounceCheckBox.TabIndex = 8;
            this.mWaitForDebounceCheckBox.Text = "WAIT_FOR_DEBOUNCE";
            this.mWaitForDebounceCheckBox.UseVisualStyleBackColor = true;
            // 
            // mConnectionLifetimeComboBox
            // 
            this.mConnectionLifetimeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mConnectionLifetimeComboBox.CommandDescription = "CHANGE_CONNECTION_LIFETIME";
            this.mConnectionLifetimeComboBox.Label = this.mConnectionLifetimeLabel;
            this.mConnectionLifetimeComboBox.Location = new System.Drawing.Point(251, 156);
            this.mConnectionLifetimeComboBox.Name = "mConnectionLifetimeComboBox";
            this.mConnectionLifetimeComboBox.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mConnectionLifetimeComboBox.OcxState")));
            this.mConnectionLifetimeComboBox.Size = new System.Drawing.Size(323, 19);
            this.mConnectionLifetimeComboBox.TabIndex = 7;
            this.mConnectionLifetimeComboBox.CommittedValue += new System.EventHandler(this.mConnectionLifetimeComboBox_CommittedValue);
            // 
            // mConnectionLifetimeLabel
            // 
            this.mConnectionLifetimeLabel.Location = new System.Drawing.Point(29, 158);
            this.mConnectionLifetimeLabel.Name = "mConnectionLifetimeLabel";
            this.mConnectionLifetimeLabel.Size = new System.Drawing.Size(132, 13);
            this.mConnectionLifetimeLabel.TabIndex = 42;
            this.mConnectionLifetimeLabel.Text = "CONNECTION_LIFETIME";
            // 
            // StepPropSwitchSettingsCtrl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoScrollMinSize = new System.Drawing.Size(600, 230);
            this.Controls.Add(this.mEnableSwitchingCheckBox);
            this.Controls.Add(this.tsGroupBox1);
            this.Name = "StepPropSwitchSettingsCtrl";
            this.ResourceStringCategory = "STEP_SWITCH_SETTINGS";
            this.tsGroupBox1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mMulticonnectModeComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mOperationOrderComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mVirtualDeviceExprTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mDisconnectRouteExprTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mConnectRouteExprTextBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mOperationComboBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mConnectionLifetimeComboBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void Initialize()
        {
            base.Initialize();

            // Each property specifier names the step property its control reads and writes, so
            // RefreshControlValue and the commits need no further code here.
            this.mEnableSwitchingCheckBox.PropertySpecifier = StepCollection.SwitchExecEnabledSpecifier;
            this.mVirtualDeviceExprTextBox.PropertySpecifier = StepCollection.SwitchExecVirtualDeviceSpecifier;
            this.mOperationComboBox.PropertySpecifier = StepCollection.SwitchExecOperationSpecifier;
            this.mConnectRouteExprTextBox.PropertySpecifier = StepCollection.SwitchExecRoutesToConnectSpecifier;
            this.mDisconnectRouteExprTextBox.PropertySpecifier = StepCollection.SwitchExecRoutesToDisconnectSpecifier;
            this.mMulticonnectModeComboBox.PropertySpecifier = StepCollection.SwitchExecMulticonnectModeSpecifier;
            this.mOperationOrderComboBox.PropertySpecifier = StepCollection.SwitchExecOperationOrderSpecifier;
            this.mConnectionLifetimeComboBox.PropertySpecifier = StepCollection.SwitchExecConnectionLifetimeSpecifier;
            this.mWaitForDebounceCheckBox.PropertySpecifier = StepCollection.SwitchExecWaitForDebounceSpecifier;

            // The operation, multiconnect, lifetime and order combo boxes list only the values
            // from these enumeration lists.
            this.mOperationComboBox.Initialize(EnumerationInfo.GetSwitchExecOperations());
            this.mMulticonnectModeComboBox.Initialize(EnumerationInfo.GetSwitchExecMulticonnectModes());
            this.mConnectionLifetimeComboBox.Initialize(EnumerationInfo.GetSwitchExecLifetimes());
            this.mOperationOrderComboBox.Initialize(EnumerationInfo.GetSwitchExecOperationOrders());

            // The device and route expression boxes all get the same required-type value.
            this.mVirtualDeviceExprTextBox.RequiredTypes = 4;
            this.mConnectRouteExprTextBox.RequiredTypes = 4;
            this.mDisconnectRouteExprTextBox.RequiredTypes = 4;
        }

        protected override void RegisterForGotoLocation()
        {
            // The same nine editable controls that Initialize binds are registered here, so every
            // bound control can be a target for goto-location.
            this.RegisterControlForGotoLocation(this.mEnableSwitchingCheckBox);
            this.RegisterControlForGotoLocation(this.mVirtualDeviceExprTextBox);
            this.RegisterControlForGotoLocation(this.mOperationComboBox);
            this.RegisterControlForGotoLocation(this.mConnectRouteExprTextBox);
            this.RegisterControlForGotoLocation(this.mDisconnectRouteExprTextBox);
            this.RegisterControlForGotoLocation(this.mMulticonnectModeComboBox);
            this.RegisterControlForGotoLocation(this.mOperationOrderComboBox);
            this.RegisterControlForGotoLocation(this.mConnectionLifetimeComboBox);
            this.RegisterControlForGotoLocation(this.mWaitForDebounceCheckBox);
        }

        protected override void RefreshContents(StepSettingsPanel.RefreshReasons refreshReason)
        {
            // Values are refreshed before EnableControls runs, because EnableControls reads the
            // check box state and the step's current operation.
            this.mEnableSwitchingCheckBox.RefreshControlValue();
            this.mVirtualDeviceExprTextBox.RefreshControlValue();
            this.mOperationComboBox.RefreshControlValue();
            this.mConnectRouteExprTextBox.RefreshControlValue();
            this.mDisconnectRouteExprTextBox.RefreshControlValue();
            this.mMulticonnectModeComboBox.RefreshControlValue();
            this.mOperationOrderComboBox.RefreshControlValue();
            this.mConnectionLifetimeComboBox.RefreshControlValue();
            this.mWaitForDebounceCheckBox.RefreshControlValue();

            this.EnableControls();

            // The expression boxes get the edit context as a PropertyObject; if the `as` cast
            // fails, they get null.
            PropertyObject switchExecPropObj = this.SelectedSteps.EditManager.EditContext as PropertyObject;

            this.mVirtualDeviceExprTextBox.Context = switchExecPropObj;
            this.mConnectRouteExprTextBox.Context = switchExecPropObj;
            this.mDisconnectRouteExprTextBox.Context = switchExecPropObj;
        }

        private void EnableControls()
        {
            // Only the Checked state counts as enabled, so an Indeterminate check box (steps that
            // disagree) disables every dependent control.
            bool switchExecIsEnabled = mEnableSwitchingCheckBox.CheckState == CheckState.Checked;
            bool operationIsConnectForConnectOnly = false;
            bool operationIsDisconnectForDisconnectOnly = false;

            // If the selected steps don't share one operation, both flags stay false and all
            // route-specific controls are disabled.
            if (switchExecIsEnabled && this.SelectedSteps.SwitchExecOperationAccessor.HasCommonValue)
            {
                SwitchExecOperations currentOperation = (SwitchExecOperations)this.SelectedSteps.SwitchExecOperationAccessor.Value;

                // For example, with ConnectOnly the connect route, multiconnect mode and lifetime
                // are enabled, and the disconnect route and order are disabled.
                operationIsConnectForConnectOnly =
                    (currentOperation == SwitchExecOperations.SwitchExecOperation_ConnectOnly) ||
                    (currentOperation == SwitchExecOperations.SwitchExecOperation_ConnectThenDisconnect);

                // With ConnectThenDisconnect both flags are true, and that is the only case that
                // enables the operation order combo box.
                operationIsDisconnectForDisconnectOnly =
                    (currentOperation == SwitchExecOperations.SwitchExecOperation_DisconnectOnly) ||
                    (currentOperation == SwitchExecOperations.SwitchExecOperation_ConnectThenDisconnect);
            }

            this.mVirtualDeviceExprTextBox.Enabled = switchExecIsEnabled;
            this.mOperationComboBox.Enabled = switchExecIsEnabled;
            this.mConnectRouteExprTextBox.Enabled = operationIsConnectForConnectOnly;
            this.mDisconnectRouteExprTextBox.Enabled = operationIsDisconnectForDisconnectOnly;
            this.mMulticonnectModeComboBox.Enabled = operationIsConnectForConnectOnly;
            this.mOperationOrderComboBox.Enabled =
                operationIsConnectForConnectOnly && operationIsDisconnectForDisconnectOnly;

            this.mConnectionLifetimeComboBox.Enabled = operationIsConnectForConnectOnly;
            this.mWaitForDebounceCheckBox.Enabled = switchExecIsEnabled;
        }

        private static RegistryKey OpenLocalMachine32()
        {
            // Opens the 32-bit view of the local machine hive whatever the bitness of the process.
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
        }

        private bool IsSwitchExecInstalled()
        {
            // The result is true when the key in kSwitchExecRegistryPath can be opened in the
            // chosen registry view, and false when OpenSubKey returns null.
            var switchExecIsInstalled = false;

            // First check for 32-bit Switch Executive because 64-bit TestStand can't always read the 64-bit registry.
            if (Use32BitOutOfProcessNise())
            {
                // The 32-bit view is searched only when the 32-bit out-of-process option is on;
                // otherwise the process's default view is used.
                using (var localMachineKey = OpenLocalMachine32())
                using (var switchExecKey = localMachineKey.OpenSubKey(kSwitchExecRegistryPath))
                {
                    switchExecIsInstalled = (switchExecKey != null);
                }
            }
            else
            {
                using (var switchExecKey
                        = Registry.LocalMachine.OpenSubKey(kSwitchExecRegistryPath))
                {
                    switchExecIsInstalled = (switchExecKey != null);
                }
            }

            return switchExecIsInstalled;
        }

        private static RegistryKey GetLastVirtualDeviceKey()
        {
            // Returns null when the per-user settings key doesn't exist yet, and callers check for
            // that.
            return Registry.CurrentUser.OpenSubKey(kSwitchExecLastVirtDeviceKeyPath);
        }

        private static RegistryKey CreateLastVirtualDeviceKey()
        {
            // CreateSubKey opens the key if it exists or creates it, so saving works on the first
            // use.
            return Registry.CurrentUser.CreateSubKey(kSwitchExecLastVirtDeviceKeyPath);
        }

        /// <summary>
        /// Returns the raw registry value, or null when the key or value is missing; the typed
        /// properties below validate it.
        /// </summary>
        private static object GetLastSwitchExecData(string valueName)
        {
            object data = null;

            using (RegistryKey lastVirtualDeviceKey = GetLastVirtualDeviceKey())
            {
                if (lastVirtualDeviceKey != null)
                    data = lastVirtualDeviceKey.GetValue(valueName);
            }

            return data;
        }

        private static void SetLastSwitchExecData(string valueName, object data)
        {
            // The key is created on demand so that a first save succeeds, and it is disposed after
            // each write.
            using (RegistryKey lastVirtualDeviceKey = CreateLastVirtualDeviceKey())
            {
                if (lastVirtualDeviceKey != null)
                    lastVirtualDeviceKey.SetValue(valueName, data);
            }
        }

        private static string LastVirtualDeviceName
        {
            get
            {
                // A missing value, or one stored as something other than a string, gives an empty
                // name, so callers can test Length without a null check.
                string lastVirtualDeviceName = GetLastSwitchExecData("LastVirtDevSwitchName") as string;

                if (lastVirtualDeviceName != null)
                    return lastVirtualDeviceName;

                return string.Empty;
            }
            set { SetLastSwitchExecData("LastVirtDevSwitchName", value); }
        }

        private static SwitchExecLifetimes LastLifetime
        {
            get
            {
                // OwningStep is the fallback when nothing valid is stored.
                SwitchExecLifetimes lastLifetime = SwitchExecLifetimes.SwitchExecLifetime_OwningStep;

                object lastLifetimeData = GetLastSwitchExecData("LastLifetime");

                // The stored data is used only if it is an int and a defined SwitchExecLifetimes
                // value; a stored 99, or a string, falls back to the default.
                if (lastLifetimeData is int && Enum.IsDefined(typeof(SwitchExecLifetimes), (int)lastLifetimeData))
                {
                    lastLifetime = (SwitchExecLifetimes)lastLifetimeData;
                }

                return lastLifetime;
            }
            // The enum is saved as an int, which the getter's `is int` test then accepts on
            // reading.
            set { SetLastSwitchExecData("LastLifetime", (int)value); }
        }

        private static SwitchExecMulticonnectModes LastMulticonnectMode
        {
            get
            {
                // Search is the fallback mode; the validation matches that of LastLifetime.
                SwitchExecMulticonnectModes multicommectMode =
                    SwitchExecMulticonnectModes.SwitchExecMulticonnectMode_Search;

                object multicommectData = GetLastSwitchExecData("LastMulticonnectMode");

                if (multicommectData is int && Enum.IsDefined(typeof(SwitchExecMulticonnectModes), (int)multicommectData))
                {
                    multicommectMode = (SwitchExecMulticonnectModes)multicommectData;
                }

                return multicommectMode;
            }
            set { SetLastSwitchExecData("LastMulticonnectMode", (int)value); }
        }

        private IInstrSessionMgr SessionManager
        {
            get
            {
                // The session manager is created on first use and reused for the life of the
                // control.
                if (mSessionMgr == null)
                    mSessionMgr = new InstrSessionMgr();

                return mSessionMgr;
            }
        }

        private string ConvertFromExpression(string nameExpression)
        {
            // An empty string is returned if evaluation fails or yields no property, and that
            // empty name then goes to GetNames.
            string interpretedName = string.Empty;

            SequenceContext currentContext = this.SelectedSteps.EditManager.EditContext;

            try
            {
                // RequireExpression treats the text as an expression, so a quoted literal
                // evaluates to its string value and a variable to its current value in the edit
                // context.
                PropertyObject substitutedSwitchNameProperty =
                    currentContext.AsPropertyObject().EvaluateEx(
                        nameExpression,
                        (int)EvalOptions.EvalOption_RequireExpression);

                if (substitutedSwitchNameProperty != null)
                    interpretedName = substitutedSwitchNameProperty.GetValString(string.Empty, 0);
            }
            catch (COMException)
            {
                // The string isn't a valid expression or couldn't be evaluated.
            }

            return interpretedName;
        }

        private void PopulateRouteGroupComboBoxes()
        {
            if (this.SessionManager != null)
            {
                // Route names are looked up for the switch the device expression evaluates to, not
                // for the raw expression text.
                string switchName = ConvertFromExpression(this.mVirtualDeviceExprTextBox.Text);

                Array routeGroupNames = this.SessionManager.GetNames(
                    SeCategoryPrefix,
                    GetNamesOptions.GetNamesOption_RouteGroupNames,
                    switchName);

                Array routeNames = this.SessionManager.GetNames(
                    SeCategoryPrefix,
                    GetNamesOptions.GetNamesOption_RouteNames,
                    switchName);

                // Both arrays are sorted before filling, so the drop-downs are in alphabetical
                // order within each group.
                Array.Sort(routeGroupNames);
                Array.Sort(routeNames);

                // Both route boxes get the same lists, which is why entering either box refreshes
                // both.
                PopulateConnectionDropDowns(mConnectRouteExprTextBox, routeGroupNames, routeNames);
                PopulateConnectionDropDowns(mDisconnectRouteExprTextBox, routeGroupNames, routeNames);
            }
        }

        private static void PopulateConnectionDropDowns(TSExprTextBox exprControl, Array routeGroupNames, Array routeNames)
        {
            // Clearing first stops entries from repeating each time the box gains focus.
            exprControl.ComboBoxItems.Clear();

            IPictureDisp routeGroupIcon = Win32Interop.WindowsFunction.ImageToOleIcon(
                TSImages.ImageList.Images[@"NI_SequenceEditor\StepSettings\ni_routegroup.ico"]);

            IPictureDisp routeIcon = Win32Interop.WindowsFunction.ImageToOleIcon(
                TSImages.ImageList.Images[@"NI_SequenceEditor\StepSettings\ni_route.ico"]);

            foreach (string routeGroupName in routeGroupNames)
            {
                // The item's value is the name turned into an expression, while the shown text is
                // the plain name; route groups are shown in brackets, so group G1 appears as
                // "[G1]".
                string routeGroupExpression = MiscUtil.ConvertStringToExpression(routeGroupName);
                var comboItem = exprControl.ComboBoxItems.Insert(-1, routeGroupExpression, String.Format("[{0}]", routeGroupName), null);
                comboItem.Icon = routeGroupIcon;
            }

            // Routes are inserted after all route groups, each with the route icon instead of the
            // group icon.
            foreach (string routeName in routeNames)
            {
                string routeExpression = MiscUtil.ConvertStringToExpression(routeName);
                var comboItem = exprControl.ComboBoxItems.Insert(-1, routeExpression, routeName, null);
                comboItem.Icon = routeIcon;
            }
        }

        private bool Use32BitOutOfProcessNise()
        {
            // A 32-bit process always gets false here.
            var use32BitOutOfProcessNise = false;

            // We only need to do this trick if this is 64-bit TestStand.
            if (Environment.Is64BitProcess)
            {
                const string use32BitNiseKey = "Use32BitNiseWith64BitTestStand";
                var configData = this.Engine.GetEngineConfigFile(PropertyObjectFileTypes.PropertyObjectFileType_Engine);
                var engineConfigData = configData.Data;
                // The option is on only if the engine config has the key and its value is true; a
                // missing key counts as off.
                use32BitOutOfProcessNise = engineConfigData.Exists(use32BitNiseKey, 0)
                    && engineConfigData.GetValBoolean(use32BitNiseKey, 0);
            }

            return use32BitOutOfProcessNise;
        }

        private string SeCategoryPrefix
        {
            get
            {
                const string seCategory = "SE";
                // With the 32-bit option on, the category becomes "32*SE"; otherwise it is "SE".
                // Every GetNames call uses this value.
                return Use32BitOutOfProcessNise() ? "32*" + seCategory : seCategory;
            }
        }

        private void PopulateVirtualDeviceDropDown()
        {
            if (this.SessionManager != null)
            {
                // The list is rebuilt from the session manager's switch names each time the box
                // gains focus.
                this.mVirtualDeviceExprTextBox.ComboBoxItems.Clear();

                Array switchNames = this.SessionManager.GetNames(
                    SeCategoryPrefix,
                    GetNamesOptions.GetNamesOption_SwitchNames,
                    string.Empty);

                foreach (string switchName in switchNames)
                {
                    string switchExpression = MiscUtil.ConvertStringToExpression(switchName);
                    this.mVirtualDeviceExprTextBox.ComboBoxItems.Insert(-1, switchExpression, switchName, null);
                }
            }
        }

        private static void LaunchMax()
        {
            // The key is read from the 32-bit registry view; if it is absent, nothing is launched.
            using (RegistryKey lm32 = OpenLocalMachine32())
            using (RegistryKey maxKey = lm32.OpenSubKey(kNIMaxRegistryPath))
            {
                if (maxKey != null)
                {
                    string currentPath = maxKey.GetValue("CurrentPath") as string;
                    string currentVersion = maxKey.GetValue("CurrentVersion") as string;

                    // For version "2.1", Major is 2 and Minor is 1, so /NoLogo is added; "2.0"
                    // keeps just " /Activate".
                    string nimaxArgs = " /Activate";

                    try
                    {
                        // A missing or badly formed version string makes the Version constructor
                        // throw, and the catch below keeps the default arguments.
                        var version = new Version(currentVersion);
                        if (version.Major > 2 || (version.Major == 2 && version.Minor > 0))
                        {
                            nimaxArgs = " /NoLogo /Activate";
                        }
                    }
                    catch (Exception)
                    {
                        // Do nothing.
                    }

                    var proc = new Process();
                    // With UseShellExecute on, the program is started by name, and the working
                    // directory is set to the install path read from the key.
                    proc.StartInfo = new ProcessStartInfo("nimax.exe", nimaxArgs);
                    proc.StartInfo.WorkingDirectory = currentPath;
                    proc.StartInfo.UseShellExecute = true;

                    proc.Start();
                }
            }
        }

        private void mDisconnectRouteExprTextBox_Change(object sender, EventArgs e)
        {
        }

        private void mOperationComboBox_CommittedValue(object sender, EventArgs e)
        {
            // Changing the operation alters which route controls apply, so the enable states are
            // recomputed at once.
            EnableControls();
        }

        private void mEnableSwitchingCheckBox_CommittedValue(object sender, EventArgs e)
        {
            if (mEnableSwitchingCheckBox.Checked)
            {
                // Defaults are restored only when the selected steps share an empty device name; a
                // null result (no string value in common) leaves the steps unchanged.
                string virtualDeviceName = this.SelectedSteps.SwitchExecVirtualDeviceAccessor.Value as string;
                if (virtualDeviceName != null && virtualDeviceName.Length == 0)
                {
                    virtualDeviceName = LastVirtualDeviceName;
                    
                    // Stored settings are applied only if a device name was saved before; the
                    // multiconnect mode and lifetime come with it.
                    if (virtualDeviceName.Length > 0)
                    {
                        this.SelectedSteps.SwitchExecVirtualDeviceAccessor.SetValue(virtualDeviceName);
                        this.SelectedSteps.SwitchExecMulticonnectModeAccessor.SetValue(LastMulticonnectMode);
                        this.SelectedSteps.SwitchExecConnectionLifetimeAccessor.SetValue(LastLifetime);
                    }
                }
            }

            // The refresh shows the restored values and reruns EnableControls for the new check
            // box state.
            RefreshContents();
        }

        private void mVirtualDeviceExprTextBox_Enter(object sender, EventArgs e)
        {
            // Filling the list on focus means it reflects the switch names as they are at that
            // moment.
            PopulateVirtualDeviceDropDown();
        }

        private void mConnectRouteExprTextBox_Enter(object sender, EventArgs e)
        {
            PopulateRouteGroupComboBoxes();
        }

        private void mDisconnectRouteExprTextBox_Enter(object sender, EventArgs e)
        {
            PopulateRouteGroupComboBoxes();
        }

        private void mEnableSwitchingCheckBox_CommittingValue(object sender, CancelEventArgs e)
        {
            // The check is made only when switching is being turned on; turning it off is never
            // blocked.
            if (mEnableSwitchingCheckBox.Checked)
            {
                if (!IsSwitchExecInstalled())
                {
                    string msgFormat = Translator.Translate("SWITCH_EXEC_NOT_INSTALLED");
                    // The message reports "64" only for a 64-bit process that doesn't use the
                    // 32-bit option, which matches the registry view IsSwitchExecInstalled
                    // searched.
                    string bitness = Environment.Is64BitProcess && !Use32BitOutOfProcessNise() ? "64" : "32";
                    string msg = msgFormat.Replace("%1", bitness);
                    MainForm.MsgBox(msg, MessageBoxIcon.Error);
                    // Cancelling the commit leaves the step's enabled property unchanged.
                    e.Cancel = true;
                }
            }
        }

        private void mVirtualDeviceExprTextBox_CommittedValue(object sender, EventArgs e)
        {
            // Each committed device name is saved per user, so it can be offered when switching is
            // next enabled on a step with no device.
            LastVirtualDeviceName =
                this.SelectedSteps.SwitchExecVirtualDeviceAccessor.Value as string;
        }

        private void mMulticonnectModeComboBox_CommittedValue(object sender, EventArgs e)
        {
            // The committed mode is read back from the steps instead of the control, so the saved
            // value is the one the steps actually hold.
            LastMulticonnectMode =
                (SwitchExecMulticonnectModes)this.SelectedSteps.SwitchExecMulticonnectModeAccessor.Value;
        }

        private void mConnectionLifetimeComboBox_CommittedValue(object sender, EventArgs e)
        {
            LastLifetime =
                (SwitchExecLifetimes)this.SelectedSteps.SwitchExecConnectionLifetimeAccessor.Value;
        }

        private void mVirtualDeviceExprTextBox_ButtonClick(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ExpressionEditEvents_ButtonClickEvent e)
        {
            // Only the button with this Kind value launches the program; other buttons are ignored
            // here.
            if (e.btn.Kind == 1000)
            {
                LaunchMax();
            }
        }

        const string kSwitchExecRegistryPath
            = @"Software\National Instruments\Switch Executive\CurrentVersion";

        /// <summary>
        /// This per-user key holds the last device name, lifetime and multiconnect mode shared by
        /// the Last* properties.
        /// </summary>
        const string kSwitchExecLastVirtDeviceKeyPath
            = @"Software\VB and VBA Program Settings\TSIviStepType\Settings";

        const string kNIMaxRegistryPath
            = @"SOFTWARE\National Instruments\Measurement & Automation Explorer";

        #region IHelpSupport Members

        public string HelpFilePath
        {
            get { return string.Empty; }
        }

        public int HelpID
        {
            get { return 9174; }
        }

        #endregion

        /// <summary>
        /// Set on first access through SessionManager; it stays null until a drop-down is first
        /// filled.
        /// </summary>
        IInstrSessionMgr mSessionMgr;

        // Controls
        private TSCheckBox mEnableSwitchingCheckBox;
        private TSGroupBox tsGroupBox1;
        private TSPanel panel1;
        private TSLabel mMulticonnectModeLabel;
        private TSLabel mDisconnectRouteLabel;
        private TSComboBox mMulticonnectModeComboBox;
        private TSLabel mConnectRouteLabel;
        private TSLabel mOperationLabel;
        private TSComboBox mOperationOrderComboBox;
        private TSLabel mVirtualDeviceLabel;
        private TSExprTextBox mVirtualDeviceExprTextBox;
        private TSExprTextBox mDisconnectRouteExprTextBox;
        private TSExprTextBox mConnectRouteExprTextBox;
        private TSComboBox mOperationComboBox;
        private TSCheckBox mWaitForDebounceCheckBox;
        private TSComboBox mConnectionLifetimeComboBox;
        private TSLabel mConnectionLifetimeLabel;
        private TSLabel mOperationOrderLabel;
        private System.ComponentModel.IContainer components;
    }
}
