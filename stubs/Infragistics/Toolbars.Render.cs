// Stand-in for the UI library's toolbar drawing and layout persistence: tools become Windows Forms strip items, and the manager's state is written to and read from its own binary format.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;

namespace Infragistics.Win.UltraWinToolbars
{
    internal static class ToolbarRenderer
    {
        private static readonly TypeConverter sKeysConverter = TypeDescriptor.GetConverter(typeof(Keys));

        public static void Rebuild(UltraToolbarsManager manager, UltraToolbarsDockArea area)
        {
            foreach (ToolBase root in manager.Tools)
            {
                foreach (ToolBase t in root.AllCopies())
                    t.mItems.Clear();
            }
            if (area == null)
                return;
            area.SuspendLayout();
            foreach (Control c in area.Controls.Cast<Control>().ToList())
            {
                if (c is ToolStrip strip)
                {
                    area.Controls.Remove(strip);
                    foreach (ToolStripItem item in strip.Items.Cast<ToolStripItem>().ToList())
                        item.Dispose();
                    strip.Dispose();
                }
            }
            List<UltraToolbar> toolbars = manager.Toolbars.Where(t => t.Visible).OrderBy(t => t.DockedRow).ThenBy(t => t.DockedColumn).ToList();
            List<int> rows = toolbars.Select(t => t.DockedRow).Distinct().OrderBy(r => r).ToList();
            // One panel row per distinct DockedRow, in order.
            foreach (UltraToolbar tb in toolbars)
            {
                // Every visible toolbar becomes a strip joined to the single top area, so none can
                // float or dock to another edge, unlike the library, where toolbars can float or
                // dock on any side.
                ToolStrip strip = tb.IsMainMenuBar ? new MenuStrip() : new ToolStrip();
                strip.Text = tb.Text;
                strip.Name = tb.Key;
                strip.Tag = tb;
                strip.GripStyle = manager.LockToolbars ? ToolStripGripStyle.Hidden : ToolStripGripStyle.Visible;
                if (tb.IsMainMenuBar && manager.MenuFont != null)
                    strip.Font = manager.MenuFont;
                tb.mStrip = strip;
                strip.MouseUp += (s, e) =>
                {
                    if (e.Button == MouseButtons.Right)
                        manager.ShowToolbarList(strip, e.Location);
                };
                FillItems(tb.Tools, strip.Items, tb.IsMainMenuBar);
                area.Join(strip, rows.IndexOf(tb.DockedRow));
            }
            area.ResumeLayout(true);
        }

        public static void FillMenu(PopupMenuTool menu, ToolStripItemCollection items)
        {
            items.Clear();
            FillItems(menu.Tools, items, true);
        }

        private static void FillItems(ToolsCollection tools, ToolStripItemCollection items, bool inMenu)
        {
            foreach (ToolBase tool in tools)
            {
                // A toolbar holds its hidden tools too, shown once the tool is; a menu is filled anew as it opens.
                if (inMenu && !tool.SharedProps.Visible)
                    continue;
                if (tool.InstanceProps.IsFirstInGroup && items.Count > 0)
                    items.Add(new ToolStripSeparator { Visible = tool.SharedProps.Visible });
                if (inMenu && tool is ListTool list)
                    AddListItems(list, items);
                else
                    items.Add(CreateItem(tool, inMenu));
            }
        }

        private static void AddListItems(ListTool list, ToolStripItemCollection items)
        {
            if (list is MdiWindowListTool)
            {
                Form parent = list.ToolbarsManager?.DockWithinContainer?.FindForm();
                if (parent == null || !parent.IsMdiContainer)
                    return;
                int n = 1;
                foreach (Form child in parent.MdiChildren)
                {
                    if (!child.Visible)
                        continue;
                    Form target = child;
                    ToolStripMenuItem mi = new ToolStripMenuItem("&" + n++ + " " + child.Text);
                    mi.Checked = list.DisplayCheckmark && parent.ActiveMdiChild == child;
                    mi.Click += delegate { target.Activate(); };
                    items.Add(mi);
                }
                return;
            }
            for (int i = 0; i < list.ListToolItems.Count; i++)
            {
                ListToolItem li = list.ListToolItems[i];
                if (li.IsFirstInGroup && items.Count > 0)
                    items.Add(new ToolStripSeparator());
                ToolStripMenuItem mi = new ToolStripMenuItem(li.Text);
                mi.Enabled = li.Enabled && list.SharedProps.Enabled;
                mi.Checked = list.DisplayCheckmark && list.SelectedItemIndex == i;
                mi.Image = li.Appearance.GetImage(list.ToolbarsManager?.ImageListSmall);
                mi.Click += delegate { list.ClickItem(li); };
                items.Add(mi);
            }
        }

