// Stand-in for SQL Server: runs the program's T-SQL on SQLite and answers in TDS tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Sql2k
{
    [SqliteFunction(Name = "getdate", Arguments = 0, FuncType = FunctionType.Scalar)]
    public class GetDateFunction : SqliteFunction
    {
        public override object Invoke(object[] args) => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
    }

    class SqlEngine
    {
        static readonly Regex TopRx = new Regex(@"\GSELECT(\s+(?:DISTINCT|ALL))?\s+TOP\s*(?:\(\s*(\d+)\s*\)|(\d+))", RegexOptions.IgnoreCase);
        static readonly Regex InsertRx = new Regex(@"^\s*INSERT\s+(?:INTO\s+)?(\[[^\]]+\]|""[^""]+""|\w+)\s*VALUES\s*\(", RegexOptions.IgnoreCase);
        static readonly Regex IdentityRx = new Regex(@"\bINT\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s+PRIMARY\s+KEY", RegexOptions.IgnoreCase);
        static readonly Regex TranRx = new Regex(@"^\s*(BEGIN|COMMIT|ROLLBACK)\s+TRAN\s*$", RegexOptions.IgnoreCase);
        static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "BEGIN", "COMMIT", "ROLLBACK", "INSERT", "UPDATE", "DELETE" };
        static readonly HashSet<string> NotAfter = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { "ON", "OR", "OF", "DO", "FOR", "AFTER", "BEFORE", "INSTEAD" };

        readonly string path;
        readonly object gate = new object();
        readonly Dictionary<string, string> insertColumns = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        SqliteConnection conn;

        static SqlEngine() => SqliteFunction.RegisterFunction(typeof(GetDateFunction));

        public SqlEngine(string path) => this.path = path;

        public void Open()
        {
            bool fresh = !File.Exists(path);
            conn = new SqliteConnection("Data Source=" + path);
            conn.Open();
            string schema = Path.Combine(Path.GetDirectoryName(typeof(TdsServer).Assembly.Location), "schema.sql");
            if (fresh && File.Exists(schema))
                NonQuery(IdentityRx.Replace(File.ReadAllText(schema), "INTEGER PRIMARY KEY AUTOINCREMENT"));
        }

        public void Close()
        {
            lock (gate)
            {
                conn?.Close();
                conn = null;
            }
        }

        void NonQuery(string sql)
        {
            using (var cmd = new SqliteCommand(sql, conn))
                cmd.ExecuteNonQuery();
        }

        public byte[] Run(string sql, List<KeyValuePair<string, object>> ps, bool rpc)
        {
            var w = new TokenWriter();
            lock (gate)
            {
                bool inTx = false;
                foreach (string stmt in Split(sql))
                    Execute(stmt, ps, rpc ? (byte)0xFF : (byte)0xFD, w, ref inTx);
                if (inTx)
                    try { NonQuery("COMMIT"); } catch { }
            }
            if (rpc)
            {
                w.Write((byte)0x79);
                w.Write(0);
                w.Done(0xFE, 0, 0, 0);
            }
            else if (!w.ClearLastMore())
                w.Done(0xFD, 0, 0, 0);
            return w.ToArray();
        }

        void Execute(string stmt, List<KeyValuePair<string, object>> ps, byte doneToken, TokenWriter w, ref bool inTx)
        {
            string kw = Regex.Match(stmt, @"^\w*").Value.ToUpperInvariant();
            try
            {
                if (kw == "CREATE" || kw == "DROP" || kw == "ALTER")
                    insertColumns.Clear();
                string q = RewriteInsert(Translate(TranRx.Replace(stmt, "$1 TRANSACTION")));
                using (var cmd = new SqliteCommand(q, conn))
                {
                    foreach (var p in ps ?? new List<KeyValuePair<string, object>>())
                    {
                        if (Regex.IsMatch(q, Regex.Escape(p.Key) + @"(?![\w@#$])", RegexOptions.IgnoreCase))
                            cmd.Parameters.Add(new SqliteParameter(p.Key, p.Value is DBNull ? null : p.Value));
                    }
                    using (var r = cmd.ExecuteReader())
                    {
                        if (r.FieldCount > 0)
                        {
                            w.Done(doneToken, 0x11, 0xC1, WriteRows(r, w));
                            return;
                        }
                        r.Close();
                        if (kw == "BEGIN" || kw == "COMMIT" || kw == "ROLLBACK" || kw == "END")
                            inTx = kw == "BEGIN";
                        int curCmd = kw == "INSERT" ? 0xC3 : kw == "UPDATE" ? 0xC5 : kw == "DELETE" ? 0xC4 : 0;
                        w.Done(doneToken, curCmd != 0 ? 0x11 : 0x01, curCmd, curCmd != 0 ? Math.Max(0, r.RecordsAffected) : 0);
                    }
                }
            }
            catch (Exception e)
            {
                string msg = e.Message.Replace("\r\n", ": ").Replace("\n", ": ");
                Func<string, bool> has = t => msg.IndexOf(t, StringComparison.OrdinalIgnoreCase) >= 0;
                w.Error(has("UNIQUE constraint") || has("PRIMARY KEY") ? 2627 : has("no such table") ? 208 : has("syntax error") ? 102 : 50000, msg);
                w.Done(doneToken, 0x03, 0, 0);
            }
        }

        static long WriteRows(SqliteDataReader r, TokenWriter w)
        {
            int n = r.FieldCount;
            var isInt = new bool[n];
            w.Write((byte)0x81);
            w.Write((ushort)n);
            for (int i = 0; i < n; i++)
            {
                string type = (r.GetDataTypeName(i) ?? "").ToUpperInvariant();
                isInt[i] = type == "INT" || type == "INTEGER" || (type.Length == 0 && r.GetFieldType(i) == typeof(long));
                w.Write(0);
                w.Write((ushort)0x0001);
                w.Write(isInt[i] ? new byte[] { 0x26, 4 } : new byte[] { 0xE7, 0x40, 0x1F });
                if (!isInt[i])
                    w.Write(TokenWriter.Collation);
                w.BVarChar(r.GetName(i) ?? "");
            }
            long rows = 0;
            for (; r.Read(); rows++)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < n; i++)
                {
                    object v = Value(r, i);
                    if (isInt[i])
                    {
                        int? iv = null;
                        try { iv = v is DBNull ? (int?)null : Convert.ToInt32(v, CultureInfo.InvariantCulture); } catch { }
                        w.Write((byte)(iv.HasValue ? 4 : 0));
                        if (iv.HasValue)
                            w.Write(iv.Value);
                    }
                    else if (v is DBNull)
                        w.Write((ushort)0xFFFF);
                    else
                    {
                        string s = v is DateTime ? ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(v, CultureInfo.InvariantCulture);
                        byte[] b = Encoding.Unicode.GetBytes(s);
                        w.Write((ushort)b.Length);
                        w.Write(b);
                    }
                }
            }
            return rows;
        }

        static object Value(SqliteDataReader r, int i)
        {
            if (r.IsDBNull(i))
                return DBNull.Value;
            try { return r.GetValue(i); } catch { }
            try { return r.GetString(i); } catch { return DBNull.Value; }
        }

        static bool IsWord(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '@' || c == '#' || c == '$';

        static int QuoteEnd(string s, int i)
        {
            int j = s.IndexOf(s[i] == '[' ? ']' : s[i], i + 1);
            return j < 0 ? s.Length - 1 : j;
        }

        static List<string> Split(string sql)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            string prevWord = "";
            int depth = 0;
            for (int i = 0; i < sql.Length; i++)
            {
                char c = sql[i], next = i + 1 < sql.Length ? sql[i + 1] : '\0';
                if (c == '\'' || c == '"' || c == '[')
                {
                    int j = QuoteEnd(sql, i);
                    sb.Append(sql, i, j - i + 1);
                    i = j;
                    prevWord = "";
                }
                else if ((c == '-' && next == '-') || (c == '/' && next == '*'))
                {
                    int j = c == '-' ? sql.IndexOf('\n', i) : sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = j < 0 ? sql.Length : c == '-' ? j : j + 1;
                    sb.Append(' ');
                }
                else if (c == ';')
                {
                    Add(list, sb);
                    depth = 0;
                    prevWord = "";
                }
                else if (IsWord(c))
                {
                    int j = i;
                    while (j < sql.Length && IsWord(sql[j]))
                        j++;
                    string word = sql.Substring(i, j - i);
                    if (depth == 0 && StatementStarts.Contains(word) && !NotAfter.Contains(prevWord) && sb.ToString().Trim().Length > 0)
                        Add(list, sb);
                    sb.Append(word);
                    prevWord = word;
                    i = j - 1;
                }
                else
                {
                    depth += c == '(' ? 1 : c == ')' ? -1 : 0;
                    if (!char.IsWhiteSpace(c))
                        prevWord = "";
                    sb.Append(c);
                }
            }
            Add(list, sb);
            return list;
        }

        static void Add(List<string> list, StringBuilder sb)
        {
            string s = sb.ToString().Trim();
            if (s.Length > 0)
                list.Add(s);
            sb.Clear();
        }

        static string Translate(string s)
        {
            var sb = new StringBuilder();
            var pending = new List<int[]>();
            int depth = 0;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                bool wordStart = i == 0 || !IsWord(s[i - 1]);
                Match m;
                if (c == '\'' || c == '"' || c == '[')
                {
                    int j = QuoteEnd(s, i);
                    sb.Append(s, i, j - i + 1);
                    i = j;
                }
                else if ((c == 'N' || c == 'n') && wordStart && i + 1 < s.Length && s[i + 1] == '\'')
                    continue;
                else if ((c == 'S' || c == 's') && wordStart && (m = TopRx.Match(s, i)).Success)
                {
                    sb.Append("SELECT").Append(m.Groups[1].Value).Append(' ');
                    pending.Add(new[] { depth, int.Parse(m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value) });
                    i += m.Length - 1;
                }
                else
                {
                    if (c == '(')
                        depth++;
                    else if (c == ')')
                        CloseTop(sb, pending, depth--);
                    sb.Append(c);
                }
            }
            CloseTop(sb, pending, int.MinValue);
            return sb.ToString();
        }

        static void CloseTop(StringBuilder sb, List<int[]> pending, int depth)
        {
            for (int k = pending.Count - 1; k >= 0; k--)
            {
                if (pending[k][0] != depth && depth != int.MinValue)
                    continue;
                sb.Append(" LIMIT ").Append(pending[k][1]);
                pending.RemoveAt(k);
            }
        }

        string RewriteInsert(string q)
        {
            var m = InsertRx.Match(q);
            if (!m.Success)
                return q;
            string table = m.Groups[1].Value.Trim('[', ']', '"'), cols;
            if (!insertColumns.TryGetValue(table, out cols))
            {
                var names = new List<string>();
                bool identity = false;
                using (var cmd = new SqliteCommand("PRAGMA table_info(\"" + table.Replace("\"", "\"\"") + "\")", conn))
                using (var r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        if (Convert.ToInt64(r["pk"]) > 0 && string.Equals(Convert.ToString(r["type"]), "INTEGER", StringComparison.OrdinalIgnoreCase))
                            identity = true;
                        else
                            names.Add("\"" + Convert.ToString(r["name"]) + "\"");
                    }
                }
                if (names.Count == 0)
                    return q;
                insertColumns[table] = cols = identity ? string.Join(", ", names) : null;
            }
            return cols == null ? q : "INSERT INTO " + m.Groups[1].Value + " (" + cols + ") VALUES (" + q.Substring(m.Index + m.Length);
        }
    }
}
