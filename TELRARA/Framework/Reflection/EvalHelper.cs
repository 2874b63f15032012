using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;

namespace TELRARA.Framework.Reflection
{
    /// <summary>
    /// Evaluates expressions over a context of named values.
    /// </summary>
    public static class EvalHelper
    {
        /// <summary>
        /// Quoted strings are matched as a whole first, so names inside string literals are never
        /// replaced. Dotted names such as COMMAND.PARAMETER are matched as one name.
        /// </summary>
        private static readonly Regex NameRegex = new Regex(@"'[^']*'|[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)*");

        /// <summary>
        /// Evaluates an expression over a context. An expression that names a context value (e.g. "DOMAIN" or
        /// "COMMAND.PARAMETER", case-insensitive) yields that value; otherwise the context values it names are put in
        /// as literals and the expression is computed as an arithmetic, comparison or boolean expression
        /// (e.g. "AMOUNT * 2", "COUNT > 0 AND ACTIVE = true").
        /// </summary>
        /// <param name="expression">The expression.</param>
        /// <param name="context">The context values by name.</param>
        /// <param name="value">The value of the expression.</param>
        /// <returns><c>true</c> if the expression could be evaluated; otherwise <c>false</c>.</returns>
        public static bool Eval(string expression, Dictionary<string, object> context, out object value)
        {
            value = null;

            if (String.IsNullOrEmpty(expression) || context == null)
            {
                return false;
            }

            // When the whole expression names a context value, that value is returned as is, of
            // any type, without being computed.
            string name = expression.Trim();
            if (TryGetContextValue(context, name, out value))
            {
                return true;
            }

            bool failed = false;
            string computable = NameRegex.Replace(name, match =>
            {
                object item;
                // Names missing from the context, such as AND or true, are left as written for
                // DataTable to interpret.
                if (match.Value.StartsWith("'") || !TryGetContextValue(context, match.Value, out item))
                {
                    return match.Value;
                }

                string literal;
                if (!TryGetLiteral(item, out literal))
                {
                    // A context value of an unsupported type cannot become a literal, so the whole
                    // evaluation fails.
                    failed = true;
                    return match.Value;
                }

                return literal;
            });

            if (failed)
            {
                return false;
            }

            try
            {
                using (DataTable table = new DataTable())
                {
                    // Invariant locale keeps numeric and date literals culture-independent.
                    // Example: context {AMOUNT=2.5} and "amount * 2" becomes "2.5 * 2", which
                    // computes to 5.
                    table.Locale = CultureInfo.InvariantCulture;
                    object result = table.Compute(computable, null);
                    // A DBNull result becomes null.
                    value = result is DBNull ? null : result;
                    return true;
                }
            }
            catch (Exception)
            {
                // Any syntax or evaluation error gives false with a null value, not an exception.
                value = null;
                return false;
            }
        }

        private static bool TryGetContextValue(Dictionary<string, object> context, string name, out object value)
        {
            // The name is tried exactly, then upper-cased. So lookups are case-insensitive only
            // for context keys stored in upper case.
            return context.TryGetValue(name, out value) || context.TryGetValue(name.ToUpperInvariant(), out value);
        }

        private static bool TryGetLiteral(object item, out string literal)
        {
            literal = null;

            if (item == null || item is DBNull)
            {
                literal = "NULL";
            }
            else if (item is string || item is char || item is Guid)
            {
                // Single quotes are doubled, as DataTable string literals require. Example: O'Neil
                // becomes 'O''Neil'.
                literal = "'" + item.ToString().Replace("'", "''") + "'";
            }
            else if (item is bool)
            {
                literal = (bool)item ? "true" : "false";
            }
            else if (item is DateTime)
            {
                // DataTable date literals go between # signs. Example: 5 March 2024 14:30 becomes
                // #03/05/2024 14:30:00#.
                literal = "#" + ((DateTime)item).ToString("MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture) + "#";
            }
            else if (item is byte || item is sbyte || item is short || item is ushort || item is int || item is uint
                     || item is long || item is ulong || item is float || item is double || item is decimal)
            {
                literal = Convert.ToString(item, CultureInfo.InvariantCulture);
            }

            return literal != null;
        }
    }
}
