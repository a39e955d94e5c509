// Stand-in for the analyzer's rule checks: walks a sequence file (sequences, step groups, steps) through the engine.
using System;
using System.Collections.Generic;
using System.IO;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.AdapterAPI;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;

namespace NationalInstruments.TestStand.Analyzer.Interop
{
    public static class AnalysisRules
    {
        public const string SequenceCallTargetKind = "SequenceCallTargetExists";
        public const string EmptySequenceKind = "SequenceHasSteps";
        public const string EmptyStepNameKind = "StepHasName";

        static readonly Dictionary<string, SequenceFile> sLoadedFiles = new Dictionary<string, SequenceFile>(StringComparer.OrdinalIgnoreCase);
        static Engine sLoadingEngine;

        /// <summary>
        /// This stub builds only three rules. The TestStand Sequence Analyzer's own system rule set
        /// holds many more checks.
        /// </summary>
        public static RuleSet CreateSystemRuleSet()
        {
            var ruleSet = new RuleSet();
            ruleSet.Rules.Add(new Rule("TestStand.SequenceCallTargetExists", SequenceCallTargetKind, RuleSeverity.kError,
                "A Sequence Call step must call a sequence file and a sequence that exist."));
            ruleSet.Rules.Add(new Rule("TestStand.SequenceHasSteps", EmptySequenceKind, RuleSeverity.kWarning,
                "A sequence should hold at least one step."));
            ruleSet.Rules.Add(new Rule("TestStand.StepHasName", EmptyStepNameKind, RuleSeverity.kWarning,
                "A step should have a name."));
            return ruleSet;
        }

        // Applies the enabled rules of the rule set to one sequence file and returns the messages found; the
        // sequence files that its sequence calls reach are added to calledFiles.
        public static List<AnalysisMessage> AnalyzeFile(Engine engine, SequenceFile file, string filePath, RuleSet ruleSet, ICollection<string> calledFiles)
        {
            var messages = new List<AnalysisMessage>();
            Rule callRule = EnabledRule(ruleSet, SequenceCallTargetKind);
            Rule emptyRule = EnabledRule(ruleSet, EmptySequenceKind);
            Rule nameRule = EnabledRule(ruleSet, EmptyStepNameKind);
            StepGroups[] groups = { StepGroups.StepGroup_Setup, StepGroups.StepGroup_Main, StepGroups.StepGroup_Cleanup };

            for (int s = 0; s < file.NumSequences; s++)
            {
                Sequence sequence = file.GetSequence(s);
                int totalSteps = 0;
                foreach (StepGroups group in groups)
                {
                    int numSteps = sequence.GetNumSteps(group);
                    totalSteps += numSteps;
                    for (int i = 0; i < numSteps; i++)
                    {
                        Step step = sequence.GetStep(i, group);
                        if (nameRule != null && string.IsNullOrEmpty(step.Name))
                            messages.Add(new AnalysisMessage(nameRule.Id, nameRule.Severity,
                                string.Format("Step {0} of the {1} group has no name.", i, GroupName(group)), filePath, sequence.Name, step.Name));
                        SequenceCallModule call = step.Module as SequenceCallModule;
                        if (callRule != null && call != null)
                            CheckSequenceCall(engine, file, filePath, sequence, step, call, callRule, messages, calledFiles);
                    }
                }
                if (emptyRule != null && totalSteps == 0)
                    messages.Add(new AnalysisMessage(emptyRule.Id, emptyRule.Severity,
                        string.Format("The sequence '{0}' has no steps.", sequence.Name), filePath, sequence.Name, ""));
            }
            return messages;
        }

        static void CheckSequenceCall(Engine engine, SequenceFile file, string filePath, Sequence sequence, Step step,
            SequenceCallModule call, Rule rule, List<AnalysisMessage> messages, ICollection<string> calledFiles)
        {
            // A call whose target is computed at run time can't be checked here.
            if (call.SpecifyByExpression)
                return;
            string sequenceName = call.SequenceName ?? "";
            if (call.UseCurrentFile)
            {
                if (sequenceName.Length == 0 || !file.SequenceNameExists(sequenceName))
                    messages.Add(new AnalysisMessage(rule.Id, rule.Severity,
                        string.Format("The step '{0}' calls the sequence '{1}', which does not exist in this file.", step.Name, sequenceName),
                        filePath, sequence.Name, step.Name));
                return;
            }

            string calledPath = ResolvePath(call.SequenceFilePath ?? "", filePath);
            if (calledPath.Length == 0 || !File.Exists(calledPath))
            {
                messages.Add(new AnalysisMessage(rule.Id, rule.Severity,
                    string.Format("The step '{0}' calls the sequence file '{1}', which does not exist.", step.Name, call.SequenceFilePath),
                    filePath, sequence.Name, step.Name));
                return;
            }
            calledFiles?.Add(calledPath);

            SequenceFile calledFile = LoadFile(engine, calledPath);
            if (calledFile == null)
            {
                messages.Add(new AnalysisMessage(rule.Id, rule.Severity,
                    string.Format("The step '{0}' calls the sequence file '{1}', which can't be loaded.", step.Name, calledPath),
                    filePath, sequence.Name, step.Name));
            }
            else if (sequenceName.Length == 0 || !calledFile.SequenceNameExists(sequenceName))
            {
                messages.Add(new AnalysisMessage(rule.Id, rule.Severity,
                    string.Format("The step '{0}' calls the sequence '{1}', which does not exist in '{2}'.", step.Name, sequenceName, calledPath),
                    filePath, sequence.Name, step.Name));
            }
        }

        public static string ResolvePath(string path, string callingFilePath)
        {
            if (path.Length == 0 || Path.IsPathRooted(path))
                return path;
            string directory = Path.IsPathRooted(callingFilePath ?? "") ? Path.GetDirectoryName(callingFilePath) : Environment.CurrentDirectory;
            return Path.GetFullPath(Path.Combine(directory, path));
        }

        // Loads a sequence file for the analysis; the analyzer keeps it until UnloadAllModules.
        public static SequenceFile LoadFile(Engine engine, string path)
        {
            SequenceFile loaded;
            if (sLoadedFiles.TryGetValue(path, out loaded))
                return loaded;
            try
            {
                loaded = engine.GetSequenceFileEx(path, 0, TypeConflictHandlerTypes.ConflictHandler_Error);
            }
            catch (Exception)
            {
                return null;
            }
            if (loaded != null)
            {
                sLoadedFiles[path] = loaded;
                sLoadingEngine = engine;
            }
            return loaded;
        }

        public static void ReleaseCachedFiles()
        {
            foreach (SequenceFile file in sLoadedFiles.Values)
            {
                try
                {
                    sLoadingEngine?.ReleaseSequenceFileEx(file, 0);
                }
                catch (Exception)
                {
                }
            }
            sLoadedFiles.Clear();
        }

        static Rule EnabledRule(RuleSet ruleSet, string kind)
        {
            Rule rule = ruleSet.GetRuleOfKind(kind);
            return (rule != null && rule.Enabled) ? rule : null;
        }

        static string GroupName(StepGroups group)
        {
            return group == StepGroups.StepGroup_Setup ? "Setup" : group == StepGroups.StepGroup_Main ? "Main" : "Cleanup";
        }
    }
}
