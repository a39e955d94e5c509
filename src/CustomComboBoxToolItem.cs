/*
 * Two plain data holders pair a display caption and an icon name with a value object of any type,
 * for items in toolbar combo boxes and lists. Neither class checks its arguments.
 */
using Infragistics.Win.UltraWinToolbars;

namespace SeqEdit
{
    public class CustomComboBoxToolItem
    {
        public CustomComboBoxToolItem(string displayText, object dataValue, string iconName)
        {
            DisplayText = displayText;
            DataValue = dataValue;
            IconName = iconName;
        }

        #region Properties

        public string DisplayText { get; set; }

        public object DataValue { get; set; }

        public string IconName { get; set; }

        #endregion Properties
    }

    public class CustomListToolItem
    {
        /// <summary>
        /// The icon name defaults to null and the item defaults to enabled, so callers can pass
        /// only a caption and a value.
        /// </summary>
        public CustomListToolItem(string caption, object value, string iconName = null, bool enabled = true)
        {
            Caption = caption;
            IconName = iconName;
            Enabled = enabled;
            Value = value;
        }

        public string Caption { get; set; }

        public string IconName { get; set; }

        public bool Enabled { get; set; }

        public object Value { get; set; }
    }
}
