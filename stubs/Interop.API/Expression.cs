// Stand-in for the test engine's expression support: a tokenizer, a small evaluator (literals, property paths,
// arithmetic, comparison, logic, assignment) and the token-level ExpressionWrapper used by the loop panels.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace NationalInstruments.TestStand.Interop.API
{
    internal class ExprToken
    {
        public TokenCode Code;
        public string Text;
        public double Number;
        public string String;
        public int Start;
    }

    internal static class ExpressionEvaluator
    {
        static readonly (string, TokenCode)[] Ops =
        {
            ("&&", TokenCode.AndAnd), ("||", TokenCode.TokenCode_OrOr), ("==", TokenCode.TokenCode_Equal), ("!=", TokenCode.TokenCode_NotEqual),
            ("<=", TokenCode.TokenLessEqual), (">=", TokenCode.TokenGreaterEqual), ("+=", TokenCode.TokenCode_PlusAssignment),
            ("-=", TokenCode.TokenCode_MinusAssignment), ("<>", TokenCode.TokenCode_NotEqual),
            ("+", TokenCode.TokenCode_Plus), ("-", TokenCode.TokenCode_Minus), ("*", TokenCode.TokenCode_Multiply), ("/", TokenCode.TokenDivide),
            ("%", TokenCode.TokenCode_Modulo), ("<", TokenCode.TokenLess), (">", TokenCode.TokenGreater), ("!", TokenCode.TokenCode_Not),
            ("?", TokenCode.TokenQuestion), (":", TokenCode.TokenColon), (",", TokenCode.TokenCode_Comma), ("=", TokenCode.TokenCode_Assignment),
            ("(", TokenCode.TokenCode_LeftParen), (")", TokenCode.TokenCode_RightParen), ("[", TokenCode.TokenCode_LeftBracket),
            ("]", TokenCode.TokenCode_RightBracket), (";", TokenCode.TokenCode_Semicolon), (".", TokenCode.TokenDot)
        };

        public static List<ExprToken> Tokenize(string text)
        {
            var list = new List<ExprToken>();
            int i = 0;
            text = text ?? "";
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c)) { i++; continue; }
                int start = i;
                if (char.IsDigit(c) || (c == '.' && i + 1 < text.Length && char.IsDigit(text[i + 1]) && (list.Count == 0 || list[list.Count - 1].Code != TokenCode.TokenCode_Identifier)))
                {
                    if (c == '0' && i + 1 < text.Length && (text[i + 1] == 'x' || text[i + 1] == 'X'))
                    {
                        i += 2;
                        while (i < text.Length && Uri.IsHexDigit(text[i])) i++;
                        list.Add(new ExprToken { Code = TokenCode.TokenCode_Number, Text = text.Substring(start, i - start), Number = Convert.ToInt64(text.Substring(start + 2, i - start - 2), 16), Start = start });
                        continue;
                    }
                    while (i < text.Length && (char.IsDigit(text[i]) || text[i] == '.')) i++;
                    if (i < text.Length && (text[i] == 'e' || text[i] == 'E'))
                    {
                        i++;
                        if (i < text.Length && (text[i] == '+' || text[i] == '-')) i++;
                        while (i < text.Length && char.IsDigit(text[i])) i++;
                    }
                    string num = text.Substring(start, i - start);
                    list.Add(new ExprToken { Code = TokenCode.TokenCode_Number, Text = num, Number = double.Parse(num, CultureInfo.InvariantCulture), Start = start });
                    continue;
                }
                if (c == '"')
                {
                    var sb = new StringBuilder();
                    i++;
                    while (i < text.Length && text[i] != '"')
                    {
                        if (text[i] == '\\' && i + 1 < text.Length)
                        {
                            i++;
                            char e = text[i];
                            sb.Append(e == 'n' ? '\n' : e == 't' ? '\t' : e == 'r' ? '\r' : e);
                        }
                        else
                        {
                            sb.Append(text[i]);
                        }
                        i++;
                    }
                    i++;
                    list.Add(new ExprToken { Code = TokenCode.TokenCode_String, Text = text.Substring(start, Math.Min(i, text.Length) - start), String = sb.ToString(), Start = start });
                    continue;
                }
                if (char.IsLetter(c) || c == '_')
                {
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_')) i++;
                    string id = text.Substring(start, i - start);
                    TokenCode code = TokenCode.TokenCode_Identifier;
                    if (id.Equals("And", StringComparison.OrdinalIgnoreCase)) code = TokenCode.AndAnd;
                    else if (id.Equals("Or", StringComparison.OrdinalIgnoreCase)) code = TokenCode.TokenCode_OrOr;
                    else if (id.Equals("Not", StringComparison.OrdinalIgnoreCase)) code = TokenCode.TokenCode_Not;
                    else if (id.Equals("True", StringComparison.OrdinalIgnoreCase) || id.Equals("False", StringComparison.OrdinalIgnoreCase)) code = TokenCode.TokenCode_Boolean;
                    list.Add(new ExprToken { Code = code, Text = id, Start = start });
                    continue;
                }
                // Only the operators listed in Ops are recognized. A lone &, |, ^ or ~ finds no
                // entry and throws here. The text << or >> splits into two comparison tokens. Of
                // the compound assignments, only += and -= are tokens; *=, /= and the others split
                // into an operator followed by =. The TestStand expression language has bitwise,
                // shift and further compound assignment operators.
                bool matched = false;
                foreach (var (op, code) in Ops)
                {
                    if (string.CompareOrdinal(text, i, op, 0, op.Length) == 0)
                    {
                        list.Add(new ExprToken { Code = code, Text = op, Start = start });
                        i += op.Length;
                        matched = true;
                        break;
                    }
                }
                if (!matched)
                {
                    throw new COMException("Unexpected character '" + c + "' in expression at position " + i + ".", (int)TSError.TS_Err_ExpressionError);
                }
            }
            return list;
        }

        public static object Evaluate(string expression, PropertyObject context)
        {
            var p = new Parser(Tokenize(expression), context);
            if (p.AtEnd) return "";
            object v = p.Sequence();
            if (!p.AtEnd) throw new COMException("Unexpected '" + p.Peek.Text + "' in expression.", (int)TSError.TS_Err_ExpressionError);
            return v;
        }

        public static string Check(string expression, PropertyObject context)
        {
            try
            {
                var p = new Parser(Tokenize(expression), context) { CheckOnly = true };
                if (!p.AtEnd) p.Sequence();
                if (!p.AtEnd) return "Unexpected '" + p.Peek.Text + "' in expression.";
                return "";
            }
            catch (COMException e)
            {
                return e.Message;
            }
        }

        public static PropertyObject ToPropertyObject(object v)
        {
            if (v is PropertyObject po) return po;
            var t = v is bool ? PropertyValueTypes.Boolean : v is double ? PropertyValueTypes.Number : v is string ? PropertyValueTypes.String : PropertyValueTypes.ObjectReference;
            var r = new PropertyObject(t, false, "");
            r.SetRaw(v);
            return r;
        }

        class Parser
        {
            readonly List<ExprToken> mTokens;
            readonly PropertyObject mContext;
            int mPos;
            public bool CheckOnly;

            public Parser(List<ExprToken> tokens, PropertyObject context)
            {
                mTokens = tokens;
                mContext = context;
            }

            public bool AtEnd => mPos >= mTokens.Count;
            public ExprToken Peek => mTokens[mPos];
            bool Is(TokenCode c) => !AtEnd && mTokens[mPos].Code == c;

            ExprToken Expect(TokenCode c, string what)
            {
                if (!Is(c)) throw new COMException("Expected " + what + " in expression.", (int)TSError.TS_Err_ExpressionError);
                return mTokens[mPos++];
            }

            public object Sequence()
            {
                object v = Assignment();
                while (Is(TokenCode.TokenCode_Comma) || Is(TokenCode.TokenCode_Semicolon))
                {
                    mPos++;
                    if (AtEnd) break;
                    v = Assignment();
                }
                return v;
            }

            object Assignment()
            {
                int save = mPos;
                if (Is(TokenCode.TokenCode_Identifier))
                {
                    string path = PathText();
                    if (Is(TokenCode.TokenCode_Assignment) || Is(TokenCode.TokenCode_PlusAssignment) || Is(TokenCode.TokenCode_MinusAssignment))
                    {
                        var op = mTokens[mPos++].Code;
                        object rhs = Assignment();
                        if (CheckOnly) return rhs;
                        var target = Lookup(path);
                        object nv = rhs;
                        if (op == TokenCode.TokenCode_PlusAssignment) nv = Add(target.RawValue, rhs);
                        if (op == TokenCode.TokenCode_MinusAssignment) nv = PropertyObject.ToNumber(target.RawValue) - PropertyObject.ToNumber(rhs);
                        if (nv is PropertyObject po) target.CopyFrom(po); else target.SetRaw(nv);
                        return nv;
                    }
                }
                mPos = save;
                return Conditional();
            }

            string PathText()
            {
                var sb = new StringBuilder(mTokens[mPos++].Text);
                while (!AtEnd)
                {
                    if (Is(TokenCode.TokenDot) && mPos + 1 < mTokens.Count && mTokens[mPos + 1].Code == TokenCode.TokenCode_Identifier)
                    {
                        sb.Append('.').Append(mTokens[mPos + 1].Text);
                        mPos += 2;
                    }
                    else if (Is(TokenCode.TokenCode_LeftBracket))
                    {
                        mPos++;
                        object idx = Conditional();
                        Expect(TokenCode.TokenCode_RightBracket, "']'");
                        sb.Append(idx is string s ? "[\"" + s + "\"]" : "[" + (int)PropertyObject.ToNumber(idx) + "]");
                    }
                    else break;
                }
                return sb.ToString();
            }

            PropertyObject Lookup(string path)
            {
                PropertyObject p = null;
                for (var c = mContext; c != null && p == null; c = c.Parent)
                {
                    p = c.Resolve(path, 0, false);
                }
                if (p == null)
                {
                    throw new COMException("Unknown variable or property name '" + path + "'.", (int)TSError.TS_Err_UnknownVariableOrProperty);
                }
                return p;
            }

            object Conditional()
            {
                object c = Or();
                if (Is(TokenCode.TokenQuestion))
                {
                    mPos++;
                    object a = Assignment();
                    Expect(TokenCode.TokenColon, "':'");
                    object b = Assignment();
                    return CheckOnly ? a : (PropertyObject.ToBool(c) ? a : b);
                }
                return c;
            }

            object Or()
            {
                object l = And();
                while (Is(TokenCode.TokenCode_OrOr))
                {
                    mPos++;
                    object r = And();
                    l = PropertyObject.ToBool(l) || PropertyObject.ToBool(r);
                }
                return l;
            }

            object And()
            {
                object l = Equality();
                while (Is(TokenCode.AndAnd))
                {
                    mPos++;
                    object r = Equality();
                    l = PropertyObject.ToBool(l) && PropertyObject.ToBool(r);
                }
                return l;
            }

            object Equality()
            {
                object l = Relational();
                while (Is(TokenCode.TokenCode_Equal) || Is(TokenCode.TokenCode_NotEqual))
                {
                    bool eq = mTokens[mPos++].Code == TokenCode.TokenCode_Equal;
                    object r = Relational();
                    l = Compare(l, r) == 0 ? eq : !eq;
                }
                return l;
            }

            object Relational()
            {
                object l = Additive();
                while (Is(TokenCode.TokenLess) || Is(TokenCode.TokenLessEqual) || Is(TokenCode.TokenGreater) || Is(TokenCode.TokenGreaterEqual))
                {
                    var op = mTokens[mPos++].Code;
                    object r = Additive();
                    int c = Compare(l, r);
                    l = op == TokenCode.TokenLess ? c < 0 : op == TokenCode.TokenLessEqual ? c <= 0 : op == TokenCode.TokenGreater ? c > 0 : c >= 0;
                }
                return l;
            }

            object Additive()
            {
                object l = Multiplicative();
                while (Is(TokenCode.TokenCode_Plus) || Is(TokenCode.TokenCode_Minus))
                {
                    bool plus = mTokens[mPos++].Code == TokenCode.TokenCode_Plus;
                    object r = Multiplicative();
                    l = plus ? Add(l, r) : PropertyObject.ToNumber(l) - PropertyObject.ToNumber(r);
                }
                return l;
            }

            object Multiplicative()
            {
                object l = Unary();
                while (Is(TokenCode.TokenCode_Multiply) || Is(TokenCode.TokenDivide) || Is(TokenCode.TokenCode_Modulo))
                {
                    var op = mTokens[mPos++].Code;
                    double a = PropertyObject.ToNumber(l), b = PropertyObject.ToNumber(Unary());
                    l = op == TokenCode.TokenCode_Multiply ? a * b : op == TokenCode.TokenDivide ? a / b : a % b;
                }
                return l;
            }

            object Unary()
            {
                if (Is(TokenCode.TokenCode_Not)) { mPos++; return !PropertyObject.ToBool(Unary()); }
                if (Is(TokenCode.TokenCode_Minus)) { mPos++; return -PropertyObject.ToNumber(Unary()); }
                if (Is(TokenCode.TokenCode_Plus)) { mPos++; return PropertyObject.ToNumber(Unary()); }
                return Primary();
            }

            object Primary()
            {
                if (AtEnd) throw new COMException("Unexpected end of expression.", (int)TSError.TS_Err_ExpressionError);
                var t = Peek;
                switch (t.Code)
                {
                    case TokenCode.TokenCode_Number: mPos++; return t.Number;
                    case TokenCode.TokenCode_String: mPos++; return t.String;
                    case TokenCode.TokenCode_Boolean: mPos++; return t.Text.Equals("True", StringComparison.OrdinalIgnoreCase);
                    case TokenCode.TokenCode_LeftParen:
                        mPos++;
                        object v = Sequence();
                        Expect(TokenCode.TokenCode_RightParen, "')'");
                        return v;
                    case TokenCode.TokenCode_Identifier:
                        if (mPos + 1 < mTokens.Count && mTokens[mPos + 1].Code == TokenCode.TokenCode_LeftParen)
                        {
                            return Call();
                        }
                        string path = PathText();
                        if (CheckOnly) return 0.0;
                        var p = Lookup(path);
                        if (p.mIsArray || p.IsObject) return p;
                        if (p.mValueType == PropertyValueTypes.ObjectReference) return p.RawValue;
                        return p.mValueType == PropertyValueTypes.Enum ? p.GetValString("", 0) : p.RawValue;
                }
                throw new COMException("Unexpected '" + t.Text + "' in expression.", (int)TSError.TS_Err_ExpressionError);
            }

            object Call()
            {
                string name = mTokens[mPos].Text;
                mPos += 2;
                var args = new List<object>();
                while (!Is(TokenCode.TokenCode_RightParen))
                {
                    args.Add(Conditional());
                    if (Is(TokenCode.TokenCode_Comma)) mPos++; else break;
                }
                Expect(TokenCode.TokenCode_RightParen, "')'");
                object a0 = args.Count > 0 ? args[0] : null;
                switch (name.ToLowerInvariant())
                {
                    case "str":
                        // The "%expr" format describes the string as an expression: one that does not parse is an error.
                        if (args.Count > 1 && PropertyObject.ToStr(args[1]).Contains("%expr"))
                        {
                            string error = Check(PropertyObject.ToStr(a0), mContext);
                            if (error.Length > 0) throw new COMException(error, (int)TSError.TS_Err_ExpressionError);
                        }
                        // Any format argument without %expr is ignored, so Str(3.14159, "%.2f")
                        // yields the unformatted PropertyObject.ToStr text. TestStand's Str
                        // applies a printf-style format to the value.
                        return PropertyObject.ToStr(a0);
                    case "val": return PropertyObject.ToNumber(a0);
                    case "len": return (double)PropertyObject.ToStr(a0).Length;
                    case "round": return Math.Round(PropertyObject.ToNumber(a0));
                    case "abs": return Math.Abs(PropertyObject.ToNumber(a0));
                    case "min": return args.Select(PropertyObject.ToNumber).DefaultIfEmpty(0).Min();
                    case "max": return args.Select(PropertyObject.ToNumber).DefaultIfEmpty(0).Max();
                    case "getnumelements": return (double)((a0 as PropertyObject)?.GetNumElements() ?? 0);
                    case "nameof": return (a0 as PropertyObject)?.Name ?? "";
                }
                // Only the nine function names in the switch above are known, and every other name
                // throws here. The TestStand expression language also offers many more functions,
                // such as Left, Mid and Find.
                throw new COMException("Unknown function '" + name + "'.", (int)TSError.TS_Err_ExpressionError);
            }

            static object Add(object l, object r)
            {
                if (l is string || r is string) return PropertyObject.ToStr(l) + PropertyObject.ToStr(r);
                return PropertyObject.ToNumber(l) + PropertyObject.ToNumber(r);
            }

            static int Compare(object l, object r)
            {
                if (l is string || r is string) return string.CompareOrdinal(PropertyObject.ToStr(l), PropertyObject.ToStr(r));
                if (l is PropertyObject || r is PropertyObject) return ReferenceEquals(l, r) ? 0 : 1;
                return PropertyObject.ToNumber(l).CompareTo(PropertyObject.ToNumber(r));
            }
        }
    }

    public partial class ExpressionWrapper
    {
        readonly Engine mEngine;
        List<ExprToken> mTokens = new List<ExprToken>();
        string mText = "";

        public ExpressionWrapper(Engine engine)
        {
            mEngine = engine;
        }

        public ExpressionWrapper() : this(null)
        {
        }

        public string Text
        {
            get => mText;
            set
            {
                mText = value ?? "";
                try
                {
                    mTokens = ExpressionEvaluator.Tokenize(mText);
                }
                catch (COMException)
                {
                    mTokens = new List<ExprToken>();
                }
            }
        }

        public int NumTokens => mTokens.Count;

        ExprToken Tok(int i) => i >= 0 && i < mTokens.Count ? mTokens[i] : null;

        public bool IsTokenCode(int index, TokenCode code) => Tok(index)?.Code == code;

        public bool IsTokenIdentifier(int index, string name) =>
            Tok(index) is ExprToken t && t.Code == TokenCode.TokenCode_Identifier && string.Equals(t.Text, name, StringComparison.OrdinalIgnoreCase);

        public bool IsTokenIdentifier(int index) => Tok(index)?.Code == TokenCode.TokenCode_Identifier;

        public bool IsTokenNumber(int index) => Tok(index)?.Code == TokenCode.TokenCode_Number;

        public bool IsTokenString(int index, string value) => Tok(index) is ExprToken t && t.Code == TokenCode.TokenCode_String && t.String == value;

        public bool IsTokenString(int index) => Tok(index)?.Code == TokenCode.TokenCode_String;

        public double GetNumberConstant(int index) => Tok(index)?.Number ?? 0;

        public string GetTokenText(int index) => Tok(index)?.Text ?? "";

        void Replace(int index, string text)
        {
            var t = Tok(index);
            if (t == null) return;
            Text = mText.Substring(0, t.Start) + text + mText.Substring(t.Start + t.Text.Length);
        }

        public void SetTokenText(int index, string text) => Replace(index, text);

        public void SetNumberConstant(int index, double value) => Replace(index, value.ToString(CultureInfo.InvariantCulture));

        public void SetStringConstant(int index, string value) => Replace(index, "\"" + (value ?? "").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"");

        public void SetIdentifier(int index, string identifier) => Replace(index, identifier);
    }

    public partial class EvaluationTypes
    {
        public EvaluationTypes(int propertyValueTypeFlags)
        {
            PropertyValueTypeFlags = propertyValueTypeFlags;
        }

        public int PropertyValueTypeFlags { get; set; }
        public PropertyRepresentations[] AllowedRepresentations { get; set; } = new PropertyRepresentations[0];
    }
}

namespace NationalInstruments.TestStand.Interop.API
{
    // An expression's text, as the property panels hand it to their expression checks.
    public partial class Expression
    {
        public string Text { get; set; } = "";
    }
}
