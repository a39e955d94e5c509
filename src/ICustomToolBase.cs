using System.Collections.Generic;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolbars;

namespace SeqEdit
{
	/// <summary>
	/// Members shared by custom tools. An empty caption hides the tool, so the caption also
	/// controls visibility.
	/// </summary>
	public interface ICustomToolBase
	{
		/// <summary>
		/// Gets the name that should be displayed for this tool. Returns an empty value if the tool is not visible.
		/// </summary>
		/// <param name="activeDocument">DocumentBase object to be used if you need to inspect the contents of the active document window.</param>
		/// <returns>Caption of the tool.</returns>
		string GetCaption(DocumentBase activeDocument);

		/// <summary>
		/// Gets whether this tool is currently enabled.
		/// </summary>
		/// <param name="activeDocument">DocumentBase object to be used if you need to inspect the contents of the active document window.</param>
		/// <returns>Returns true if the tool is currently enabled, false otherwise</returns>
		bool GetIsEnabled(DocumentBase activeDocument);

	}

    /// <summary>
    /// Interface for toggle style tools. Specify the tool type as StateButtonTool.
    /// </summary>
    public interface ICustomButtonTool : ICustomToolBase
	{
		/// <summary>
		/// Notifies the tool that it has been clicked and is to perform its action.
		/// </summary>
		/// <param name="activeDocument">DocumentBase object to be used if you need to inspect the contents of the active document window.</param>
		void OnClicked(DocumentBase activeDocument);

		/// <summary>
		/// Gets whether this tool is toggled.
		/// </summary>
		/// <param name="activeDocument">DocumentBase object to be used if you need to inspect the contents of the active document window.</param>
		/// <returns>Returns true if the tool is toggled, false otherwise</returns>
		bool GetToggleState(DocumentBase activeDocument);


	}

    /// <summary>
    /// Interface for tools which have a list of options.  Specify the ToolType as ListTool
    /// </summary>
	public interface ICustomListTool
	{
		/// <summary>
		/// Notifies the tool that it has been clicked and is to perform its action.
		/// </summary>
		/// <param name="activeDocument">DocumentBase object to be used if you need to inspect the contents of the active document window.</param>
		/// <param name="selectedItemValue">The value created by <see cref="ICustomListTool.GetItems"/> that represents this listtool's item that has been selected.</param>
		void OnClicked(DocumentBase activeDocument, object selectedItemValue);

		/// <summary>
		/// This method supplies the list of options for this tool.
		/// </summary>
		/// <param name="activeDocument">DocumentBase object to be used if you need to inspect the contents of the active document window.</param>
		/// <returns>The list of options that should be presented.</returns>
		IEnumerable<CustomListToolItem> GetItems(DocumentBase activeDocument);
	}
}
