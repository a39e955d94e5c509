// Stand-in for the variables view's enumeration dialogs: editing an enumeration's enumerators and choosing an enum value.
using System;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSDotNetUIControls
{
    // Lists the enumerators of the row's enumeration; OK writes the edited list back (through the view's edit events).
    public class EditEnumeratorsDialog : Form
    {
        readonly VariablesViewData mData;
        readonly ListBox mList = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        readonly TextBox mName = new TextBox { Dock = DockStyle.Top };

        public EditEnumeratorsDialog(VariablesViewData data)
        {
            mData = data;
            Text = "Edit Enumerators - " + (data.PropertyObject?.Name ?? "");
            Width = 320;
            Height = 360;
            StartPosition = FormStartPosition.CenterParent;
            foreach (string name in VariablesViewColumn.EnumeratorNames(data.PropertyObject))
                mList.Items.Add(name);
            var add = new Button { Text = "Add", AutoSize = true };
            var remove = new Button { Text = "Remove", AutoSize = true };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, AutoSize = true };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, AutoSize = true };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { add, remove, ok, cancel });
            Controls.Add(mList);
            Controls.Add(mName);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            add.Click += (s, e) => AddEnumerator(mName.Text);
            remove.Click += (s, e) => { if (mList.SelectedIndex >= 0) mList.Items.RemoveAt(mList.SelectedIndex); };
        }

        public void AddEnumerator(string name)
        {
            name = (name ?? "").Trim();
            if (name.Length > 0 && !mList.Items.Contains(name))
                mList.Items.Add(name);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && !Apply())
                DialogResult = DialogResult.Cancel;
            base.OnFormClosing(e);
        }

        bool Apply()
        {
            PropertyObject po = mData.PropertyObject;
            VariablesViewNet view = mData.VariablesViewControl;
            PropertyObject[] objects = { po };
            if (po == null || (view != null && !view.OnEditingFile(new EditingFileEventArgs(mData, EditKinds.EditKind_Structure, objects))))
                return false;
            var enumerators = new PropertyObject(PropertyValueTypes.String, true, "");
            enumerators.SetNumElements(mList.Items.Count, 0);
            for (int i = 0; i < mList.Items.Count; i++)
                enumerators.SetValStringByOffset(i, 0, (string)mList.Items[i]);
            po.UpdateEnumerators(enumerators);
            view?.OnFileEdited(new FileEditedEventArgs(false, mData, EditKinds.EditKind_Structure, objects));
            return true;
        }
    }

    // Picks one of an enumeration's enumerators as the value of the given enum object.
    public class EditEnumValueDialog : Form
    {
        readonly PropertyObject mValue;
        readonly ComboBox mChoices = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };

        public EditEnumValueDialog(PropertyObject enumValue, Engine engine)
        {
            mValue = enumValue;
            Text = "Enumeration Value - " + enumValue.Name;
            Width = 300;
            Height = 120;
            StartPosition = FormStartPosition.CenterParent;
            string[] names = VariablesViewColumn.EnumeratorNames(enumValue);
            mChoices.Items.AddRange(names);
            mChoices.SelectedIndex = Array.IndexOf(names, enumValue.GetValString("", 0));
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(mChoices);
            Controls.Add(ok);
            AcceptButton = ok;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (DialogResult == DialogResult.OK && mChoices.SelectedItem != null)
                mValue.SetValString("", 0, (string)mChoices.SelectedItem);
            base.OnFormClosing(e);
        }
    }
}
