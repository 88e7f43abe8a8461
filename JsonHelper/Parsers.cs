/*
 * Turns JSON text into nested Hashtable, ArrayList, string, double and bool values, and prints
 * such trees as indented text. Token reads one lexeme from the front of a string and keeps the
 * rest as Tail. Parser walks tokens by repeatedly taking Next, with parse_value, parse_object and
 * parse_array calling each other recursively and sharing the single token field as their cursor.
 * Each parse method advances from the current token; on failure it puts the cursor back where it
 * found it and returns null. Viewer walks a parsed Hashtable recursively and writes it to a
 * string.
 */
using System;
using System.Text;
using System.IO;
using System.Collections;
using System.Text.RegularExpressions;

namespace JsonHelper
{
    /// <summary>
    /// Stands for a JSON null inside parse_value, so that a real null return can mean "no value
    /// parsed"; callers store it as null.
    /// </summary>
    internal class Undefined
    {
        public Undefined()
        { }
    }

    /// <summary>
    /// After construction, the top-level object is kept in tempHashtable, and the getters read from
    /// it by key.
    /// </summary>
    public class Parser
    {
        /// <summary>
        /// 解析json数组
        /// </summary>
        /// <returns></returns>
        private ArrayList parse_array()
        {
            ArrayList list = new ArrayList();
            // Saved so the cursor can be restored if this is not an array, letting parse_value try
            // another form.
            Token t_hold = token;

            token = token.Next;
            if (token.Type != Token.Types.Symbol ||
                token.Value != "[")
            {
                token = t_hold;
                return null;
            }

            for (; ; )
            {
                // An element that fails to parse returns null with the cursor unmoved, so the next
                // token is then checked as "]"; this is how "[]" yields an empty list.
                object v = parse_value();
                // parse_value leaves the cursor on the last token of the value, so stepping once
                // lands on the "," or "]" after it.
                token = token.Next;
                if (v == null)
                { break; }
                // A JSON null becomes a null element rather than ending the list.
                list.Add((v is Undefined) ? null : v);

                if (token.Type != Token.Types.Symbol ||
                    token.Value != ",")
                { break; }
            }
            // For example, "[1,2]" gives the doubles 1 and 2, while "[1,2" ends on an Error token
            // here, so the cursor is restored and null returned.
            if (token.Type != Token.Types.Symbol ||
                token.Value != "]")
            {
                token = t_hold;
                return null;
            }

            return list;
        }

        /// <summary>
        /// Set by Parse to the top-level object, or to null when the text does not start with one.
        /// </summary>
        private Hashtable tempHashtable;

        private Hashtable parse_object()
        {
            // Keys compare without regard to case, so "Act" and "act" name the same entry and the
            // later one overwrites the earlier.
            Hashtable dict = new Hashtable(CaseInsensitiveHashCodeProvider
                .DefaultInvariant, CaseInsensitiveComparer.DefaultInvariant);

            Token token_hold = token;

            token = token.Next;
            if (token.Type != Token.Types.Symbol ||
                token.Value != "{")
            {
                token = token_hold;
                return null;
            }

            for (; ; )
            {
                token = token.Next;
                // Keys must be string literals; anything else, including the "}" of an empty
                // object, leaves the loop for the closing check.
                if (token.Type != Token.Types.Literal)
                { break; }
                string tk = token.Value;

                token = token.Next;
                if (token.Type != Token.Types.Symbol ||
                    token.Value != ":")
                {
                    token = token_hold;
                    return null;
                }

                object v = parse_value();
                // Unlike in arrays, a value that fails to parse makes the whole object fail.
                if (v == null)
                {
                    token = token_hold;
                    return null;
                }

                // With duplicate keys, the last value wins.
                dict[tk] = (v is Undefined) ? null : v;

                token = token.Next;
                if (token.Type != Token.Types.Symbol ||
                    token.Value != ",")
                { break; }
            }
            // For example, {"id":1,"name":"a"} yields id as the double 1.0 and name as "a".
            if (token.Type != Token.Types.Symbol ||
                token.Value != "}")
            {
                token = token_hold;
                return null;
            }

            return dict;
        }

        /// <summary>
        /// 解析Json值
        /// </summary>
        /// <returns></returns>
        private object parse_value()
        {
            // First tries a scalar on the next token; otherwise restores the cursor and tries an
            // object, then an array, each of which does its own Next.
            Token token_hold = token;

