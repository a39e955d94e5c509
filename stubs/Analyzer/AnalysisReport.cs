// Stand-in for the analyzer's report generator: a plain text report of an analysis.
using System.Text;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;

namespace NationalInstruments.TestStand.Analyzer.UI
{
    public static class AnalysisReport
    {
        public static string Build(string projectName, Project project)
        {
            var text = new StringBuilder();
            text.AppendLine("Analysis report: " + projectName);
            if (project.Path.Length > 0)
                text.AppendLine("Project: " + project.Path);
            text.AppendLine(string.Format("Files analyzed: {0}", project.AnalyzedFiles.Count));
            foreach (string file in project.AnalyzedFiles)
                text.AppendLine("  " + file);
            text.AppendLine(string.Format("Errors: {0}  Warnings: {1}  Ignored: {2}",
                project.CountMessages(RuleSeverity.kError, true), project.CountMessages(RuleSeverity.kWarning, true),
                project.Messages.Count - project.CountMessages(RuleSeverity.kError, true) - project.CountMessages(RuleSeverity.kWarning, true)
                    - project.CountMessages(RuleSeverity.kInfo, true)));
            text.AppendLine();
            foreach (AnalysisMessage message in project.Messages)
            {
                text.AppendLine(string.Format("[{0}{1}] {2}", SeverityName(message.Severity),
                    message.Status == MessageStatus.kIgnoredMessage ? ", ignored" : "", message.Text));
                text.AppendLine(string.Format("    rule {0}; file {1}; sequence {2}; step {3}", message.RuleId, message.FilePath,
                    message.SequenceName, message.StepName));
            }
            return text.ToString();
        }

        public static string SeverityName(RuleSeverity severity)
        {
            return severity == RuleSeverity.kError ? "Error" : severity == RuleSeverity.kWarning ? "Warning" : "Information";
        }
    }
}
