// Stand-in for the vendor's theme services: the colors of the UI theme (from the system colors) and a draw filter that drops focus rectangles.
using System.Drawing;
using Infragistics.Win;

namespace NationalInstruments.TestStand.Shared.TSDotNetLib.ThemeServices
{
    public static class UITheme
    {
        public static Color TextColor
        {
            get { return SystemColors.ControlText; }
        }

        public static Color GridLineColor
        {
            get { return SystemColors.ControlDark; }
        }

        public static Color DragWindowColor
        {
            get { return SystemColors.Highlight; }
        }

        public static Color ErrorTextForegroundColor
        {
            get { return Color.Red; }
        }
    }

    public class RemoveFocusRectangleDrawFilter : IUIElementDrawFilter
    {
        public DrawPhase GetPhasesToFilter(ref UIElementDrawParams drawParams)
        {
            return DrawPhase.BeforeDrawFocus;
        }

        // Returning true for the focus phase means the filter has drawn it, so no focus rectangle is drawn.
        public bool DrawElement(DrawPhase drawPhase, ref UIElementDrawParams drawParams)
        {
            return drawPhase == DrawPhase.BeforeDrawFocus;
        }
    }
}