            token = token.Next;
            if (token.Type == Token.Types.Keyword)
            {
                if (token.Value == "false") { return false; }
                // Returned as an Undefined marker because null is reserved for failure.
                if (token.Value == "null") { return new Undefined(); }
                if (token.Value == "true") { return true; }
            }
            else if (token.Type == Token.Types.Literal)
            {
                return token.Value;
            }
            else if (token.Type == Token.Types.Number)
            {
                // Every number becomes a double, read with the invariant culture so "1.5" parses
                // the same under any server culture; an integer such as 3 comes back as 3.0.
                return Double.Parse(token.Value, System.Globalization.CultureInfo.InvariantCulture);
            }

            // Restoring here matters because parse_object and parse_array each advance from the
            // token before the value.
            token = token_hold;
            object o;

            Hashtable obj = parse_object();
            o = obj;
            if (obj != null) { return o; }

            ArrayList ary = parse_array();
            o = ary;
            if (ary != null) { return o; }

            // Null means no value starts here; the cursor is back where it was.
            return null;
        }

        /// <summary>
        /// 解析普通json字符串（{"id":1,"name":"name"}）
        /// </summary>
        /// <param name="s"></param>
        public Parser(string s)
        {
            // The leading ":" gives a dummy first token, since every parse method begins by taking
            // Next; the real text is that token's Tail. Parsing happens at once, so the getters
            // work right after construction.
            token = new Token(":" + s);
            Parse();
        }

        /// <summary>
        /// 解析之后获取指定值
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public object GetParse(string key)
        {
            // A missing key, a JSON null and a text that held no top-level object all give null.
            if (tempHashtable != null)
            {

                if (tempHashtable.ContainsKey(key))
                {
                    return tempHashtable[key];
                }
            }

            return null;

        }

        /// <summary>
        /// 解析之后获取指定Str
        /// </summary>
        /// <param name="key"></param>
        /// <param name="returnValue">返回null或""时的默认值</param>
        /// <returns></returns>
        public string GetStringParse(string key, string returnValue)
        {
            if (tempHashtable != null)
            {
                if (tempHashtable.ContainsKey(key))
                {
                    object raw = tempHashtable[key];
                    // For example, with default "x", {"a":null} or {"a":""} gives "x", while
                    // {"a":2} gives "2" from the double.
                    if (raw == null)
                        return returnValue;
                    string val = raw.ToString();
                    return val == "" ? returnValue : val;
                }
            }
            return returnValue;
        }

        /// <summary>
        /// 解析之后获取指定DataTime
        /// </summary>
        /// <param name="key"></param>
        /// <param name="returnValue">返回null或""时的默认值</param>
        /// <returns></returns>
        public DateTime GetDateTimeParse(string key, DateTime returnValue)
        {
            object v = GetParse(key);
            if (v == null)
                return returnValue;

            // Convert.ToDateTime reads a string value with the current culture; a double value
            // cannot be converted and throws.
            return Convert.ToDateTime(v);
        }

        /// <summary>
        /// 解析之后获取指定Boolean
        /// </summary>
        /// <param name="key"></param>
        /// <param name="returnValue">返回null或""时的默认值</param>
        /// <returns></returns>
        public bool GetBooleanParse(string key, bool returnValue)
        {
            object v = GetParse(key);
            if (v == null)
                return returnValue;

            // Handles both the strings "1" and "0" and the numbers 1 and 0, since a parsed 1 is
            // the double 1 whose ToString is "1". Convert.ToBoolean then takes "true" or "false"
            // text, or treats any non-zero number as true.
            if (v.ToString() == "1")
                return true;
            else if (v.ToString() == "0")
                return false;

            return Convert.ToBoolean(v);
        }

        /// <summary>
        /// 解析之后获取指定Int
        /// </summary>
        /// <param name="key"></param>
        /// <param name="returnValue">返回null或""时的默认值</param>
        /// <returns></returns>
        public int GetIntParse(string key, int returnValue)
        {
            object v = GetParse(key);
            if (v == null)
                return returnValue;

            // Numbers arrive as doubles, and Convert.ToInt32 rounds them to the nearest integer
            // with halves going to even: 2.5 gives 2 and 3.5 gives 4. Numeric strings such as "12"
            // also convert.
            return Convert.ToInt32(v);
        }

        /// <summary>
        /// The shared cursor; after parsing it rests on the last token consumed.
        /// </summary>
        private Token token;

