/*
 * Keeps the editor's per-user QuickDrop window state, location and size through
 * ApplicationSettingsBase, which reads and writes each value by its property name as key in the
 * user-scoped configuration. The defaults in the attributes are strings that are converted to the
 * property types, so a user with no saved values gets a Normal window at 0, 0 with size 0, 0.
 */
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;

namespace SeqEdit.Properties
{
    // The user's settings of the editor, kept by .NET in the user's configuration file.
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so that reads and writes from several threads
        /// are serialized; every caller of Default gets this same object.
        /// </summary>
        private static Settings sDefault = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return sDefault; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Normal")]
        public FormWindowState QuickDropState
        {
            get { return (FormWindowState)this["QuickDropState"]; }
            set { this["QuickDropState"] = value; }
        }

        /// <summary>
        /// "0, 0" is converted to Point, and for QuickDropSize to Size, through the type's
        /// converter, so the text must keep the form those converters accept.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0, 0")]
        public Point QuickDropLocation
        {
            get { return (Point)this["QuickDropLocation"]; }
            set { this["QuickDropLocation"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0, 0")]
        public Size QuickDropSize
        {
            get { return (Size)this["QuickDropSize"]; }
            set { this["QuickDropSize"] = value; }
        }
    }
}
