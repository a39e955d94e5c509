// Stand-in for the module panels' saved layouts (.NET, LabVIEW, LabVIEW NXG, Python): column widths and splitter place.
using System;

namespace ModuleUI
{
    [Serializable]
    public class ModulePanelLayout
    {
        // Widths of the parameter grid's columns, in display order; null keeps the panel's defaults.
        public int[] ColumnWidths { get; set; }

        // Where the splitter between the parameter grid and the details sits; 0 keeps the panel's default.
        public int SplitterDistance { get; set; }
    }

    [Serializable]
    public class DotNetModuleLayout : ModulePanelLayout
    {
    }

    [Serializable]
    public class LabVIEWModuleLayout : ModulePanelLayout
    {
    }

    [Serializable]
    public class BLVModuleLayout : ModulePanelLayout
    {
    }

    [Serializable]
    public class PythonPanelLayout : ModulePanelLayout
    {
    }
}
