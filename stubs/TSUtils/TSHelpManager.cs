// Stand-in for the vendor's help manager: opens a help topic of a help file through Windows Forms help, and remembers the last request.
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.TSUtils
{
    public static class TSHelpManager
    {
        public enum HelpIDs
        {
            AnalysisSettingsDialog
        }

        public static string LastHelpFile { get; private set; }

        public static int LastHelpTopic { get; private set; }

        public static void DisplayHelpTopic(Engine engine, int helpTopic)
        {
            DisplayHelpTopic(engine, null, null, helpTopic);
        }

        public static void DisplayHelpTopic(Engine engine, string helpFile, int helpTopic)
        {
            DisplayHelpTopic(engine, null, helpFile, helpTopic);
        }

        public static void DisplayHelpTopic(Engine engine, Control parent, string helpFile, int helpTopic)
        {
            // Without a file of its own a topic is in the engine's main help file; the system's help viewer opens
            // the file (and reports a file or viewer it cannot find).
            if (string.IsNullOrEmpty(helpFile) && engine != null)
                helpFile = Path.Combine(engine.TestStandDirectory, "Doc", "Help", "TSHelp.chm");
            LastHelpFile = helpFile ?? string.Empty;
            LastHelpTopic = helpTopic;
            // The overload with a topic string is the one that reaches the viewer on every platform ("file::/topic").
            if (!string.IsNullOrEmpty(helpFile))
                Help.ShowHelp(parent, helpFile, helpTopic.ToString());
        }
    }
}
