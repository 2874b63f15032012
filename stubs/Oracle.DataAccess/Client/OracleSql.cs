// Stand-in for ODP.NET (Oracle.DataAccess), which no registry serves, over Npgsql and PostgreSQL:
// rewrites of the Oracle SQL that the project's code builds into PostgreSQL's.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace Oracle.DataAccess.Client
{
    internal static class OracleSql
    {
        // The ROWNUM paging that the QUAVABEX BaseDbAdapter.GetPaginatedCommand wraps around a reader command.
        private const string PagingPrefix = "SELECT * FROM (SELECT v.*, ROWNUM rn FROM (";
        private const string PagingSuffix = ") v WHERE rownum < :first + :limit + 1) where rn >= :first + 1";

        private static readonly Regex alterSession = new Regex(@"^\s*ALTER\s+SESSION\b", RegexOptions.IgnoreCase);

        // Statements that dbms_sql.parse would run rather than only parse, and that PREPARE cannot take.
        private static readonly Regex notPreparable = new Regex(@"^\s*(CREATE|ALTER|DROP|TRUNCATE|GRANT|REVOKE|COMMENT|RENAME|BEGIN|DECLARE|CALL|LOCK|ANALYZE)\b", RegexOptions.IgnoreCase);

        /// <summary>
        /// ALTER SESSION (the NLS settings of the case sensitivity statements): PostgreSQL has no session
        /// equivalent of NLS_SORT/NLS_COMP, so the statement is accepted and does nothing.
        /// </summary>
        internal static bool IsAlterSession(string sql)
        {
            return alterSession.IsMatch(sql);
        }

        /// <summary>
        /// The anonymous block of the QUAVABEX OracleDbAdapterProvider that validates :v_sql with dbms_sql.parse.
        /// </summary>
        internal static bool IsParseBlock(string sql)
        {
            return sql.IndexOf("dbms_sql.parse", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        internal static bool IsPreparable(string sql)
        {
            return !notPreparable.IsMatch(sql);
        }

        /// <summary>
        /// Rewrites a text command: ROWNUM paging to row_number()/LIMIT, to_nclob to text, TO_DATE to to_timestamp
        /// (an Oracle DATE keeps the time), and each :name bind placeholder outside literals, quoted names and
        /// comments to what <paramref name="bind"/> returns for the lower-cased name.
        /// </summary>
        internal static string Translate(string sql, Func<string, string> bind)
        {
            if (sql.StartsWith(PagingPrefix, StringComparison.Ordinal) && sql.EndsWith(PagingSuffix, StringComparison.Ordinal))
            {
                string inner = sql.Substring(PagingPrefix.Length, sql.Length - PagingPrefix.Length - PagingSuffix.Length);
                sql = "SELECT * FROM (SELECT v.*, row_number() OVER () AS rn FROM (" + inner
                    + ") v LIMIT :first + :limit) v WHERE rn >= :first + 1";
            }

            var result = new StringBuilder(sql.Length + 16);
            int i = 0;
            while (i < sql.Length)
            {
                char c = sql[i];
                int end;
                if (c == '\'' || c == '"')
                {
                    end = i + 1;
                    while (true)
                    {
                        end = sql.IndexOf(c, end);
                        if (end < 0) { end = sql.Length; break; }
                        if (end + 1 < sql.Length && sql[end + 1] == c) { end += 2; continue; }
                        end++;
                        break;
                    }
                }
                else if (c == '-' && At(sql, i + 1) == '-')
                {
                    end = sql.IndexOf('\n', i);
                    end = end < 0 ? sql.Length : end;
                }
                else if (c == '/' && At(sql, i + 1) == '*')
                {
                    end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? sql.Length : end + 2;
                }
                else if (c == ':' && At(sql, i + 1) == ':')
                {
                    end = i + 2;
                }
                else if (c == ':' && IsNameStart(At(sql, i + 1)))
                {
                    end = NameEnd(sql, i + 1);
                    result.Append(bind(sql.Substring(i + 1, end - i - 1).ToLowerInvariant()));
                    i = end;
                    continue;
                }
                else if (IsNameStart(c))
                {
                    end = NameEnd(sql, i);
                    string word = sql.Substring(i, end - i);
                    if (NextNonSpace(sql, end) == '(' && PreviousNonSpace(sql, i) != '.')
                    {
                        if (word.Equals("to_nclob", StringComparison.OrdinalIgnoreCase)) word = "text";
                        else if (word.Equals("to_date", StringComparison.OrdinalIgnoreCase)) word = "to_timestamp";
                    }
                    result.Append(word);
                    i = end;
                    continue;
                }
                else
                {
                    end = i + 1;
                }
                result.Append(sql, i, end - i);
                i = end;
            }
            return result.ToString();
        }

        /// <summary>
        /// Rewrites the statement for PREPARE: bind placeholders become $1, $2... in order of first use.
        /// </summary>
        internal static string ForPrepare(string sql, out int bindCount)
        {
            var names = new List<string>();
            string translated = Translate(sql, name =>
            {
                int index = names.IndexOf(name);
                if (index < 0) { names.Add(name); index = names.Count - 1; }
                return "$" + (index + 1);
            });
            bindCount = names.Count;
            return translated;
        }

        private static char At(string s, int i)
        {
            return i < s.Length ? s[i] : '\0';
        }

        private static bool IsNameStart(char c)
        {
            return char.IsLetter(c) || c == '_';
        }

        private static int NameEnd(string s, int i)
        {
            while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '$' || s[i] == '#')) i++;
            return i;
        }

        private static char NextNonSpace(string s, int i)
        {
            while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
            return At(s, i);
        }

        private static char PreviousNonSpace(string s, int i)
        {
            i--;
            while (i >= 0 && char.IsWhiteSpace(s[i])) i--;
            return i < 0 ? '\0' : s[i];
        }
    }
}