        private static ToolStripItem CreateItem(ToolBase tool, bool inMenu)
        {
            ToolStripItem item;
            if (tool is PopupMenuTool popup)
            {
                ToolStripDropDownItem dd;
                if (inMenu)
                    dd = new ToolStripMenuItem();
                else if ((popup.DropDownArrowStyle == DropDownArrowStyle.Segmented || popup.DropDownArrowStyle == DropDownArrowStyle.SegmentedStateButton))
                {
                    ToolStripSplitButton split = new ToolStripSplitButton();
                    split.ButtonClick += delegate { popup.OnItemClicked(); };
                    dd = split;
                }
                else
                    dd = new ToolStripDropDownButton();
                dd.DropDownItems.Add(new ToolStripMenuItem(""));
                dd.DropDownOpening += delegate
                {
                    popup.ToolbarsManager?.RaiseBeforeToolDropdown(popup);
                    FillMenu(popup, dd.DropDownItems);
                };
                dd.DropDownClosed += delegate { popup.ToolbarsManager?.RaiseAfterToolCloseup(popup); };
                item = dd;
            }
            else if (tool is ComboBoxTool combo)
            {
                ToolStripComboBox cb = new ToolStripComboBox();
                // Mono's host finalizer disposes the hosted combo box, touching the display after it is gone; these are disposed with their strip instead.
                GC.SuppressFinalize(cb);
                GC.SuppressFinalize(cb.Control);
                cb.DropDownStyle = ComboBoxStyle.DropDownList;
                if (combo.SharedProps.Width > 0)
                    cb.Width = combo.SharedProps.Width;
                cb.SelectedIndexChanged += delegate
                {
                    if (!(cb.Tag is ComboBoxTool) || cb.ComboBox.Tag != null)
                        return;
                    if (cb.SelectedIndex != combo.SelectedIndex)
                        combo.SelectedIndex = cb.SelectedIndex;
                };
                item = cb;
            }
            else if (tool is ListTool list)
            {
                ToolStripDropDownButton dd = new ToolStripDropDownButton();
                dd.DropDownItems.Add(new ToolStripMenuItem(""));
                dd.DropDownOpening += delegate
                {
                    dd.DropDownItems.Clear();
                    AddListItems(list, dd.DropDownItems);
                };
                item = dd;
            }
            else
            {
                ToolStripItem button = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
                button.Click += delegate { tool.OnItemClicked(); };
                item = button;
            }
            item.Name = tool.Key;
            item.Tag = tool;
            tool.mItems.Add(item);
            ApplyState(tool, item);
            return item;
        }

        // A toolbar whose tool changed size or showed or hid, or whose dock area changed width, takes the width its tools now
        // need up to the area's right edge (the tools past it go to its overflow), and its row is laid out anew: Mono's
        // strip keeps its width, and a tool back from the overflow keeps the overflow's bounds until the strip is laid out
        // once more.
        public static void Fit(ToolStrip strip)
        {
            if (!(strip?.Tag is UltraToolbar))
                return;
            strip.MaximumSize = Size.Empty;
            int width = strip.GetPreferredSize(Size.Empty).Width;
            if (strip.Parent != null && strip.Parent.Width > strip.Left)
                width = Math.Min(width, strip.Parent.Width - strip.Left);
            strip.MaximumSize = new Size(width, 0);
            strip.Width = width;
            strip.PerformLayout();
            strip.Parent?.PerformLayout();
        }