        public Hashtable Parse()
        {
            tempHashtable = parse_object();

            // The parse counts as complete only if no error occurred and nothing follows the
            // closing brace; tempHashtable stays set either way, so the getters still see it.
            return (token.Type == Token.Types.Error ||
                token.Tail != string.Empty) ? null : tempHashtable;
        }
    }

    /// <summary>
    /// One lexeme read from the start of a string, holding its kind, its value and the unread rest
    /// as Tail. Chains of Next walk the whole text without an index.
    /// </summary>
    public class Token
    {
        private const string REGEX_ESCAPE =
           @"\\""|\\/|\\\\|\\b|\\f|\\n|\\r|\\t|\\u(?<unicode>[0-9a-fA-F][0-9a-fA-F][0-9a-fA-F][0-9a-fA-F])";
        private const string REGEX_KEYWORD = "false|null|true";
        private const string REGEX_NUMBER = @"-?(?:0|[0-9]+)(?:\.[0-9]+)?(?:(?:e|E)(?:-|\+)?[0-9]+)?";
        private const string REGEX_SYMBOL = @"{|}|:|,|\[|\]";

        /// <summary>
        /// Skips leading whitespace, captures one keyword, quoted string, number or symbol, skips
        /// more whitespace, and puts everything after into the tail group. Singleline lets the tail
        /// span newlines.
        /// </summary>
        private static Regex regex = new Regex(
            string.Format(@"^\s*(?:(?<keyword>{0})|""(?<literal>(?:[^""\\]|{1})*)""|(?<number>{2})|(?<symbol>{3}))\s*(?<tail>.*)$",
                REGEX_KEYWORD, REGEX_ESCAPE, REGEX_NUMBER, REGEX_SYMBOL),
                RegexOptions.Compiled | RegexOptions.Singleline);

        /// <summary>
        /// 类型枚举
        /// </summary>
        public enum Types
        {
            /// <summary>
            /// Error means the string was null or did not begin with a known lexeme.
            /// </summary>
            Error,
            Keyword,
            Literal,
            Number,
            Symbol
        }

        private Types type;
        private string tail;
        private string value;

        private static string OnUnescapeLiteral(Match m)
        {
            if (m == null)
            {
                throw new ArgumentNullException("m");
            }

            if (!m.Success)
            {
                throw new ArgumentException("invalid Match");
            }

            switch (string.IsInterned(m.Value))
            {
                case @"\""": return "\"";
                case @"\/": return "/";
                case @"\\": return "\\";
                case @"\b": return "\b";
                case @"\f": return "\f";
                case @"\n": return "\n";
                case @"\r": return "\r";
                case @"\t": return "\t";
                default:
                    Group g = m.Groups["unicode"];
                    return ((g != null) && g.Success) ?
                        new String((char)int.Parse(g.Value,
                        System.Globalization.NumberStyles.HexNumber), 1) :
                        string.Empty;
            }
        }

        public Token Next
        {
            get
            {
                // An Error token returns itself, so walking further never moves past the point
                // where lexing failed.
                return (Type == Types.Error) ? this : new Token(Tail);
            }
        }

        public string Tail
        {
            get { return tail; }
        }

        public Types Type
        {
            get { return type; }
        }

        public string Value
        {
            get { return value; }
        }

        /// <summary>
        /// 解析json字符串
        /// </summary>
        /// <param name="s"></param>
        public Token(string s)
        {
            // Defaults to Error with the whole input as the tail, which is what a null or
            // non-matching string leaves behind.
            type = Types.Error;
            tail = s;
            value = null;

            if (s != null)
            {
                Match m = regex.Match(s);

                if (m.Success)
                {
                    Group g;

                    g = m.Groups["keyword"];
                    if ((g != null) && g.Success)
                    {
                        type = Types.Keyword;
                        value = g.Value;
                    }
                    else
                    {
                        g = m.Groups["literal"];
                        if ((g != null) && g.Success)
                        {
                            type = Types.Literal;
                            // Escapes are turned into their characters; for example, \" becomes a
                            // quote and \n a newline.
                            value = Regex.Replace(g.Value,
                                REGEX_ESCAPE, OnUnescapeLiteral);
                        }
                        else
                        {
                            g = m.Groups["number"];
                            if ((g != null) && g.Success)
                            {
                                type = Types.Number;
                                value = g.Value;
                            }
                            else
                            {
                                g = m.Groups["symbol"];
                                if ((g != null) && g.Success)
                                {
                                    type = Types.Symbol;
                                    value = g.Value;
                                }
                            }
                        }
                    }
                    // An empty tail marks the end of the text.
                    g = m.Groups["tail"]; tail = ((g != null) && g.Success) ? g.Value : string.Empty;
                }
            }
        }

    }

