// Stand-in for the analyzer UI's shared settings and helpers (caption, analyzer, engine, images, localization, rule set updates).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.SequenceAnalyzer;

namespace AnalyzerUI
{
    /// <summary>
    /// Keeps the analyzer's shared state in static fields: Analyzer and Initialize create one
    /// AnalyzerEngine on first need, Engine falls back to Engine.Current when none is set, and
    /// GetImage caches a blank 16-pixel bitmap per name, ignoring case and treating null as empty.
    /// Uninitialize unloads the modules, drops the analyzer and the set engine, and disposes the
    /// cached images, so a later Analyzer call builds a fresh engine.
    /// </summary>
    public enum DisplayMode
    {
        Messages = 0,
        MessagesAndFiles = 1
    }

    public enum SetLayoutOption
    {
        doc = 0,
        messages = 1
    }

    public enum OpenProjectFailReason
    {
        None = 0,
        Cancelled = 1,
        FileNotFound = 2,
        ReadError = 3
    }

    public class ConfigureRuleEventArgs : EventArgs
    {
        public ConfigureRuleEventArgs(string ruleId)
        {
            RuleId = ruleId;
        }

        public string RuleId { get; }
    }

    public delegate void ConfigureRuleEventHandler(object sender, ConfigureRuleEventArgs e);

    // What the analyzer controls ask of the program that hosts them.
    public interface IAnalyzerHostApplication
    {
        bool CanEditSequenceFiles { get; }
        void ShowAnalyzerDocument();
        void GotoAnalyzerMessageLocations(Locations locations);
    }

    public static class Utilities
    {
        static AnalyzerEngine sAnalyzer;
        static Engine sEngine;
        static Bitmap sProgressAnimation;
        static readonly Dictionary<string, Image> sImages = new Dictionary<string, Image>(StringComparer.OrdinalIgnoreCase);

        public static string MessageBoxCaption { get; set; } = "Sequence Analyzer";
        public static bool IsStandaloneApp { get; set; } = true;

        public static AnalyzerEngine Analyzer
        {
            get
            {
                if (sAnalyzer == null)
                    sAnalyzer = new AnalyzerEngine();
                return sAnalyzer;
            }
        }

        // The engine the analysis loads files through: the one set here, else the engine in use.
        public static Engine Engine
        {
            get { return sEngine ?? Engine.Current; }
            set { sEngine = value; }
        }

        public static void Initialize()
        {
            if (sAnalyzer == null)
                sAnalyzer = new AnalyzerEngine();
        }

        public static void Uninitialize()
        {
            sAnalyzer?.UnloadAllModules();
            sAnalyzer = null;
            sEngine = null;
            foreach (Image image in sImages.Values)
                image.Dispose();
            sImages.Clear();
        }

        // Renames the rules whose ids changed and adds the system rules the rule set lacks.
        public static void UpdateRuleSet(RuleSet ruleSet, IDictionary<string, string> renamedRuleIds)
        {
            if (ruleSet == null)
                return;
            if (renamedRuleIds != null)
            {
                foreach (KeyValuePair<string, string> renamed in renamedRuleIds)
                {
                    Rule rule = ruleSet.GetRule(renamed.Key);
                    if (rule != null)
                        rule.Id = renamed.Value;
                }
            }
            foreach (Rule systemRule in Analyzer.SystemRules.Rules)
                if (ruleSet.GetRuleOfKind(systemRule.Kind) == null)
                    ruleSet.Rules.Add(systemRule.Clone());
        }

        // A small busy marker for the status bar (no art ships with the stand-in).
        public static Image GetStatusBarProgressAnimation()
        {
            if (sProgressAnimation == null)
            {
                sProgressAnimation = new Bitmap(16, 16);
                using (Graphics g = Graphics.FromImage(sProgressAnimation))
                {
                    g.Clear(Color.Transparent);
                    g.FillEllipse(Brushes.SteelBlue, 3, 3, 10, 10);
                }
            }
            return sProgressAnimation;
        }

        // Images are blank placeholders, one per name.
        public static Image GetImage(string name)
        {
            Image image;
            if (!sImages.TryGetValue(name ?? "", out image))
            {
                image = new Bitmap(16, 16);
                sImages[name ?? ""] = image;
            }
            return image;
        }

        public static string LocalizeString(string text, string category)
        {
            Engine engine = Engine;
            if (engine == null || string.IsNullOrEmpty(text))
                return text;
            object found;
            string value = engine.GetResourceString(category, text, text, out found);
            return string.IsNullOrEmpty(value) ? text : value;
        }

        // Replaces the resource keys that the control and its children show as text with their strings.
        public static void LocalizeStrings(Control control, string category)
        {
            if (control == null)
                return;
            if (!string.IsNullOrEmpty(control.Text))
                control.Text = LocalizeString(control.Text, category);
            foreach (Control child in control.Controls)
                LocalizeStrings(child, category);
        }

        public static void DisplayHelpTopic(Enum helpId)
        {
            NationalInstruments.TestStand.TSUtils.TSHelpManager.DisplayHelpTopic(Engine, Convert.ToInt32(helpId));
        }

        internal static void ShowError(string message)
        {
            MessageBox.Show(message, MessageBoxCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