        public static void ApplyState(ToolBase tool, ToolStripItem item)
        {
            SharedProps sp = tool.SharedProps;
            ImageList images = tool.ToolbarsManager?.ImageListSmall;
            // Only the small image list and small appearances are used here, unlike the library,
            // which can show large images.
            Image image = tool.InstanceProps.AppearancesSmall.Appearance.GetImage(images) ?? sp.AppearancesSmall.Appearance.GetImage(images);
            bool inMenu = item is ToolStripMenuItem;
            item.Text = tool.CaptionResolved;
            item.Enabled = sp.Enabled;
            item.Visible = sp.Visible;
            // The separator that opens a tool's group shows and hides with the tool.
            int index = item.Owner == null || !tool.InstanceProps.IsFirstInGroup ? -1 : item.Owner.Items.IndexOf(item);
            if (index > 0 && item.Owner.Items[index - 1] is ToolStripSeparator separator)
                separator.Visible = sp.Visible;
            item.ToolTipText = tool.CaptionResolved.Replace("&", "");
            if (tool.ToolbarsManager != null && tool.ToolbarsManager.ShowShortcutsInToolTips && sp.ShortcutResolved != Shortcut.None)
                item.ToolTipText += " (" + sKeysConverter.ConvertToString((Keys)sp.ShortcutResolved) + ")";
            ToolDisplayStyle style = sp.DisplayStyle;
            if (style == ToolDisplayStyle.TextOnlyAlways)
                item.Image = null;
            else
                item.Image = image;
            if (!inMenu && !(item is ToolStripComboBox))
            {
                if (item.Image == null || style == ToolDisplayStyle.TextOnlyAlways)
                    item.DisplayStyle = ToolStripItemDisplayStyle.Text;
                else if (style == ToolDisplayStyle.ImageAndText)
                    item.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                else
                    item.DisplayStyle = ToolStripItemDisplayStyle.Image;
            }
            if (item is ToolStripMenuItem mi)
            {
                Shortcut sc = sp.ShortcutResolved;
                mi.ShortcutKeyDisplayString = sc == Shortcut.None ? null : sKeysConverter.ConvertToString((Keys)sc);
                if (tool is StateButtonTool sb)
                    mi.Checked = sb.Checked;
            }
            else if (item is ToolStripButton btn && tool is StateButtonTool sbt)
            {
                // A checked button here shows only the strip's checked highlight, and the pressed
                // appearance's image is never shown, unlike the library, which uses it for a
                // pressed tool.
                btn.Checked = sbt.Checked;
            }
            else if (item is ToolStripComboBox cb && tool is ComboBoxTool combo)
            {
                cb.ComboBox.Tag = "updating";
                try
                {
                    cb.Items.Clear();
                    foreach (ValueListItem vi in combo.ValueList.ValueListItems)
                        cb.Items.Add(vi.DisplayText);
                    cb.SelectedIndex = combo.SelectedIndex < cb.Items.Count ? combo.SelectedIndex : -1;
                }
                finally
                {
                    cb.ComboBox.Tag = null;
                }
            }
        }
    }

    // The manager's own layout format: tools (type, key, shared properties, state), popup menu contents and toolbars.
    internal static class ToolbarsLayout
    {
        private const string cMagic = "ToolbarsLayout/1";

        public static void Save(UltraToolbarsManager m, Stream stream, bool saveUserCustomizations)
        {
            BinaryWriter w = new BinaryWriter(stream, System.Text.Encoding.UTF8);
            w.Write(cMagic);
            w.Write(m.Tools.Count);
            foreach (ToolBase t in m.Tools)
            {
                SharedProps sp = t.SharedProps;
                w.Write(t.GetType().AssemblyQualifiedName);
                w.Write(t.Key);
                w.Write(sp.Caption ?? "");
                WriteNullable(w, sp.CustomizerCaption);
                WriteNullable(w, sp.Category);
                w.Write(sp.Visible);
                w.Write(sp.Enabled);
                w.Write(sp.ShowInCustomizer);
                w.Write((int)sp.Shortcut);
                w.Write(saveUserCustomizations ? (int)sp.CustomizedShortcut : 0);
                w.Write((int)sp.DisplayStyle);
                w.Write(sp.Width);
                WriteNullable(w, sp.AppearancesSmall.Appearance.Image as string);
                WriteNullable(w, sp.AppearancesSmall.PressedAppearance.Image as string);
                w.Write(t is StateButtonTool sb && sb.Checked);
                w.Write(t is StateButtonTool sb2 ? (int)sb2.MenuDisplayStyle : 0);
                w.Write(t is PopupMenuTool pm ? (int)pm.DropDownArrowStyle : 0);
                w.Write(!(t is ListTool lt) || lt.DisplayCheckmark);
            }
            List<PopupMenuTool> menus = m.Tools.OfType<PopupMenuTool>().ToList();
            w.Write(menus.Count);
            foreach (PopupMenuTool pm in menus)
            {
                w.Write(pm.Key);
                WriteInstances(w, pm.Tools);
            }
            w.Write(m.Toolbars.Count);
            foreach (UltraToolbar tb in m.Toolbars)
            {
                w.Write(tb.Key);
                w.Write(tb.Text);
                w.Write(tb.Visible);
                w.Write(tb.IsMainMenuBar);
                w.Write(tb.DockedRow);
                w.Write(tb.DockedColumn);
                WriteInstances(w, tb.Tools);
            }
            w.Flush();
        }

        private static void WriteNullable(BinaryWriter w, string s)
        {
            w.Write(s != null);
            if (s != null)
                w.Write(s);
        }

