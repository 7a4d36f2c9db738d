// Part of the stand-in for the Jet OLE DB provider, on SQLite: the few rewrites that make the Jet
// SQL of the program run on SQLite, and Jet's First() aggregate.
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// Translates Jet SQL to SQLite. Outside quoted strings and [names]: DISTINCTROW is dropped
    /// (it only removes rows that repeat a whole source record, which keyed tables do not have),
    /// and each '?' becomes the positional name @pN. SQLite already accepts [names], (((...))),
    /// UNION, &lt;&gt; and a trailing ';'.
    /// </summary>
    internal static class JetSql
    {
        private static readonly Regex DistinctRow = new Regex(@"\bDISTINCTROW\s+", RegexOptions.IgnoreCase);

        internal static string PlaceholderName(int position)
        {
            return "@p" + position;
        }

        internal static string Translate(string sql, out int placeholders)
        {
            StringBuilder result = new StringBuilder(sql.Length + 16);
            int placeholder = 0;
            int start = 0;
            while (start < sql.Length)
            {
                // A plain stretch up to the next quoted string or [name], which stay as written.
                int next = sql.IndexOfAny(new[] { '\'', '"', '[' }, start);
                int end = next < 0 ? sql.Length : next;
                string plain = DistinctRow.Replace(sql.Substring(start, end - start), string.Empty);
                foreach (char c in plain)
                {
                    if (c == '?')
                    {
                        result.Append(PlaceholderName(placeholder++));
                    }
                    else
                    {
                        result.Append(c);
                    }
                }
                if (next < 0)
                {
                    break;
                }
                int close = sql.IndexOf(sql[next] == '[' ? ']' : sql[next], next + 1);
                close = close < 0 ? sql.Length - 1 : close;
                result.Append(sql, next, close - next + 1);
                start = close + 1;
            }
            placeholders = placeholder;
            return result.ToString();
        }

        /// <summary>
        /// Jet's First(expr): the value of expr in the first row of the group, Null included.
        /// </summary>
        [SqliteFunction(Name = "First", Arguments = 1, FuncType = FunctionType.Aggregate)]
        internal sealed class FirstFunction : SqliteFunction
        {
            public override void Step(object[] args, int stepNumber, ref object contextData)
            {
                if (contextData == null)
                {
                    contextData = new[] { args[0] };
                }
            }

            public override object Final(object contextData)
            {
                return contextData == null ? DBNull.Value : ((object[])contextData)[0];
            }
        }
    }
}
