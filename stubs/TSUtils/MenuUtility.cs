// Stand-in for the vendor's menu helper: builds "Insert Step" menus from the engine's insert-step menu structure.
using System;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSUtils
{
    public static class MenuUtility
    {
        public class DotNetInsertStepMenuItem : MenuItem
        {
            private readonly Icon mIcon;

            public DotNetInsertStepMenuItem(string text, string typeName, EventHandler onClick, Icon icon)
                : base(text, onClick)
            {
                TypeName = typeName;
                mIcon = icon == null ? null : (Icon)icon.Clone();
                OwnerDraw = mIcon != null;
            }

            public string TypeName { get; private set; }

            protected override void OnMeasureItem(MeasureItemEventArgs e)
            {
                Size text = TextRenderer.MeasureText(MiscUtil.RemoveMnemonics(Text), SystemInformation.MenuFont);
                e.ItemWidth = text.Width + 24;
                e.ItemHeight = Math.Max(text.Height, 18);
            }

            protected override void OnDrawItem(DrawItemEventArgs e)
            {
                e.DrawBackground();
                e.Graphics.DrawIcon(mIcon, new Rectangle(e.Bounds.X + 1, e.Bounds.Y + 1, 16, 16));
                Rectangle textBounds = new Rectangle(e.Bounds.X + 22, e.Bounds.Y, e.Bounds.Width - 22, e.Bounds.Height);
                Color color = Enabled ? e.ForeColor : SystemColors.GrayText;
                TextRenderer.DrawText(e.Graphics, Text, SystemInformation.MenuFont, textBounds, color, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing && mIcon != null)
                    mIcon.Dispose();
                base.Dispose(disposing);
            }
        }

        // The structure holds a MenuItems array; each entry is a sub menu (IsSubMenu, Name, its own MenuItems)
        // or a step type (entry name = type name, Name = menu text).
        public static void CreateDotNetStepTypeMenu(Engine engine, MenuItem parent, PropertyObject menuStructure, EventHandler onClick, Icon adapterIcon)
        {
            PropertyObject items = menuStructure.GetPropertyObject("MenuItems", 0);
            int count = items.GetNumElements();
            for (int i = 0; i < count; i++)
            {
                PropertyObject item = items.GetPropertyObjectByOffset(i, 0);
                string text = item.GetValString("Name", 0);
                if (item.GetValBoolean("IsSubMenu", 0))
                {
                    MenuItem subMenu = new MenuItem(text);
                    CreateDotNetStepTypeMenu(engine, subMenu, item, onClick, adapterIcon);
                    parent.MenuItems.Add(subMenu);
                }
                else
                {
                    parent.MenuItems.Add(new DotNetInsertStepMenuItem(text, item.Name, onClick, adapterIcon));
                }
            }
        }
    }
}
