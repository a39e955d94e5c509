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
            LastHelpFile = helpFile ?? string.Empty;
            LastHelpTopic = helpTopic;
            if (!string.IsNullOrEmpty(helpFile) && File.Exists(helpFile))
                Help.ShowHelp(parent, helpFile, HelpNavigator.TopicId, helpTopic.ToString());
        }
    }
}
