// Stand-in for the SimpleJSON library used by the game's scripts (a real JSON parser and writer, written for this project).
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Parses JSON text. Null/empty/whitespace-only text gives null; invalid JSON throws FormatException.</summary>
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            var p = new Parser(text);
            p.SkipWs();
            JSONNode result = p.ParseValue(0);
            p.SkipWs();
            if (p.Pos != text.Length) throw p.Error("unexpected trailing characters");
            return result;
        }

        private sealed class Parser
        {
            private const int MaxDepth = 512;
            private readonly string s;
            public int Pos;

            public Parser(string text) { s = text; }

            public FormatException Error(string msg) => new FormatException("Invalid JSON at position " + Pos + ": " + msg);
            private bool At(char c) => Pos < s.Length && s[Pos] == c;
            private void Expect(char c) { if (!At(c)) throw Error("expected '" + c + "'"); Pos++; }

            public void SkipWs() { while (Pos < s.Length && " \t\n\r".IndexOf(s[Pos]) >= 0) Pos++; }

            private bool Literal(string word)
            {
                if (string.CompareOrdinal(s, Pos, word, 0, word.Length) != 0) return false;
                Pos += word.Length;
                return true;
            }

            public JSONNode ParseValue(int depth)
            {
                if (depth > MaxDepth) throw Error("nesting too deep");
                if (Pos >= s.Length) throw Error("unexpected end of text");
                char c = s[Pos];
                if (c == '{' || c == '[') return ParseContainer(depth);
                if (c == '"') return new JSONString(ParseString());
                if (c == '-' || (c >= '0' && c <= '9')) return ParseNumber();
                if (Literal("true")) return new JSONBool(true);
                if (Literal("false")) return new JSONBool(false);
                if (Literal("null")) return new JSONNull();
                throw Error("unexpected character '" + c + "'");
            }

            private JSONNode ParseContainer(int depth)
            {
                bool isObj = s[Pos++] == '{';
                char close = isObj ? '}' : ']';
                JSONNode node = isObj ? new JSONObject() : (JSONNode)new JSONArray();
                SkipWs();
                if (At(close)) { Pos++; return node; }
                while (true)
                {
                    SkipWs();
                    if (isObj)
                    {
                        if (!At('"')) throw Error("expected string key");
                        string key = ParseString();
                        SkipWs(); Expect(':'); SkipWs();
                        node[key] = ParseValue(depth + 1);
                    }
                    else node.Add(ParseValue(depth + 1));
                    SkipWs();
                    if (At(',')) { Pos++; continue; }
                    Expect(close);
                    return node;
                }
            }

            private string ParseString()
            {
                Expect('"');
                var sb = new StringBuilder();
                while (true)
                {
                    if (Pos >= s.Length) throw Error("unterminated string");
                    char c = s[Pos++];
                    if (c == '"') return sb.ToString();
                    if (c < 0x20) throw Error("control character in string");
                    if (c != '\\') { sb.Append(c); continue; }
                    if (Pos >= s.Length) throw Error("unterminated escape");
                    char e = s[Pos++];
                    int simple = "\"\\/bfnrt".IndexOf(e);
                    if (simple >= 0) { sb.Append("\"\\/\b\f\n\r\t"[simple]); continue; }
                    if (e != 'u' || Pos + 4 > s.Length) throw Error("bad escape");
                    int code = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        int d = "0123456789abcdef".IndexOf(char.ToLowerInvariant(s[Pos++]));
                        if (d < 0) throw Error("bad \\u escape");
                        code = code * 16 + d;
                    }
                    sb.Append((char)code);
                }
            }

            private JSONNumber ParseNumber()
            {
                int start = Pos;
                if (At('-')) Pos++;
                if (At('0')) Pos++; else Digits();
                if (At('.')) { Pos++; Digits(); }
                if (At('e') || At('E')) { Pos++; if (At('+') || At('-')) Pos++; Digits(); }
                string text = s.Substring(start, Pos - start);
                return new JSONNumber(text, double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture));
            }

            private void Digits()
            {
                int start = Pos;
                while (Pos < s.Length && s[Pos] >= '0' && s[Pos] <= '9') Pos++;
                if (Pos == start) throw Error("bad number");
            }
        }
    }

    public abstract class JSONNode
    {
        /// <summary>Child by key on an object; otherwise (or if missing) a fresh empty node. Set works on objects only.</summary>
        public virtual JSONNode this[string key] { get => new JSONEmpty(); set { } }
        /// <summary>Element on an array; otherwise (or out of range) a fresh empty node.</summary>
        public virtual JSONNode this[int index] { get => new JSONEmpty(); set { } }
        public virtual string Value => "";
        public virtual int AsInt => 0;
        public virtual bool IsNumber => false;
        public virtual bool IsObject => false;
        public virtual bool IsArray => false;
        public virtual bool IsString => false;
        public virtual int Count => 0;
        public virtual void Add(JSONNode item) { }
        public virtual void Add(string key, JSONNode item) { }

        /// <summary>Compact JSON text.</summary>
        public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
        internal abstract void Write(StringBuilder sb);

        public static implicit operator JSONNode(string s) => s == null ? (JSONNode)new JSONNull() : new JSONString(s);
        public static implicit operator JSONNode(int n) => new JSONNumber(n.ToString(CultureInfo.InvariantCulture), n);
        public static implicit operator JSONNode(float n) => new JSONNumber(n.ToString("R", CultureInfo.InvariantCulture), n);
        public static implicit operator JSONNode(double n) => new JSONNumber(n.ToString("R", CultureInfo.InvariantCulture), n);
        public static implicit operator JSONNode(bool b) => new JSONBool(b);

        internal static int ToInt(double d) =>
            double.IsNaN(d) ? 0 : d >= int.MaxValue ? int.MaxValue : d <= int.MinValue ? int.MinValue : (int)d;

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                int simple = "\"\\\b\f\n\r\t".IndexOf(c);
                if (simple >= 0) sb.Append('\\').Append("\"\\bfnrt"[simple]);
                else if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                else sb.Append(c);
            }
            sb.Append('"');
        }
    }

    public class JSONObject : JSONNode
    {
        private readonly List<string> keys = new List<string>();
        private readonly Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();

        public override bool IsObject => true;
        public override int Count => keys.Count;
        public override void Add(string key, JSONNode item) { this[key] = item; }

        public override JSONNode this[string key]
        {
            get => key != null && items.TryGetValue(key, out JSONNode n) ? n : new JSONEmpty();
            set
            {
                if (key == null) return;
                if (!items.ContainsKey(key)) keys.Add(key);
                items[key] = value ?? new JSONNull();
            }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('{');
            for (int i = 0; i < keys.Count; i++)
            {
                if (i > 0) sb.Append(',');
                WriteString(sb, keys[i]);
                sb.Append(':');
                items[keys[i]].Write(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> list = new List<JSONNode>();

        public override bool IsArray => true;
        public override int Count => list.Count;
        public override void Add(JSONNode item) { list.Add(item ?? new JSONNull()); }

        public override JSONNode this[int index]
        {
            get => index >= 0 && index < list.Count ? list[index] : new JSONEmpty();
            set
            {
                if (index >= 0 && index < list.Count) list[index] = value ?? new JSONNull();
                else if (index == list.Count) Add(value);
            }
        }

        internal override void Write(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < list.Count; i++)
            {
                if (i > 0) sb.Append(',');
                list[i].Write(sb);
            }
            sb.Append(']');
        }
    }

    public class JSONString : JSONNode
    {
        private readonly string value;
        public JSONString(string value) { this.value = value ?? ""; }
        public override string Value => value;
        public override bool IsString => true;
        public override int AsInt =>
            double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? ToInt(d) : 0;
        internal override void Write(StringBuilder sb) { WriteString(sb, value); }
    }

    public class JSONNumber : JSONNode
    {
        private readonly string text;
        private readonly double number;
        public JSONNumber(string text, double number) { this.text = text; this.number = number; }
        public override string Value => text;
        public override bool IsNumber => true;
        public override int AsInt => ToInt(number);
        internal override void Write(StringBuilder sb) { sb.Append(double.IsNaN(number) || double.IsInfinity(number) ? "null" : text); }
    }

    public class JSONBool : JSONNode
    {
        private readonly bool value;
        public JSONBool(bool value) { this.value = value; }
        public override string Value => value ? "true" : "false";
        internal override void Write(StringBuilder sb) { sb.Append(Value); }
    }

    public class JSONNull : JSONNode
    {
        internal override void Write(StringBuilder sb) { sb.Append("null"); }
    }

    /// <summary>Returned for missing keys/indices: reads as empty, ignores writes. A new instance each time.</summary>
    internal sealed class JSONEmpty : JSONNode
    {
        internal override void Write(StringBuilder sb) { sb.Append("null"); }
    }
}
