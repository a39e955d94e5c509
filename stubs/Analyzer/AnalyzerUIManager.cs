// Stand-in for the analyzer UI manager: project new/open/read/write/save, analysis runs, report, status and progress.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Analyzer.Interop;
using NationalInstruments.TestStand.Analyzer.UI;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;

namespace AnalyzerUI
{
    public class AnalyzerUIManager : Component
    {
        const string FileFilter = "Analyzer Projects (*.tsaproj)|*.tsaproj|All Files (*.*)|*.*";

        Project mProject;
        ProjectMessagesControl mMessagesControl;
        ProjectFilesControl mFilesControl;
        ProjectRulesControl mRulesControl;
        ProjectOptionsControl mOptionsControl;
        readonly Timer mTimer = new Timer();
        readonly Queue<string> mPendingPaths = new Queue<string>();
        readonly HashSet<string> mQueuedPaths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        PropertyObjectFile mPendingFile;
        Engine mEngine;
        int mFilesToAnalyze;
        int mFilesAnalyzed;
        string mStatusText = "";
        DateTime mDiskTimeWhenReadOrWritten;

        public AnalyzerUIManager()
        {
            mTimer.Interval = 50;
            mTimer.Tick += Timer_Tick;
        }

        public AnalyzerUIManager(IContainer container) : this()
        {
            container?.Add(this);
        }

        public event EventHandler BeginAnalysis;
        public event EventHandler EndAnalysis;
        public event EventHandler MessageUpdateTimerTick;
        public event EventHandler StatusUpdated;
        public event EventHandler Refreshed;

        public Project Project
        {
            get { return mProject; }
            set
            {
                mProject = value;
                mDiskTimeWhenReadOrWritten = DiskTime;
                RefreshControls();
            }
        }

        public ProjectMessagesControl MessagesControl
        {
            get { return mMessagesControl; }
            set
            {
                mMessagesControl = value;
                if (value != null)
                {
                    value.Manager = this;
                    value.RefreshData();
                }
            }
        }

        public ProjectFilesControl FilesControl
        {
            get { return mFilesControl; }
            set { mFilesControl = value; if (value != null) value.Manager = this; }
        }

        public ProjectRulesControl RulesControl
        {
            get { return mRulesControl; }
            set { mRulesControl = value; if (value != null) value.Manager = this; }
        }

        public ProjectOptionsControl OptionsControl
        {
            get { return mOptionsControl; }
            set { mOptionsControl = value; if (value != null) value.Manager = this; }
        }

        public bool IsAnalyzing { get; private set; }
        public bool IsStopPending { get; private set; }

        public string StatusText
        {
            get { return mStatusText; }
        }

        public string ProjectName
        {
            get
            {
                string path = mProject?.Path ?? "";
                return path.Length == 0 ? "Untitled" : Path.GetFileNameWithoutExtension(path);
            }
        }

        public bool ProjectIsReadOnly
        {
            get
            {
                string path = mProject?.Path ?? "";
                return File.Exists(path) && (File.GetAttributes(path) & FileAttributes.ReadOnly) != 0;
            }
        }

        public bool ProjectIsModifiedOnDisk
        {
            get { return File.Exists(mProject?.Path ?? "") && DiskTime != mDiskTimeWhenReadOrWritten; }
        }

        DateTime DiskTime
        {
            get
            {
                string path = mProject?.Path ?? "";
                return File.Exists(path) ? File.GetLastWriteTimeUtc(path) : DateTime.MinValue;
            }
        }

        // ---- project files

        public void NewProject()
        {
            Project = Utilities.Analyzer.NewProject();
            OnRefreshed();
        }

        public bool ReadProject()
        {
            return ReadProject(false, null);
        }

        // Reads the project's file into the current project object (its child projects stay attached).
        public bool ReadProject(bool silent, string description)
        {
            try
            {
                Project read = Utilities.Analyzer.ReadProject(mProject.Path);
                mProject.ReplaceContents(read);
                mDiskTimeWhenReadOrWritten = DiskTime;
                RefreshControls();
                OnRefreshed();
                return true;
            }
            catch (Exception e)
            {
                if (!silent)
                    Utilities.ShowError((description ?? mProject.Path) + "\n\n" + e.Message);
                return false;
            }
        }

        public bool WriteProject()
        {
            try
            {
                Utilities.Analyzer.WriteProject(mProject, mProject.Path);
                mProject.IsModified = false;
                mDiskTimeWhenReadOrWritten = DiskTime;
                OnRefreshed();
                return true;
            }
            catch (Exception e)
            {
                Utilities.ShowError(mProject.Path + "\n\n" + e.Message);
                return false;
            }
        }

