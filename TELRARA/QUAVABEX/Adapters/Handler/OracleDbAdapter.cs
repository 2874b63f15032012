/*
 * Supplies the Oracle-specific parts of the database adapter: ODP.NET commands that bind
 * parameters by name, the Oracle provider factory, and the mapping of parameter types to Oracle
 * types. The Build methods turn filter parameters into WHERE fragments with the literal values
 * written inline. Each one splits a comma-separated value, formats every piece through
 * GetQuotedValue according to the parameter's type, and returns " AND ( ... ) ", or an empty
 * string when nothing is left. ValidateInternal checks a generated statement by running the
 * context's PL/SQL validation block on the server and reading the outcome from output parameters.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;

using TELRARA.QUAVABEX.Common.Domain.Model;

using TELRARA.TenantRegistry.Common.Adapters.Interfaces;

using TELRARA.Persistence.Common.Services;

using TELRARA.Framework.Service.Adapters.Data;
using TELRARA.Framework.Service.Adapters.Validation;

using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Domain;

using TELRARA.Framework.Service.Parameters;

using TELRARA.Framework.Util;

using Braverex.Localization.Common;

using Oracle.DataAccess.Client;
using Oracle.DataAccess.Types;


namespace TELRARA.QUAVABEX.Adapters.Handler
{
    internal class OracleDbAdapter : BaseDbAdapter
    {
        public OracleDbAdapter(DbAdapterConfiguration configuration, DbAdapterContext context, IDirectPersistenceServiceProvider persistenceServiceProvider, ITenantRegistryConfigurationAdapterProvider tenantRegistryConfigurationAdapterProvider)
            : base(configuration, context, persistenceServiceProvider, tenantRegistryConfigurationAdapterProvider)
        {
        }

        public override DbCommand CreateCommand()
        {
            // ODP.NET binds parameters by position unless BindByName is set, so named parameters
            // could otherwise land in the wrong placeholders.
            return new OracleCommand() { BindByName = true };
        }

        public override DbProviderFactory CreateProviderFactory()
        {
            return new OracleClientFactory();
        }

        public override void ConfigureParameterDbType(DbParameter dbParameter, Parameter parameter)
        {
            ValidationHelper.ValidateNotNullObject(dbParameter, "dbParameter");
            ValidationHelper.ValidateNotNullObject(parameter, "parameter");

            OracleParameter oracleParameter = dbParameter as OracleParameter;
            oracleParameter.OracleDbType = parameter.Type.ToOracleDbType();
        }

        #region Where-to-SQL string builders

        /// <summary>
        /// Example: value "ab, %cd%" on NAME as text gives " AND ( NAME LIKE '%ab%' OR NAME LIKE
        /// '%cd%' ) "; each piece loses its own spaces and percent signs, and new ones are added at
        /// both ends.
        /// </summary>
        protected override string BuildLike(Parameter valueParam, string field)
        {
            ValidationHelper.ValidateNotNullObject(valueParam, "valueParam");
            ValidationHelper.ValidateNotNullString(field, "field");

            List<string> pieces = new List<string>();

            string[] parts = ConvertHelper.SafeObjectToString(valueParam.Value).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string part in parts)
            {
                pieces.Add(string.Format("{0} LIKE {1}", field, GetQuotedValue(valueParam.Type, '%' + part.Trim(' ', '%') + '%')));
            }
            if (pieces.Count > 0)
            {
                return " AND ( " + string.Join(" OR ", pieces.ToArray()) + " ) ";
            }

            return "";
        }

        /// <summary>
        /// Example: op "=" and value "1, 2" on a numeric field ID give " AND ( ID = 1 OR ID = 2 )
        /// "; the format places the operator between the field and the value.
        /// </summary>
        protected override string BuildOp(Parameter valueParam, string field, string op)
        {
            ValidationHelper.ValidateNotNullObject(valueParam, "valueParam");
            ValidationHelper.ValidateNotNullString(field, "field");
            ValidationHelper.ValidateNotNullString(op, "op");

            List<string> pieces = new List<string>();

            string[] parts = ConvertHelper.SafeObjectToString(valueParam.Value).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string part in parts)
            {
                pieces.Add(string.Format("{0} {2} {1}", field, GetQuotedValue(valueParam.Type, part.Trim()), op));
            }
            if (pieces.Count > 0)
            {
                return " AND ( " + string.Join(" OR ", pieces.ToArray()) + " ) ";
            }

            return "";
        }

        /// <summary>
        /// Both bounds are quoted with the first parameter's type, and the fragment is empty unless
        /// both trimmed values are non-empty.
        /// </summary>
        protected override string BuildBetween(Parameter value1Param, Parameter value2Param, string field)
        {
            ValidationHelper.ValidateNotNullObject(value1Param, "value1Param");
            ValidationHelper.ValidateNotNullObject(value2Param, "value2Param");
            ValidationHelper.ValidateNotNullString(field, "field");

            string value1 = ConvertHelper.SafeObjectToString(value1Param.Value).Trim();
            string value2 = ConvertHelper.SafeObjectToString(value2Param.Value).Trim();
            if (!string.IsNullOrEmpty(value1) && !string.IsNullOrEmpty(value2))
            {
                return " AND ( " + string.Format(" {0} BETWEEN {1} AND {2} ", field, GetQuotedValue(value1Param.Type, value1), GetQuotedValue(value1Param.Type, value2)) + " ) ";

            }

            return "";
        }

        /// <summary>
        /// Example: text value "a,b" on CODE gives " AND ( CODE IN ('a','b') ) ".
        /// </summary>
        protected override string BuildIn(Parameter valueParam, string field)
        {
            ValidationHelper.ValidateNotNullObject(valueParam, "valueParam");
            ValidationHelper.ValidateNotNullString(field, "field");

            var inClause = ConvertHelper.SafeObjectToString(valueParam.Value).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (inClause.Length > 0)
            {
                return " AND ( " + string.Format("{0} IN ({1})", field, string.Join(",", inClause.Select(c => GetQuotedValue(valueParam.Type, c.Trim())).ToArray())) + " ) ";
            }

            return "";
        }

        #endregion

        #region Value Quoting

        /// <summary>
        /// Empty or null values come back unchanged and unquoted. Text has its single quotes
        /// doubled, so O'Brien becomes 'O''Brien'. Large text is wrapped in to_nclob. A date-time
        /// is lowercased, stripped of every 't' and passed to TO_DATE with the configured format.
        /// Anything else must parse as an invariant-culture decimal, so "1e3" becomes 1000 and
        /// "abc" throws ArgumentException.
        /// </summary>
        protected string GetQuotedValue(ParameterType dbType, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            else if (dbType.IsText)
            {
                return "'" + value.Replace("'", "''") + "'";
            }
            else if (dbType.IsLargeText)
            {
                return string.Format("to_nclob('{0}')", value.Replace("'", "''"));
            }
            else if (dbType.IsDateTime)
            {
                return string.Format("TO_DATE('{0}', '{1}')", value.ToLower().Replace("t", "").Replace("'", "''"), GetDateTimeFormat());
            }
            else
            {
                decimal number;
                if (!decimal.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    throw new ArgumentException(string.Format("Value '{0}' is not a valid numeric value.", value), "value");
                }
                return number.ToString(CultureInfo.InvariantCulture); // numeric quoted with single-quotas causes error, that's why no single-quotas setting for numerics
            }
        }

        protected string GetDateTimeFormat()
        {
            // The OracleDateTimeFormat app setting overrides the default format used by TO_DATE.
            return ConfigurationManager.AppSettings["OracleDateTimeFormat"] ?? "YYYY-MM-DD HH24:MI:SS";
        }
        #endregion

        public override bool IsPositive(object result)
        {
            return ParameterHelper.OracleIsPositive(result);
        }

        protected override string NormalizeSpecialChars(string s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }
            else
            {
                // Example: "a\r\nb" becomes "a\n\nb"; null or empty input becomes an empty string.
                return s.Replace("\r\n", "\n\n");
            }
        }

        /// <summary>
        /// Argument checks run outside the try and can throw. Any exception inside it is recorded
        /// as an error item and returns false, so a failed validation attempt reports the statement
        /// as invalid.
        /// </summary>
        protected override bool ValidateInternal(DbConnection conn, SecurityToken token, string domain, string versionCode, SqlDataCommand command, ParameterCollection parameters, out ValidationInfo validationInfo)
        {
            ValidationHelper.ValidateNotNullObject(conn, "conn");
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullObject(domain, "domain");
            ValidationHelper.ValidateNotNullObject(command, "command");

            validationInfo = new ValidationInfo();

            try
            {
                // Builds the same command the adapter would run, so the SQL text checked is the
                // final generated text.
                DbCommand dataAdapterCommand = base.GetDataAdapterCommand(token, domain, versionCode, command, parameters);
                OracleCommand dbCommand = this.ProviderFactory.CreateCommand() as OracleCommand;
                dbCommand.Connection = conn as OracleConnection;
                dbCommand.CommandText = base.Context.ValidateSqlStatement;
                dbCommand.CommandType = CommandType.Text;
                dbCommand.BindByName = true;

                // The statement text is bound as a large-text parameter, so long statements are
                // not cut to a short string size.
                OracleDatabaseAdapterHelper.AddLargeTextParam(dbCommand, "v_sql", dataAdapterCommand.CommandText);

                OracleParameter paramErrorCode = OracleDatabaseAdapterHelper.AddDbParam(dbCommand, "v_errorcode", OracleDbType.NVarchar2, 255, "", ParameterDirection.Output);
                OracleParameter paramErrorMessage = OracleDatabaseAdapterHelper.AddDbParam(dbCommand, "v_errormessage", OracleDbType.NClob, 0, "", ParameterDirection.Output);
                OracleParameter paramResult = OracleDatabaseAdapterHelper.AddDbParam(dbCommand, "v_result", OracleDbType.Decimal, 0, null, ParameterDirection.Output);

                dbCommand.ExecuteNonQuery();

                var result = ConvertHelper.SafeObjectToInt(((OracleDecimal)paramResult.Value).Value);
                // The default block sets 1 when parsing succeeds and 0 with the Oracle error code
                // and message when it fails.
                if (result != 1) // not valid
                {
                    string errorCode = ((OracleString)paramErrorCode.Value).Value;
                    // The message is read from a CLOB output, so long Oracle error texts are not
                    // truncated.
                    string errorMessage = ((OracleClob)paramErrorMessage.Value).Value;

                    validationInfo.AddItem(string.Format(LocManager.Exceptions.Validate_DbAdapter_ErrorOccuredDuringSqlCompilation, errorCode, errorMessage), ValidationItemType.Error, string.Format(LocManager.General.Title_RuleWithPl, command.Name));
                }

                return result == 1;
            }
            catch (Exception ex)
            {
                validationInfo.AddItem(string.Format("Unhandled exception occured during validation: {0}", ex.Message), ValidationItemType.Error, string.Format(LocManager.General.Title_RuleWithPl, command.Name));
                return false;
            }
        }
    }
}
