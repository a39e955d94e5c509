// Stand-in for the test engine's file formats and object serialization: one plain XML format for every file kind,
// also used for clipboard serialization of property objects.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace NationalInstruments.TestStand.Interop.API
{
    internal static class XmlStore
    {
        const string Ns = "NationalInstruments.TestStand.Interop.API.";

        public static void Save(PropertyObjectFile file, string path)
        {
            var doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            var root = doc.CreateElement("SeqEditFile");
            root.SetAttribute("format", "1");
            root.SetAttribute("fileType", ((int)file.mFileType).ToString(CultureInfo.InvariantCulture));
            doc.AppendChild(root);
            root.AppendChild(WriteTypes(doc, file.TypeUsageList));
            root.AppendChild(Write(doc, file, "Prop"));
            string dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            using (var w = XmlWriter.Create(path, new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) }))
            {
                doc.Save(w);
            }
        }

        public static PropertyObjectFile Load(string path)
        {
            var doc = new XmlDocument();
            try
            {
                doc.Load(path);
            }
            catch (XmlException e)
            {
                throw new System.Runtime.InteropServices.COMException("The file '" + path + "' is not in a readable format: " + e.Message);
            }
            var root = doc.DocumentElement;
            if (root == null || root.Name != "SeqEditFile")
            {
                throw new System.Runtime.InteropServices.COMException("The file '" + path + "' is not in a readable format.");
            }
            var propEl = root.SelectSingleNode("Prop") as XmlElement;
            var file = Read(propEl) as PropertyObjectFile ?? new PropertyObjectFile();
            file.mFileType = (PropertyObjectFileTypes)int.Parse(root.GetAttribute("fileType"), CultureInfo.InvariantCulture);
            if (root.SelectSingleNode("Types") is XmlElement typesEl) ReadTypes(typesEl, file.TypeUsageList);
            file.mPath = path;
            return file;
        }

        public static XmlElement WriteTypes(XmlDocument doc, TypeUsageList list)
        {
            var el = doc.CreateElement("Types");
            for (int i = 0; i < list.NumTypes; i++)
            {
                var t = Write(doc, list.Types[i], "Prop");
                t.SetAttribute("category", ((int)list.Categories[i]).ToString(CultureInfo.InvariantCulture));
                el.AppendChild(t);
            }
            return el;
        }

        public static void ReadTypes(XmlElement el, TypeUsageList list)
        {
            foreach (XmlElement t in el.SelectNodes("Prop"))
            {
                var def = Read(t);
                int cat;
                int.TryParse(t.GetAttribute("category"), out cat);
                list.InsertType(def, list.NumTypes, (TypeCategories)cat);
            }
        }

        public static XmlElement Write(XmlDocument doc, PropertyObject p, string tag)
        {
            var el = doc.CreateElement(tag);
            var clr = p.GetType();
            if (clr != typeof(PropertyObject)) el.SetAttribute("kind", clr.Name);
            el.SetAttribute("name", p.mName);
            el.SetAttribute("vt", ((int)p.mValueType).ToString(CultureInfo.InvariantCulture));
            if (p.mIsArray)
            {
                el.SetAttribute("array", "1");
                el.SetAttribute("et", ((int)p.mElementType).ToString(CultureInfo.InvariantCulture));
                el.SetAttribute("lo", string.Join(",", p.mLower));
                el.SetAttribute("hi", string.Join(",", p.mUpper));
            }
            if (p.mTypeName != "") el.SetAttribute("type", p.mTypeName);
            if (p.mFlags != 0) el.SetAttribute("flags", p.mFlags.ToString(CultureInfo.InvariantCulture));
            if (p.mTypeFlags != 0) el.SetAttribute("typeFlags", p.mTypeFlags.ToString(CultureInfo.InvariantCulture));
            if (p.mIsTypeDefinition) el.SetAttribute("typedef", "1");
            if (p.mProtection != 0) el.SetAttribute("protection", ((int)p.mProtection).ToString(CultureInfo.InvariantCulture));
            if (p.mTypeVersion != "1.0.0.0") el.SetAttribute("version", p.mTypeVersion);
            if (p.mRepresentation != 0) el.SetAttribute("rep", ((int)p.mRepresentation).ToString(CultureInfo.InvariantCulture));
            if (p.mNumericFormat != "") el.SetAttribute("format", p.mNumericFormat);
            if (p.mComment != "") AddText(doc, el, "Comment", p.mComment);
            if (p.mValue != null && !(p.mValue is PropertyObject) && (p.mValue is string || p.mValue is double || p.mValue is bool))
            {
                AddText(doc, el, "Value", PropertyObject.ToStr(p.mValue));
            }
            for (int i = 0; i < p.mEnumerators.Count; i++)
            {
                var en = doc.CreateElement("Enumerator");
                en.InnerText = p.mEnumerators[i];
                if (i < p.mEnumValues.Count) en.SetAttribute("value", PropertyObject.ToStr(p.mEnumValues[i]));
                el.AppendChild(en);
            }
            if (p.mAttributes != null && p.mAttributes.mSubs.Count > 0)
            {
                var a = doc.CreateElement("Attributes");
                foreach (var s in p.mAttributes.mSubs) a.AppendChild(Write(doc, s, "Prop"));
                el.AppendChild(a);
            }
            foreach (var s in p.mSubs) el.AppendChild(Write(doc, s, "Prop"));
            foreach (var e in p.mElements) el.AppendChild(Write(doc, e, "Elem"));
            return el;
        }

        static void AddText(XmlDocument doc, XmlElement parent, string tag, string text)
        {
            var c = doc.CreateElement(tag);
            c.InnerText = text;
            parent.AppendChild(c);
        }

        public static PropertyObject Read(XmlElement el)
        {
            string kind = el.GetAttribute("kind");
            PropertyObject p = null;
            if (kind != "")
            {
                var t = typeof(PropertyObject).Assembly.GetType(Ns + kind);
                if (t != null && typeof(PropertyObject).IsAssignableFrom(t)) p = (PropertyObject)Activator.CreateInstance(t, true);
            }
            if (p == null) p = new PropertyObject();
            p.mSubs.Clear();
            p.mElements.Clear();
            p.mName = el.GetAttribute("name");
            p.mValueType = (PropertyValueTypes)int.Parse(el.GetAttribute("vt"), CultureInfo.InvariantCulture);
            p.mIsArray = el.GetAttribute("array") == "1";
            if (p.mIsArray)
            {
                p.mElementType = (PropertyValueTypes)int.Parse(el.GetAttribute("et"), CultureInfo.InvariantCulture);
                p.mLower = ParseInts(el.GetAttribute("lo"));
                p.mUpper = ParseInts(el.GetAttribute("hi"));
            }
            p.mTypeName = el.GetAttribute("type");
            p.mFlags = ParseInt(el.GetAttribute("flags"));
            p.mTypeFlags = ParseInt(el.GetAttribute("typeFlags"));
            p.mIsTypeDefinition = el.GetAttribute("typedef") == "1";
            p.mProtection = (TypeDefinitionProtection)ParseInt(el.GetAttribute("protection"));
            p.mTypeDefinitionLocked = p.mProtection != 0;
            if (el.HasAttribute("version")) p.mTypeVersion = el.GetAttribute("version");
            p.mRepresentation = (PropertyRepresentations)ParseInt(el.GetAttribute("rep"));
            p.mNumericFormat = el.GetAttribute("format");
            p.mValue = PropertyObject.DefaultValue(p.mIsArray ? PropertyValueTypes.Container : p.mValueType);
            p.mEnumerators.Clear();
            p.mEnumValues.Clear();
            foreach (XmlNode n in el.ChildNodes)
            {
                if (!(n is XmlElement c)) continue;
                switch (c.Name)
                {
                    case "Comment": p.mComment = c.InnerText; break;
                    case "Value":
                        p.mValue = p.mValueType == PropertyValueTypes.String ? (object)c.InnerText
                            : p.mValueType == PropertyValueTypes.Boolean ? (object)PropertyObject.ToBool(c.InnerText)
                            : p.mValueType == PropertyValueTypes.Number || p.mValueType == PropertyValueTypes.Enum ? (object)PropertyObject.ToNumber(c.InnerText)
                            : c.InnerText;
                        break;
                    case "Enumerator":
                        p.mEnumerators.Add(c.InnerText);
                        if (c.HasAttribute("value")) p.mEnumValues.Add(PropertyObject.ToNumber(c.GetAttribute("value")));
                        break;
                    case "Attributes":
                        foreach (XmlElement a in c.SelectNodes("Prop")) p.Attributes.AddSub(Read(a), -1);
                        break;
                    case "Prop": p.AddSub(Read(c), -1); break;
                    case "Elem":
                        var e = Read(c);
                        e.mParent = p;
                        p.mElements.Add(e);
                        break;
                }
            }
            return p;
        }

        static int ParseInt(string s) => int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;

        static int[] ParseInts(string s) => string.IsNullOrEmpty(s) ? new[] { 0 } : s.Split(',').Select(ParseInt).ToArray();

        public static string Serialize(PropertyObject[] objects, bool withTypes)
        {
            var doc = new XmlDocument();
            var root = doc.CreateElement("SeqEditObjects");
            doc.AppendChild(root);
            var types = new TypeUsageList(null);
            foreach (var o in objects.Where(o => o != null))
            {
                root.AppendChild(Write(doc, o, "Prop"));
                if (withTypes)
                {
                    var file = o.FindFile();
                    var all = new System.Collections.Generic.List<PropertyObject>();
                    TypeUsageList.Collect(o, all);
                    foreach (var p in all.Where(p => p.mTypeName != ""))
                    {
                        var def = file?.TypeUsageList.FindType(p.mTypeName) ?? Engine.FindGlobalType(p.mTypeName);
                        if (def != null && types.GetTypeIndex(def.Name) < 0) types.Types.Add(def);
                    }
                }
            }
            if (types.Types.Count > 0)
            {
                var t = doc.CreateElement("Types");
                foreach (var d in types.Types) t.AppendChild(Write(doc, d, "Prop"));
                root.AppendChild(t);
            }
            return doc.OuterXml;
        }

        public static PropertyObject[] Unserialize(string data, TypeUsageList typesOut)
        {
            var doc = new XmlDocument();
            try
            {
                doc.LoadXml(data ?? "");
            }
            catch (XmlException e)
            {
                throw new System.Runtime.InteropServices.COMException("The data can not be read as property objects: " + e.Message);
            }
            var objs = doc.DocumentElement.SelectNodes("Prop").Cast<XmlElement>().Select(Read).ToArray();
            if (typesOut != null && doc.DocumentElement.SelectSingleNode("Types") is XmlElement t)
            {
                foreach (XmlElement d in t.SelectNodes("Prop")) typesOut.InsertType(Read(d), typesOut.NumTypes, TypeCategories.TypeCategory_N_A);
            }
            return objs;
        }
    }
}
