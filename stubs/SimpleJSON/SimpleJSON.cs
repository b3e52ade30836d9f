// Stand-in for the SimpleJSON library: a small JSON tree written from the game's calls (JSONTextMode lives in src).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string text)
        {
            return JSONNode.Parse(text);
        }
    }

    public abstract class JSONNode
    {
        public virtual JSONNode this[string key] { get { return null; } }

        internal virtual string Value { get { return string.Empty; } set { } }

        internal virtual double Number
        {
            get
            {
                double v;
                return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0.0;
            }
            set { Value = value.ToString(CultureInfo.InvariantCulture); }
        }

        public virtual int AsInt { get { return (int)Number; } set { Number = value; } }
        public virtual float AsFloat { get { return (float)Number; } }

        public virtual bool AsBool
        {
            get
            {
                bool v;
                return bool.TryParse(Value, out v) ? v : !string.IsNullOrEmpty(Value);
            }
            set { Value = value ? "true" : "false"; }
        }

        public virtual JSONArray AsArray { get { return this as JSONArray; } }
        public virtual JSONObject AsObject { get { return this as JSONObject; } }

        public virtual void Add(string key, JSONNode item)
        {
        }

        internal virtual void WriteTo(StringBuilder sb)
        {
            sb.Append(Value);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        private static bool IsNull(object o)
        {
            return o == null || o is NullNode || o is MissingNode;
        }

        public static bool operator ==(JSONNode a, object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            bool aIsNull = IsNull(a);
            bool bIsNull = IsNull(b);
            if (aIsNull && bIsNull)
            {
                return true;
            }
            return !aIsNull && a.Equals(b);
        }

        public static bool operator !=(JSONNode a, object b)
        {
            return !(a == b);
        }

        public static implicit operator JSONNode(string s)
        {
            return s == null ? new NullNode() : new StringNode(s);
        }

        public static implicit operator string(JSONNode d)
        {
            return d == null ? null : d.Value;
        }

        public static implicit operator int(JSONNode d)
        {
            return d == null ? 0 : d.AsInt;
        }

        private const string Plain = "\"\\\n\r\t\b\f";
        private const string Escaped = "\"\\nrtbf";

        internal static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                int k = Plain.IndexOf(c);
                if (k >= 0)
                {
                    sb.Append('\\').Append(Escaped[k]);
                }
                else if (c < ' ')
                {
                    sb.Append("\\u").Append(((int)c).ToString("X4"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            sb.Append('"');
        }

        // Parser: a plain recursive descent over the text.
        public static JSONNode Parse(string text)
        {
            int i = 0;
            JSONNode node = ParseValue(text, ref i);
            if (Peek(text, ref i) != '\0')
            {
                throw new FormatException("JSON: unexpected text at " + i);
            }
            return node;
        }

        private static char Peek(string s, ref int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i]))
            {
                i++;
            }
            return i < s.Length ? s[i] : '\0';
        }

        private static char Next(string s, ref int i, string expected)
        {
            char c = Peek(s, ref i);
            if (c == '\0' || (expected != null && expected.IndexOf(c) < 0))
            {
                throw new FormatException("JSON: unexpected " + (c == '\0' ? "end" : "'" + c + "' at " + i));
            }
            i++;
            return c;
        }

        private static JSONNode ParseValue(string s, ref int i)
        {
            char c = Next(s, ref i, null);
            if (c == '"')
            {
                return new StringNode(ReadString(s, ref i));
            }
            if (c == '{' || c == '[')
            {
                JSONNode node = c == '{' ? new JSONObject() : new JSONArray();
                string close = c == '{' ? "}" : "]";
                if (Peek(s, ref i) == close[0])
                {
                    i++;
                    return node;
                }
                do
                {
                    string key = null;
                    if (c == '{')
                    {
                        Next(s, ref i, "\"");
                        key = ReadString(s, ref i);
                        Next(s, ref i, ":");
                    }
                    node.Add(key, ParseValue(s, ref i));
                }
                while (Next(s, ref i, "," + close) == ',');
                return node;
            }
            int start = --i;
            while (i < s.Length && ",:]} \t\r\n".IndexOf(s[i]) < 0)
            {
                i++;
            }
            string token = s.Substring(start, i - start);
            double d;
            if (token == "true" || token == "false")
            {
                return new BoolNode(token == "true");
            }
            if (token == "null")
            {
                return new NullNode();
            }
            // A bare word that is not true, false, null or a number throws here. SimpleJSON keeps
            // such a token as a string, and it reads true, false and null in any letter case,
            // where this stub matches only lower case.
            if (!double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                throw new FormatException("JSON: bad token '" + token + "' at " + start);
            }
            return new NumberNode(d);
        }

        // Reads a string body; the opening quote is already consumed.
        private static string ReadString(string s, ref int i)
        {
            StringBuilder sb = new StringBuilder();
            char c;
            while ((c = s[i++]) != '"')
            {
                if (c != '\\')
                {
                    sb.Append(c);
                }
                else if ((c = s[i++]) == 'u')
                {
                    sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
                    i += 4;
                }
                else
                {
                    int k = Escaped.IndexOf(c);
                    sb.Append(k >= 0 ? Plain[k] : c);
                }
            }
            return sb.ToString();
        }
    }

    public class JSONObject : JSONNode
    {
        private OrderedDictionary<string, JSONNode> entries = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode v;
                return entries.TryGetValue(key, out v) ? v : new MissingNode(this, key);
            }
        }

        public override void Add(string key, JSONNode item)
        {
            entries[key] = item;
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('{');
            foreach (KeyValuePair<string, JSONNode> kv in entries)
            {
                if (sb[sb.Length - 1] != '{')
                {
                    sb.Append(',');
                }
                WriteString(sb, kv.Key);
                sb.Append(':');
                kv.Value.WriteTo(sb);
            }
            sb.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private List<JSONNode> items = new List<JSONNode>();

        public int Count { get { return items.Count; } }

        public JSONNode this[int index]
        {
            get { return index >= 0 && index < items.Count ? items[index] : new MissingNode(this, null); }
        }

        // The key is ignored: an array appends.
        public override void Add(string key, JSONNode item)
        {
            items.Add(item);
        }

        internal override void WriteTo(StringBuilder sb)
        {
            sb.Append('[');
            for (int i = 0; i < items.Count; i++)
            {
                if (i > 0)
                {
                    sb.Append(',');
                }
                items[i].WriteTo(sb);
            }
            sb.Append(']');
        }
    }

    internal class StringNode : JSONNode
    {
        private string data;

        public StringNode(string data)
        {
            this.data = data;
        }

        internal override string Value { get { return data; } set { data = value; } }

        public override bool Equals(object obj)
        {
            if (obj is string)
            {
                return data == (string)obj;
            }
            return obj is StringNode other && data == other.data;
        }

        public override int GetHashCode()
        {
            return data.GetHashCode();
        }

        internal override void WriteTo(StringBuilder sb)
        {
            WriteString(sb, data);
        }
    }

    internal class NumberNode : JSONNode
    {
        private double data;

        public NumberNode(double data)
        {
            this.data = data;
        }

        /// <summary>
        /// Value has no setter here, so assigning it goes to the base's empty setter and is
        /// ignored. In SimpleJSON a number node parses the string it is given.
        /// </summary>
        internal override string Value { get { return data.ToString(CultureInfo.InvariantCulture); } }

        internal override double Number { get { return data; } set { data = value; } }
    }

    internal class BoolNode : JSONNode
    {
        private bool data;

        public BoolNode(bool data)
        {
            this.data = data;
        }

        /// <summary>
        /// As with NumberNode, assigning Value is ignored here, while SimpleJSON's bool node parses
        /// the string.
        /// </summary>
        internal override string Value { get { return data ? "true" : "false"; } }

        public override bool AsBool { get { return data; } set { data = value; } }
    }

    internal class NullNode : JSONNode
    {
        /// <summary>
        /// AsBool is not overridden, so the base parses the text null, fails and returns true for a
        /// non-empty value. SimpleJSON's null node returns false.
        /// </summary>
        internal override string Value { get { return "null"; } }
    }

    // Stands for a key or index that is not there. Read plainly it is null, 0, false or empty.
    // The first typed read or write through it stores that value in the parent it came from
    // (under its key; an array appends it), so the save tree gains the entry.
    internal class MissingNode : JSONNode
    {
        /// <summary>
        /// The string indexer is not overridden, so a second lookup such as node["a"]["b"] on a
        /// missing key gives null here. SimpleJSON's lazy creator gives another pending entry that
        /// can still be written into the tree.
        /// </summary>
        private JSONNode parent;
        private readonly string key;

        public MissingNode(JSONNode parent, string key)
        {
            this.parent = parent;
            this.key = key;
        }

        private T Store<T>(T node) where T : JSONNode
        {
            if (!(parent is null))
            {
                parent.Add(key, node);
                parent = null;
            }
            return node;
        }

        public override int AsInt
        {
            get { return Store(new NumberNode(0)).AsInt; }
            set { Store(new NumberNode(value)); }
        }

        public override float AsFloat { get { return Store(new NumberNode(0)).AsFloat; } }

        public override bool AsBool
        {
            get { return Store(new BoolNode(false)).AsBool; }
            set { Store(new BoolNode(value)); }
        }

        public override JSONArray AsArray { get { return Store(new JSONArray()); } }
        public override JSONObject AsObject { get { return Store(new JSONObject()); } }
    }
}