        public bool SaveProject()
        {
            if (mProject.Path.Length == 0 || !Path.IsPathRooted(mProject.Path))
                return SaveAsProject();
            return WriteProject();
        }

        public bool SaveAsProject()
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = FileFilter;
                dialog.DefaultExt = "tsaproj";
                dialog.FileName = mProject.Path;
                if (dialog.ShowDialog() != DialogResult.OK)
                    return false;
                string oldPath = mProject.Path;
                mProject.Path = dialog.FileName;
                if (WriteProject())
                    return true;
                mProject.Path = oldPath;
                return false;
            }
        }

        // Opens a project file (asking for one when projectPath is null) and makes it the current project.
        public bool OpenProject(string projectPath, out OpenProjectFailReason failReason)
        {
            if (projectPath == null)
            {
                using (var dialog = new OpenFileDialog())
                {
                    dialog.Filter = FileFilter;
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        failReason = OpenProjectFailReason.Cancelled;
                        return false;
                    }
                    projectPath = dialog.FileName;
                }
            }
            if (!File.Exists(projectPath))
            {
                failReason = OpenProjectFailReason.FileNotFound;
                Utilities.ShowError("The analyzer project '" + projectPath + "' does not exist.");
                return false;
            }
            try
            {
                Project = Utilities.Analyzer.ReadProject(projectPath);
            }
            catch (Exception e)
            {
                failReason = OpenProjectFailReason.ReadError;
                Utilities.ShowError(projectPath + "\n\n" + e.Message);
                return false;
            }
            failReason = OpenProjectFailReason.None;
            OnRefreshed();
            return true;
        }

        // ---- analysis

        // Analyzes the files of the project.
        public void StartAnalysis()
        {
            if (IsAnalyzing)
                return;
            PrepareAnalysis();
            foreach (string file in mProject.Files)
                QueuePath(mProject.GetAbsoluteFilePath(file));
            RunAnalysis();
        }

        // Analyzes one file that is open in the host.
        public void StartAnalysis(PropertyObjectFile file)
        {
            if (IsAnalyzing)
                return;
            PrepareAnalysis();
            mPendingFile = file;
            mFilesToAnalyze = file != null ? 1 : 0;
            RunAnalysis();
        }

        void PrepareAnalysis()
        {
            mProject.ClearResults();
            mPendingPaths.Clear();
            mQueuedPaths.Clear();
            mPendingFile = null;
            mFilesToAnalyze = 0;
            mFilesAnalyzed = 0;
            mEngine = Utilities.Engine;
        }

        void QueuePath(string path)
        {
            if (!string.IsNullOrEmpty(path) && mQueuedPaths.Add(path))
            {
                mPendingPaths.Enqueue(path);
                mFilesToAnalyze++;
            }
        }

        void RunAnalysis()
        {
            IsAnalyzing = true;
            IsStopPending = false;
            SetStatus("Analyzing...");
            mMessagesControl?.RefreshData();
            BeginAnalysis?.Invoke(this, EventArgs.Empty);
            mTimer.Start();
        }

        public void StopAnalysis()
        {
            if (IsAnalyzing && !IsStopPending)
            {
                IsStopPending = true;
                SetStatus("Stopping analysis...");
            }
        }

        // One file per tick, so the host stays responsive and can stop the analysis between files.
        void Timer_Tick(object sender, EventArgs e)
        {
            if (IsStopPending || (mPendingFile == null && mPendingPaths.Count == 0))
            {
                FinishAnalysis(IsStopPending);
                return;
            }
            if (mPendingFile != null)
            {
                PropertyObjectFile file = mPendingFile;
                mPendingFile = null;
                AnalyzeOne(file as SequenceFile, file.Path);
            }
            else
            {
                string path = mPendingPaths.Dequeue();
                if (!File.Exists(path))
                    AddMessages(new[] { new AnalysisMessage("Analyzer.FileExists", RuleSeverity.kError,
                        "The file '" + path + "' does not exist.", path, "", "") });
                else if (mEngine == null)
                    AddMessages(new[] { new AnalysisMessage("Analyzer.FileExists", RuleSeverity.kError,
                        "The file '" + path + "' can't be loaded without an engine.", path, "", "") });
                else
                    AnalyzeOne(AnalysisRules.LoadFile(mEngine, path), path);
            }
            mFilesAnalyzed++;
            MessageUpdateTimerTick?.Invoke(this, EventArgs.Empty);
            SetStatus("Analyzing... " + mFilesAnalyzed + " of " + mFilesToAnalyze + " files");
        }

        void AnalyzeOne(SequenceFile file, string path)
        {
            if (file == null)
                return;
            if (mEngine == null)
                mEngine = Utilities.Engine;
            mProject.AnalyzedFiles.Add(path);
            var calledFiles = new List<string>();
            AddMessages(AnalysisRules.AnalyzeFile(mEngine, file, path, mProject.RuleSet, calledFiles));
            if (mProject.AnalyzeFilesCalledBySequenceCalls)
                foreach (string called in calledFiles)
                    if (!mProject.AnalyzedFiles.Contains(called))
                        QueuePath(called);
        }

        void AddMessages(IEnumerable<AnalysisMessage> messages)
        {
            foreach (AnalysisMessage message in messages)
            {
                if (mProject.IsIgnored(message.Key))
                    message.Status = MessageStatus.kIgnoredMessage;
                mProject.Messages.Add(message);
            }
            mMessagesControl?.RefreshData();
        }

        void FinishAnalysis(bool stopped)
        {
            mTimer.Stop();
            if (!Utilities.Analyzer.CacheSequenceFiles)
                Utilities.Analyzer.UnloadAllModules();
            IsAnalyzing = false;
            IsStopPending = false;
            SetStatus(string.Format("{0}: {1} errors, {2} warnings in {3} files",
                stopped ? "Analysis stopped" : "Analysis complete",
                mProject.CountMessages(RuleSeverity.kError, true), mProject.CountMessages(RuleSeverity.kWarning, true),
                mProject.AnalyzedFiles.Count));
            mMessagesControl?.RefreshData();
            EndAnalysis?.Invoke(this, EventArgs.Empty);
        }

        public bool ConfirmStopAnalysis(string message)
        {
            return ConfirmStopAnalysis(new[] { this }, message);
        }

        // Asks whether to stop the running analyses; stops them when the user agrees.
        public static bool ConfirmStopAnalysis(ICollection<AnalyzerUIManager> managers, string message)
        {
            bool anyRunning = false;
            foreach (AnalyzerUIManager manager in managers)
                anyRunning |= manager.IsAnalyzing;
            if (!anyRunning)
                return true;
            if (MessageBox.Show(message, Utilities.MessageBoxCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return false;
            foreach (AnalyzerUIManager manager in managers)
                manager.StopAnalysis();
            return true;
        }

        // ---- report, status

        public void GenerateReport()
        {
            using (var dialog = new SaveFileDialog())
            {
                dialog.Filter = "Text Files (*.txt)|*.txt|All Files (*.*)|*.*";
                dialog.DefaultExt = "txt";
                dialog.FileName = ProjectName + " Analysis.txt";
                if (dialog.ShowDialog() == DialogResult.OK)
                    WriteReport(dialog.FileName);
            }
        }

        public void WriteReport(string path)
        {
            File.WriteAllText(path, AnalysisReport.Build(ProjectName, mProject));
        }

        public void GetStatusProgressBarInformation(out int max, out int current)
        {
            max = Math.Max(mFilesToAnalyze, 1);
            current = Math.Min(mFilesAnalyzed, max);
        }

        public void UpdateStatusBar(ToolStripItem statusLabel, ToolStripItem progressImage, ToolStripItem numSelectedMessagesLabel,
            ToolStripItem numMessagesLabel, ToolStripItem numFilesLabel, ToolStripProgressBar progressBar)
        {
            if (statusLabel != null)
                statusLabel.Text = mStatusText;
            if (progressImage != null)
                progressImage.Visible = IsAnalyzing;
            if (numSelectedMessagesLabel != null)
                numSelectedMessagesLabel.Text = "Selected: " + (mMessagesControl?.SelectedMessageCount ?? 0);
            if (numMessagesLabel != null)
                numMessagesLabel.Text = "Messages: " + (mProject?.Messages.Count ?? 0);
            if (numFilesLabel != null)
                numFilesLabel.Text = "Files: " + (mProject?.AnalyzedFiles.Count ?? 0);
            if (progressBar != null)
            {
                int max, current;
                GetStatusProgressBarInformation(out max, out current);
                progressBar.Visible = IsAnalyzing;
                progressBar.Maximum = max;
                progressBar.Value = current;
            }
        }

        void SetStatus(string text)
        {
            mStatusText = text;
            StatusUpdated?.Invoke(this, EventArgs.Empty);
        }

        internal void OnSelectionChanged()
        {
            StatusUpdated?.Invoke(this, EventArgs.Empty);
        }

        internal void OnProjectEdited()
        {
            OnRefreshed();
        }

        void OnRefreshed()
        {
            Refreshed?.Invoke(this, EventArgs.Empty);
        }

        void RefreshControls()
        {
            mFilesControl?.RefreshViews();
            mRulesControl?.RefreshViews();
            mOptionsControl?.RefreshViews();
            mMessagesControl?.RefreshData();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                mTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