    /// <summary>
    /// Writes a parsed tree as indented text, two spaces per nesting level.
    /// </summary>
    public class Viewer
    {
        private static void show_array(
            TextWriter writer, ArrayList array, int level,
            string tail)
        {
            string spSpace = string.Empty.PadLeft(level * 2);

            if (array == null)
            {
                writer.WriteLine("{0}null{1}", spSpace, tail);

            }
            else if (array.Count > 0)
            {
                int index = 0;

                writer.WriteLine("[");

                foreach (object item in array)
                {
                    // A comma goes after every entry but the last, found by counting entries
                    // against Count.
                    ++index; string t = (index < array.Count) ? "," : string.Empty;

                    if (item == null)
                    {
                        writer.WriteLine("{0}  null{1}", spSpace, t);

                    }
                    else if ((item is bool) || (item is double))
                    {
                        writer.WriteLine("{0}  {1}{2}", spSpace, item, t);
                    }
                    else if (item is ArrayList)
                    {
                        // A nested container prints its opening bracket after this padding on the
                        // same line, and its closing bracket carries the separator t passed down
                        // as tail.
                        writer.Write(string.Empty.PadLeft((level + 1) * 2));
                        show_array(writer, item as ArrayList, level + 1, t);
                    }
                    else if (item is Hashtable)
                    {
                        writer.Write(string.Empty.PadLeft((level + 1) * 2));
                        show_object(writer, item as Hashtable, level + 1, t);
                    }
                    else if (item is string)
                    {
                        writer.WriteLine(
                            "{0}  \"{1}\"{2}", spSpace, item, t);
                    }
                }

                writer.WriteLine("{0}]{1}", spSpace, tail);


            }
            else
            {
                // An empty array prints "[]" with no indentation on the current line.
                writer.WriteLine("[]{0}", tail);
            }
        }

        private static void show_object(
            TextWriter writer, Hashtable hashtable, int level,
            string tail)
        {
            string spSpace = string.Empty.PadLeft(level * 2);
            if (hashtable == null)
            {
                writer.WriteLine("null{0}", tail);
            }
            else if (hashtable.Keys.Count > 0)
            {
                int index = 0;

                writer.WriteLine("{");

                foreach (DictionaryEntry entry in hashtable)
                {
                    ++index; string t = (index < hashtable.Keys.Count) ? "," : string.Empty;

                    if (entry.Value == null)
                    {
                        writer.WriteLine("{0}  \"{1}\" : null{2}",
                            spSpace, entry.Key, t);

                    }
                    else if (
                        (entry.Value is bool) ||
                        (entry.Value is double))
                    {
                        writer.WriteLine("{0}  \"{1}\" : {2}{3}",
                            spSpace, entry.Key, entry.Value, t);

                    }
                    else if (entry.Value is ArrayList)
                    {
                        // The key is written without a newline so the nested value's opening
                        // bracket follows it on the same line.
                        writer.Write("{0}  \"{1}\" : ", spSpace, entry.Key);
                        show_array(writer, entry.Value as ArrayList,
                            level + 1, t);

                    }
                    else if (entry.Value is Hashtable)
                    {
                        writer.Write("{0}  \"{1}\" : ", spSpace, entry.Key);
                        show_object(writer, entry.Value as Hashtable,
                            level + 1, t);
                    }
                    else if (entry.Value is string)
                    {
                        writer.WriteLine("{0}  \"{1}\" : \"{2}\"{3}",
                            spSpace, entry.Key, entry.Value, t);
                    }
                }

                // "}}" is an escaped brace in the format string and prints one "}".
                writer.WriteLine("{0}}}{1}",
                    spSpace, tail);

            }
            else
            {
                // "{{}}" prints "{}" for an empty object.
                writer.WriteLine("{{}}{0}", tail);
            }
        }

        /// <summary>
        /// 将HashTable格式化为可读文本
        /// </summary>
        /// <param name="hashtable"></param>
        /// <returns></returns>
        public static string show(Hashtable hashtable)
        {
            StringBuilder sb = new StringBuilder();
            using (StringWriter writer = new StringWriter(sb))
            {
                // A null argument produces a fixed message instead of a tree.
                if (hashtable != null)
                    show_object(writer, hashtable, 0, string.Empty);
                else
                    writer.WriteLine("Invalid object.");
            }
            return sb.ToString();
        }
    }
}
