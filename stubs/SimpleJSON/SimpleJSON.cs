// Stand-in for the SimpleJSON library: a small JSON tree written from the game's calls (JSONTextMode lives in src).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SimpleJSON
{
    public static class JSON
    {
        public static JSONNode Parse(string aJSON)
        {
            return JSONNode.Parse(aJSON);
        }
    }

    public abstract class JSONNode
    {
        public virtual JSONNode this[string aKey] { get { return null; } }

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

        public virtual void Add(string aKey, JSONNode aItem)
        {
        }

        internal virtual void WriteTo(StringBuilder aSB)
        {
            aSB.Append(Value);
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            WriteTo(sb);
            return sb.ToString();
        }

        private static bool IsNull(object o)
        {
            return o == null || o is JSONNull || o is JSONLazyCreator;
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
            return s == null ? new JSONNull() : new JSONString(s);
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

        internal static void WriteString(StringBuilder aSB, string s)
        {
            aSB.Append('"');
            foreach (char c in s)
            {
                int k = Plain.IndexOf(c);
                if (k >= 0)
                {
                    aSB.Append('\\').Append(Escaped[k]);
                }
                else if (c < ' ')
                {
                    aSB.Append("\\u").Append(((int)c).ToString("X4"));
                }
                else
                {
                    aSB.Append(c);
                }
            }
            aSB.Append('"');
        }

        // Parser: a plain recursive descent over the text.
        public static JSONNode Parse(string aJSON)
        {
            int i = 0;
            JSONNode node = ParseValue(aJSON, ref i);
            if (Peek(aJSON, ref i) != '\0')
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
                return new JSONString(ReadString(s, ref i));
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
                return new JSONBool(token == "true");
            }
            if (token == "null")
            {
                return new JSONNull();
            }
            if (!double.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                throw new FormatException("JSON: bad token '" + token + "' at " + start);
            }
            return new JSONNumber(d);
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
        private OrderedDictionary<string, JSONNode> m_Dict = new OrderedDictionary<string, JSONNode>();

        public override JSONNode this[string aKey]
        {
            get
            {
                JSONNode v;
                return m_Dict.TryGetValue(aKey, out v) ? v : new JSONLazyCreator(this, aKey);
            }
        }

        public override void Add(string aKey, JSONNode aItem)
        {
            m_Dict[aKey] = aItem;
        }

        internal override void WriteTo(StringBuilder aSB)
        {
            aSB.Append('{');
            foreach (KeyValuePair<string, JSONNode> kv in m_Dict)
            {
                if (aSB[aSB.Length - 1] != '{')
                {
                    aSB.Append(',');
                }
                WriteString(aSB, kv.Key);
                aSB.Append(':');
                kv.Value.WriteTo(aSB);
            }
            aSB.Append('}');
        }
    }

    public class JSONArray : JSONNode
    {
        private List<JSONNode> m_List = new List<JSONNode>();

        public int Count { get { return m_List.Count; } }

        public JSONNode this[int aIndex]
        {
            get { return aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : new JSONLazyCreator(this, null); }
        }

        // The key is ignored: an array appends.
        public override void Add(string aKey, JSONNode aItem)
        {
            m_List.Add(aItem);
        }

        internal override void WriteTo(StringBuilder aSB)
        {
            aSB.Append('[');
            for (int i = 0; i < m_List.Count; i++)
            {
                if (i > 0)
                {
                    aSB.Append(',');
                }
                m_List[i].WriteTo(aSB);
            }
            aSB.Append(']');
        }
    }

    internal class JSONString : JSONNode
    {
        private string m_Data;

        public JSONString(string aData)
        {
            m_Data = aData;
        }

        internal override string Value { get { return m_Data; } set { m_Data = value; } }

        public override bool Equals(object obj)
        {
            if (obj is string)
            {
                return m_Data == (string)obj;
            }
            return obj is JSONString other && m_Data == other.m_Data;
        }

        public override int GetHashCode()
        {
            return m_Data.GetHashCode();
        }

        internal override void WriteTo(StringBuilder aSB)
        {
            WriteString(aSB, m_Data);
        }
    }

    internal class JSONNumber : JSONNode
    {
        private double m_Data;

        public JSONNumber(double aData)
        {
            m_Data = aData;
        }

        internal override string Value { get { return m_Data.ToString(CultureInfo.InvariantCulture); } }

        internal override double Number { get { return m_Data; } set { m_Data = value; } }
    }

    internal class JSONBool : JSONNode
    {
        private bool m_Data;

        public JSONBool(bool aData)
        {
            m_Data = aData;
        }

        internal override string Value { get { return m_Data ? "true" : "false"; } }

        public override bool AsBool { get { return m_Data; } set { m_Data = value; } }
    }

    internal class JSONNull : JSONNode
    {
        internal override string Value { get { return "null"; } }
    }

    // A missing key or index: it reads as null/0/false/empty, and writing or reading a typed
    // value through it inserts that value into the parent (by key, or appended to an array).
    internal class JSONLazyCreator : JSONNode
    {
        private JSONNode m_Node;
        private string m_Key;

        public JSONLazyCreator(JSONNode aNode, string aKey)
        {
            m_Node = aNode;
            m_Key = aKey;
        }

        private T Set<T>(T aVal) where T : JSONNode
        {
            if (!ReferenceEquals(m_Node, null))
            {
                m_Node.Add(m_Key, aVal);
                m_Node = null;
            }
            return aVal;
        }

        public override int AsInt
        {
            get { Set(new JSONNumber(0)); return 0; }
            set { Set(new JSONNumber(value)); }
        }

        public override float AsFloat { get { Set(new JSONNumber(0)); return 0f; } }

        public override bool AsBool
        {
            get { Set(new JSONBool(false)); return false; }
            set { Set(new JSONBool(value)); }
        }

        public override JSONArray AsArray { get { return Set(new JSONArray()); } }
        public override JSONObject AsObject { get { return Set(new JSONObject()); } }
    }
}
