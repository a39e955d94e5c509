// The editor's property-object helpers: lookup-string tokens, checking that a location still exists, and questions about shared and type-instance properties.
using System;
using System.Collections.Generic;
using System.Globalization;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.SeqEdit.Support
{
    public static class PropertyObjectUtilities
    {
        /// <summary>
        /// Takes the first token off a lookup string: a name ("Locals" of "Locals.x") or an array
        /// index ("[2]" or ["name"]). The separator after it is removed too when
        /// stripSeparator is set. Scanning starts at startIndex; the text before it is dropped.
        /// </summary>
        public static void GetNextLocationStringToken(ref string location, out string token, bool stripSeparator = true, int startIndex = 0)
        {
            string text = location ?? string.Empty;
            int start = Math.Min(Math.Max(startIndex, 0), text.Length);
            if (start < text.Length && text[start] == '.')
            {
                start++;
            }

            int end = start;
            if (end < text.Length && text[end] == '[')
            {
                bool inQuotes = false;
                while (end < text.Length)
                {
                    char c = text[end];
                    if (c == '"' && (end == 0 || text[end - 1] != '\\'))
                    {
                        inQuotes = !inQuotes;
                    }
                    end++;
                    if (c == ']' && !inQuotes)
                    {
                        break;
                    }
                }
            }
            else
            {
                while (end < text.Length && text[end] != '.' && text[end] != '[')
                {
                    end++;
                }
            }

            token = text.Substring(start, end - start);
            string rest = text.Substring(end);
            if (stripSeparator && rest.StartsWith(".", StringComparison.Ordinal))
            {
                rest = rest.Substring(1);
            }
            location = rest;
        }

        public static bool ValidateLocation(PropertyObject root, string location, string locationWithNames, Engine engine)
        {
            bool locationAdjusted;
            List<int> pathWithIndices;
            return ValidateLocation(root, location, locationWithNames, engine, out locationAdjusted, out pathWithIndices);
        }

        /// <summary>
        /// True when the location exists under root. When the location by index no longer exists
        /// but the one by names does, locationAdjusted is set and the names are used.
        /// pathWithIndices holds, for each token of the path, its index in its parent (the
        /// sub-property index of a name, the element offset of an array index).
        /// </summary>
        public static bool ValidateLocation(PropertyObject root, string location, string locationWithNames, Engine engine,
            out bool locationAdjusted, out List<int> pathWithIndices)
        {
            locationAdjusted = false;
            pathWithIndices = new List<int>();
            if (root == null)
            {
                return false;
            }
            if (TryWalk(root, location, pathWithIndices))
            {
                return true;
            }
            pathWithIndices.Clear();
            if (!string.IsNullOrEmpty(locationWithNames) && locationWithNames != location && TryWalk(root, locationWithNames, pathWithIndices))
            {
                locationAdjusted = true;
                return true;
            }
            pathWithIndices.Clear();
            return false;
        }

        private static bool TryWalk(PropertyObject root, string location, List<int> pathWithIndices)
        {
            string rest = location ?? string.Empty;
            PropertyObject current = root;
            while (rest.Length > 0)
            {
                string token;
                GetNextLocationStringToken(ref rest, out token);
                if (token.Length == 0)
                {
                    return false;
                }
                int index;
                current = token.StartsWith("[", StringComparison.Ordinal) ? FindElement(current, token, out index) : FindSubProperty(current, token, out index);
                if (current == null)
                {
                    return false;
                }
                pathWithIndices.Add(index);
            }
            return true;
        }

        private static PropertyObject FindSubProperty(PropertyObject parent, string name, out int index)
        {
            int count = parent.GetNumSubProperties("");
            for (index = 0; index < count; index++)
            {
                if (string.Equals(parent.GetNthSubPropertyName("", index, 0), name, StringComparison.OrdinalIgnoreCase))
                {
                    return parent.GetPropertyObject(name, 0);
                }
            }
            index = -1;
            return null;
        }

        private static PropertyObject FindElement(PropertyObject parent, string token, out int index)
        {
            string inner = token.Trim('[', ']').Trim();
            int count = parent.GetNumElements();
            if (inner.StartsWith("\"", StringComparison.Ordinal))
            {
                string name = inner.Trim('"');
                for (index = 0; index < count; index++)
                {
                    PropertyObject element = parent.GetPropertyObjectByOffset(index, 0);
                    if (string.Equals(element.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return element;
                    }
                }
            }
            else if (int.TryParse(inner, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) && index >= 0 && index < count)
            {
                return parent.GetPropertyObjectByOffset(index, 0);
            }
            index = -1;
            return null;
        }

        /// <summary>
        /// Whether the object's own flags mark it as shared (the engine's PropFlags_Shared).
        /// </summary>
        public static bool IsObjectShared(PropertyObject obj)
        {
            int sharedFlag;
            if (obj == null || !TryGetFlag("PropFlags_Shared", out sharedFlag))
            {
                return false;
            }
            return (obj.GetFlags("", 0) & sharedFlag) != 0;
        }

        /// <summary>
        /// Whether the object is an instance of a named type (and not a type definition itself).
        /// </summary>
        public static bool IsTypeInstance(PropertyObject obj)
        {
            if (obj == null || obj.IsTypeDefinition)
            {
                return false;
            }
            bool isObject;
            bool isArray;
            string typeName;
            obj.GetType("", 0, out isObject, out isArray, out typeName);
            return !string.IsNullOrEmpty(typeName);
        }

        /// <summary>
        /// Whether the object is an item that its type defines, inside an instance of that type.
        /// </summary>
        public static bool IsTypeItemInstance(PropertyObject obj)
        {
            return GetDefinitionItem(obj) != null;
        }

        /// <summary>
        /// Whether the object is an item of a type instance that the type's definition shares.
        /// </summary>
        public static bool IsTypeInstanceSharedItem(PropertyObject obj)
        {
            return IsObjectShared(GetDefinitionItem(obj));
        }

        /// <summary>
        /// The file the object belongs to, or null when it is in none.
        /// </summary>
        public static PropertyObjectFile GetParentPropertyObjectFileIfAny(PropertyObject obj)
        {
            for (PropertyObject current = obj; current != null; current = current.Parent)
            {
                PropertyObjectFile file = (object)current as PropertyObjectFile;
                if (file != null)
                {
                    return file;
                }
            }
            return null;
        }

        // The item of the type definition that obj stands for, found through the nearest
        // type-instance ancestor; null when obj is not inside a type instance or the type does not
        // define it.
        private static PropertyObject GetDefinitionItem(PropertyObject obj)
        {
            if (obj == null)
            {
                return null;
            }
            for (PropertyObject ancestor = obj.Parent; ancestor != null; ancestor = ancestor.Parent)
            {
                if (IsTypeInstance(ancestor))
                {
                    PropertyObject definition = ancestor.GetTypeDefinition("", 0);
                    if (definition == null)
                    {
                        return null;
                    }
                    string relativeLocation = obj.GetLocation(ancestor);
                    return definition.Exists(relativeLocation, 0) ? definition.GetPropertyObject(relativeLocation, 0) : null;
                }
            }
            return null;
        }

        private static bool TryGetFlag(string name, out int value)
        {
            value = 0;
            if (!Enum.IsDefined(typeof(PropertyObjectFlags), name))
            {
                return false;
            }
            value = Convert.ToInt32(Enum.Parse(typeof(PropertyObjectFlags), name), CultureInfo.InvariantCulture);
            return value != 0;
        }
    }

    /// <summary>
    /// Holds the engine that the enumeration lists of the step settings read their names from.
    /// </summary>
    public static class EnumerationInfoHelper
    {
        public static Engine Engine { get; set; }
    }
}
