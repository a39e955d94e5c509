// Stand-in for the test engine's location lists (places in files, types and executions that an editor can go to),
// edit contexts, engine start settings and UI style values.
using System;
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.TestStand.Interop.API
{
    public partial class Location
    {
        public LocationKinds Kind { get; set; }
        public string FilePath { get; set; } = "";
        public int FileId { get; set; }
        public string PropertyPath { get; set; } = "";
        public string PropertyPathWithNames { get; set; } = "";
        public PropertyObjectElements Element { get; set; }
        public int SelStart { get; set; }
        public int SelLength { get; set; }
        public string SequenceName { get; set; } = "";
        public int StepIndex { get; set; } = -1;
        public StepGroups StepGroup { get; set; } = StepGroups.StepGroup_Main;
        public string StepId { get; set; } = "";
        public string TypeName { get; set; } = "";
        public TypeCategories TypeCategory { get; set; }
        public string AttributesPath { get; set; } = "";
        public string BaseAttributesPath { get; set; } = "";
        public int ExecutionId { get; set; }
        public int ContextId { get; set; }
        public string IOConfigurationName { get; set; } = "";

        internal void FillFromObject(PropertyObject obj, PropertyObject root)
        {
            PropertyPath = obj.GetLocation(root);
            // The object itself, not one of its attributes, is what the location names.
            BaseAttributesPath = PropertyPath;
            PropertyPathWithNames = obj.GetLocationWithNames(root);
            for (var c = obj; c != null; c = c.mParent)
            {
                if (c is Step s && StepIndex < 0)
                {
                    StepIndex = s.StepIndex;
                    StepName = s.Name;
                    StepGroup = s.StepGroup;
                    StepId = s.UniqueStepId;
                }
                if (c is Sequence q && SequenceName == "")
                {
                    SequenceName = q.Name;
                }
                if (c.mIsTypeDefinition && !(c.mParent?.mIsTypeDefinition ?? false))
                {
                    TypeName = c.Name;
                }
            }
        }
    }

    public partial class Locations
    {
        readonly List<Location> mItems = new List<Location>();

        public int Count => mItems.Count;
        public Location this[int index] => mItems[index];
        public ApplicationSites ApplicationSite { get; set; }
        public bool LocationFound { get; set; }
        public bool CanDisplayDialog { get; set; } = true;
        public object UserData { get; set; }

        public void Add(Location location) => mItems.Add(location);
        public void Clear() => mItems.Clear();

        public Locations AddFileLocationByObject(PropertyObject obj, PropertyObjectElements element, int selStart, int selLength)
        {
            var file = obj?.FindFile();
            var loc = new Location
            {
                Kind = LocationKinds.File_Location_Kind,
                FilePath = file?.Path ?? "",
                FileId = file?.Id ?? 0,
                Element = element,
                SelStart = selStart,
                SelLength = selLength
            };
            if (obj != null) loc.FillFromObject(obj, file);
            mItems.Add(loc);
            return this;
        }

        public Locations AddFileLocationByObject(PropertyObject obj, int element, int selStart, int selLength) =>
            AddFileLocationByObject(obj, (PropertyObjectElements)element, selStart, selLength);

        public void AddTypeLocationByObject(PropertyObjectFile file, PropertyObject obj, PropertyObjectElements element, int selStart, int selLength)
        {
            var loc = new Location
            {
                Kind = LocationKinds.TypeLibrary_Location_Kind,
                FilePath = file?.Path ?? "",
                FileId = file?.Id ?? 0,
                Element = element,
                SelStart = selStart,
                SelLength = selLength
            };
            PropertyObject root = obj;
            while (root?.mParent != null && root.mParent.mIsTypeDefinition) root = root.mParent;
            if (obj != null) loc.FillFromObject(obj, root);
            loc.TypeName = root?.Name ?? "";
            loc.TypeCategory = root?.TypeCategory ?? TypeCategories.TypeCategory_N_A;
            mItems.Add(loc);
        }

        public void AddTypeLocation(PropertyObjectFile file, PropertyObject typeDefinition, string lookupInType, PropertyObjectElements element, int selStart, int selEnd)
        {
            mItems.Add(new Location
            {
                Kind = LocationKinds.TypeLibrary_Location_Kind,
                FilePath = file?.Path ?? "",
                FileId = file?.Id ?? 0,
                TypeName = typeDefinition?.Name ?? "",
                PropertyPath = lookupInType ?? "",
                PropertyPathWithNames = lookupInType ?? "",
                Element = element,
                SelStart = selStart,
                SelLength = Math.Max(0, selEnd - selStart)
            });
        }

        public void AddFileLocation(PropertyObjectFile file, string lookupString, PropertyObjectElements element, int selStart, int selEnd)
        {
            var loc = new Location
            {
                Kind = LocationKinds.File_Location_Kind,
                FilePath = file?.Path ?? "",
                FileId = file?.Id ?? 0,
                PropertyPath = lookupString ?? "",
                PropertyPathWithNames = lookupString ?? "",
                Element = element,
                SelStart = selStart,
                SelLength = Math.Max(0, selEnd - selStart)
            };
            var obj = file?.Resolve(lookupString, 0, false);
            if (obj != null) loc.FillFromObject(obj, file);
            mItems.Add(loc);
        }

        public void AddExecutionLocation(object sequenceContext, string lookupString, PropertyObjectElements element, int selStart, int selEnd)
        {
            mItems.Add(new Location
            {
                Kind = LocationKinds.ExecutionId_Location_Kind,
                PropertyPath = lookupString ?? "",
                PropertyPathWithNames = lookupString ?? "",
                Element = element,
                SelStart = selStart,
                SelLength = Math.Max(0, selEnd - selStart),
                ContextId = (sequenceContext as SequenceContext)?.Id ?? sequenceContext?.GetHashCode() ?? 0,
                ThreadId = (sequenceContext as SequenceContext)?.Thread?.Id ?? 0,
                ExecutionId = (sequenceContext as SequenceContext)?.Execution?.Id ?? 0,
                ExecutionDisplayName = (sequenceContext as SequenceContext)?.Execution?.DisplayName ?? ""
            });
        }
    }

    public partial class EngineInitializationSettings
    {
        // The environment path names the engine's root folder for every engine created afterwards in this process
        // (all application domains), through the same SEQEDIT_ENGINE_DIR setting the engine reads.
        public void SetEnvironmentPath(string path)
        {
            Environment.SetEnvironmentVariable(Engine.RootSetting, string.IsNullOrEmpty(path) ? null : path);
        }
    }

    public partial class EngineInitializationSettingsClass : EngineInitializationSettings
    {
    }

    public partial class UIStyle
    {
        public int BackgroundColor => System.Drawing.ColorTranslator.ToWin32(System.Drawing.SystemColors.Control);
        public int ForegroundColor => System.Drawing.ColorTranslator.ToWin32(System.Drawing.SystemColors.ControlText);
        public int SelectedBackgroundColor => System.Drawing.ColorTranslator.ToWin32(System.Drawing.SystemColors.Highlight);
        public int SelectedForegroundColor => System.Drawing.ColorTranslator.ToWin32(System.Drawing.SystemColors.HighlightText);
        public string FontName => System.Drawing.SystemFonts.DefaultFont.Name;
        public double FontSize => System.Drawing.SystemFonts.DefaultFont.SizeInPoints;
    }

    public partial class UIStyleClass : UIStyle
    {
    }

    public partial class PropertyObject
    {
        public string GetLocation(PropertyObject root)
        {
            var parts = new List<string>();
            var cur = this;
            while (cur != null && cur != root)
            {
                if (cur.mParent == null) break;
                if (cur.mParent.mIsArray && cur.mParent.mElements.Contains(cur))
                {
                    parts.Insert(0, "[" + cur.mParent.mElements.IndexOf(cur) + "]");
                }
                else
                {
                    parts.Insert(0, "." + cur.mName);
                }
                cur = cur.mParent;
            }
            return string.Concat(parts).TrimStart('.');
        }

        public string GetLocationWithNames(PropertyObject root)
        {
            var parts = new List<string>();
            var cur = this;
            while (cur != null && cur != root && cur.mParent != null)
            {
                if (cur.mParent.mIsArray && cur.mParent.mElements.Contains(cur))
                {
                    parts.Insert(0, string.IsNullOrEmpty(cur.mName) || cur.mName == "Step" || cur.mName == "Sequence"
                        ? "[" + cur.mParent.mElements.IndexOf(cur) + "]" : "[\"" + cur.mName + "\"]");
                }
                else
                {
                    parts.Insert(0, "." + cur.mName);
                }
                cur = cur.mParent;
            }
            return string.Concat(parts).TrimStart('.');
        }
    }

    public partial class Engine
    {
        public Locations NewLocations() => new Locations();

        public SequenceContext NewEditContext(PropertyObject contextObject, object reserved, out object userData)
        {
            userData = null;
            Sequence seq = null;
            SequenceFile file = null;
            for (var c = contextObject; c != null; c = c.mParent)
            {
                if (seq == null && c is Sequence s) seq = s;
                if (file == null && c is SequenceFile f) file = f;
            }
            if (file == null) file = contextObject?.FindFile() as SequenceFile;
            SequenceContext context = new SequenceContext(null, seq ?? new Sequence(), file, null, null, Globals);
            context.ShareFileVariables();
            return context;
        }
    }
}
