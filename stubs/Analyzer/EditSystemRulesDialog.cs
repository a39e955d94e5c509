// Stand-in for the analyzer's system rule editor: a dialog that renames system rules and sets their severity.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NationalInstruments.TestStand.Analyzer.UI;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;

namespace AnalyzerUI.RuleEditor
{
    public class EditSystemRulesDialog : Form
    {
        readonly ListView mList = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, LabelEdit = true };
        readonly ComboBox mSeverity = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 120 };
        readonly Dictionary<string, string> mRenamedRuleIds = new Dictionary<string, string>();
        RuleSet mEditedRules;

        public EditSystemRulesDialog()
        {
            Text = "Edit System Rules";
            Width = 640;
            Height = 360;
            StartPosition = FormStartPosition.CenterParent;
            mList.Columns.Add("Rule Id", 260);
            mList.Columns.Add("Severity", 90);
            mList.Columns.Add("Description", 260);
            foreach (RuleSeverity severity in Enum.GetValues(typeof(RuleSeverity)))
                mSeverity.Items.Add(severity);
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var bottom = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.RightToLeft };
            bottom.Controls.Add(cancel);
            bottom.Controls.Add(ok);
            bottom.Controls.Add(mSeverity);
            Controls.Add(mList);
            Controls.Add(bottom);
            AcceptButton = ok;
            CancelButton = cancel;
            mList.AfterLabelEdit += List_AfterLabelEdit;
            mList.SelectedIndexChanged += (s, e) => { if (SelectedRule != null) mSeverity.SelectedItem = SelectedRule.Severity; };
            mSeverity.SelectedIndexChanged += Severity_SelectedIndexChanged;
        }

        // Old rule id -> new rule id, for the rules renamed while the dialog was open.
        public IDictionary<string, string> RenamedRuleIds
        {
            get { return mRenamedRuleIds; }
        }

        public void Initialize()
        {
            mEditedRules = Utilities.Analyzer.SystemRules.Clone();
            mRenamedRuleIds.Clear();
            mList.Items.Clear();
            foreach (Rule rule in mEditedRules.Rules)
                mList.Items.Add(new ListViewItem(new[] { rule.Id, AnalysisReport.SeverityName(rule.Severity), rule.Description }) { Tag = rule });
        }

        Rule SelectedRule
        {
            get { return mList.SelectedItems.Count > 0 ? (Rule)mList.SelectedItems[0].Tag : null; }
        }

        // Renames a rule; refuses an empty id or one another rule has.
        public bool RenameRule(string oldId, string newId)
        {
            Rule rule = mEditedRules.GetRule(oldId);
            if (rule == null || string.IsNullOrWhiteSpace(newId) || (mEditedRules.GetRule(newId) != null && mEditedRules.GetRule(newId) != rule))
                return false;
            string originalId = oldId;
            foreach (KeyValuePair<string, string> renamed in mRenamedRuleIds)
                if (renamed.Value == oldId)
                    originalId = renamed.Key;
            rule.Id = newId;
            mRenamedRuleIds[originalId] = newId;
            foreach (ListViewItem item in mList.Items)
                if (item.Tag == rule)
                    item.Text = newId;
            return true;
        }

        void List_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            if (e.Label == null)
                return;
            var rule = (Rule)mList.Items[e.Item].Tag;
            if (!RenameRule(rule.Id, e.Label.Trim()))
                e.CancelEdit = true;
        }

        void Severity_SelectedIndexChanged(object sender, EventArgs e)
        {
            Rule rule = SelectedRule;
            if (rule == null || mSeverity.SelectedItem == null)
                return;
            rule.Severity = (RuleSeverity)mSeverity.SelectedItem;
            mList.SelectedItems[0].SubItems[1].Text = AnalysisReport.SeverityName(rule.Severity);
        }

        // On OK the edited rules become the system rules.
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (DialogResult == DialogResult.OK && mEditedRules != null)
            {
                RuleSet system = Utilities.Analyzer.SystemRules;
                foreach (Rule edited in mEditedRules.Rules)
                {
                    Rule rule = system.GetRuleOfKind(edited.Kind);
                    if (rule != null)
                    {
                        rule.Id = edited.Id;
                        rule.Severity = edited.Severity;
                    }
                }
            }
            base.OnFormClosed(e);
        }
    }
}
