// Stand-in for the test engine's search: matches names, values, comments and type names of property objects in files
// (case, whole word, regular expression options; a file search also takes the filter options and an adapter filter)
// and reports file, property path, element, offset and length.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace NationalInstruments.TestStand.Interop.API
{
    public partial class SearchMatch
    {
        internal PropertyObject mObject;
        internal SearchResults mResults;
        internal PropertyObject mRoot;
        internal PropertyObjectFile mFile;
        internal int mElement;
        internal int mStart;
        internal int mLength;
        internal string mSource = "";

        public string FilePath => mFile?.Path ?? "";
        public string FileDisplayName => mFile?.DisplayName ?? "";
        public int FileId => mFile?.Id ?? 0;
        public PropertyObject PropertyObject => mObject;
        public TypeCategories TypeCategoryOfMatch { get; internal set; }
        // The text that holds the match (the element's text); GetLocation gives the match's offset and length in it.
        public string MatchedText => mSource;
        public int UserData { get; set; }
        public PropertyValueTypes PropertyValueType => mObject == null ? PropertyValueTypes.Container : (mObject.mIsArray ? mObject.mElementType : mObject.mValueType);

        public string PropertyValueAsString =>
            mObject == null || mObject.IsObject || mObject.mIsArray ? "" : mObject.GetFormattedValue("", 0, "", true, "");

        public bool MatchIsValid
        {
            get
            {
                if (mObject == null) return false;
                string now = SearchEngine.ElementText(mObject, mElement);
                return now == mSource;
            }
        }

        public string GetPropertyPath(bool useNames)
        {
            if (mObject == null) return "";
            string path = useNames ? mObject.GetLocationWithNames(mRoot) : mObject.GetLocation(mRoot);
            // A match in a type definition is located from the type's name.
            if (mRoot != null && mRoot.mIsTypeDefinition && TypeCategoryOfMatch != TypeCategories.TypeCategory_N_A)
                path = mRoot.Name + (path == "" || path.StartsWith("[") ? "" : ".") + path;
            return path;
        }

        public void GetLocation(out int element, out int start, out int length)
        {
            element = mElement;
            start = mStart;
            length = mLength;
        }

        public void UpdateForReplace(string replacementText)
        {
            replacementText = replacementText ?? "";
            // The match's own text with the replacement in place of the match (an undo updates the match before the value is put back).
            string before = mSource, now = mSource.Substring(0, mStart) + replacementText + mSource.Substring(mStart + mLength);
            // The other matches in the same text take its new text; those after this one move by the change in length.
            foreach (var m in mResults?.mMatches ?? new List<SearchMatch>())
                if (m != this && m.mObject == mObject && m.mElement == mElement && m.mSource == before)
                {
                    if (m.mStart > mStart) m.mStart += replacementText.Length - mLength;
                    m.mSource = now;
                }
            mSource = now;
            mLength = replacementText.Length;
        }

        public void UpdateForReplaceValue(string newValue)
        {
            mSource = newValue ?? "";
            mStart = 0;
            mLength = mSource.Length;
        }
    }

    public partial class SearchResults
    {
        internal readonly List<SearchMatch> mMatches = new List<SearchMatch>();
        internal readonly List<string> mWarnings = new List<string>();
        // The files still to search; each poll of IsComplete searches a few of them, so a cancel ends the search early.
        internal readonly Queue<Action> mPending = new Queue<Action>();
        bool mCancelled;

        public int NumMatches => mMatches.Count;
        public int NumWarnings => mWarnings.Count;
        public string StatusMessage => mCancelled ? "Search cancelled" : mPending.Count > 0 ? "Searching: " + mMatches.Count + " match(es)" : "Search complete: " + mMatches.Count + " match(es)";
        public SearchMatch GetMatch(int index) => mMatches[index];
        public string GetWarning(int index) => mWarnings[index];

        /// <summary>
        /// Unlike TestStand, which runs a search on its own thread while IsComplete only reports
        /// progress, nothing is searched here except during this call. With waitForCompletion
        /// false, one call searches at most ten queued files. With it true, it empties the queue.
        /// processMessages is ignored.
        /// </summary>
        public bool IsComplete(bool waitForCompletion, bool processMessages)
        {
            for (int n = 0; mPending.Count > 0 && !mCancelled && (waitForCompletion || n < 10); n++) mPending.Dequeue()();
            return mCancelled || mPending.Count == 0;
        }

        /// <summary>
        /// Both arguments are ignored, unlike TestStand, whose Cancel can wait for its search
        /// thread to stop. Here the flag only keeps later IsComplete polls from taking more queued
        /// files, since no search runs outside those polls.
        /// </summary>
        public void Cancel(bool waitForCompletion, bool processMessages) => mCancelled = true;
        public void Add(SearchMatch match)
        {
            match.mResults = this;
            mMatches.Add(match);
        }
    }

    internal static class SearchEngine
    {
        public const int ElemName = 0x1, ElemComment = 0x2, ElemString = 0x4, ElemNumber = 0x8, ElemBoolean = 0x10, ElemTypeName = 0x40, ElemEnum = 0x80;
        public const int OptWholeWord = 0x1, OptMatchCase = 0x2, OptRegex = 0x4;
        public const int FilterLocals = 0x1, FilterParameters = 0x2, FilterFileGlobals = 0x4, FilterSteps = 0x8, FilterCustomStepProps = 0x10,
            FilterBuiltinStepProps = 0x20, FilterModuleStepProps = 0x40, FilterStepTypes = 0x80, FilterCustomTypes = 0x100,
            FilterStandardTypes = 0x200, FilterBuiltinSeqProps = 0x400;

        public static string ElementText(PropertyObject p, int element)
        {
            switch (element)
            {
                case ElemName: return p.Name;
                case ElemComment: return p.Comment;
                case ElemTypeName: return p.mTypeName;
                case ElemEnum: return string.Join(",", p.mEnumerators);
                default: return p.IsObject || p.mIsArray ? "" : p.GetValString("", 0);
            }
        }

        public static Regex MakeRegex(string searchString, int options)
        {
            string pattern = (options & OptRegex) != 0 ? searchString : Regex.Escape(searchString ?? "");
            if ((options & OptWholeWord) != 0) pattern = @"(?<![A-Za-z0-9_])(?:" + pattern + @")(?![A-Za-z0-9_])";
            try
            {
                return new Regex(pattern, (options & OptMatchCase) != 0 ? RegexOptions.None : RegexOptions.IgnoreCase);
            }
            catch (ArgumentException e)
            {
                throw new COMException("Invalid regular expression: " + e.Message, (int)TSError.TS_Err_InvalidRegularExpression);
            }
        }

        public static void Search(SearchResults results, PropertyObject start, PropertyObject root, PropertyObjectFile file, Regex re, int elements,
            string[] limitToProps, string[] limitToTypes, TypeCategories category, int filter, string[] adapters)
        {
            var all = new List<PropertyObject>();
            TypeUsageList.Collect(start, all);
            foreach (var p in all)
            {
                if ((p.mFlags & 0x2) != 0 && Engine.Current != null && !Engine.Current.ShowHiddenProperties) continue;
                if (limitToProps != null && limitToProps.Length > 0 && !limitToProps.Any(n => string.Equals(n, p.Name, StringComparison.OrdinalIgnoreCase))) continue;
                // Limiting to named types keeps the instances of those types and what they hold.
                if (limitToTypes != null && limitToTypes.Length > 0 && !InstanceOf(p, limitToTypes)) continue;
                int needs = FilterOf(p, category);
                if ((filter & needs) != needs) continue;
                // An adapter filter keeps the steps of those adapters.
                if (adapters != null && adapters.Length > 0 && StepOf(p) is Step step && !adapters.Contains(step.AdapterKeyName, StringComparer.OrdinalIgnoreCase)) continue;
                var vt = p.mIsArray ? PropertyValueTypes.Container : p.mValueType;
                var candidates = new List<int>();
                if ((elements & ElemName) != 0) candidates.Add(ElemName);
                if ((elements & ElemComment) != 0) candidates.Add(ElemComment);
                if ((elements & ElemString) != 0 && (vt == PropertyValueTypes.String || vt == PropertyValueTypes.Enum)) candidates.Add(ElemString);
                if ((elements & ElemNumber) != 0 && vt == PropertyValueTypes.Number) candidates.Add(ElemNumber);
                if ((elements & ElemBoolean) != 0 && vt == PropertyValueTypes.Boolean) candidates.Add(ElemBoolean);
                if ((elements & ElemTypeName) != 0 && p.mTypeName != "") candidates.Add(ElemTypeName);
                if ((elements & ElemEnum) != 0 && p.mEnumerators.Count > 0) candidates.Add(ElemEnum);
                foreach (int el in candidates)
                {
                    string text = ElementText(p, el);
                    if (string.IsNullOrEmpty(text)) continue;
                    foreach (Match m in re.Matches(text))
                    {
                        if (m.Length == 0) continue;
                        results.Add(new SearchMatch
                        {
                            mObject = p, mRoot = root, mFile = file, mElement = el, mStart = m.Index, mLength = m.Length, mSource = text,
                            TypeCategoryOfMatch = category
                        });
                    }
                }
            }
        }

        public static void SearchFile(SearchResults results, PropertyObjectFile file, Regex re, int elements, string[] props, string[] types, int filter, string[] adapters)
        {
            Search(results, file, file, file, re, elements, props, types, TypeCategories.TypeCategory_N_A, filter, adapters);
            for (int i = 0; i < file.TypeUsageList.NumTypes; i++)
            {
                var t = file.TypeUsageList.Types[i];
                var cat = file.TypeUsageList.Categories[i];
                Search(results, t, t, file, re, elements, props, types, cat == TypeCategories.TypeCategory_N_A ? (t is StepType ? TypeCategories.TypeCategory_Step : TypeCategories.TypeCategory_Custom) : cat, filter, adapters);
            }
        }

        // The filter options a property needs: those of its part of a sequence file (variables, steps and their custom,
        // built-in and module properties, the built-in properties of sequences and the file), or its type's category.
        static int FilterOf(PropertyObject p, TypeCategories category)
        {
            if (category != TypeCategories.TypeCategory_N_A)
                return category == TypeCategories.TypeCategory_Step ? FilterStepTypes : category == TypeCategories.TypeCategory_Custom ? FilterCustomTypes : FilterStandardTypes;
            for (PropertyObject q = p, below = null, below2 = null; q != null; below2 = below, below = q, q = q.mParent)
            {
                if (q is Step)
                    return FilterSteps | (below == null ? 0 : below.Name != "TS" ? FilterCustomStepProps : below2?.Name == "SData" ? FilterModuleStepProps : FilterBuiltinStepProps);
                if (q is Sequence)
                    return below?.Name == "Locals" ? FilterLocals : below?.Name == "Parameters" ? FilterParameters : FilterBuiltinSeqProps;
                if (q is SequenceFile)
                    return below?.Name == "FileGlobalsDefaultValues" ? FilterFileGlobals : FilterBuiltinSeqProps;
            }
            return 0;
        }

        static Step StepOf(PropertyObject p)
        {
            while (p != null && !(p is Step)) p = p.mParent;
            return (Step)p;
        }

        static bool InstanceOf(PropertyObject p, string[] types)
        {
            for (; p != null; p = p.mParent)
                if (types.Any(n => string.Equals(n.Trim(), p.mTypeName, StringComparison.OrdinalIgnoreCase))) return true;
            return false;
        }

        public static string[] Strings(object o) => (o as Array)?.Cast<object>().Select(x => Convert.ToString(x)).ToArray();
    }

    public partial class PropertyObject
    {
        /// <summary>
        /// filterOptions and adapterFilter are ignored in this stub, which always passes every
        /// filter option and no adapter filter. TestStand limits an object's search by them as it
        /// does a file search.
        /// </summary>
        public SearchResults Search(string startingLocation, string searchString, int searchOptions, int filterOptions, int elementsToSearch,
            object adapterFilter, object limitToNamedProperties, object limitToNamedTypes, object reserved)
        {
            var results = new SearchResults();
            var start = ResolveOrThrow(startingLocation, 0);
            var file = FindFile();
            var re = SearchEngine.MakeRegex(searchString, searchOptions);
            // An object's own search looks at everything below the starting location.
            SearchEngine.Search(results, start, (PropertyObject)file ?? this, file, re, elementsToSearch,
                SearchEngine.Strings(limitToNamedProperties), SearchEngine.Strings(limitToNamedTypes),
                mIsTypeDefinition ? TypeCategories.TypeCategory_Custom : TypeCategories.TypeCategory_N_A, ~0, null);
            return results;
        }
    }

    public partial class Engine
    {
        public SearchResults SearchFiles(string searchString, int searchOptions, int filterOptions, int elementsToSearch, object adapterFilter,
            object limitToNamedProperties, object limitToNamedTypes, object propertyObjectFilesToSearch, object filePathsToSearch)
        {
            var results = new SearchResults();
            var re = SearchEngine.MakeRegex(searchString, searchOptions);
            var props = SearchEngine.Strings(limitToNamedProperties);
            var types = SearchEngine.Strings(limitToNamedTypes);
            var adapters = SearchEngine.Strings(adapterFilter);
            var files = new List<PropertyObjectFile>();
            if (propertyObjectFilesToSearch is Array arr) files.AddRange(arr.Cast<object>().OfType<PropertyObjectFile>());
            var paths = SearchEngine.Strings(filePathsToSearch) ?? new string[0];
            // A folder stands for every sequence file under it.
            paths = paths.SelectMany(p => Directory.Exists(p) ? Directory.GetFiles(p, "*.seq", SearchOption.AllDirectories).OrderBy(f => f).ToArray() : new[] { p }).ToArray();
            if (propertyObjectFilesToSearch == null && paths.Length == 0) files.AddRange(OpenSequenceFiles);
            foreach (var f in files) results.mPending.Enqueue(() => SearchEngine.SearchFile(results, f, re, elementsToSearch, props, types, filterOptions, adapters));
            foreach (var path in paths.Distinct(StringComparer.OrdinalIgnoreCase).Where(p => !files.Any(f => string.Equals(f.Path, p, StringComparison.OrdinalIgnoreCase))))
            {
                results.mPending.Enqueue(() =>
                {
                    try
                    {
                        if (File.Exists(path)) SearchEngine.SearchFile(results, XmlStore.Load(path), re, elementsToSearch, props, types, filterOptions, adapters);
                        else results.mWarnings.Add("File not found: " + path);
                    }
                    catch (COMException e)
                    {
                        results.mWarnings.Add(e.Message);
                    }
                });
            }
            return results;
        }
    }
}
