// Stand-in for the vendor's smart rename: finds a variable's references (Locals.x ...) in a sequence file, sorts them by kind and rewrites them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.Shared.TSDotNetLib
{
    public class SmartRename
    {
        // The first four are the kinds a match is sorted into; the others name groups of those kinds.
        [Flags]
        public enum SearchType
        {
            ResolvedEmbeddedReferences = 0x1,
            UnresolvedReferences = 0x2,
            Comments = 0x4,
            StringLiterals = 0x8,
            Variable = 0x10,
            AllVariables = 0x20,
            Any = 0x40,
            SearchType_ValueMatches = 0x80,
            SearchType_ShiftedValueMatches = 0x100
        }

        public class SmartRenameStatus
        {
            public int numReferencesUpdated;
            public List<SearchMatch> referencesNotUpdated;
        }

        internal const int ElementComment = 0x2;
        internal const int ElementString = 0x4;
        private const int WholeWord = 0x1;

        private readonly Engine mEngine;
        private readonly SequenceFile mSequenceFile;
        private readonly int mSequenceIndex;

        public SmartRename(Engine engine, SequenceFile sequenceFile, int sequenceIndex)
        {
            mEngine = engine;
            mSequenceFile = sequenceFile;
            mSequenceIndex = sequenceIndex;
        }

        // File globals are seen by every sequence of the file; other variables only by their own sequence.
        private string ScopeLookupString(string qualifiedName)
        {
            if (qualifiedName.StartsWith("FileGlobals.", StringComparison.OrdinalIgnoreCase) || mSequenceIndex < 0
                || mSequenceIndex >= mSequenceFile.NumSequences)
                return "";
            return mSequenceFile.GetSequence(mSequenceIndex).AsPropertyObject().GetLocation(mSequenceFile.AsPropertyObject());
        }

        public SearchResults FindAllReferences(string qualifiedName, object reserved, bool includeUnresolved)
        {
            return FindAllReferencesInPropertyObject(qualifiedName, ScopeLookupString(qualifiedName), includeUnresolved, ElementComment | ElementString);
        }

        // Searches the elements (comment 2, string value 4) of the object at lookupString (relative to the file) and below.
        // Each match carries its kind as (int)SearchType in UserData.
        public SearchResults FindAllReferencesInPropertyObject(string qualifiedName, string lookupString, bool includeUnresolved, int elementsToSearch)
        {
            PropertyObject root = mSequenceFile.AsPropertyObject();
            SearchResults results = new SearchResults();
            SearchResults qualified = root.Search(lookupString ?? "", qualifiedName, WholeWord, 0, elementsToSearch, null, null, null, null);
            for (int i = 0; i < qualified.NumMatches; i++)
            {
                SearchMatch match = qualified.GetMatch(i);
                match.UserData = (int)SmartRenameHelper.ClassifyText(match);
                results.Add(match);
            }
            string bareName = SmartRenameHelper.LastSegment(qualifiedName);
            if (includeUnresolved && bareName != qualifiedName && (elementsToSearch & ElementString) != 0)
            {
                SearchResults bare = root.Search(lookupString ?? "", bareName, WholeWord, 0, ElementString, null, null, null, null);
                for (int i = 0; i < bare.NumMatches; i++)
                {
                    SearchMatch match = bare.GetMatch(i);
                    int element, start, length;
                    match.GetLocation(out element, out start, out length);
                    string text = match.PropertyValueAsString;
                    // A bare name that follows a "." is a member of something else, not a reference.
                    if (start > 0 && text[start - 1] == '.')
                        continue;
                    if (SmartRenameHelper.IsInsideStringLiteral(text, start))
                        continue;
                    match.UserData = (int)SearchType.UnresolvedReferences;
                    results.Add(match);
                }
            }
            return results;
        }

        public void FindAndUpdateAllReferences(string qualifiedOldName, string qualifiedNewName, out SmartRenameStatus status, out IUndoItem undoItem,
            object reserved = null, bool updateUnresolvedReferences = false, bool postUndoItem = false,
            SearchType typesToUpdate = SearchType.ResolvedEmbeddedReferences)
        {
            SearchResults results = FindAllReferences(qualifiedOldName, reserved, true);
            Dictionary<SearchType, List<SearchMatch>> filtered = SmartRenameHelper.FilterSearchResults(results,
                SearchType.ResolvedEmbeddedReferences | SearchType.UnresolvedReferences | SearchType.Comments | SearchType.StringLiterals);
            List<SearchMatch> toUpdate = new List<SearchMatch>();
            foreach (KeyValuePair<SearchType, List<SearchMatch>> pair in filtered)
            {
                bool wanted = (SmartRenameHelper.KindsOf(typesToUpdate) & pair.Key) != 0
                    || (pair.Key == SearchType.UnresolvedReferences && updateUnresolvedReferences);
                if (wanted)
                    toUpdate.AddRange(pair.Value);
            }
            undoItem = UpdateReferences(toUpdate, qualifiedNewName, out status, updateUnresolvedReferences, postUndoItem);
            if (!updateUnresolvedReferences)
                filtered.TryGetValue(SearchType.UnresolvedReferences, out status.referencesNotUpdated);
        }

        public void UpdateAllReferences(List<SearchMatch> matches, string qualifiedNewName, out SmartRenameStatus status, bool updateUnresolvedReferences, bool postUndoItem)
        {
            UpdateReferences(matches, qualifiedNewName, out status, updateUnresolvedReferences, postUndoItem);
        }

        // Rewrites the matches from the end of each text backwards, so earlier offsets stay right; each match is judged
        // against its text before any is rewritten, so a second reference in one text is not taken for an edit since the search.
        private IUndoItem UpdateReferences(List<SearchMatch> matches, string qualifiedNewName, out SmartRenameStatus status, bool updateUnresolved, bool postUndoItem)
        {
            status = new SmartRenameStatus { referencesNotUpdated = new List<SearchMatch>() };
            UndoItemCreator creator = postUndoItem ? mEngine.NewUndoItemCreator(EditKinds.EditKinds_Rename, mSequenceFile.AsPropertyObjectFile(), qualifiedNewName) : null;
            List<SearchMatch> ordered = (matches ?? new List<SearchMatch>()).OrderByDescending(m =>
            {
                int element, start, length;
                m.GetLocation(out element, out start, out length);
                return start;
            }).ToList();
            List<SearchMatch> stale = ordered.Where(m => !m.MatchIsValid).ToList();
            foreach (SearchMatch match in ordered)
            {
                bool unresolved = SmartRenameHelper.Classify(match) == SearchType.UnresolvedReferences;
                if (unresolved && !updateUnresolved || stale.Contains(match))
                {
                    status.referencesNotUpdated.Add(match);
                    continue;
                }
                if (creator != null)
                    creator.BeginEdit(match.PropertyObject);
                string newLocation;
                SmartRenameHelper.DoReplaceOnObject(match, unresolved ? SmartRenameHelper.LastSegment(qualifiedNewName) : qualifiedNewName,
                    mSequenceFile.AsPropertyObjectFile(), mEngine, out newLocation, false);
                status.numReferencesUpdated++;
            }
            if (creator == null || status.numReferencesUpdated == 0)
                return null;
            creator.EndEdit();
            return creator.CreateAndPostUndoItem(0, ApplicationSites.ApplicationSites_AllSites, null);
        }
    }

    public static class SmartRenameHelper
    {
        internal static string LastSegment(string qualifiedName)
        {
            int dot = qualifiedName.LastIndexOf('.');
            return dot < 0 ? qualifiedName : qualifiedName.Substring(dot + 1);
        }

        // Inside "..." when an odd number of unescaped double quotes come before the position.
        internal static bool IsInsideStringLiteral(string text, int position)
        {
            bool inside = false;
            for (int i = 0; i < position && i < text.Length; i++)
            {
                if (text[i] == '\\' && inside)
                    i++;
                else if (text[i] == '"')
                    inside = !inside;
            }
            return inside;
        }

        // The kind stored in UserData by the smart rename search, else the kind read from the match itself.
        internal static SmartRename.SearchType Classify(SearchMatch match)
        {
            const SmartRename.SearchType kinds = SmartRename.SearchType.ResolvedEmbeddedReferences | SmartRename.SearchType.UnresolvedReferences
                | SmartRename.SearchType.Comments | SmartRename.SearchType.StringLiterals;
            int stored = Convert.ToInt32(match.UserData);
            if ((stored & (int)kinds) != 0)
                return (SmartRename.SearchType)stored;
            return ClassifyText(match);
        }

        internal static SmartRename.SearchType ClassifyText(SearchMatch match)
        {
            int element, start, length;
            match.GetLocation(out element, out start, out length);
            if (element == SmartRename.ElementComment)
                return SmartRename.SearchType.Comments;
            return IsInsideStringLiteral(match.PropertyValueAsString, start) ? SmartRename.SearchType.StringLiterals : SmartRename.SearchType.ResolvedEmbeddedReferences;
        }

        // The match kinds a group flag stands for.
        internal static SmartRename.SearchType KindsOf(SmartRename.SearchType flag)
        {
            const SmartRename.SearchType all = SmartRename.SearchType.ResolvedEmbeddedReferences | SmartRename.SearchType.UnresolvedReferences
                | SmartRename.SearchType.Comments | SmartRename.SearchType.StringLiterals;
            SmartRename.SearchType kinds = flag & all;
            if ((flag & (SmartRename.SearchType.Variable | SmartRename.SearchType.SearchType_ValueMatches)) != 0)
                kinds |= SmartRename.SearchType.ResolvedEmbeddedReferences;
            if ((flag & SmartRename.SearchType.SearchType_ShiftedValueMatches) != 0)
                kinds |= SmartRename.SearchType.UnresolvedReferences;
            if ((flag & SmartRename.SearchType.AllVariables) != 0)
                kinds |= SmartRename.SearchType.ResolvedEmbeddedReferences | SmartRename.SearchType.UnresolvedReferences;
            if ((flag & SmartRename.SearchType.Any) != 0)
                kinds |= all;
            return kinds;
        }

        // One list per requested flag (each kind, or each group flag) that has matches.
        public static Dictionary<SmartRename.SearchType, List<SearchMatch>> FilterSearchResults(SearchResults results, SmartRename.SearchType flags)
        {
            Dictionary<SmartRename.SearchType, List<SearchMatch>> filtered = new Dictionary<SmartRename.SearchType, List<SearchMatch>>();
            if (results == null)
                return filtered;
            foreach (SmartRename.SearchType flag in Enum.GetValues(typeof(SmartRename.SearchType)))
            {
                if ((flags & flag) == 0)
                    continue;
                SmartRename.SearchType kinds = KindsOf(flag);
                List<SearchMatch> list = new List<SearchMatch>();
                for (int i = 0; i < results.NumMatches; i++)
                {
                    SearchMatch match = results.GetMatch(i);
                    SmartRename.SearchType kind = Classify(match);
                    if ((kinds & kind) != 0)
                    {
                        match.UserData = (int)kind;
                        list.Add(match);
                    }
                }
                if (list.Count > 0)
                    filtered[flag] = list;
            }
            return filtered;
        }

        // Keeps one match per property location (and element).
        public static void CollateFilteredResults(ref List<SearchMatch> matches)
        {
            if (matches == null)
                return;
            HashSet<string> seen = new HashSet<string>();
            List<SearchMatch> collated = new List<SearchMatch>();
            foreach (SearchMatch match in matches)
            {
                if (seen.Add(LocationKey(match)))
                    collated.Add(match);
            }
            matches = collated;
        }

        // Each kind's matches by the property path they are in (a kind has one element, so the path names the location).
        public static Dictionary<SmartRename.SearchType, Dictionary<string, List<SearchMatch>>> CollateFilteredResultsAndRetainAll(
            Dictionary<SmartRename.SearchType, List<SearchMatch>> filteredResults)
        {
            var collated = new Dictionary<SmartRename.SearchType, Dictionary<string, List<SearchMatch>>>();
            foreach (KeyValuePair<SmartRename.SearchType, List<SearchMatch>> pair in filteredResults)
            {
                var byLocation = new Dictionary<string, List<SearchMatch>>();
                foreach (SearchMatch match in pair.Value)
                {
                    List<SearchMatch> list;
                    string key = match.GetPropertyPath(false);
                    if (!byLocation.TryGetValue(key, out list))
                        byLocation[key] = list = new List<SearchMatch>();
                    list.Add(match);
                }
                collated[pair.Key] = byLocation;
            }
            return collated;
        }

        private static string LocationKey(SearchMatch match)
        {
            int element, start, length;
            match.GetLocation(out element, out start, out length);
            return match.GetPropertyPath(false) + "|" + element;
        }

        // Writes newValue over the matched text of the comment or string value of the matched object.
        public static void DoReplaceOnObject(SearchMatch match, string newValue, PropertyObjectFile file, Engine engine, out string newLocation, bool incrementChangeCount)
        {
            int element, start, length;
            match.GetLocation(out element, out start, out length);
            PropertyObject target = match.PropertyObject;
            string text = element == SmartRename.ElementComment ? target.Comment : target.GetValString("", 0);
            if (start < 0 || start + length > text.Length)
                throw new ArgumentException("The match no longer fits the text of " + match.GetPropertyPath(true) + ".");
            string replaced = text.Substring(0, start) + newValue + text.Substring(start + length);
            if (element == SmartRename.ElementComment)
                target.Comment = replaced;
            else
                target.SetValString("", 0, replaced);
            match.UpdateForReplace(newValue);
            if (incrementChangeCount && file != null)
                file.IncChangeCount();
            newLocation = match.GetPropertyPath(false);
        }

        public static List<PropertyObject> FindObjectsForUndo(SearchResults results, PropertyObject root)
        {
            List<PropertyObject> objects = new List<PropertyObject>();
            for (int i = 0; i < results.NumMatches; i++)
            {
                PropertyObject obj = results.GetMatch(i).PropertyObject;
                if (obj != null && !objects.Contains(obj))
                    objects.Add(obj);
            }
            return objects;
        }

        // The match's place with names, e.g. Seq["MainSequence"].Main["Step"].TS.Precondition, plus "(Comment)" for comments.
        public static string GetDisplayLocationOfMatch(SearchMatch match, Engine engine, SequenceFile sequenceFile, bool includeElement = false)
        {
            string location = match.GetPropertyPath(true);
            if (!includeElement)
                return location;
            int element, start, length;
            match.GetLocation(out element, out start, out length);
            return element == SmartRename.ElementComment ? location + " (" + engine.GetResourceString("SMART_RENAME_DIALOG", "COMMENT", "Comment", out object found) + ")" : location;
        }

        // The variable's name as expressions write it (Locals.x, Parameters.p, FileGlobals.g); rootName is what precedes the last part.
        public static string GetFullNameOfPropertyObject(PropertyObject obj, SequenceFile sequenceFile, out string rootName)
        {
            string location = obj.GetLocationWithNames(sequenceFile.AsPropertyObject());
            Match seq = Regex.Match(location, @"^Seq\[[^\]]*\]\.");
            if (seq.Success)
                location = location.Substring(seq.Length);
            foreach (string prefix in new[] { "Data.FileGlobalDefaults", "FileGlobalsDefaultValues" })
            {
                if (location.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
                    location = "FileGlobals" + location.Substring(prefix.Length);
            }
            int dot = location.LastIndexOf('.');
            rootName = dot < 0 ? string.Empty : location.Substring(0, dot);
            return location;
        }

        // The index in Seq[n] at the start of a lookup string; -1 when it names no sequence.
        public static int GetSequenceIndex(string lookupString)
        {
            Match m = Regex.Match(lookupString ?? "", @"^Seq\[(\d+)\]");
            return m.Success ? int.Parse(m.Groups[1].Value) : -1;
        }

        public static string QualifiedName(string newName, string qualifiedOldName)
        {
            int dot = qualifiedOldName.LastIndexOf('.');
            return dot < 0 ? newName : qualifiedOldName.Substring(0, dot + 1) + newName;
        }

        public static void AddOutputMessages(Engine engine, string message, List<OutputMessage> messages, string category,
            OutputMessageSeverityTypes severity, Locations fileLocations, Locations executionLocations = null, uint textColor = 0,
            int iconIndex = -1, int flags = 0)
        {
            OutputMessage output = engine.NewOutputMessage(message, category, severity);
            output.FileLocations = fileLocations;
            output.ExecutionLocations = executionLocations;
            output.TextColor = textColor;
            if (iconIndex >= 0 && iconIndex < NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.Count)
                output.IconName = NationalInstruments.TestStand.TSUtils.TSImages.ImageList.Images.Keys[iconIndex];
            messages.Add(output);
        }

        // One message per match that points at it, so the output pane can navigate to the reference.
        public static void CreateOutputMessagesForAmbiguousReferences(Engine engine, List<OutputMessage> messages, PropertyObject variable,
            List<SearchMatch> matches, SequenceFile sequenceFile, string category, bool warning)
        {
            foreach (SearchMatch match in matches)
            {
                int element, start, length;
                match.GetLocation(out element, out start, out length);
                Locations locations = engine.NewLocations();
                locations.AddFileLocationByObject(match.PropertyObject,
                    element == SmartRename.ElementComment ? PropertyObjectElements.PropertyObjectElement_Comment : PropertyObjectElements.PropertyObjectElement_Value,
                    start, length);
                string text = variable.Name + ": " + GetDisplayLocationOfMatch(match, engine, sequenceFile, true);
                AddOutputMessages(engine, text, messages, category,
                    warning ? OutputMessageSeverityTypes.OutputMsgSev_Warning : OutputMessageSeverityTypes.OutputMsgSev_Information, locations);
            }
        }

        public static void DisplayOutputMessages(List<OutputMessage> messages)
        {
            foreach (OutputMessage message in messages)
                message.Post();
        }
    }

    // An undo item creator for the smart rename edits: one edit or a batch of edited objects.
    public class SmartRenameUndoItemCreator
    {
        private readonly UndoItemCreator mCreator;

        public SmartRenameUndoItemCreator(EditKinds editKind, PropertyObjectFile file, string description, Engine engine, bool combineEdits)
        {
            mCreator = engine.NewUndoItemCreator(editKind, file, description);
        }

        public bool HaveEditsBeenMade
        {
            get { return mCreator.HaveEditsBeenMade; }
        }

        public void BeginEdit(PropertyObject obj)
        {
            mCreator.BeginEdit(obj);
        }

        public void BeginBatchEdit(PropertyObject[] objects)
        {
            foreach (PropertyObject obj in objects)
                mCreator.BeginEdit(obj);
        }

        public void EndEdit()
        {
            mCreator.EndEdit();
        }

        public void EndBatchEdit()
        {
            mCreator.EndEdit();
        }

        public IUndoItem CreateAndPostUndoItem(int undoStackFlags, ApplicationSites site, object locationDetails)
        {
            return mCreator.CreateAndPostUndoItem(undoStackFlags, site, locationDetails);
        }
    }
}
