// Stand-in for the .NET adapter's auto-properties import: picks a class of a .NET assembly and adds its simple public properties to a type.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.TSDotNetUIControls;
using NationalInstruments.TestStand.TSUtils;

namespace NationalInstruments.TestStand.DotNetAdapterSupport
{
    public static class AutoPropsSupport
    {
        public static void DisplayImportDialog(VariablesViewData data, Engine engine)
        {
            using (Form dialog = new Form())
            {
                dialog.Text = MiscUtil.RString(engine, "VARIABLES_VIEW_CONTROL", "IMPORT_AUTOPROPS");
                dialog.StartPosition = FormStartPosition.CenterParent;
                dialog.ClientSize = new Size(420, 300);
                TextBox path = new TextBox { Bounds = new Rectangle(10, 10, 310, 20), ReadOnly = true };
                Button browse = new Button { Text = "...", Bounds = new Rectangle(330, 8, 80, 24) };
                ListBox classes = new ListBox { Bounds = new Rectangle(10, 40, 400, 215) };
                Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Bounds = new Rectangle(250, 265, 75, 25) };
                Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Bounds = new Rectangle(335, 265, 75, 25) };
                browse.Click += delegate
                {
                    using (OpenFileDialog open = new OpenFileDialog { Filter = ".NET assemblies (*.dll;*.exe)|*.dll;*.exe" })
                    {
                        if (open.ShowDialog(dialog) != DialogResult.OK)
                            return;
                        path.Text = open.FileName;
                        classes.Items.Clear();
                        foreach (Type type in GetClasses(open.FileName))
                            classes.Items.Add(type);
                    }
                };
                dialog.Controls.AddRange(new Control[] { path, browse, classes, ok, cancel });
                dialog.AcceptButton = ok;
                dialog.CancelButton = cancel;
                if (dialog.ShowDialog() == DialogResult.OK && classes.SelectedItem is Type)
                    ImportProperties(data.PropertyObject, (Type)classes.SelectedItem);
            }
        }

        private static Type[] GetClasses(string assemblyPath)
        {
            try
            {
                return Assembly.LoadFrom(assemblyPath).GetExportedTypes().Where(t => t.IsClass).OrderBy(t => t.FullName).ToArray();
            }
            catch (Exception e) when (e is IOException || e is BadImageFormatException || e is ReflectionTypeLoadException)
            {
                return new Type[0];
            }
        }

        // Each public read/write property of a string, boolean or numeric type becomes a sub-property of that type; existing names are kept.
        private static int ImportProperties(PropertyObject target, Type type)
        {
            int added = 0;
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || !property.CanWrite || target.Exists(property.Name, 0))
                    continue;
                PropertyValueTypes valueType;
                if (property.PropertyType == typeof(string))
                    valueType = PropertyValueTypes.String;
                else if (property.PropertyType == typeof(bool))
                    valueType = PropertyValueTypes.Boolean;
                else if (property.PropertyType.IsPrimitive && property.PropertyType != typeof(char) && property.PropertyType != typeof(IntPtr) && property.PropertyType != typeof(UIntPtr))
                    valueType = PropertyValueTypes.Number;
                else
                    continue;
                target.NewSubProperty(property.Name, valueType, false, "", 0);
                added++;
            }
            return added;
        }
    }
}
