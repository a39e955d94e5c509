/*
 * Carries out one replacement for the find results pane, either in a file or in a running
 * execution's sequence context. DoReplaceAtLocationInFile and DoReplaceAtLocationInExecution check
 * that the target can still be edited and that the location still exists, then pass a root object
 * and a location relative to it to DoReplaceOnObject. That method rereads the current text of the
 * matched element, refuses the edit if it no longer equals the text seen by the search, splices
 * the replacement in and applies it as a name, value, enumerator list or comment change after
 * checking the relevant flags. Failures are reported by throwing COMException with a localized
 * message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.SeqEdit.Support;
using NationalInstruments.TestStand.TSUtils;

namespace SeqEdit
{
    public partial class FindResultsPaneCtrl
    {
        // property lookup options
        private const int mcPropOption_NoOptions = 0x0;
        /// <summary>
        /// Engine property option bits, combined with | where a call needs several of them.
        /// </summary>
        private const int mcPropOption_InsertIfMissing = 0x1;
        private const int mcPropOption_EnumAsNumber = 0x8;
        private const int mcPropOption_EnumByName = 0x10;
        private const int mcPropOption_CoerceFromString = 0x40;
        private const int mcPropOption_CoerceToBoolean = 0x100;
        private const int mcPropOption_Local = 0x400;

        /// <summary>
        /// Parse option used by GotoLocationOfItem to split a lookup string into its root and the
        /// rest.
        /// </summary>
        private const int mcParseLookupOption_SplitRoot = 0x1;

        // type flags
        private const int mcTypeFlag_Locked = 0x4;
        /// <summary>
        /// Type flag bits tested on the root type definition before an edit inside a type is
        /// allowed.
        /// </summary>
        private const int mcTypeFlag_Installed = 0x2000000;

        // property flags
        private const int mcPropFlag_NotEditable = 0x1;
        /// <summary>
        /// Property flag bits that block particular kinds of edit in DoReplaceOnObject.
        /// </summary>
        private const int mcPropFlag_NotDeletable = 0x400000;
        private const int mcPropFlag_CommentNotEditable = 0x1000000;
        private const int mcPropFlag_NameNotEditable = 0x4000000;

        private const int mcResetTypeFlag_AlwaysAffectContainer = 0x1;

        /// <summary>
        /// Type name of expression-valued strings; their text is delocalized with international
        /// decimal points before being compared and before being written.
        /// </summary>
        private const string mcExpressionTypeName = "Expression";

        /// <summary>
        /// Finds the object a match location is relative to. For non-type matches
        /// (TypeCategory_N_A) that is the file's data object and both strings stay unchanged. For
        /// type matches the first token names a type in the file's type usage list; when it exists
        /// with the expected category, the token is stripped from both strings and that type
        /// definition is returned. A missing type, a wrong category or a COMException gives false,
        /// with theObject left null.
        /// </summary>
        private static bool GetRootObjectForLocationInFileAndAdjustLocations(PropertyObjectFile file, ref string locationStr, ref string locationStrWithNames, TypeCategories typeCategory, out PropertyObject theObject)
        {
            theObject = null;
            if (file == null)
            {
                return false;
            }

            PropertyObject infoPrimaryObj = null;

            bool returningSuccess = true;
            try
            {
                if (typeCategory != TypeCategories.TypeCategory_N_A)
                {
                    TypeUsageList typesForLoc = file.TypeUsageList;
                    // adjust the locations, because we are first looking for the root object (it's not included in the location strings)
                    string rootName;
                    string locationStrTmp = locationStr;
                    // The peek works on a copy, so locationStr is shortened only after the type
                    // check succeeds.
                    PropertyObjectUtilities.GetNextLocationStringToken(ref locationStrTmp, out rootName, true, 0); // use 'tmp' string because we actually don't want to strip things right now
                    PropertyObject rootTypeDef = typesForLoc.GetTypeDefinition(typesForLoc.GetTypeIndex(rootName));
                    if (rootTypeDef != null && rootTypeDef.TypeCategory == typeCategory)
                    {
                        PropertyObjectUtilities.GetNextLocationStringToken(ref locationStr, out rootName);
                        PropertyObjectUtilities.GetNextLocationStringToken(ref locationStrWithNames, out rootName);
                        infoPrimaryObj = rootTypeDef;
                    }
                    else
                    {
                        returningSuccess = false;
                    }
                }
                else
                {
                    infoPrimaryObj = file.Data;
                }
            }
            catch (COMException)
            {
                returningSuccess = false;
            }

            if (returningSuccess)
                theObject = infoPrimaryObj;
            return returningSuccess;
        }

        /// <summary>
        /// The check works on copies, so the caller's location strings keep their root token.
        /// </summary>
        private bool ValidateLocationInFile(PropertyObjectFile file, string locationStr, string locationStrWithNames, TypeCategories typeCategory)
        {
            PropertyObject infoPrimaryObj;
            string locationStrModified = locationStr;
            string locationStrWithNamesModified = locationStrWithNames;
            if (!GetRootObjectForLocationInFileAndAdjustLocations(file, ref locationStrModified, ref locationStrWithNamesModified, typeCategory, out infoPrimaryObj))
            {
                return false;
            }

            return PropertyObjectUtilities.ValidateLocation(infoPrimaryObj, locationStrModified, locationStrWithNamesModified, MainForm.GetTSEngine());
        }

        /// <summary>
        /// Returns the supplied enumeration's Numeric Value.
        /// </summary>
        /// <param name="enumeration">The enumeration to retrieve the Numeric Value of.</param>
        private static string GetEnumNumericText(PropertyObject enumeration)
        {
            // A temporary number object carrying the enum's numeric format turns the enum value
            // into text formatted as the enum's number is displayed.
            PropertyObject vp = null;
            vp = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropertyValueType_Number, false, "", 0);
            vp.NumericFormat = enumeration.NumericFormat;
            double val = enumeration.GetValNumber("", mcPropOption_CoerceFromString | mcPropOption_EnumAsNumber);
            vp.SetValNumber("", mcPropOption_NoOptions, val);
            return vp.GetFormattedValue("", 4096, "", false, "");       // TS_FormatString_NullForDefaultFormat
        }

        /// <summary>
        /// Creates a string containing all Enumerators in the supplied property object, each followed by its Numeric Value.
        /// </summary>
        /// <param name="enumeration">The enumeration to query.</param>
        private static string GetEnumeratorsString(PropertyObject enumeration)
        {
            string enumString = string.Empty;
            PropertyObject enumerators = enumeration.Enumerators;
            int numEnumerators = enumerators.GetNumElements();
            // One line per enumerator, "<formatted enumerator> <numeric text>", joined by newlines
            // with none at the end; UpdateEnumerators parses this same layout back.
            for (int j = 0; j < numEnumerators; ++j)
            {
                if (enumString.Length > 0)
                {
                    enumString += '\n';
                }
                PropertyObject enumerator = enumerators.GetPropertyObjectByOffset(j, 0);
                enumString += enumerator.GetFormattedValue("", 4096, "", false, "");    // TS_FormatString_NullForDefaultFormat
                enumString = enumString + " " + GetEnumNumericText(enumerator);
            }
            return enumString;
        }

        /// <summary>
        /// Updates the supplied enumeration's Enumerators based on the supplied enumerators string.
        /// </summary>
        /// <param name="engine">The engine</param>
        /// <param name="enumeration">The enumeration to update.</param>
        /// <param name="enumeratorsAsText">Enumerators and numeric constants separated by spaces, enumerators separated by newlines.</param>
        private static void UpdateEnumerators(IEngine engine, PropertyObject enumeration, string enumeratorsAsText)
        {
            PropertyObject currEnumerators = enumeration.Enumerators;
            int numCurrEnum = currEnumerators.GetNumElements();

            // Create the new enumerator collection.
            PropertyObject newEnumerators = engine.NewPropertyObject(PropertyValueTypes.PropertyValueType_Container,
                true, string.Empty, 0);
            // Parsing runs line by line. Each non-empty line is split at its last space, so names
            // may contain spaces: "Low Speed 2" gives the name "Low Speed" and the number text
            // "2". Empty lines are skipped; a non-empty line with no space stops parsing, and the
            // enumerators read up to then are still applied.
            int newEnumeratorIndex = 0;

            int nextLineFeed;
            string currentLine;
            do
            {
                // Strip off the first line.
                nextLineFeed = enumeratorsAsText.IndexOf('\n');
                if (nextLineFeed < 0)
                {
                    currentLine = enumeratorsAsText;
                    enumeratorsAsText = string.Empty;
                }
                else
                {
                    currentLine = enumeratorsAsText.Substring(0, nextLineFeed);
                    enumeratorsAsText = enumeratorsAsText.Substring(nextLineFeed + 1);
                }

                if (currentLine.Length > 0)
                {
                    // Strip off the number (it's after the last space on the line).
                    int lastSpace = currentLine.LastIndexOf(' ');
                    if (lastSpace < 0)
                        break; // bail on the invalid format

                    string numAsText = currentLine.Substring(lastSpace + 1);
                    string enumeratorName = currentLine.Substring(0, lastSpace);

                    // Create the new enumerator and insert it into the collection.
                    PropertyObject newEnum = engine.NewPropertyObject(PropertyValueTypes.PropertyValueType_Container, false, 
                        string.Empty, 0);
                    newEnum.SetValString("EnumeratorName", mcPropOption_InsertIfMissing, enumeratorName);
                    newEnum.SetValNumber("EnumeratorValue", mcPropOption_InsertIfMissing, 0.0);

                    PropertyObject enumeratorValue = newEnum.GetPropertyObject("EnumeratorValue", mcPropOption_NoOptions);
                    // The number text is coerced from a string, so any text the engine accepts as
                    // a number works here.
                    enumeratorValue.SetValString(string.Empty, mcPropOption_CoerceFromString, numAsText);

                    // The new enumerator at position i records the name of the current enumerator
                    // at the same position, so old and new entries are paired by position, not by
                    // name.
                    if (newEnumeratorIndex < numCurrEnum)
                    {
                        PropertyObject currEnum = currEnumerators.GetPropertyObjectByOffset(newEnumeratorIndex, 0);
                        string currEnumName = currEnum.GetFormattedValue("", 4096, "", false, "");
                        newEnum.SetValString("OldEnumeratorName", mcPropOption_InsertIfMissing, currEnumName);
                    }

                    newEnumerators.SetPropertyObjectByOffset(newEnumeratorIndex++, 
                        mcPropOption_InsertIfMissing, newEnum);
                }
            } while (enumeratorsAsText.Length > 0);

            // The whole enumerator list is replaced in one call.
            enumeration.UpdateEnumerators(newEnumerators);
        }

        /// <summary>
        /// Performs one replacement on the property at locInRoot under rootObject. It reads the
        /// element's current text and, only if that still equals strContainingMatch, builds the new
        /// text by replacing matchNumChars characters at startCharIndex with replacementString. The
        /// new text is then applied as a rename, value, enumerator list or comment change after
        /// that element's edit checks. undoItemData is set only when an engine undo item was
        /// posted, and any failure throws a COMException.
        /// </summary>
        private static void DoReplaceOnObject(int matchIndex, string replacementString, int matchElement, 
            TypeCategories typeCategory, string strContainingMatch, 
            int startCharIndex, int matchNumChars, bool applyToInstances, PropertyObject rootObject, 
            string locInRoot, ITSFileHolder fileHolder, out ReplaceUndoItemData undoItemData)
        {
            undoItemData = null;
            bool allowReplace = false;
            string valStr = "", newValStr = "", prevValStr = "";
            PropertyObjectFile file = null;
            PropertyObject matchedObjectParent = null;
            PropertyObject matchedObject = null;
            int matchedFlags = 0, parentFlags = 0, localMatchedFlags = 0;
            bool matchedSharedFromParent = false;
            bool matchedSharedFromSelf = false;
            bool matchIndex0inFileOfArrayType = false; // means file data is array with array index
            string theTypeName = "";
            bool dummy;

            // Type name matches are never replaced.
            if (matchElement == mcSearchElement_TypeName)
                throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_TYPE_NAME_MATCH"), mcErr_OperationFailed);

            // Edits inside installed types are refused unless allowed: the engine option allows
            // them, and an unlocked type also allows any edit except renaming the type itself,
            // which is an empty location with a name match.
            if (typeCategory != TypeCategories.TypeCategory_N_A)
            {
                bool isInstalled = (rootObject.GetTypeFlags("", 0) & mcTypeFlag_Installed) != 0;
                bool isLocked = (rootObject.GetTypeFlags("", 0) & mcTypeFlag_Locked) != 0;
                bool editNotExplicitlyDisallowed = (bool)MainForm.GetTSEngine().GetInternalOption(InternalOptions.kEditNotExplictlyDisallowedKey);
                if (!string.IsNullOrEmpty(locInRoot) || matchElement != mcSearchElement_Name)
                    editNotExplicitlyDisallowed = editNotExplicitlyDisallowed || !isLocked;
                if (isInstalled && !editNotExplicitlyDisallowed)
                {
                    string noReplaceInInstalled = MainForm.RString("ERR_DESCR", "CANNOT_EDIT_INSTALLED_TYPE");
                    noReplaceInInstalled = noReplaceInInstalled.Replace("%1", rootObject.Name);
                    throw new COMException(noReplaceInInstalled, mcErr_OperationFailed);
                }
            }

            try
            {
                // The matched property is looked up with the Local option; a failed lookup raises
                // a COMException that leaves allowReplace false.
                matchedObject = rootObject.GetPropertyObject(locInRoot, mcPropOption_Local);

                matchedObject.GetType("", 0, out dummy, out dummy, out theTypeName);

                matchedFlags = matchedObject.GetFlags("", 0);
                localMatchedFlags = matchedObject.GetFlags("", mcPropOption_Local);
                matchedSharedFromSelf = PropertyObjectUtilities.IsObjectShared(matchedObject);
                matchedSharedFromParent = PropertyObjectUtilities.IsTypeInstanceSharedItem(matchedObject);
                matchedObjectParent = matchedObject.Parent;
                if (matchedObjectParent != null)
                {
                    parentFlags = matchedObjectParent.GetFlags("", 0);

                    // An array element whose parent is an array of containers and whose location
                    // ends in ']' is marked; the mark later relaxes the type-instance rename check
                    // and is passed to new-name validation.
                    if (MiscUtil.IsArrayElement(matchedObject))
                    {
                        string lowerBounds, upperBounds;
                        int numDimensions;
                        PropertyValueTypes matchedStringVPParentType;
                        matchedObjectParent.GetDimensions("", 0, out lowerBounds, out upperBounds, out numDimensions, out matchedStringVPParentType);
                        if (matchedStringVPParentType == PropertyValueTypes.PropertyValueType_Container && locInRoot.Trim().EndsWith("]", StringComparison.Ordinal))
                        {
                            matchIndex0inFileOfArrayType = true;
                        }
                    }
                }

                // Without a file holder, as for execution replacements, the file is looked up from
                // the object and may be null.
                if (fileHolder != null)
                {
                    file = fileHolder.FileObject;
                }
                else
                {
                    file = PropertyObjectUtilities.GetParentPropertyObjectFileIfAny(matchedObject);
                }

                // check for any special replacements
                switch (matchElement)
                {
                    // valStr receives the element's current text, compared below with the text the
                    // search recorded.
                    case mcSearchElement_Name:
                        valStr = matchedObject.Name;
                        break;
                    case mcSearchElement_Comment:
                        valStr = matchedObject.Comment;
                        break;
                    case mcSearchElement_Enumerators:
                        valStr = GetEnumeratorsString(matchedObject);
                        break;
                    case mcSearchElement_StringValue:
                    case mcSearchElement_NumericValue:
                    case mcSearchElement_BooleanValue:
                        // for enumerations matched on their number, compare against the numeric text
                        bool isObject = false;
                        bool isArray = false;
                        string val0TypeName;
                        PropertyValueTypes val0Types = matchedObject.GetType("", 0, out isObject, out isArray, out val0TypeName);
                        // An enum matched on its number is compared through its numeric text;
                        // other values through their default formatting.
                        if (val0Types == PropertyValueTypes.PropertyValueType_Enum && matchElement == mcSearchElement_NumericValue)
                        {
                            valStr = GetEnumNumericText(matchedObject);
                        }
                        else
                        {
                            valStr = matchedObject.GetFormattedValue("", 4096, "", false, "");  // TS_FormatString_NullForDefaultFormat
                        }

                        // evString reformats the match text with the property's type, so a value
                        // that is unchanged but written differently in the match text still counts
                        // as unchanged; valStr then takes the match text, which keeps the span
                        // offsets valid.
                        PropertyObject evString = null;

                        switch (matchElement)
                        {
                            case mcSearchElement_StringValue:
                                if (theTypeName == mcExpressionTypeName)
                                {
                                    evString = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropertyValueType_NamedType, false, mcExpressionTypeName, 0);
                                    string delocalizedStrContainingMatch = MainForm.GetTSEngine().DelocalizeExpression(strContainingMatch, DecimalPointLocalizationOptions.TS_UseInternational);
                                    evString.SetValString("", 0, delocalizedStrContainingMatch);
                                }
                                break;
                            case mcSearchElement_NumericValue:
                                evString = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropertyValueType_Number, false, "", 0);
                                evString.NumericFormat = matchedObject.NumericFormat;
                                evString.SetValString("", mcPropOption_CoerceFromString, strContainingMatch);
                                break;
                            case mcSearchElement_BooleanValue:
                                evString = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropertyValueType_Boolean, false, "", 0);
                                evString.SetValString("", mcPropOption_CoerceToBoolean, strContainingMatch);
                                break;
                        }

                        // if the match text formats to the current value, the match text is what gets edited
                        if ((evString != null) && (valStr == evString.GetFormattedValue("", 4096, "", false, "")))
                            valStr = strContainingMatch;

                        break;
                }
                // Unchanged text gets the replacement spliced in. Example: valStr "Hello World",
                // start 6, 5 characters and replacement "There" give prevValStr "World" and
                // newValStr "Hello There". Otherwise allowReplace stays false and the
                // edited-since-search error is thrown.
                if (valStr == strContainingMatch)
                {
                    prevValStr = valStr.Substring(startCharIndex, matchNumChars);
                    newValStr = valStr.Remove(startCharIndex, matchNumChars);
                    newValStr = newValStr.Insert(startCharIndex, replacementString);
                    allowReplace = true;
                }
            }
            catch (COMException)
            {
            }

            if (allowReplace)
            {
                try
                {
                    // A locked type definition is edited only if the user unlocks it in the
                    // engine's dialog; the types view is then refreshed.
                    if (matchedObject.IsTypeDefinition && matchedObject.TypeDefinitionLocked)
                    {
                        PropertyObject[] typeDefs = new PropertyObject[] { matchedObject };
                        bool unlocked = false;
                        if (!MainForm.GetTSEngine().DisplayUnlockTypeDefinitionsDialog(typeDefs, out unlocked, 0)
                            || !unlocked)
                        {
                            throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_TYPE_LOCKED"), mcErr_OperationFailed);
                        }
                        ((NationalInstruments.TestStand.TSDotNetUIControls.VariablesViewNet)MainForm.GetMainForm().TypePalettes.mTypesViewControl).RefreshViews(true);
                    }

                    UndoItemCreator ucui = null; // only some changes fill this in
                    if (matchElement == mcSearchElement_Name)
                    {
                        // Rename checks: type items, subproperties of type instances (except
                        // marked array elements), shared objects outside types, properties whose
                        // own flags forbid name edits, edits or deletion, and subproperties of a
                        // non-editable parent are refused; the engine then validates the new name.
                        if (PropertyObjectUtilities.IsTypeItemInstance(matchedObject) ||
                            (matchedObjectParent != null && PropertyObjectUtilities.IsTypeInstance(matchedObjectParent) &&
                             !matchIndex0inFileOfArrayType))
                        {
                            throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_TYPE_NAME_CANT_CHANGE_ERR"), mcErr_InvalidCall);
                        }

                        if (matchedSharedFromSelf && typeCategory == TypeCategories.TypeCategory_N_A)
                        {
                            throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_SHARED_ERR"), mcErr_InvalidCall);
                        }

                        if ((localMatchedFlags & mcPropFlag_NameNotEditable) != 0)
                        {
                            throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_NAME_NOT_EDITABLE"), mcErr_InvalidCall);
                        }

                        if ((localMatchedFlags & mcPropFlag_NotEditable) != 0)
                        {
                            throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_NOT_EDITABLE"), mcErr_InvalidCall);
                        }

                        if ((localMatchedFlags & mcPropFlag_NotDeletable) != 0)
                        {
                            throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_NOT_DELETABLE"), mcErr_InvalidCall);
                        }

                        if (matchedObjectParent != null && (parentFlags & mcPropFlag_NotEditable) != 0)
                        {
                            throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_NOT_EDITABLE_SUBPROP_NAMES"), mcErr_InvalidCall);
                        }

                        bool isArrayElementOfFile = false;
                        if (matchIndex0inFileOfArrayType && !(matchedObject is Sequence))
                            isArrayElementOfFile = true;

                        bool valid;
                        string newNameCheck = matchedObject.ValidateNewName(newValStr, isArrayElementOfFile, out valid);
                        if (!valid)
                            throw new COMException(newNameCheck, mcErr_InvalidName);

                        // An engine undo creator is used only for non-type matches in a known
                        // file; type edits are made without one.
                        if (file != null && typeCategory == TypeCategories.TypeCategory_N_A)
                        {
                            ucui = MainForm.GetTSEngine().NewUndoItemCreator(EditKinds.editRename, file, "");
                            ucui.BeginEdit(matchedObject);
                        }

                        matchedObject.Name = newValStr;
                    }
                    else if ((matchElement & mcSearchElement_AnyValue) != 0)
                    {
                        // Value checks refuse shared items outside types and non-editable
                        // properties; expression strings are delocalized before being written.
                        if (matchedSharedFromParent && typeCategory == TypeCategories.TypeCategory_N_A)
                        {
                            throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_SHARED_ERR"), mcErr_InvalidCall);
                        }

                        if ((matchedFlags & mcPropFlag_NotEditable) != 0)
                        {
                            throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_NOT_EDITABLE"), mcErr_InvalidCall);
                        }

                        if (matchElement == mcSearchElement_StringValue && theTypeName == mcExpressionTypeName)
                        {
                            newValStr = MainForm.GetTSEngine().DelocalizeExpression(newValStr, DecimalPointLocalizationOptions.TS_UseInternational);
                        }

                        if (file != null && typeCategory == TypeCategories.TypeCategory_N_A)
                        {
                            ucui = MainForm.GetTSEngine().NewUndoItemCreator(EditKinds.editModifyValue, file, "");
                            ucui.BeginEdit(matchedObject);
                        }

                        string localTypeName;
                        bool isArray;
                        PropertyValueTypes matchedObjTypeToReplace = matchedObject.GetType("", 0, out dummy, out isArray, out localTypeName);

                        // For enums, a numeric match is parsed with the enum's representation and
                        // set as a number, falling back to setting it by name; a string match is
                        // set by name, falling back to a number when the text parses, and
                        // otherwise the name error is rethrown.
                        if (matchedObjTypeToReplace == PropertyValueTypes.PropertyValueType_Enum)
                        {
                            if (matchElement == mcSearchElement_NumericValue)
                            {
                                try
                                {
                                    object numObj = ParseNumericStringToVariant(newValStr, matchedObject.Type.Representation, true);
                                    matchedObject.SetValVariant("", mcPropOption_EnumAsNumber | mcPropOption_EnumByName, numObj);
                                }
                                catch (Exception e)
                                {
                                    // Last ditch attempt to interpret
                                    try
                                    {
                                        matchedObject.SetValString("", mcPropOption_EnumByName, newValStr);
                                    }
                                    catch
                                    {
                                        throw e;
                                    }
                                }
                            }
                            else
                            {
                                try
                                {
                                    matchedObject.SetValString("", mcPropOption_EnumByName, newValStr);
                                }
                                catch (Exception e)
                                {
                                    object numObj = ParseNumericStringToVariant(newValStr, matchedObject.Type.Representation, false);
                                    if (numObj == null)
                                        throw e; // throw original error, it's more accurate.
                                    else
                                        matchedObject.SetValVariant("", mcPropOption_EnumAsNumber | mcPropOption_EnumByName, numObj);
                                }
                            }
                        }
                        else
                        {
                            // Other values are set from the string with coercion to boolean or
                            // from string.
                            matchedObject.SetValString("", mcPropOption_CoerceToBoolean | mcPropOption_CoerceFromString, newValStr);
                        }

                        // note: not doing this when editing type instances causes the jittering between type and instance colors.
                        if (typeCategory != TypeCategories.TypeCategory_N_A && applyToInstances)
                        {
                            // With the apply-to-instances box checked, a value edited in a type
                            // definition is pushed to that type's instances.
                            MainForm.GetTSEngine().ResetTypeInstances(matchedObject, mcResetTypeFlag_AlwaysAffectContainer);
                        }
                    }
                    else if (matchElement == mcSearchElement_Enumerators)
                    {
                        if ((matchedFlags & mcPropFlag_NotEditable) != 0)
                        {
                            throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_NOT_EDITABLE"), mcErr_InvalidCall);
                        }

                        // Enumerator edits are made without an undo creator.
                        UpdateEnumerators(MainForm.GetTSEngine(), matchedObject, newValStr);
                    }
                    else if (matchElement == mcSearchElement_Comment)
                    {
                        // Comment checks follow the value checks, with the comment-not-editable
                        // flag in place of the not-editable flag.
                        if (matchedSharedFromParent && typeCategory == TypeCategories.TypeCategory_N_A)
                        {
                            throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_SHARED_ERR"), mcErr_InvalidCall);
                        }

                        if ((matchedFlags & mcPropFlag_CommentNotEditable) != 0)
                        {
                            throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_COMMENT_NOT_EDITABLE"), mcErr_InvalidCall);
                        }

                        if (file != null && typeCategory == TypeCategories.TypeCategory_N_A)
                        {
                            ucui = MainForm.GetTSEngine().NewUndoItemCreator(EditKinds.editEditComment, file, "");
                            ucui.BeginEdit(matchedObject);
                        }
                        matchedObject.Comment = newValStr;
                    }
                    if (ucui != null)
                    {
                        ucui.EndEdit();
                    }

                    // The file's change count rises when edits were recorded, and also whenever no
                    // undo creator was used.
                    if (file != null)
                    {
                        if (ucui == null || ucui.HaveEditsBeenMade)
                            file.IncChangeCount();
                    }

                    // Undo data for the pane is returned only together with a posted engine undo
                    // item; DoReplace groups the two into one entry.
                    if (ucui != null && ucui.HaveEditsBeenMade)
                    {
                        ucui.CreateAndPostUndoItem(0, ApplicationSites.appSiteSeqEditor, Type.Missing);
                        undoItemData = new ReplaceUndoItemData(matchIndex, prevValStr, replacementString);
                    }
                }
                catch (COMException com)
                {
                    // Engine errors are rewrapped in the localized replace-failed text with their
                    // error code kept; an empty message is replaced by the engine's text for that
                    // code.
                    string failReason = MainForm.RString("ERR_DESCR", "REPLACE_FAILED_BECAUSE_ERROR_ERR");
                    string errDescr = com.Message;
                    if (errDescr == "")
                    {
                        string hardErrDescr;
                        MainForm.GetTSEngine().GetErrorString((TSError)com.ErrorCode, out hardErrDescr);
                        errDescr = hardErrDescr;
                    }
                    failReason = failReason.Replace("%1", errDescr);
                    throw new COMException(failReason, com.ErrorCode);
                }
            }
            else
            {
                // Reached when the current text no longer equals the text the search saw, or could
                // not be read.
                throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_BECAUSE_EDITED_ERR"), mcErr_OperationFailed);
            }
        }

        /// <summary>
        /// Parses text as a number with the given representation using a temporary number object,
        /// so no document object changes. Returns the engine's variant, or null on failure, or
        /// rethrows when throwOnError is set.
        /// </summary>
        private static object ParseNumericStringToVariant(string numericValue, PropertyRepresentations expectedRepresentation, bool throwOnError = false)
        {
            // We're going to use a private property object to parse the numeric value, so that conversion doesn't affect anything.
            PropertyObject numPO = MainForm.GetTSEngine().NewPropertyObject(PropertyValueTypes.PropertyValueType_Number, false, String.Empty, 0);
            numPO.Type.Representation = expectedRepresentation;
            try
            {
                numPO.SetValString(String.Empty, mcPropOption_CoerceFromString, numericValue);
                return numPO.GetValVariant(String.Empty, mcPropOption_NoOptions);
            }
            catch (Exception)
            {
                if (throwOnError)
                    throw;
                else
                    return null;
            }
        }

        /// <summary>
        /// Tries double, then signed 64-bit, then unsigned 64-bit, and returns the first that
        /// parses, or null when none does.
        /// </summary>
        private static object ParseNumericStringToVariant(string numericValue)
        {
            // try the representations one after the other
            object retVal = ParseNumericStringToVariant(numericValue, PropertyRepresentations.TS_Double, false);
            if (retVal == null)
                retVal = ParseNumericStringToVariant(numericValue, PropertyRepresentations.TS_I64, false);
            if (retVal == null)
                retVal = ParseNumericStringToVariant(numericValue, PropertyRepresentations.TS_U64, false);
            return retVal;
        }

        /// <summary>
        /// Checks in order that the holder has a file object, that the location still exists, that
        /// the file can be edited and, for type matches, that the user may edit types. A failed
        /// check throws, except a missing file object, which returns false. PrepareToEdit returning
        /// false also gives false without an exception, which DoReplace reports as a failure with
        /// an empty message.
        /// </summary>
        private bool DoReplaceAtLocationInFile(int matchIndex, ITSFileHolder fileHolder, string replacementString, string locationStr,
            string locationStrWithNames, int matchElement, TypeCategories typeCategory, string strContainingMatch, 
            int startCharIndex, int matchNumChars, bool applyToInstances, out ReplaceUndoItemData undoItemData)
        {
            undoItemData = null;
            if (fileHolder.FileObject == null)
            {
                return false;
            }

            if (!ValidateLocationInFile(fileHolder.FileObject, locationStr, locationStrWithNames, typeCategory))
            {
                throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_BECAUSE_EDITED_ERR"), mcErr_OperationFailed);
            }

            bool hRes = fileHolder.CanEdit(false);
            if (!hRes)
            {
                string editableFailed = MainForm.RString("ERR_DESCR", "REPLACE_FAILED_FILE_NOT_EDITABLE");
                editableFailed = editableFailed.Replace("%1", fileHolder.FileObject.DisplayName);
                throw new COMException(editableFailed, mcErr_OperationFailed);
            }

            if (typeCategory != TypeCategories.TypeCategory_N_A && !MainForm.GetTSEngine().CurrentUserHasPrivilege("EditTypes"))
            {
                throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_NO_TYPE_EDIT_PRIVILEGES"), mcErr_OperationFailed);
            }

            bool didReplace = false;
            if (fileHolder.PrepareToEdit(false))
            {
                PropertyObject rootObj;

                string locationStrModified = locationStr;                   // to accept modifications from GetRootObjectForLocationInFileAndAdjustLocations
                string locationStrWithNamesModified = locationStrWithNames; // to accept modifications from GetRootObjectForLocationInFileAndAdjustLocations
                // if we're starting in a file, we need to find the root object for our location.  It's the type definition
                // with the given name if typeCategory is valid
                if (!GetRootObjectForLocationInFileAndAdjustLocations(fileHolder.FileObject, ref locationStrModified,
                    ref locationStrWithNamesModified, typeCategory, out rootObj))
                {
                    throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_BECAUSE_EDITED_ERR"), mcErr_OperationFailed);
                }
                // The location passed on is relative to the root found above.
                DoReplaceOnObject(matchIndex, replacementString, matchElement, typeCategory, strContainingMatch, 
                    startCharIndex, matchNumChars, applyToInstances, rootObj, locationStrModified, 
                    fileHolder, out undoItemData);
                didReplace = true;
            }

            return didReplace;
        }


        /// <summary>
        /// Replaces in an execution's current sequence context. The execution must be running and
        /// names cannot be edited; after the location is validated the replace runs with no file
        /// holder and the step tree status is refreshed. Returns true or throws.
        /// </summary>
        private bool DoReplaceAtLocationInExecution(int matchIndex, ExecutionDocument exeDoc, string replacementString,
            string locationStr, string locationStrWithNames, int matchElem, TypeCategories typeCategory, 
            string strContainingMatch, int startCharIndex, int matchNumChars, bool applyToInstances, 
            out ReplaceUndoItemData undoItemData)
        {
            undoItemData = null;
            // exe doc validation
            if (exeDoc.RunState != ExecutionRunStates.ExecutionRunState_Running)
            {
                throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_BECAUSE_EDITED_ERR"), mcErr_OperationFailed);
            }
            if (matchElem == mcSearchElement_Name)
            {
                throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_CANNOT_EDIT_NAMES_IN_EXECONTXT"), mcErr_OperationFailed);
            }

            PropertyObject root = exeDoc.SequenceContext.AsPropertyObject();

            if (!PropertyObjectUtilities.ValidateLocation(root, locationStr, locationStrWithNames, MainForm.GetTSEngine()))
            {
                throw new COMException(MainForm.RString("ERR_DESCR", "REPLACE_FAILED_BECAUSE_EDITED_ERR"), mcErr_OperationFailed);
            }
            string locationStrModified = locationStr;

            DoReplaceOnObject(matchIndex, replacementString, matchElem, typeCategory, strContainingMatch, 
                startCharIndex, matchNumChars, applyToInstances, root, locationStrModified, null, out undoItemData);

            exeDoc.RefreshViews(null, RefreshInfoFlags.kRefreshInfo_StepTreeStatus);

            return true;
        }
    }
}
