// Stand-in for the C adapters' prototype reader: function declarations read from C sources, headers and code
// templates, turned into module parameters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace NationalInstruments.TestStand.Interop.AdapterAPI
{
    internal class CParam
    {
        internal string Name;
        internal string Type;
        internal bool IsPointer;
        internal bool IsArray;
    }

    internal class CPrototype
    {
        internal string Name;
        internal CParam ReturnValue;
        internal List<CParam> Parameters = new List<CParam>();
    }

    internal static class CPrototypes
    {
        private static readonly Regex sDecl = new Regex(@"(?<ret>\b[A-Za-z_][\w\s\*]*?[\s\*])(?<name>[A-Za-z_]\w*)\s*\((?<args>[^;{}()]*)\)\s*[;{]", RegexOptions.Multiline);
        private static readonly string[] sKeywords = { "if", "while", "for", "switch", "return", "sizeof" };

        internal static bool IsSource(string path)
        {
            string ext = Path.GetExtension(path ?? "").ToLowerInvariant();
            return ext == ".c" || ext == ".h" || ext == ".cpp" || ext == ".hpp";
        }

        internal static List<CPrototype> ReadFile(string path)
        {
            try
            {
                return Parse(File.ReadAllText(path));
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            {
                return new List<CPrototype>();
            }
        }

        internal static List<CPrototype> Parse(string text)
        {
            text = Regex.Replace(text ?? "", @"/\*.*?\*/|//[^\n]*|^\s*#[^\n]*", "", RegexOptions.Singleline | RegexOptions.Multiline);
            var list = new List<CPrototype>();
            foreach (Match m in sDecl.Matches(text))
            {
                string name = m.Groups["name"].Value;
                if (sKeywords.Contains(name) || list.Any(p => p.Name == name)) continue;
                var proto = new CPrototype { Name = name, ReturnValue = ParseParam(m.Groups["ret"].Value + " ") };
                foreach (string arg in m.Groups["args"].Value.Split(','))
                {
                    string a = arg.Trim();
                    if (a.Length == 0 || a == "void") continue;
                    proto.Parameters.Add(ParseParam(a));
                }
                list.Add(proto);
            }
            return list;
        }

        private static CParam ParseParam(string decl)
        {
            decl = Regex.Replace(decl, @"\b(__declspec\s*\(\s*\w+\s*\)|__stdcall|__cdecl|extern|static|const|DLLEXPORT|_VI_FUNC)\b", " ");
            bool isArray = decl.Contains("[");
            decl = Regex.Replace(decl, @"\[[^\]]*\]", " ");
            bool isPointer = decl.Contains("*");
            string[] words = decl.Replace("*", " ").Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            string name = words.Length > 1 ? words[words.Length - 1] : "";
            string type = string.Join(" ", words.Take(Math.Max(1, words.Length - 1)));
            return new CParam { Name = name, Type = type, IsPointer = isPointer, IsArray = isArray };
        }

        internal static CommonCParameterTypes TypeOf(CParam p)
        {
            string t = p.Type;
            if (t.Contains("char")) return CommonCParameterTypes.kCommonCParameterType_CString;
            if (t.Contains("double") || t.Contains("float")) return CommonCParameterTypes.kCommonCParameterType_Double;
            if (t.Contains("long long") || t.Contains("__int64") || t.Contains("int64")) return t.Contains("unsigned") || t.StartsWith("u") ? CommonCParameterTypes.CommonCParameterType_U64 : CommonCParameterTypes.CommonCParameterType_I64;
            if (t.Contains("int") || t.Contains("long") || t.Contains("short")) return CommonCParameterTypes.kCommonCParameterType_Int;
            return CommonCParameterTypes.kCommonCParameterType_Struct;
        }

        internal static bool IsString(CParam p) => p.Type.Contains("char") && (p.IsPointer || p.IsArray);

        internal static bool IsVoid(CParam p) => p.Type == "void" && !p.IsPointer;
    }
}
