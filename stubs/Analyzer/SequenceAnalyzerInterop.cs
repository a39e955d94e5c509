// Stand-in for the sequence analyzer's object model: projects, rule sets, rules, severities and analysis messages.
using System;
using System.Collections.Generic;
using System.IO;
using NationalInstruments.TestStand.Analyzer.Interop;
using NationalInstruments.TestStand.SequenceAnalyzer.Interop;

namespace NationalInstruments.TestStand.Interop.SequenceAnalyzer
{
    public enum RuleSeverity
    {
        kError = 0,
        kWarning = 1,
        kInfo = 2
    }

    public enum MessageStatus
    {
        kActiveMessage = 0,
        kIgnoredMessage = 1
    }

    public class AnalysisMessage
    {
        public AnalysisMessage(string ruleId, RuleSeverity severity, string text, string filePath, string sequenceName, string stepName)
        {
            RuleId = ruleId;
            Severity = severity;
            Text = text;
            FilePath = filePath ?? "";
            SequenceName = sequenceName ?? "";
            StepName = stepName ?? "";
            Status = MessageStatus.kActiveMessage;
        }

        public string RuleId { get; }
        public RuleSeverity Severity { get; }
        public string Text { get; }
        public string FilePath { get; }
        public string SequenceName { get; }
        public string StepName { get; }
        public MessageStatus Status { get; set; }

        // Identifies the message across analyses, so an ignored message stays ignored when found again.
        public string Key
        {
            get { return RuleId + "|" + FilePath.ToLowerInvariant() + "|" + SequenceName + "|" + StepName + "|" + Text; }
        }
    }

    public class Rule
    {
        public Rule(string id, string kind, RuleSeverity severity, string description)
        {
            Id = id;
            Kind = kind;
            Severity = severity;
            Description = description;
            Enabled = true;
        }

        public string Id { get; set; }
        // The check the rule runs; stays fixed when the rule id is renamed.
        public string Kind { get; }
        public RuleSeverity Severity { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }

        public Rule Clone()
        {
            return new Rule(Id, Kind, Severity, Description) { Enabled = Enabled };
        }
    }

    public class RuleSet
    {
        readonly List<Rule> mRules = new List<Rule>();

        public IList<Rule> Rules
        {
            get { return mRules; }
        }

        public Rule GetRule(string id)
        {
            return mRules.Find(r => string.Equals(r.Id, id, StringComparison.OrdinalIgnoreCase));
        }

        public Rule GetRuleOfKind(string kind)
        {
            return mRules.Find(r => r.Kind == kind);
        }

        public RuleSet Clone()
        {
            var copy = new RuleSet();
            foreach (Rule rule in mRules)
                copy.mRules.Add(rule.Clone());
            return copy;
        }
    }

    public class Project
    {
        readonly List<Project> mChildren = new List<Project>();
        readonly List<string> mFiles = new List<string>();
        readonly List<AnalysisMessage> mMessages = new List<AnalysisMessage>();
        readonly HashSet<string> mIgnoredMessageKeys = new HashSet<string>();
        readonly List<string> mAnalyzedFiles = new List<string>();
        string mPath = "";
        bool mAutoSave, mAnalyzeModelFiles, mAnalyzeFilesCalledBySequenceCalls, mAnalyzeSkippedSteps;

        internal Project(RuleSet ruleSet)
        {
            RuleSet = ruleSet;
        }

        public Project Parent { get; private set; }
        public RuleSet RuleSet { get; internal set; }
        public bool IsModified { get; set; }

        public string Path
        {
            get { return mPath; }
            set { mPath = value ?? ""; }
        }

        public bool AutoSave
        {
            get { return mAutoSave; }
            set { if (mAutoSave != value) { mAutoSave = value; IsModified = true; } }
        }

        public bool AnalyzeModelFiles
        {
            get { return mAnalyzeModelFiles; }
            set { if (mAnalyzeModelFiles != value) { mAnalyzeModelFiles = value; IsModified = true; } }
        }

        public bool AnalyzeFilesCalledBySequenceCalls
        {
            get { return mAnalyzeFilesCalledBySequenceCalls; }
            set { if (mAnalyzeFilesCalledBySequenceCalls != value) { mAnalyzeFilesCalledBySequenceCalls = value; IsModified = true; } }
        }

        public bool AnalyzeSkippedSteps
        {
            get { return mAnalyzeSkippedSteps; }
            set { if (mAnalyzeSkippedSteps != value) { mAnalyzeSkippedSteps = value; IsModified = true; } }
        }

