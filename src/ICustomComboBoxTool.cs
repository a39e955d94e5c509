using System.Collections.Generic;

namespace SeqEdit
{
    /// <summary>
    /// A combo box tool. GetItems supplies the choices, and OnValueChanged reports the user's pick
    /// as that item's value.
    /// </summary>
    public interface ICustomComboBoxTool : ICustomToolBase
    {
        /// <summary>
        /// gets the width of the combobox
        /// </summary>
        int Width { get; }

        /// <summary>
        /// Notifies the tool that the selected item has changed
        /// </summary>
        /// <param name="activeDocument">DocumentBase object to be used if you need to inspect the contents of the active document window.</param>
        void OnValueChanged(DocumentBase activeDocument, object selectedItemValue);

        /// <summary>
        /// Gets the list of selectable tems
        /// </summary>
        /// <param name="activeDocument"></param>
        /// <param name="selectedIndex">Out parameter that can be used to indicate the combobox's current selection</param>
        /// <returns>The list of tems to populate the combobox</returns>
        IEnumerable<CustomComboBoxToolItem> GetItems(DocumentBase activeDocument, out int selectedIndex);
    }
}
