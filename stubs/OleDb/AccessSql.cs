// Part of the Access engine stand-in: rewrites the Access SQL the code writes into SQLite's (TOP n -> LIMIT n,
// #date# and culture-formatted date literals -> 'yyyy-MM-dd HH:mm:ss', '+' between text operands -> '||' (Access
// adds when a side is a number), DATEADD(day,...), IDENTITY columns in DDL) and registers the Access functions the
// code uses (format, mid, len, DateAdd).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    static class AccessSql
    {
        const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        static readonly Regex DateText = new Regex(@"^(\d{4}[-/]\d{1,2}[-/]\d{1,2}|\d{1,2}/\d{1,2}/\d{4})( \d{1,2}:\d{1,2}(:\d{1,2})?( ?[AaPp][Mm])?)?$");
        static readonly Regex Identity = new Regex(@"\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)(\s+NOT\s+null)?", RegexOptions.IgnoreCase);
        static readonly HashSet<string> TextFunctions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
            { "rtrim", "ltrim", "trim", "mid", "substr", "format", "lower", "upper", "replace" };
        static readonly Dictionary<string, HashSet<string>> textColumns = new Dictionary<string, HashSet<string>>();
        static bool registered;

        public static void Register()
        {
            if (registered) return;
            registered = true;
            SqliteFunction.RegisterFunction(typeof(FormatFunction));
            SqliteFunction.RegisterFunction(typeof(MidFunction));
            SqliteFunction.RegisterFunction(typeof(LenFunction));
            SqliteFunction.RegisterFunction(typeof(DateAddFunction));
        }

        public static object ToDb(object value)
        {
            if (value == null) return DBNull.Value;
            if (value is DateTime) return ((DateTime)value).ToString(DateFormat, CultureInfo.InvariantCulture);
            // True is stored as 1 here, while Access stores a true Yes/No value as -1, so SQL that
            // compares a flag with -1 matches in Access but not in this stub.
            if (value is bool) return (bool)value ? 1 : 0;
            return value;
        }

        public static DateTime? ParseDate(object value)
        {
            if (value is DateTime) return (DateTime)value;
            string s = Convert.ToString(value, CultureInfo.InvariantCulture).Trim();
            DateTime d;
            if (DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)
                || DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                return d;
            return null;
        }

        static HashSet<string> TextColumns(SqliteConnection conn)
        {
            lock (textColumns)
            {
                HashSet<string> cols;
                if (textColumns.TryGetValue(conn.DataSource ?? "", out cols)) return cols;
                cols = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                List<string> tables = new List<string>();
                using (SqliteCommand c = new SqliteCommand("select name from sqlite_master where type='table'", conn))
                using (SqliteDataReader r = c.ExecuteReader())
                    while (r.Read()) tables.Add(r.GetString(0));
                foreach (string t in tables)
                    using (SqliteCommand c = new SqliteCommand("pragma table_info([" + t + "])", conn))
                    using (SqliteDataReader r = c.ExecuteReader())
                        while (r.Read())
                        {
                            string type = Convert.ToString(r["type"]).ToUpperInvariant();
                            if (type.Contains("CHAR") || type.Contains("TEXT") || type.Contains("CLOB") || type.Contains("MEMO"))
                                cols.Add(Convert.ToString(r["name"]));
                        }
                textColumns[conn.DataSource ?? ""] = cols;
                return cols;
            }
        }

        enum Kind { Space, Text, Date, Name, Number, Open, Close, Other }

        class Token
        {
            public Kind Kind;
            public string Value;
            public Token(Kind kind, string value) { Kind = kind; Value = value; }
        }

        static List<Token> Tokenize(string sql)
        {
            List<Token> list = new List<Token>();
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int start = i;
                if (char.IsWhiteSpace(c))
                {
                    while (i < sql.Length && char.IsWhiteSpace(sql[i])) i++;
                    list.Add(new Token(Kind.Space, sql.Substring(start, i - start)));
                }
                else if (c == '\'')
                {
                    i++;
                    while (i < sql.Length && (sql[i] != '\'' || (i + 1 < sql.Length && sql[i + 1] == '\'')))
                        i += sql[i] == '\'' ? 2 : 1;
                    i = Math.Min(i + 1, sql.Length);
                    list.Add(new Token(Kind.Text, sql.Substring(start, i - start)));
                }
                else if (c == '#' && sql.IndexOf('#', i + 1) > 0 && DateText.IsMatch(sql.Substring(i + 1, sql.IndexOf('#', i + 1) - i - 1).Trim()))
                {
                    i = sql.IndexOf('#', i + 1) + 1;
                    list.Add(new Token(Kind.Date, sql.Substring(start + 1, i - start - 2).Trim()));
                }
                else if (c == '[')
                {
                    i = sql.IndexOf(']', i);
                    i = i < 0 ? sql.Length : i + 1;
                    list.Add(new Token(Kind.Name, sql.Substring(start, i - start)));
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_')) i++;
                    list.Add(new Token(Kind.Name, sql.Substring(start, i - start)));
                }
                else if (char.IsDigit(c))
                {
                    while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                    list.Add(new Token(Kind.Number, sql.Substring(start, i - start)));
                }
                else
                {
                    i++;
                    list.Add(new Token(c == '(' ? Kind.Open : c == ')' ? Kind.Close : Kind.Other, c.ToString()));
                }
            }
            return list;
        }

        static string Bare(string name)
        {
            return name.StartsWith("[") ? name.Trim('[', ']') : name;
        }

        static string DateLiteral(string text)
        {
            DateTime? d = ParseDate(text);
            return d == null ? null : "'" + d.Value.ToString(DateFormat, CultureInfo.InvariantCulture) + "'";
        }

        static int Step(List<Token> t, int i, int dir)
        {
            i += dir;
            while (i >= 0 && i < t.Count && t[i].Kind == Kind.Space) i += dir;
            return i;
        }

        // Access adds when either side of '+' is a number, and joins text only otherwise.
        static bool IsNumber(List<Token> t, int i)
        {
            return i >= 0 && i < t.Count && t[i].Kind == Kind.Number;
        }

        /// <summary>
        /// The text test looks only at tokens, so with parameters or non-text columns on both sides
        /// the + stays, and SQLite's + turns text into numbers where Access would join the two
        /// texts.
        /// </summary>
        static bool IsText(List<Token> t, int i, int dir, HashSet<string> textCols)
        {
            if (i < 0 || i >= t.Count) return false;
            Token tok = t[i];
            if (tok.Kind == Kind.Text) return true;
            if (tok.Kind == Kind.Name)
            {
                int next = Step(t, i, 1);
                if (next < t.Count && t[next].Kind == Kind.Open) return TextFunctions.Contains(tok.Value);
                if (dir > 0 && next < t.Count && t[next].Value == ".")
                    return IsText(t, Step(t, next, 1), dir, textCols);
                return textCols.Contains(Bare(tok.Value));
            }
            if (tok.Kind == Kind.Close && dir < 0)
            {
                int depth = 0;
                for (int j = i; j >= 0; j--)
                {
                    if (t[j].Kind == Kind.Close) depth++;
                    if (t[j].Kind == Kind.Open && --depth == 0)
                    {
                        int f = Step(t, j, -1);
                        return f >= 0 && t[f].Kind == Kind.Name && TextFunctions.Contains(t[f].Value);
                    }
                }
            }
            return false;
        }

        public static string Rewrite(string sql, SqliteConnection conn)
        {
            sql = Identity.Replace(sql, "INTEGER PRIMARY KEY AUTOINCREMENT");
            string head = sql.TrimStart().ToLowerInvariant();
            if (head.StartsWith("create") || head.StartsWith("alter") || head.StartsWith("drop"))
                lock (textColumns) textColumns.Remove(conn.DataSource ?? "");
            HashSet<string> textCols = TextColumns(conn);
            List<Token> t = Tokenize(sql);
            string limit = null;
            for (int i = 0; i < t.Count; i++)
            {
                Token tok = t[i];
                // Quoted text that reads as a date is rewritten as well, so such a string written
                // into a text column is stored as yyyy-MM-dd HH:mm:ss, where Access keeps the text
                // as typed.
                if (tok.Kind == Kind.Date || (tok.Kind == Kind.Text && DateText.IsMatch(tok.Value.Trim('\'').Trim())))
                {
                    // ParseDate tries the server culture first, so under a day-first culture
                    // #a/b/yyyy# is read day/month; Access always reads a slashed #...# literal as
                    // month/day/year.
                    string lit = DateLiteral(tok.Kind == Kind.Date ? tok.Value : tok.Value.Trim('\'').Trim());
                    if (lit != null) { tok.Kind = Kind.Text; tok.Value = lit; }
                    else if (tok.Kind == Kind.Date) { tok.Kind = Kind.Text; tok.Value = "'" + tok.Value + "'"; }
                }
                else if (tok.Kind == Kind.Name && tok.Value.Equals("top", StringComparison.OrdinalIgnoreCase))
                {
                    // LIMIT returns exactly n rows; Access's TOP n also returns every row tied
                    // with the last one on the ORDER BY values, so it can return more.
                    int prev = Step(t, i, -1), next = Step(t, i, 1);
                    if (prev >= 0 && (t[prev].Value.Equals("select", StringComparison.OrdinalIgnoreCase) || t[prev].Value.Equals("distinct", StringComparison.OrdinalIgnoreCase))
                        && next < t.Count && t[next].Kind == Kind.Number)
                    {
                        limit = t[next].Value;
                        tok.Value = "";
                        t[next].Value = "";
                    }
                }
                else if (tok.Kind == Kind.Name && tok.Value.Equals("dateadd", StringComparison.OrdinalIgnoreCase))
                {
                    int open = Step(t, i, 1), unit = Step(t, open, 1);
                    if (open < t.Count && t[open].Kind == Kind.Open && unit < t.Count && t[unit].Kind == Kind.Name)
                    {
                        t[unit].Kind = Kind.Text;
                        t[unit].Value = "'" + t[unit].Value + "'";
                    }
                }
                else if (tok.Value == "+" && !IsNumber(t, Step(t, i, -1)) && !IsNumber(t, Step(t, i, 1))
                    && (IsText(t, Step(t, i, -1), -1, textCols) || IsText(t, Step(t, i, 1), 1, textCols)))
                {
                    // Only + is rewritten; an Access & between texts is left as is, and SQLite
                    // reads & as bitwise AND, not as joining text.
                    tok.Value = "||";
                }
            }
            StringBuilder sb = new StringBuilder();
            foreach (Token tok in t) sb.Append(tok.Value);
            string result = sb.ToString();
            if (limit != null)
                result = result.TrimEnd().TrimEnd(';') + " LIMIT " + limit;
            return result;
        }

        public static string Unit(object unit)
        {
            string u = Convert.ToString(unit).Trim('\'').ToLowerInvariant();
            switch (u)
            {
                case "day": case "dd": case "y": case "w": return "d";
                case "month": case "mm": return "m";
                case "year": case "yy": return "yyyy";
                case "hour": case "hh": return "h";
                case "minute": case "mi": case "n": return "n";
                case "second": case "ss": return "s";
                // Any other unit, such as q or ww, comes back unchanged and DateAdd then adds
                // days, where Access adds quarters or weeks.
                default: return u;
            }
        }

        [SqliteFunction(Name = "format", Arguments = 2, FuncType = FunctionType.Scalar)]
        class FormatFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] == null || args[0] is DBNull) return null;
                DateTime? d = ParseDate(args[0]);
                if (d == null) return Convert.ToString(args[0]);
                // A single m stays m, which .NET reads as minutes where Access means month, and a
                // single h is a 12-hour .NET hour where Access counts 0 to 23.
                string f = Convert.ToString(args[1]).Replace("mm", "MM").Replace("nn", "mm").Replace("hh", "HH");
                return d.Value.ToString(f, CultureInfo.InvariantCulture);
            }
        }

        [SqliteFunction(Name = "mid", Arguments = -1, FuncType = FunctionType.Scalar)]
        class MidFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] == null || args[0] is DBNull) return null;
                string s = Convert.ToString(args[0]);
                int start = Math.Max(Convert.ToInt32(args[1]) - 1, 0);
                if (start >= s.Length) return "";
                int len = args.Length > 2 ? Convert.ToInt32(args[2]) : s.Length;
                return s.Substring(start, Math.Min(len, s.Length - start));
            }
        }

        [SqliteFunction(Name = "len", Arguments = 1, FuncType = FunctionType.Scalar)]
        class LenFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                if (args[0] == null || args[0] is DBNull) return null;
                return (long)Convert.ToString(args[0]).Length;
            }
        }

        [SqliteFunction(Name = "dateadd", Arguments = 3, FuncType = FunctionType.Scalar)]
        class DateAddFunction : SqliteFunction
        {
            public override object Invoke(object[] args)
            {
                DateTime? d = args[2] == null || args[2] is DBNull ? null : ParseDate(args[2]);
                if (d == null) return null;
                double n = Convert.ToDouble(args[1], CultureInfo.InvariantCulture);
                DateTime r;
                switch (Unit(args[0]))
                {
                    case "m": r = d.Value.AddMonths((int)n); break;
                    case "yyyy": r = d.Value.AddYears((int)n); break;
                    case "h": r = d.Value.AddHours(n); break;
                    case "n": r = d.Value.AddMinutes(n); break;
                    case "s": r = d.Value.AddSeconds(n); break;
                    default: r = d.Value.AddDays(n); break;
                }
                // The result is text in DateFormat, not the date value Access's DateAdd gives.
                return r.ToString(DateFormat, CultureInfo.InvariantCulture);
            }
        }
    }
}