        private static string ReadNullable(BinaryReader r)
        {
            return r.ReadBoolean() ? r.ReadString() : null;
        }

        private static void WriteInstances(BinaryWriter w, ToolsCollection tools)
        {
            w.Write(tools.Count);
            foreach (ToolBase t in tools)
            {
                w.Write(t.Key);
                w.Write(t.InstanceProps.IsFirstInGroup);
                WriteNullable(w, t.InstanceProps.Caption);
            }
        }

        private static void ReadInstances(BinaryReader r, ToolsCollection tools)
        {
            tools.Clear();
            int n = r.ReadInt32();
            for (int i = 0; i < n; i++)
            {
                string key = r.ReadString();
                bool first = r.ReadBoolean();
                string caption = ReadNullable(r);
                ToolBase inst = tools.AddTool(key);
                inst.InstanceProps.IsFirstInGroup = first;
                if (caption != null)
                    inst.InstanceProps.Caption = caption;
            }
        }

        // Tools of the same key and type are kept (their controls, items and references stay); the rest are made anew.
        public static void Load(UltraToolbarsManager m, Stream stream)
        {
            BinaryReader r = new BinaryReader(stream, System.Text.Encoding.UTF8);
            // A layout saved by the library itself does not start with this marker, so loading one
            // here throws instead of restoring it; only layouts written by Save above load.
            if (r.ReadString() != cMagic)
                throw new InvalidDataException("The stream does not hold a toolbars layout.");
            m.Toolbars.Clear();
            foreach (PopupMenuTool pm in m.Tools.OfType<PopupMenuTool>())
                pm.Tools.Clear();
            HashSet<string> loaded = new HashSet<string>();
            int count = r.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                Type type = Type.GetType(r.ReadString(), true);
                string key = r.ReadString();
                ToolBase t = m.Tools.Exists(key) ? m.Tools[key] : null;
                if (t != null && t.GetType() != type)
                {
                    m.Tools.Remove(t);
                    t = null;
                }
                if (t == null)
                {
                    t = (ToolBase)Activator.CreateInstance(type, key);
                    m.Tools.Add(t);
                }
                loaded.Add(key);
                SharedProps sp = t.SharedProps;
                sp.Caption = r.ReadString();
                sp.CustomizerCaption = ReadNullable(r);
                sp.Category = ReadNullable(r);
                sp.Visible = r.ReadBoolean();
                sp.Enabled = r.ReadBoolean();
                sp.ShowInCustomizer = r.ReadBoolean();
                sp.Shortcut = (Shortcut)r.ReadInt32();
                sp.CustomizedShortcut = (Shortcut)r.ReadInt32();
                sp.DisplayStyle = (ToolDisplayStyle)r.ReadInt32();
                sp.Width = r.ReadInt32();
                string image = ReadNullable(r);
                if (image != null) sp.AppearancesSmall.Appearance.Image = image;
                string pressed = ReadNullable(r);
                if (pressed != null) sp.AppearancesSmall.PressedAppearance.Image = pressed;
                bool isChecked = r.ReadBoolean();
                int menuStyle = r.ReadInt32();
                int arrowStyle = r.ReadInt32();
                bool checkmark = r.ReadBoolean();
                if (t is StateButtonTool sb)
                {
                    sb.MenuDisplayStyle = (StateButtonMenuDisplayStyle)menuStyle;
                    sb.SetCheckedSilently(isChecked);
                }
                if (t is PopupMenuTool pm)
                    pm.DropDownArrowStyle = (DropDownArrowStyle)arrowStyle;
                if (t is ListTool lt)
                    lt.DisplayCheckmark = checkmark;
            }
            foreach (ToolBase t in m.Tools.ToList())
            {
                if (!loaded.Contains(t.Key))
                    m.Tools.Remove(t);
            }
            int menus = r.ReadInt32();
            for (int i = 0; i < menus; i++)
            {
                PopupMenuTool pm = (PopupMenuTool)m.Tools[r.ReadString()];
                ReadInstances(r, pm.Tools);
            }
            int toolbars = r.ReadInt32();
            for (int i = 0; i < toolbars; i++)
            {
                UltraToolbar tb = m.Toolbars.AddToolbar(r.ReadString());
                tb.Text = r.ReadString();
                tb.Visible = r.ReadBoolean();
                tb.IsMainMenuBar = r.ReadBoolean();
                tb.DockedRow = r.ReadInt32();
                tb.DockedColumn = r.ReadInt32();
                ReadInstances(r, tb.Tools);
            }
        }
    }
}
