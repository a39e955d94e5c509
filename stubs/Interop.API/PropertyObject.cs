// Stand-in for the test engine's property object: an in-memory tree of named, typed values with flags,
// comments, attributes, arrays and sub-properties, addressed by lookup strings such as Locals.x or Seq["Main"].
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace NationalInstruments.TestStand.Interop.API
{
    public class PropertyObjectType
    {
        public PropertyValueTypes ValueType { get; set; }
        public PropertyObjectType ElementType { get; set; }
        public string TypeName { get; set; } = "";
        public PropertyRepresentations Representation { get; set; }
        public bool IsArray => ValueType == PropertyValueTypes.PropValType_Array;

        public string DisplayString
        {
            get
            {
                if (IsArray) return "Array of " + (ElementType?.DisplayString ?? "Container");
                return !string.IsNullOrEmpty(TypeName) ? TypeName : PropertyObject.ValueTypeName(ValueType);
            }
        }
    }

    public partial class PropertyObject
    {
        public const int OptInsertIfMissing = 0x1;
        internal const int OptEnumAsNumber = 0x8;
        internal const int OptSetOnlyIfDoesNotExist = 0x800;
        internal const int OptInsertElement = 0x2000;

        internal string mName = "";
        internal PropertyValueTypes mValueType = PropertyValueTypes.Container;
        internal PropertyValueTypes mElementType = PropertyValueTypes.Container;
        internal bool mIsArray;
        internal string mTypeName = "";
        internal object mValue;
        internal List<PropertyObject> mSubs = new List<PropertyObject>();
        internal List<PropertyObject> mElements = new List<PropertyObject>();
        internal int[] mLower = new int[] { 0 };
        internal int[] mUpper = new int[] { -1 };
        internal int mFlags;
        internal int mTypeFlags;
        internal string mComment = "";
        internal PropertyObject mAttributes;
        internal PropertyObject mParent;
        // The object this one is a second name for (ExecModel.Named): what is put into it belongs to that object.
        internal PropertyObject mTarget;
        internal bool mIsTypeDefinition;
        internal bool mTypeDefinitionLocked;
        internal TypeDefinitionProtection mProtection;
        internal string mTypeVersion = "1.0.0.0";
        internal PropertyRepresentations mRepresentation;
        internal string mNumericFormat = "";
        internal List<string> mEnumerators = new List<string>();
        internal List<double> mEnumValues = new List<double>();

        public PropertyObject()
        {
        }

        public PropertyObject(PropertyValueTypes valueType, bool asArray, string typeName)
        {
            InitType(valueType, asArray, typeName);
        }

        internal void InitType(PropertyValueTypes valueType, bool asArray, string typeName)
        {
            mTypeName = typeName ?? "";
            if (asArray || valueType == PropertyValueTypes.PropValType_Array)
            {
                mIsArray = true;
                mElementType = valueType == PropertyValueTypes.PropValType_Array ? PropertyValueTypes.Container : valueType;
                mValueType = PropertyValueTypes.PropValType_Array;
            }
            else
            {
                mValueType = valueType;
                mValue = DefaultValue(valueType);
            }
        }

        internal static object DefaultValue(PropertyValueTypes t)
        {
            switch (t)
            {
                case PropertyValueTypes.Number: return 0.0;
                case PropertyValueTypes.String: return "";
                case PropertyValueTypes.Boolean: return false;
                case PropertyValueTypes.Enum: return 0.0;
                default: return null;
            }
        }

        // The standard types are named by the engine's "OBJECT TYPES" strings, as the editor's menus name them.
        internal static string ValueTypeName(PropertyValueTypes t)
        {
            string symbol;
            switch (t)
            {
                case PropertyValueTypes.Number: symbol = "Num"; break;
                case PropertyValueTypes.String: symbol = "Str"; break;
                case PropertyValueTypes.Boolean: symbol = "Bool"; break;
                case PropertyValueTypes.ObjectReference: symbol = "Ref"; break;
                case PropertyValueTypes.Enum: symbol = "Enum"; break;
                case PropertyValueTypes.NamedType: return "Named Type";
                case PropertyValueTypes.PropValType_Array: return "Array";
                default: symbol = "Obj"; break;
            }
            object found;
            return Engine.Current?.GetResourceString("OBJECT TYPES", symbol, symbol, out found) ?? symbol;
        }

        // ---- identity and basic state ----
        // A root type definition is known by its name: its type name follows it.
        public virtual string Name { get => mName; set { mName = value ?? ""; if (IsRootTypeDefinition) mTypeName = mName; } }
        public string Comment { get => mComment; set => mComment = value ?? ""; }
        public PropertyObject Parent => mParent;
        public int Flags { get => mFlags; set => mFlags = value; }
        public bool IsTypeDefinition => mIsTypeDefinition;
        public bool IsRootTypeDefinition => mIsTypeDefinition && (mParent == null || !mParent.mIsTypeDefinition);
        public bool TypeDefinitionLocked { get => mTypeDefinitionLocked; set => mTypeDefinitionLocked = value; }
        public string TypeVersion { get => mTypeVersion; set => mTypeVersion = value ?? ""; }
        public string NumericFormat { get => mNumericFormat; set => mNumericFormat = value ?? ""; }
        public bool IsArrayElement => mParent != null && mParent.mIsArray && mParent.mElements.Contains(this);
        public bool IsSubProperty => mParent != null && mParent.mSubs.Contains(this);
        public bool IsObject => mValueType == PropertyValueTypes.Container || mValueType == PropertyValueTypes.NamedType;
        public bool HasAttributes => mAttributes != null && mAttributes.mSubs.Count > 0;
        internal string mDisplayName;
        public virtual string DisplayName { get => mDisplayName ?? mName; set => mDisplayName = value; }

        public PropertyObject Attributes
        {
            get
            {
                if (mAttributes == null)
                {
                    mAttributes = new PropertyObject { mName = "Attributes", mParent = this };
                }
                return mAttributes;
            }
        }

        public PropertyObjectType Type
        {
            get
            {
                var t = new PropertyObjectType { ValueType = mValueType, TypeName = mTypeName, Representation = mRepresentation };
                t.ElementType = mIsArray ? new PropertyObjectType { ValueType = mElementType, TypeName = mTypeName, Representation = mRepresentation } : t;
                if (mIsArray) t.TypeName = "";
                return t;
            }
        }

        public PropertyObject AsPropertyObject() => this;

        public PropertyObject Enumerators
        {
            get
            {
                var arr = new PropertyObject(PropertyValueTypes.Enum, true, mTypeName) { mName = "Enumerators" };
                arr.SetNumElements(mEnumerators.Count, 0);
                for (int i = 0; i < mEnumerators.Count; i++)
                {
                    var e = arr.mElements[i];
                    e.mEnumerators = new List<string>(mEnumerators);
                    e.mEnumValues = new List<double>(mEnumValues);
                    e.mValue = i < mEnumValues.Count ? mEnumValues[i] : i;
                }
                return arr;
            }
        }

        public void UpdateEnumerators(PropertyObject newEnumerators)
        {
            var names = new List<string>();
            var values = new List<double>();
            foreach (var e in newEnumerators.mElements)
            {
                if (e.IsObject)
                {
                    names.Add(e.GetValString("EnumeratorName", 0));
                    values.Add(e.Exists("EnumeratorValue") ? e.GetValNumber("EnumeratorValue", 0) : values.Count);
                }
                else
                {
                    names.Add(ToStr(e.mValue));
                    values.Add(values.Count);
                }
            }
            mEnumerators = names;
            mEnumValues = values;
        }

        internal string EnumName(double value)
        {
            int i = mEnumValues.IndexOf(value);
            if (i < 0 && mEnumValues.Count == 0) i = (int)value;
            return i >= 0 && i < mEnumerators.Count ? mEnumerators[i] : null;
        }

        internal double EnumValue(string name)
        {
            int i = mEnumerators.IndexOf(name);
            return i < mEnumValues.Count ? mEnumValues[i] : i;
        }

        // ---- lookup strings ----
        internal static List<string> SplitLookup(string lookup)
        {
            var parts = new List<string>();
            if (string.IsNullOrEmpty(lookup))
            {
                return parts;
            }
            int i = 0;
            var sb = new StringBuilder();
            while (i < lookup.Length)
            {
                char c = lookup[i];
                if (c == '.')
                {
                    if (sb.Length > 0) { parts.Add(sb.ToString()); sb.Clear(); }
                    i++;
                }
                else if (c == '[')
                {
                    if (sb.Length > 0) { parts.Add(sb.ToString()); sb.Clear(); }
                    int close = i + 1;
                    bool inStr = false;
                    while (close < lookup.Length && (inStr || lookup[close] != ']'))
                    {
                        if (lookup[close] == '"') inStr = !inStr;
                        close++;
                    }
                    string inner = lookup.Substring(i + 1, Math.Max(0, close - i - 1)).Trim();
                    if (inner.StartsWith("\"") && inner.EndsWith("\"") && inner.Length >= 2)
                    {
                        parts.Add(inner.Substring(1, inner.Length - 2));
                    }
                    else
                    {
                        parts.Add("[" + inner + "]");
                    }
                    i = close + 1;
                }
                else
                {
                    sb.Append(c);
                    i++;
                }
            }
            if (sb.Length > 0) parts.Add(sb.ToString());
            return parts;
        }

        internal PropertyObject FindSub(string name)
        {
            foreach (var p in mSubs)
            {
                if (string.Equals(p.mName, name, StringComparison.OrdinalIgnoreCase)) return p;
            }
            return null;
        }

        internal int ArrayIndexToOffset(string index)
        {
            var nums = index.Split(new[] { ']', '[', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => int.Parse(s.Trim(), CultureInfo.InvariantCulture)).ToArray();
            int offset = 0;
            for (int d = 0; d < nums.Length; d++)
            {
                int size = d + 1 < mLower.Length ? mUpper[d + 1] - mLower[d + 1] + 1 : 1;
                int lo = d < mLower.Length ? mLower[d] : 0;
                int stride = 1;
                for (int k = d + 1; k < mLower.Length; k++) stride *= mUpper[k] - mLower[k] + 1;
                offset += (nums[d] - lo) * stride;
            }
            return offset;
        }

        internal PropertyObject Resolve(string lookup, int options, bool create)
        {
            PropertyObject cur = this;
            foreach (var part in SplitLookup(lookup))
            {
                if (cur.mValueType == PropertyValueTypes.ObjectReference && cur.mValue is PropertyObject target)
                {
                    cur = target;
                }
                PropertyObject next = null;
                if (part.StartsWith("["))
                {
                    if (cur.mIsArray)
                    {
                        int off = cur.ArrayIndexToOffset(part);
                        if (off >= 0 && off < cur.mElements.Count) next = cur.mElements[off];
                    }
                }
                else
                {
                    next = cur.FindSub(part);
                    // A sequence file's data is the file object itself, so "Data" names it.
                    if (next == null && cur is SequenceFile && string.Equals(part, "Data", StringComparison.OrdinalIgnoreCase))
                    {
                        next = cur;
                    }
                    // The file globals are also named "FileGlobalDefaults" in lookups.
                    if (next == null && cur is SequenceFile && string.Equals(part, "FileGlobalDefaults", StringComparison.OrdinalIgnoreCase))
                    {
                        next = cur.FindSub("FileGlobalsDefaultValues");
                    }
                    // A name in angle brackets (see SetPropertyObject) stands for the sub-property placed last.
                    if (next == null && part.StartsWith("<") && cur.mSubs.Count > 0)
                    {
                        next = cur.mSubs[cur.mSubs.Count - 1];
                    }
                    if (next == null && cur.mIsArray)
                    {
                        next = cur.mElements.FirstOrDefault(e => string.Equals(e.Name, part, StringComparison.OrdinalIgnoreCase));
                    }
                    if (next == null && string.Equals(part, "Attributes", StringComparison.OrdinalIgnoreCase) && (cur.mAttributes != null || create))
                    {
                        next = cur.Attributes;
                    }
                    if (next == null && create && !cur.mIsArray)
                    {
                        next = new PropertyObject { mName = part };
                        cur.AddSub(next, -1);
                    }
                }
                if (next == null) return null;
                cur = next;
            }
            return cur;
        }

        internal PropertyObject ResolveOrThrow(string lookup, int options)
        {
            var p = Resolve(lookup, options, false);
            if (p == null)
            {
                throw new COMException("Unknown variable or property name '" + lookup + "'.", (int)TSError.TS_Err_UnknownVariableOrProperty);
            }
            return p;
        }

        internal PropertyObject ResolveForSet(string lookup, int options, PropertyValueTypes typeIfNew)
        {
            var p = Resolve(lookup, options, false);
            if (p == null && (options & (OptInsertIfMissing | OptSetOnlyIfDoesNotExist)) != 0)
            {
                var parts = SplitLookup(lookup);
                var parentPath = string.Join(".", parts.Take(parts.Count - 1));
                var parent = Resolve(parentPath, 0, true);
                if (parent != null)
                {
                    p = new PropertyObject(typeIfNew, false, "") { mName = parts[parts.Count - 1] };
                    parent.AddSub(p, -1);
                }
            }
            if (p == null)
            {
                throw new COMException("Unknown variable or property name '" + lookup + "'.", (int)TSError.TS_Err_UnknownVariableOrProperty);
            }
            return p;
        }

        internal void AddSub(PropertyObject p, int index)
        {
            p.mParent = mTarget ?? this;
            if (index < 0 || index > mSubs.Count) mSubs.Add(p); else mSubs.Insert(index, p);
        }

        // ---- values ----
        internal object RawValue => mValue;

        internal void SetRaw(object v)
        {
            switch (mValueType)
            {
                case PropertyValueTypes.Number:
                case PropertyValueTypes.Enum:
                    mValue = ToNumber(v);
                    break;
                case PropertyValueTypes.String:
                    mValue = ToStr(v);
                    break;
                case PropertyValueTypes.Boolean:
                    mValue = ToBool(v);
                    break;
                default:
                    mValue = v;
                    break;
            }
            // A value changed inside a type definition marks the definition modified.
            for (var p = this; p != null; p = p.mParent)
                if (p.mIsTypeDefinition) { p.mTypeFlags |= (int)TypeFlags.TypeFlags_Modified; break; }
            OnValueChanged();
            foreach (PropertyObject o in SelectedStepsObject.InSteps(this)) o.SetRaw(mValue);
        }

        protected virtual void OnValueChanged()
        {
        }

        internal static double ToNumber(object v)
        {
            if (v == null) return 0;
            if (v is double d) return d;
            if (v is bool b) return b ? 1 : 0;
            if (v is string s)
            {
                double r;
                if (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out r)) return r;
                if (s.StartsWith("0x", StringComparison.OrdinalIgnoreCase) && long.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out long h)) return h;
                throw new COMException("'" + s + "' is not a number.");
            }
            if (v is IConvertible) return Convert.ToDouble(v, CultureInfo.InvariantCulture);
            return 0;
        }

        internal static string ToStr(object v)
        {
            if (v == null) return "";
            if (v is double d) return d.ToString("R", CultureInfo.InvariantCulture);
            if (v is bool b) return b ? "True" : "False";
            if (v is PropertyObject po) return po.Name;
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        internal static bool ToBool(object v)
        {
            if (v == null) return false;
            if (v is bool b) return b;
            if (v is double d) return d != 0;
            if (v is string s) return string.Equals(s.Trim(), "true", StringComparison.OrdinalIgnoreCase) || (double.TryParse(s, NumberStyles.Any, CultureInfo.InvariantCulture, out double n) && n != 0);
            if (v is IConvertible) return Convert.ToDouble(v, CultureInfo.InvariantCulture) != 0;
            return true;
        }

        public string GetValString(string lookupString, int options)
        {
            var p = ResolveOrThrow(lookupString, options);
            if (p.mValueType == PropertyValueTypes.Enum && (options & OptEnumAsNumber) == 0)
            {
                string n = p.EnumName(ToNumber(p.mValue));
                if (n != null) return n;
            }
            return ToStr(p.mValue);
        }

        public string GetValString(string lookupString, PropertyOptions options) => GetValString(lookupString, (int)options);

        public void SetValString(string lookupString, int options, string newValue)
        {
            if ((options & OptSetOnlyIfDoesNotExist) != 0 && Exists(lookupString, 0)) return;
            var p = ResolveForSet(lookupString, options, PropertyValueTypes.String);
            if (p.mValueType == PropertyValueTypes.Enum && p.mEnumerators.Contains(newValue))
            {
                p.SetRaw(p.EnumValue(newValue));
            }
            else
            {
                p.SetRaw(newValue);
            }
        }

        public double GetValNumber(string lookupString, int options) => ToNumber(ResolveOrThrow(lookupString, options).mValue);
        public double GetValNumber(string lookupString, PropertyOptions options) => GetValNumber(lookupString, (int)options);

        public void SetValNumber(string lookupString, int options, double newValue)
        {
            if ((options & OptSetOnlyIfDoesNotExist) != 0 && Exists(lookupString, 0)) return;
            ResolveForSet(lookupString, options, PropertyValueTypes.Number).SetRaw(newValue);
        }

        public bool GetValBoolean(string lookupString, int options) => ToBool(ResolveOrThrow(lookupString, options).mValue);

        public void SetValBoolean(string lookupString, int options, bool newValue)
        {
            if ((options & OptSetOnlyIfDoesNotExist) != 0 && Exists(lookupString, 0)) return;
            ResolveForSet(lookupString, options, PropertyValueTypes.Boolean).SetRaw(newValue);
        }

        public object GetValVariant(string lookupString, int options)
        {
            var p = ResolveOrThrow(lookupString, options);
            if (p.mIsArray)
            {
                return p.mElements.Select(e => e.mValue).ToArray();
            }
            if (p.mValueType == PropertyValueTypes.Container || p.mValueType == PropertyValueTypes.NamedType)
            {
                return p;
            }
            return p.mValue;
        }

        public void SetValVariant(string lookupString, int options, object newValue)
        {
            if ((options & OptSetOnlyIfDoesNotExist) != 0 && Exists(lookupString, 0)) return;
            PropertyValueTypes t = newValue is double || newValue is int || newValue is float || newValue is long || newValue is short || newValue is uint || newValue is ulong || newValue is byte
                ? PropertyValueTypes.Number
                : newValue is bool ? PropertyValueTypes.Boolean
                : newValue is string ? PropertyValueTypes.String : PropertyValueTypes.ObjectReference;
            var p = ResolveForSet(lookupString, options, t);
            if (p.mValueType == PropertyValueTypes.Enum && newValue is string s && p.mEnumerators.Contains(s))
            {
                p.SetRaw(p.EnumValue(s));
            }
            else if (p.mIsArray && newValue is Array arr)
            {
                p.SetNumElements(arr.Length, 0);
                for (int i = 0; i < arr.Length; i++) p.mElements[i].SetRaw(arr.GetValue(i));
            }
            else
            {
                p.SetRaw(newValue);
            }
        }

        public object GetValIDispatch(string lookupString, int options) => ResolveOrThrow(lookupString, options).mValue;

        public void SetValIDispatch(string lookupString, int options, object newValue) =>
            ResolveForSet(lookupString, options, PropertyValueTypes.ObjectReference).SetRaw(newValue);

        public object GetValInterface(string lookupString, int options) => GetValIDispatch(lookupString, options);

        // ---- arrays ----
        public int GetNumElements() => mElements.Count;

        internal PropertyObject NewElement()
        {
            PropertyObject e;
            if (mElementType == PropertyValueTypes.NamedType && !string.IsNullOrEmpty(mTypeName))
            {
                e = Engine.CreateInstanceOfType(mTypeName, FindFile()) ?? new PropertyObject(PropertyValueTypes.Container, false, mTypeName);
            }
            else
            {
                e = new PropertyObject(mElementType, false, mTypeName);
            }
            e.mParent = this;
            return e;
        }

        public void SetNumElements(int numElements, int options)
        {
            while (mElements.Count > numElements) mElements.RemoveAt(mElements.Count - 1);
            while (mElements.Count < numElements) mElements.Add(NewElement());
            mLower = new[] { mLower.Length > 0 ? mLower[0] : 0 };
            mUpper = new[] { mLower[0] + numElements - 1 };
        }

        public void InsertElements(int index, int numElements, int options)
        {
            for (int i = 0; i < numElements; i++) mElements.Insert(Math.Min(index, mElements.Count), NewElement());
            mUpper = new[] { mLower[0] + mElements.Count - 1 };
            mLower = new[] { mLower[0] };
        }

        public void DeleteElements(int index, int numElements, int options)
        {
            for (int i = 0; i < numElements && index < mElements.Count; i++) mElements.RemoveAt(index);
            mUpper = new[] { mLower[0] + mElements.Count - 1 };
            mLower = new[] { mLower[0] };
        }

        public void GetDimensions(string lookupString, int options, out string lowerBounds, out string upperBounds, out int numDimensions, out PropertyValueTypes elementType)
        {
            var p = ResolveOrThrow(lookupString, options);
            lowerBounds = string.Concat(p.mLower.Select(l => "[" + l + "]"));
            upperBounds = string.Concat(p.mUpper.Select(u => "[" + u + "]"));
            numDimensions = p.mIsArray ? p.mLower.Length : 0;
            elementType = p.mElementType;
        }

        internal void SetDimensions(string lookupString, int options, string lowerBounds, string upperBounds)
        {
            var p = ResolveOrThrow(lookupString, options);
            Func<string, int[]> parse = s => (s ?? "").Split(new[] { '[', ']', ',' }, StringSplitOptions.RemoveEmptyEntries).Select(x => int.Parse(x.Trim(), CultureInfo.InvariantCulture)).ToArray();
            var lo = parse(lowerBounds);
            var hi = parse(upperBounds);
            if (lo.Length == 0) lo = new[] { 0 };
            if (hi.Length != lo.Length) hi = lo.Select(x => x - 1).ToArray();
            int count = 1;
            for (int d = 0; d < lo.Length; d++) count *= Math.Max(0, hi[d] - lo[d] + 1);
            p.SetNumElements(count, 0);
            p.mLower = lo;
            p.mUpper = hi;
        }

        public string GetArrayIndex(string lookupString, int options, int arrayOffset)
        {
            var p = ResolveOrThrow(lookupString, options);
            var sb = new StringBuilder();
            int rem = arrayOffset;
            for (int d = 0; d < p.mLower.Length; d++)
            {
                int stride = 1;
                for (int k = d + 1; k < p.mLower.Length; k++) stride *= p.mUpper[k] - p.mLower[k] + 1;
                sb.Append('[').Append(p.mLower[d] + rem / Math.Max(1, stride)).Append(']');
                rem %= Math.Max(1, stride);
            }
            return sb.ToString();
        }

        public int GetArrayOffset(string lookupString, int options, string arrayIndex) => ResolveOrThrow(lookupString, options).ArrayIndexToOffset(arrayIndex);

        internal PropertyObject Element(int offset, int options)
        {
            if ((options & OptInsertElement) != 0)
            {
                InsertElements(offset, 1, 0);
            }
            else if (offset >= mElements.Count && (options & OptInsertIfMissing) != 0)
            {
                SetNumElements(offset + 1, 0);
            }
            if (offset < 0 || offset >= mElements.Count)
            {
                throw new COMException("Array index out of range: " + offset + ".", (int)TSError.TS_Err_UnknownVariableOrProperty);
            }
            return mElements[offset];
        }

        public PropertyObject GetPropertyObjectByOffset(int arrayOffset, int options) => Element(arrayOffset, options);
        public string GetValStringByOffset(int arrayOffset, int options) => ToStr(Element(arrayOffset, options).mValue);
        // A setter given InsertIfMissing inserts a new element at the offset (the later ones shift), as its callers expect.
        public void SetValStringByOffset(int arrayOffset, int options, string newValue) => Element(arrayOffset, (options & OptInsertIfMissing) != 0 ? options | OptInsertElement : options).SetRaw(newValue);
        public double GetValNumberByOffset(int arrayOffset, int options) => ToNumber(Element(arrayOffset, options).mValue);
        public object GetValInterfaceByOffset(int arrayOffset, int options) => Element(arrayOffset, options).mValue;
        public void SetValInterfaceByOffset(int arrayOffset, int options, object newValue) => Element(arrayOffset, options).SetRaw(newValue);

        public void SetPropertyObjectByOffset(int arrayOffset, int options, PropertyObject newValue)
        {
            if ((options & (OptInsertElement | OptInsertIfMissing)) != 0 || arrayOffset >= mElements.Count)
            {
                newValue.mParent = this;
                mElements.Insert(Math.Min(arrayOffset, mElements.Count), newValue);
            }
            else
            {
                newValue.mParent = this;
                mElements[arrayOffset] = newValue;
            }
            mUpper = new[] { mLower[0] + mElements.Count - 1 };
            mLower = new[] { mLower[0] };
        }

        public void InsertPropertyObject(PropertyObject newValue, int index) => SetPropertyObjectByOffset(index, OptInsertElement, newValue);

        // ---- sub-properties ----
        public bool Exists(string lookupString, int options = 0) => Resolve(lookupString, options, false) != null;
        public bool Exists(string lookupString, PropertyOptions options) => Exists(lookupString, (int)options);

        public PropertyObject GetPropertyObject(string lookupString, int options)
        {
            if ((options & OptInsertIfMissing) != 0)
            {
                return Resolve(lookupString, options, true);
            }
            return ResolveOrThrow(lookupString, options);
        }

        public PropertyObject GetPropertyObject(string lookupString, PropertyOptions options) => GetPropertyObject(lookupString, (int)options);

        public void SetPropertyObject(string lookupString, int options, PropertyObject newValue)
        {
            var parts = SplitLookup(lookupString);
            if (parts.Count == 0)
            {
                CopyFrom(newValue);
                return;
            }
            var parent = Resolve(string.Join(".", parts.Take(parts.Count - 1)), options, (options & OptInsertIfMissing) != 0);
            if (parent == null) throw new COMException("Unknown variable or property name '" + lookupString + "'.");
            string last = parts[parts.Count - 1];
            var existing = parent.FindSub(last);
            // A name in angle brackets is no property name: the object keeps its own.
            if (!last.StartsWith("<"))
                newValue.mName = last;
            // Not owning (512): the container refers to the object, which stays where it belongs.
            bool owning = (options & 512) == 0;
            if (existing != null)
            {
                int i = parent.mSubs.IndexOf(existing);
                parent.mSubs[i] = newValue;
                if (owning) newValue.mParent = parent;
            }
            else if (owning)
            {
                parent.AddSub(newValue, -1);
            }
            else
            {
                parent.mSubs.Add(newValue);
            }
        }

        public void NewSubProperty(string lookupString, PropertyValueTypes valueType, bool asArray, string typeNameParam, int options)
        {
            var parts = SplitLookup(lookupString);
            var parent = Resolve(string.Join(".", parts.Take(parts.Count - 1)), 0, true);
            string last = parts.Count > 0 ? parts[parts.Count - 1] : "";
            if (parent.FindSub(last) != null)
            {
                throw new COMException("A property named '" + last + "' already exists.");
            }
            PropertyObject p;
            if (!asArray && valueType == PropertyValueTypes.NamedType && !string.IsNullOrEmpty(typeNameParam))
            {
                p = Engine.CreateInstanceOfType(typeNameParam, parent.FindFile()) ?? new PropertyObject(PropertyValueTypes.Container, false, typeNameParam);
            }
            else
            {
                p = new PropertyObject(valueType, asArray, typeNameParam);
            }
            p.mName = last;
            parent.AddSub(p, -1);
            FindFile()?.TypeUsageList.AddUsedTypes(p);
        }

        public void DeleteSubProperty(string lookupString, int options)
        {
            var p = Resolve(lookupString, options, false);
            if (p?.mParent == null) return;
            if (!p.mParent.mSubs.Remove(p)) p.mParent.mElements.Remove(p);
            p.mParent = null;
        }

        public void InsertSubProperty(string lookupString, int options, int index, PropertyObject subProperty)
        {
            var target = GetPropertyObject(lookupString, options);
            if (subProperty.mParent != null && subProperty.mParent != target)
            {
                subProperty = subProperty.Clone("", 0);
            }
            target.mSubs.Remove(subProperty);
            target.AddSub(subProperty, index);
            FindFile()?.TypeUsageList.AddUsedTypes(subProperty);
        }

        public int GetNumSubProperties(string lookupString) => ResolveOrThrow(lookupString, 0).mSubs.Count;

        public PropertyObject GetNthSubProperty(string lookupString, int index, int options) => ResolveOrThrow(lookupString, options).mSubs[index];

        public string GetNthSubPropertyName(string lookupString, int index, int options) => ResolveOrThrow(lookupString, options).mSubs[index].mName;

        public void DeleteNthSubProperty(string lookupString, int index, int options)
        {
            var p = ResolveOrThrow(lookupString, options);
            p.mSubs[index].mParent = null;
            p.mSubs.RemoveAt(index);
        }

        public int GetSubPropertyIndex(string lookupString, int options, string subPropertyName)
        {
            var p = ResolveOrThrow(lookupString, options);
            return p.mSubs.FindIndex(s => string.Equals(s.mName, subPropertyName, StringComparison.OrdinalIgnoreCase));
        }

        public PropertyObject[] GetSubProperties(string lookupString, int options) => ResolveOrThrow(lookupString, options).mSubs.ToArray();

        // ---- types and flags ----
        public PropertyValueTypes GetType(string lookupString, int options, out bool isObject, out bool isArray, out string typeNameParam)
        {
            var p = ResolveOrThrow(lookupString, options);
            isObject = p.IsObject;
            isArray = p.mIsArray;
            typeNameParam = p.mTypeName;
            return p.mIsArray ? p.mElementType : p.mValueType;
        }

        public string GetTypeDisplayString(string lookupString, int options) => ResolveOrThrow(lookupString, options).Type.DisplayString;

        public int GetFlags(string lookupString, int options) => ResolveOrThrow(lookupString, options).mFlags;

        public void SetFlags(string lookupString, int options, int flags) => ResolveOrThrow(lookupString, options).mFlags = flags;

        public int GetTypeFlags(string lookupString, int options) => ResolveOrThrow(lookupString, options).mTypeFlags;

        public PropertyObject GetTypeDefinition(string lookupString, int options)
        {
            var p = ResolveOrThrow(lookupString, options);
            if (string.IsNullOrEmpty(p.mTypeName)) return null;
            if (p.mIsTypeDefinition) return p;
            var file = p.FindFile();
            return file?.TypeUsageList.FindType(p.mTypeName) ?? Engine.FindGlobalType(p.mTypeName);
        }

        public TypeDefinitionProtection GetTypeDefinitionProtection() => mProtection;

        public void LockTypeDefinition() => mTypeDefinitionLocked = true;

        public string GetEditNumericFormatRepresentation() => mNumericFormat;

        public virtual PropertyObjectFile FindFile()
        {
            var cur = this;
            while (cur != null)
            {
                if (cur is PropertyObjectFile f) return f;
                if (cur.mOwnerFile != null) return cur.mOwnerFile;
                cur = cur.mParent;
            }
            return null;
        }

        internal PropertyObjectFile mOwnerFile;

        // ---- names ----
        // An array element's name (a step's) may be any text but empty; a property's is letters, digits and underscores.
        public string ValidateNewName(string newName, bool isArrayElement, out bool isValid)
        {
            if (isArrayElement ? string.IsNullOrEmpty(newName) : !IsValidName(newName))
            {
                isValid = false;
                return "'" + newName + "' is not a valid name.";
            }
            isValid = mParent == null || (mParent.mIsArray ? mParent.mElements : mParent.mSubs).All(s => s == this || !string.Equals(s.mName, newName, StringComparison.OrdinalIgnoreCase));
            return isValid ? "" : "The name '" + newName + "' is already in use.";
        }

        public string ValidateNewSubPropertyName(string newName, bool isArrayElement, out bool isValid)
        {
            if (!IsValidName(newName))
            {
                isValid = false;
                return "'" + newName + "' is not a valid name.";
            }
            isValid = FindSub(newName) == null;
            return isValid ? "" : "The name '" + newName + "' is already in use.";
        }

        internal static bool IsValidName(string name)
        {
            if (string.IsNullOrEmpty(name)) return false;
            if (!(char.IsLetter(name[0]) || name[0] == '_')) return false;
            return name.All(c => char.IsLetterOrDigit(c) || c == '_');
        }

        // ---- formatting ----
        public string GetFormattedValue(string lookupString, int options, string formatString, bool useValueFormatIfDefined, string arrayElementSeparator)
        {
            var p = ResolveOrThrow(lookupString, options);
            if (p.mIsArray)
            {
                return string.Join(string.IsNullOrEmpty(arrayElementSeparator) ? ", " : arrayElementSeparator, p.mElements.Select(e => e.GetFormattedValue("", options, formatString, useValueFormatIfDefined, arrayElementSeparator)));
            }
            if (p.mValueType == PropertyValueTypes.Number)
            {
                string fmt = !string.IsNullOrEmpty(formatString) ? formatString : (useValueFormatIfDefined ? p.mNumericFormat : "");
                double d = ToNumber(p.mValue);
                return FormatNumber(d, fmt);
            }
            if (p.mValueType == PropertyValueTypes.Enum)
            {
                return p.GetValString("", 0);
            }
            return ToStr(p.mValue);
        }

        internal static string FormatNumber(double d, string fmt)
        {
            if (string.IsNullOrEmpty(fmt)) return d.ToString(CultureInfo.InvariantCulture);
            // printf-like: %d %x %f %.3f %g %e
            var m = System.Text.RegularExpressions.Regex.Match(fmt, @"%[-+ #0]*(\d*)(?:\.(\d+))?[lI]*([dixXfFgGeEs])");
            if (!m.Success) return d.ToString(CultureInfo.InvariantCulture);
            string prec = m.Groups[2].Value;
            string body;
            switch (m.Groups[3].Value)
            {
                case "d": case "i": body = ((long)d).ToString(CultureInfo.InvariantCulture); break;
                case "x": body = (m.Value.Contains("#") ? "0x" : "") + ((long)d).ToString("x"); break;
                case "X": body = (m.Value.Contains("#") ? "0X" : "") + ((long)d).ToString("X"); break;
                case "f": case "F": body = d.ToString("F" + (prec == "" ? "6" : prec), CultureInfo.InvariantCulture); break;
                case "e": case "E": body = d.ToString((m.Groups[3].Value) + (prec == "" ? "6" : prec), CultureInfo.InvariantCulture); break;
                default: body = d.ToString(prec == "" ? "G" : "G" + prec, CultureInfo.InvariantCulture); break;
            }
            // Width and the -, +, space and 0 flags are matched here but never applied, so "%5.2f"
            // gives the same text as "%.2f"; the C-style formats TestStand follows would pad and
            // sign the number instead.
            return fmt.Substring(0, m.Index) + body + fmt.Substring(m.Index + m.Length);
        }

        public void GetDisplayNames(string lookupString, int options, out string displayType, out string displayValue)
        {
            var p = ResolveOrThrow(lookupString, options);
            displayType = p.Type.DisplayString;
            displayValue = p.IsObject || p.mIsArray ? "" : p.GetFormattedValue("", 0, "", true, "");
        }

        // ---- copying and comparing ----
        internal static PropertyObject NewOfSameKind(PropertyObject src)
        {
            var t = src.GetType();
            return (PropertyObject)Activator.CreateInstance(t, true);
        }

        public PropertyObject Clone(string lookupString, int options)
        {
            var src = ResolveOrThrow(lookupString, options);
            var c = NewOfSameKind(src);
            c.CopyFrom(src);
            c.mParent = null;
            c.mOwnerFile = null;
            return c;
        }

        internal void CopyScalarsFrom(PropertyObject src)
        {
            mName = src.mName;
            mDisplayName = src.mDisplayName;
            mValueType = src.mValueType;
            mElementType = src.mElementType;
            mIsArray = src.mIsArray;
            mTypeName = src.mTypeName;
            mValue = src.mValue;
            mFlags = src.mFlags;
            mTypeFlags = src.mTypeFlags;
            mComment = src.mComment;
            mIsTypeDefinition = src.mIsTypeDefinition;
            mTypeDefinitionLocked = src.mTypeDefinitionLocked;
            mProtection = src.mProtection;
            mTypeVersion = src.mTypeVersion;
            mRepresentation = src.mRepresentation;
            mNumericFormat = src.mNumericFormat;
            mEnumerators = new List<string>(src.mEnumerators);
            mEnumValues = new List<double>(src.mEnumValues);
            mLower = (int[])src.mLower.Clone();
            mUpper = (int[])src.mUpper.Clone();
            CopyExtra(src);
        }

        internal virtual void CopyFrom(PropertyObject src)
        {
            CopyScalarsFrom(src);
            mAttributes = src.mAttributes?.Clone("", 0);
            if (mAttributes != null) mAttributes.mParent = this;
            mSubs = new List<PropertyObject>();
            foreach (var s in src.mSubs) AddSub(s.Clone("", 0), -1);
            mElements = new List<PropertyObject>();
            foreach (var e in src.mElements)
            {
                var ec = e.Clone("", 0);
                ec.mParent = this;
                mElements.Add(ec);
            }
        }

        // Snapshots keep a map from each copied node to the live node it was copied from, so that restoring a
        // snapshot reuses the live objects (callers keep their references) and only creates what no longer exists.
        internal static PropertyObject Snapshot(PropertyObject live, Dictionary<PropertyObject, PropertyObject> map)
        {
            var c = NewOfSameKind(live);
            c.CopyFrom(live);
            Pair(c, live, map);
            return c;
        }

        static void Pair(PropertyObject copy, PropertyObject live, Dictionary<PropertyObject, PropertyObject> map)
        {
            map[copy] = live;
            for (int i = 0; i < copy.mSubs.Count; i++) Pair(copy.mSubs[i], live.mSubs[i], map);
            for (int i = 0; i < copy.mElements.Count; i++) Pair(copy.mElements[i], live.mElements[i], map);
            if (copy.mAttributes != null && live.mAttributes != null) Pair(copy.mAttributes, live.mAttributes, map);
        }

        internal static PropertyObject RestoreInto(PropertyObject live, PropertyObject state, Dictionary<PropertyObject, PropertyObject> map)
        {
            if (live.GetType() != state.GetType())
            {
                live = NewOfSameKind(state);
            }
            live.CopyScalarsFrom(state);
            Func<PropertyObject, PropertyObject> take = s => map.TryGetValue(s, out var o) ? RestoreInto(o, s, map) : s.Clone("", 0);
            var subs = state.mSubs.Select(take).ToList();
            var elems = state.mElements.Select(take).ToList();
            // The lists are refilled, not replaced: a second name for the object shares them.
            live.mSubs.Clear();
            live.mSubs.AddRange(subs);
            live.mElements.Clear();
            live.mElements.AddRange(elems);
            foreach (var s in subs) s.mParent = live;
            foreach (var e in elems) e.mParent = live;
            live.mAttributes = state.mAttributes == null ? null : take(state.mAttributes);
            if (live.mAttributes != null) live.mAttributes.mParent = live;
            return live;
        }

        protected virtual void CopyExtra(PropertyObject src)
        {
        }

        public bool IsEqualTo(PropertyObject other, int options)
        {
            if (other == null) return false;
            bool squash = (options & (int)ObjectComparisonFlags.ObjectComparisonFlags_SquashCase) != 0;
            var cmp = squash ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            if (!string.Equals(mName, other.mName, cmp) || mValueType != other.mValueType || mIsArray != other.mIsArray || !string.Equals(mTypeName, other.mTypeName, cmp)) return false;
            if (!(mValue is PropertyObject) && !Equals(mValue, other.mValue) && !(mValue is string a && other.mValue is string b && string.Equals(a, b, cmp))) return false;
            if (mSubs.Count != other.mSubs.Count || mElements.Count != other.mElements.Count) return false;
            for (int i = 0; i < mSubs.Count; i++) if (!mSubs[i].IsEqualTo(other.mSubs[i], options)) return false;
            for (int i = 0; i < mElements.Count; i++) if (!mElements[i].IsEqualTo(other.mElements[i], options)) return false;
            return true;
        }

        // ---- change tracking ----
        public virtual void IncChangeCount()
        {
            var f = FindFile();
            if (f != null && f != this) f.IncChangeCount();
        }

        // ---- expressions ----
        public PropertyObject EvaluateEx(string expressionString, int evaluationOptions)
        {
            // evaluationOptions is ignored in this stub, so every expression is evaluated the same
            // way, unlike TestStand, where these flags (such as allowing an empty expression)
            // change how it is evaluated.
            object v = ExpressionEvaluator.Evaluate(expressionString, this);
            return ExpressionEvaluator.ToPropertyObject(v);
        }

        public PropertyObject Evaluate(string expressionString) => EvaluateEx(expressionString, 0);

        public override string ToString() => mName;
    }
}
