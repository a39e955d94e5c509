// Stand-in for the analyzer's project file reader and writer (.tsaproj), in a plain XML format of its own.
using System;
using System.Xml;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;

namespace NationalInstruments.TestStand.SequenceAnalyzer.Interop
{
    public static class ProjectFileFormat
    {
        const string RootName = "AnalyzerProject";

        public static void Write(Project project, string path)
        {
            var doc = new XmlDocument();
            XmlElement root = doc.CreateElement(RootName);
            root.SetAttribute("Version", "1");
            doc.AppendChild(root);

            XmlElement options = doc.CreateElement("Options");
            options.SetAttribute("AutoSave", XmlConvert.ToString(project.AutoSave));
            options.SetAttribute("AnalyzeModelFiles", XmlConvert.ToString(project.AnalyzeModelFiles));
            options.SetAttribute("AnalyzeFilesCalledBySequenceCalls", XmlConvert.ToString(project.AnalyzeFilesCalledBySequenceCalls));
            options.SetAttribute("AnalyzeSkippedSteps", XmlConvert.ToString(project.AnalyzeSkippedSteps));
            root.AppendChild(options);

            XmlElement files = doc.CreateElement("Files");
            foreach (string file in project.Files)
            {
                XmlElement element = doc.CreateElement("File");
                element.SetAttribute("Path", file);
                files.AppendChild(element);
            }
            root.AppendChild(files);

            XmlElement rules = doc.CreateElement("Rules");
            foreach (Rule rule in project.RuleSet.Rules)
            {
                XmlElement element = doc.CreateElement("Rule");
                element.SetAttribute("Id", rule.Id);
                element.SetAttribute("Kind", rule.Kind);
                element.SetAttribute("Severity", rule.Severity.ToString());
                element.SetAttribute("Enabled", XmlConvert.ToString(rule.Enabled));
                rules.AppendChild(element);
            }
            root.AppendChild(rules);

            XmlElement ignored = doc.CreateElement("IgnoredMessages");
            foreach (string key in project.IgnoredMessageKeys)
            {
                XmlElement element = doc.CreateElement("Message");
                element.SetAttribute("Key", key);
                ignored.AppendChild(element);
            }
            root.AppendChild(ignored);

            doc.Save(path);
        }

        // Reads what Write wrote; rules unknown to the system rules are dropped, missing ones keep their defaults.
        public static void Read(Project project, string path, RuleSet systemRules)
        {
            var doc = new XmlDocument();
            doc.Load(path);
            XmlElement root = doc.DocumentElement;
            if (root == null || root.Name != RootName)
                throw new FormatException("'" + path + "' is not an analyzer project file.");

            if (root["Options"] is XmlElement options)
            {
                project.AutoSave = ReadBool(options, "AutoSave");
                project.AnalyzeModelFiles = ReadBool(options, "AnalyzeModelFiles");
                project.AnalyzeFilesCalledBySequenceCalls = ReadBool(options, "AnalyzeFilesCalledBySequenceCalls");
                project.AnalyzeSkippedSteps = ReadBool(options, "AnalyzeSkippedSteps");
            }

            project.Files.Clear();
            if (root["Files"] is XmlElement files)
                foreach (XmlElement element in files.GetElementsByTagName("File"))
                    project.Files.Add(element.GetAttribute("Path"));

            RuleSet ruleSet = systemRules.Clone();
            if (root["Rules"] is XmlElement rules)
            {
                foreach (XmlElement element in rules.GetElementsByTagName("Rule"))
                {
                    Rule rule = ruleSet.GetRuleOfKind(element.GetAttribute("Kind"));
                    if (rule == null)
                        continue;
                    rule.Id = element.GetAttribute("Id");
                    RuleSeverity severity;
                    if (Enum.TryParse(element.GetAttribute("Severity"), out severity))
                        rule.Severity = severity;
                    rule.Enabled = ReadBool(element, "Enabled");
                }
            }
            project.RuleSet = ruleSet;

            project.IgnoredMessageKeys.Clear();
            if (root["IgnoredMessages"] is XmlElement ignored)
                foreach (XmlElement element in ignored.GetElementsByTagName("Message"))
                    project.IgnoredMessageKeys.Add(element.GetAttribute("Key"));
        }

        static bool ReadBool(XmlElement element, string name)
        {
            string value = element.GetAttribute(name);
            return value.Length > 0 && XmlConvert.ToBoolean(value);
        }
    }
}