        // Files of the project as stored (absolute, or relative to the project's folder).
        public IList<string> Files
        {
            get { return mFiles; }
        }

        public IList<AnalysisMessage> Messages
        {
            get { return mMessages; }
        }

        // Absolute paths of the files the last analysis walked.
        public IList<string> AnalyzedFiles
        {
            get { return mAnalyzedFiles; }
        }

        public ICollection<string> IgnoredMessageKeys
        {
            get { return mIgnoredMessageKeys; }
        }

        public IList<Project> ChildProjects
        {
            get { return mChildren; }
        }

        // Child projects share the parent's rule set and options; they hold their own messages.
        public Project NewChildProject()
        {
            var child = new Project(RuleSet);
            AddChildProject(child);
            return child;
        }

        public void AddChildProject(Project child)
        {
            if (child == null || mChildren.Contains(child))
                return;
            child.Parent?.mChildren.Remove(child);
            child.Parent = this;
            child.RuleSet = RuleSet;
            child.mAutoSave = mAutoSave;
            child.mAnalyzeModelFiles = mAnalyzeModelFiles;
            child.mAnalyzeFilesCalledBySequenceCalls = mAnalyzeFilesCalledBySequenceCalls;
            child.mAnalyzeSkippedSteps = mAnalyzeSkippedSteps;
            mChildren.Add(child);
        }

        public void RemoveChildProject(Project child)
        {
            if (child != null && mChildren.Remove(child))
                child.Parent = null;
        }

        public string GetAbsoluteFilePath(string storedPath)
        {
            if (System.IO.Path.IsPathRooted(storedPath) || Path.Length == 0 || !System.IO.Path.IsPathRooted(Path))
                return storedPath;
            return System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path), storedPath));
        }

        public int CountMessages(RuleSeverity severity, bool activeOnly)
        {
            int count = 0;
            foreach (AnalysisMessage message in mMessages)
                if (message.Severity == severity && (!activeOnly || message.Status == MessageStatus.kActiveMessage))
                    count++;
            return count;
        }

        public void SetMessageStatus(AnalysisMessage message, MessageStatus status)
        {
            message.Status = status;
            Project owner = Parent ?? this;
            if (status == MessageStatus.kIgnoredMessage)
                owner.mIgnoredMessageKeys.Add(message.Key);
            else
                owner.mIgnoredMessageKeys.Remove(message.Key);
            owner.IsModified = true;
        }

        internal bool IsIgnored(string key)
        {
            return mIgnoredMessageKeys.Contains(key) || (Parent != null && Parent.IsIgnored(key));
        }

        internal void ReplaceContents(Project source)
        {
            mPath = source.mPath;
            mAutoSave = source.mAutoSave;
            mAnalyzeModelFiles = source.mAnalyzeModelFiles;
            mAnalyzeFilesCalledBySequenceCalls = source.mAnalyzeFilesCalledBySequenceCalls;
            mAnalyzeSkippedSteps = source.mAnalyzeSkippedSteps;
            RuleSet = source.RuleSet;
            mFiles.Clear();
            mFiles.AddRange(source.mFiles);
            mIgnoredMessageKeys.Clear();
            mIgnoredMessageKeys.UnionWith(source.mIgnoredMessageKeys);
            foreach (Project child in mChildren)
                child.RuleSet = RuleSet;
            IsModified = false;
        }

        internal void ClearResults()
        {
            mMessages.Clear();
            mAnalyzedFiles.Clear();
        }
    }

    // The analyzer itself: makes projects, holds the system rules and reads and writes project files.
    public class AnalyzerEngine
    {
        readonly RuleSet mSystemRules = AnalysisRules.CreateSystemRuleSet();

        public bool CacheSequenceFiles { get; set; }

        public RuleSet SystemRules
        {
            get { return mSystemRules; }
        }

        public Project NewProject()
        {
            return new Project(mSystemRules.Clone());
        }

        // Releases the sequence files the analyzer loaded to follow sequence calls.
        public void UnloadAllModules()
        {
            AnalysisRules.ReleaseCachedFiles();
        }

        public Project ReadProject(string path)
        {
            Project project = NewProject();
            ProjectFileFormat.Read(project, path, mSystemRules);
            project.Path = path;
            project.IsModified = false;
            return project;
        }

        public void WriteProject(Project project, string path)
        {
            string directory = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
            if (!Directory.Exists(directory))
                Directory.CreateDirectory(directory);
            ProjectFileFormat.Write(project, path);
        }

        internal static bool FileExists(string path)
        {
            return !string.IsNullOrEmpty(path) && File.Exists(path);
        }
    }
}
