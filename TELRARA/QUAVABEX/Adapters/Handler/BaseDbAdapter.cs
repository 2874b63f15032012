/*
 * Runs SQL data commands against a database connection and returns reader, scalar, non-query or
 * paginated results. Each command goes through GetDataAdapterCommand, where NormalizeCommand fills
 * parameters and placeholders, expands every <%= ... %> block (IfNotNull, Sort, Filter, Table,
 * Column, Key) into SQL text, keeps only the parameters the final text still references, and then
 * applies the derived class's special-character handling. Paginated reads wrap the text in a
 * ROWNUM window and run a second COUNT(*) command to get the total. Table, Column and Key blocks
 * resolve names through a persistence service that is built per call from the tenant registry for
 * the domain. The seven matching regexes are shared statics.
 */
using System;

using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text.RegularExpressions;
using Common.Logging;

using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.QUAVABEX.Common.Domain.Placeholders;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.QUAVABEX.Exceptions;
using TELRARA.Framework.Exceptions;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Domain;
using TELRARA.Framework.Service.Adapters.Validation;
using TELRARA.Framework.Service.Configuration;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Util;
using TELRARA.Persistence.Common.Domain.Mapping;
using TELRARA.Persistence.Common.Domain.Model;
using TELRARA.Persistence.Common.Linq;
using TELRARA.Persistence.Common.Services;
using TELRARA.TenantRegistry.Common.Adapters.Domain;
using TELRARA.TenantRegistry.Common.Adapters.Interfaces;
using Braverex.Localization.Common;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
    /// <summary>
    /// Base for dialect-specific adapters: derived classes supply the SQL fragments for filters,
    /// the special-character handling and validation, while this class owns command normalization,
    /// execution and result shaping.
    /// </summary>
    internal abstract class BaseDbAdapter : Framework.Service.Adapters.Data.BaseDatabaseAdapter, ICommandAdapter, IDbAdapter
    {
        /// <summary>
        /// Matches an inline block such as &lt;%= Sort("NAME", "DESC") %&gt;. The lazy group stops
        /// at the first %&gt;, so group 1 is the block content and two blocks on one line stay
        /// separate.
        /// </summary>
        private static readonly Regex conditionalRegex = new Regex(@"<%=(.+?)%>");
        private static object conditionalRegexLock = new object();

        /// <summary>
        /// Group 1 is the condition operand and group 2 is the text emitted when the condition
        /// holds. Both arguments must be double-quoted and cannot contain a double quote.
        /// </summary>
        private static readonly Regex ifNotNullRegex = new Regex("IfNotNull\\(\"([^\"]*)\",\\s*\"([^\"]*)\"\\)", RegexOptions.IgnoreCase);
        private static object ifNotNullRegexLock = new object();

        /// <summary>
        /// Captures everything up to the first closing parenthesis, so the key=value list of a
        /// Filter block cannot itself contain ')'.
        /// </summary>
        private static readonly Regex filterRegex = new Regex("Filter\\(([^)]+)\\)", RegexOptions.IgnoreCase);
        private static object filterRegexLock = new object();

        private static readonly Regex sortRegex = new Regex("Sort\\(\"([^\"]*)\",\\s*\"([^\"]*)\"\\)", RegexOptions.IgnoreCase);
        private static object sortRegexLock = new object();

        private static readonly Regex tableRegex = new Regex("Table\\(\"([^\"]*)\"\\)", RegexOptions.IgnoreCase);
        private static object tableRegexLock = new object();

        private static readonly Regex columnRegex = new Regex("Column\\(\"([^\"]*)\",\\s*\"([^\"]*)\"\\)", RegexOptions.IgnoreCase);
        private static object columnRegexLock = new object();

        /// <summary>
        /// The third quoted argument is optional. Group 3 is the whole ", \"...\"" part and group 4
        /// is its content, which is why ProcessKey reads group 4.
        /// </summary>
        private static readonly Regex keyRegex = new Regex("Key\\(\"([^\"]*)\",\\s*\"([^\"]*)\"(,\\s*\"([^\"]*)\")?\\)", RegexOptions.IgnoreCase);
        private static object keyRegexLock = new object();

        /// <summary>
        /// Used together with registry in GetPersistenceService to build the model service that
        /// ProcessTable, ProcessColumn and ProcessKey query.
        /// </summary>
        private IDirectPersistenceServiceProvider persistenceService;
        private ITenantRegistryConfigurationAdapterProvider registry;

        #region Abstract methods

        protected abstract string NormalizeSpecialChars(string s);
        /// <summary>
        /// Emits the SQL fragment for a BETWEEN filter. ProcessFilter calls it only after both
        /// value parameters have been found and the second is not DBNull.
        /// </summary>
        protected abstract string BuildBetween(Parameter parameter1, Parameter parameter2, string field);
        protected abstract string BuildIn(Parameter parameter1, string field);
        /// <summary>
        /// p is the comparison operator passed by ProcessFilter: "=", "&gt;" or "&lt;".
        /// </summary>
        protected abstract string BuildOp(Parameter parameter1, string field, string p);
        protected abstract string BuildLike(Parameter parameter1, string field);
        /// <summary>
        /// Receives a connection that Validate has already opened and will close afterwards.
        /// command is null when the caller passed a DataCommand that is not a SqlDataCommand.
        /// </summary>
        protected abstract bool ValidateInternal(DbConnection conn, SecurityToken token, string domain, string versionCode, SqlDataCommand command, ParameterCollection parameters, out ValidationInfo validationInfo);

        #endregion

        #region Properties

        internal IDirectPersistenceServiceProvider PersistenceServiceProvider
        {
            get
            {
                return persistenceService;
            }
            set
            {
                persistenceService = value;
            }
        }

        internal ITenantRegistryConfigurationAdapterProvider TenantRegistryConfigurationAdapterProvider
        {
            get
            {
                return registry;
            }
            set
            {
                registry = value;
            }
        }

        /// <summary>
        /// Each regex getter takes its own lock only while reading the static field. The Match and
        /// Replace calls made on the returned instance run outside that lock.
        /// </summary>
        private static Regex ConditionalRegExp
        {
            get
            {
                lock (conditionalRegexLock)
                {
                    return conditionalRegex;
                }
            }
        }

        private static Regex IfNotNullRegex
        {
            get
            {
                lock (ifNotNullRegexLock)
                {
                    return ifNotNullRegex;
                }
            }
        }

        private static Regex FilterRegex
        {
            get
            {
                lock (filterRegexLock)
                {
                    return filterRegex;
                }
            }
        }

        private static Regex SortRegex
        {
            get
            {
                lock (sortRegexLock)
                {
                    return sortRegex;
                }
            }
        }

        private static Regex TableRegex
        {
            get
            {
                lock (tableRegexLock)
                {
                    return tableRegex;
                }
            }
        }

        private static Regex ColumnRegex
        {
            get
            {
                lock (columnRegexLock)
                {
                    return columnRegex;
                }
            }
        }

        private static Regex KeyRegex
        {
            get
            {
                lock (keyRegexLock)
                {
                    return keyRegex;
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Both providers are required because every Table, Column or Key block needs them to reach
        /// the model. Null arguments are rejected here, before any command runs.
        /// </summary>
        protected BaseDbAdapter(DbAdapterConfiguration configuration, DbAdapterContext context, IDirectPersistenceServiceProvider persistenceServiceProvider, ITenantRegistryConfigurationAdapterProvider tenantRegistryConfigurationAdapterProvider)
            : base(configuration, context)
        {
            ValidationHelper.ValidateNotNullObject(persistenceServiceProvider, "persistenceServiceProvider");
            ValidationHelper.ValidateNotNullObject(tenantRegistryConfigurationAdapterProvider, "tenantRegistryConfigurationAdapterProvider");

            this.PersistenceServiceProvider = persistenceServiceProvider;
            this.TenantRegistryConfigurationAdapterProvider = tenantRegistryConfigurationAdapterProvider;
        }

        #endregion

        #region ICommandAdapter Implementation

        /// <summary>
        /// Entry point for the command pipeline. It validates the arguments, then forwards
        /// context.Handler so DoExecute can report output parameters back to the caller. Any
        /// exception goes through HandleException and is then rethrown with its original stack, so
        /// the caller still sees the failure.
        /// </summary>
        public BaseResult Execute(ExecutionContext context, SecurityToken token, string domain, DataCommand command, ParameterCollection parameters)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            try
            {
                return this.DoExecute(token, domain, command, parameters, context.Handler);
            }
            catch (Exception ex)
            {
                HandleException(ex);
                throw;
            }
        }

        /// <summary>
        /// Only SqlDataCommand and its subclasses are accepted. This covers the paginated, reader,
        /// scalar and non-query variants that DoExecute dispatches on.
        /// </summary>
        public bool CanHandle(DataCommand command)
        {
            ValidationHelper.ValidateNotNullObject(command, "command");
            return command is SqlDataCommand;
        }

        public void PurgeCommandCache(SecurityToken token, string domain, DataCommand command)
        {
            // nothing to do, this command does not use any cache
        }

        public void PurgeDomainCache(SecurityToken token, string domain)
        {
            // nothing to do, this command does not use any cache
        }

        /// <summary>
        /// connectionField is set by the base class's connection handling. Calling this before any
        /// command has opened a connection does nothing.
        /// </summary>
        public void Disconnect()
        {
            if (this.connectionField != null)
            {
                CloseConnection();
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Picks the execution path from the concrete command type. Order matters:
        /// PaginatedReaderSqlDataCommand is tested before ReaderSqlDataCommand so a paginated
        /// command is not run as a plain reader.
        /// </summary>
        protected virtual BaseResult DoExecute(SecurityToken token, string domain, DataCommand command, ParameterCollection parameters, Action<string, object> handler)
        {
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");
            ValidationHelper.ValidateNotNullObject(handler, "handler");

            if (!CanHandle(command))
            {
                throw new InvalidDataCommandException(command);
            }

            SqlDataCommand sqlCommand = command as SqlDataCommand;

            if (command is PaginatedReaderSqlDataCommand)
            {
                // The data query is the wrapped ROWNUM window, but the count below is built from
                // the unwrapped sqlCommand. This way the total covers every matching row, not just
                // the current page.
                SqlDataCommand paginatedCommand = GetPaginatedCommand(token, domain, sqlCommand);
                ParameterHelper.NormalizePagingParams(paginatedCommand.ParameterCollection);

                ReaderResult result = ExecuteReader(token, domain, paginatedCommand, parameters, handler);
                // A second round trip through the same connection. Its scalar value is converted
                // to long and becomes the total row count of the paginated result.
                NonReaderResult countResult = ExecuteNonReader(token, domain, GetCountCommand(token, domain, sqlCommand), parameters, handler);
                return new PaginatedReaderResult(result, ConvertHelper.SafeObjectToLong(countResult.Value));
            }
            else if (command is ReaderSqlDataCommand)
            {
                // Plain readers and scalar or non-query commands also pass through
                // GetPaginatedCommand. That method returns them unchanged unless AddPagingParams
                // asks for first and limit to be added.
                return ExecuteReader(token, domain, GetPaginatedCommand(token, domain, sqlCommand), parameters, handler);
            }
            else if (command is ScalarSqlDataCommand || command is NonQuerySqlDataCommand)
            {
                return ExecuteNonReader(token, domain, GetPaginatedCommand(token, domain, sqlCommand), parameters, handler);
            }
            else
            {
                throw new InvalidDataCommandException(command);
            }
        }

        /// <summary>
        /// Builds the command actually executed. Commands with no paging involved are returned as
        /// they are. Otherwise a new command of the matching kind is created with the same name,
        /// code and case sensitivity, first and limit parameters are added when missing, and the
        /// placeholders are copied over.
        /// </summary>
        public virtual SqlDataCommand GetPaginatedCommand(SecurityToken token, string domain, SqlDataCommand command)
        {
            ValidationHelper.ValidateNotNullObject(command, "command");

            if (!command.AddPagingParams && !(command is PaginatedReaderSqlDataCommand))
            {
                return command;
            }

            SqlDataCommand paginatedCommand = command;

            if (command is PaginatedReaderSqlDataCommand)
            {
                // The inner query keeps rows with rownum < first + limit + 1 and the outer one
                // keeps rn >= first + 1. For example, first = 20 and limit = 10 keeps rows 1..30
                // inside and returns rows 21..30. first therefore counts skipped rows, starting
                // from zero.
                paginatedCommand = new ReaderSqlDataCommand
                {
                    CommandText = "SELECT * FROM (SELECT v.*, ROWNUM rn FROM (" + command.CommandText +
                                  ") v WHERE rownum < :first + :limit + 1) where rn >= :first + 1",
                    CommandType = command.CommandType,
                    Name = command.Name,
                    Code = command.Code,
                    ReturnAliases = command.ReturnAliases,
                    CaseSensitive = command.CaseSensitive
                };
            }
            else if (command is NonQuerySqlDataCommand)
            {
                paginatedCommand = new NonQuerySqlDataCommand
                {
                    CommandText = command.CommandText,
                    CommandType = command.CommandType,
                    Name = command.Name,
                    Code = command.Code,
                    CaseSensitive = command.CaseSensitive
                };
            }
            else if (command is ScalarSqlDataCommand)
            {
                paginatedCommand = new ScalarSqlDataCommand
                {
                    CommandText = command.CommandText,
                    CommandType = command.CommandType,
                    Name = command.Name,
                    Code = command.Code,
                    CaseSensitive = command.CaseSensitive
                };
            }
            else
            {
                // Reader commands that ask for paging parameters keep their own text, so that text
                // must already reference :first and :limit. Otherwise ProcessConditions later
                // drops the added parameters again, because they do not appear in the text.
                paginatedCommand = new ReaderSqlDataCommand
                {
                    CommandText = command.CommandText,
                    ReturnAliases = command.ReturnAliases,
                    CommandType = command.CommandType,
                    Name = command.Name,
                    Code = command.Code,
                    CaseSensitive = command.CaseSensitive
                };
            }

            List<Parameter> parameters = new List<Parameter>(command.Parameters);

            // The name check ignores case, so an existing "FIRST" parameter prevents a second
            // "first" from being added.
            Parameter firstParameter = parameters.Where(x => string.Compare(x.Name, "first", StringComparison.InvariantCultureIgnoreCase) == 0).FirstOrDefault();
            if (firstParameter == null)
            {
                parameters.Add(new Parameter("first", ParameterType.btype_integer));
            }

            Parameter limitParameter = parameters.Where(x => string.Compare(x.Name, "limit", StringComparison.InvariantCultureIgnoreCase) == 0).FirstOrDefault();
            if (limitParameter == null)
            {
                parameters.Add(new Parameter("limit", ParameterType.btype_integer));
            }

            paginatedCommand.AddParameters(parameters);
            paginatedCommand.AddPlaceholders(command.Placeholders);

            return paginatedCommand;
        }

        /// <summary>
        /// Wraps the original text in SELECT COUNT(*) and forces CommandType.Text, so this only
        /// works when the original command is a query text and not a stored procedure name. The
        /// parameters and placeholders are copied so the same binds and substitutions apply as in
        /// the data query.
        /// </summary>
        public SqlDataCommand GetCountCommand(SecurityToken token, string domain, SqlDataCommand command)
        {
            ValidationHelper.ValidateNotNullObject(command, "command");

            ScalarSqlDataCommand countCommand = new ScalarSqlDataCommand
            {
                Code = command.Code,
                Name = command.Name,
                CommandText = "SELECT COUNT(*) FROM (" + command.CommandText + ") v",
                CommandType = CommandType.Text,
                CaseSensitive = command.CaseSensitive
            };

            countCommand.AddParameters(command.Parameters);
            countCommand.AddPlaceholders(command.Placeholders);

            return countCommand;
        }

        /// <summary>
        /// The text is lower-cased first, so the check for rownum, :first and :limit ignores case.
        /// It only tests whether the substrings are present, not how they are used.
        /// </summary>
        protected virtual bool PaginationQueryFound(string cmd)
        {
            ValidationHelper.ValidateNotNullString(cmd, "cmd");
            cmd = cmd.ToLower();
            return cmd.Contains("rownum") && cmd.Contains(":first") && cmd.Contains(":limit");
        }

        public virtual ReaderResult ExecuteReader(SecurityToken token, string domain, SqlDataCommand command, ParameterCollection parameters, Action<string, object> handler)
        {
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            // Both the adapter and the command are disposed when the result is returned. The
            // DataTable stays usable because it belongs to the local DataSet, not to the adapter.
            using (DbDataAdapter da = CreateDataAdapter())
            {
                // versionCode is passed as null, so any model lookup during normalization works
                // without a version.
                using (DbCommand dc = this.GetDataAdapterCommand(token, domain, null, command, parameters))
                {
                    da.SelectCommand = dc;
                    // Fill names the first result table "Table" by default. This mapping makes it
                    // land as "ITEMS", the name read back when the result is built.
                    da.TableMappings.Add("Table", "ITEMS");

                    LogHelper.Debug(Logger, LocManager.LogsDebug.D1900001, dc.CommandText);

                    foreach (DbParameter dbParameter in dc.Parameters)
                    {
                        LogHelper.Debug(Logger, string.Format(LocManager.LogsDebug.D1900002, dbParameter.ParameterName, dbParameter.DbType, dbParameter.Direction.ToString(), dbParameter.Value != null ? dbParameter.Value.ToString() : "NULL"));
                    }

                    DataSet ds = new DataSet();
                    // The connection is opened after the command is built, and with the command's
                    // case-sensitivity flag.
                    OpenConnection(command.CaseSensitive);
                    da.Fill(ds);

                    if (command.ReturnAliases != null)
                    {
                        // The aliases replace column names by position, not by name.
                        UpdateDataSet(ds, command.ReturnAliases);
                    }

                    return new ReaderResult(command.Code, ds.Tables["ITEMS"]);
                }
            }
        }

        /// <summary>
        /// Renames, in every table, the first aliases.Length columns to the upper-cased aliases.
        /// For example, aliases {"id", "name"} turn columns 0 and 1 into ID and NAME. Each table
        /// needs at least as many columns as there are aliases, otherwise the column indexer
        /// throws.
        /// </summary>
        protected virtual void UpdateDataSet(DataSet ds, string[] aliases)
        {
            ValidationHelper.ValidateNotNullObject(ds, "ds");
            ValidationHelper.ValidateNotNullObject(aliases, "aliases");

            foreach (DataTable table in ds.Tables)
            {
                for (int i = 0; i < aliases.Length; i++)
                {
                    table.Columns[i].ColumnName = aliases[i].ToUpper();
                }
            }
        }

        /// <summary>
        /// Returns a modified copy and leaves the input DataSet untouched. Only tables with rows
        /// are changed, and only columns where no row has a value. A string column gets an empty
        /// string in row 0. Any other column type is replaced, at the same ordinal, by a string
        /// column whose default and row-0 value are empty.
        /// </summary>
        protected virtual DataSet UpdateDataSetNullValues(DataSet ds)
        {
            ValidationHelper.ValidateNotNullObject(ds, "dataset");

            //nullValue Fix !!!!
            DataSet dsTmp = ds.Copy();

            List<DataColumn> colorsNull = new List<DataColumn>();
            foreach (DataTable table in dsTmp.Tables)
            {
                if (table.Rows.Count > 0)
                {
                    colorsNull.Clear();

                    foreach (DataColumn column in table.Columns)
                    {
                        // The column name is bracketed in the filter expression so names with
                        // spaces or reserved words still parse. An empty Select result means every
                        // row holds null in this column.
                        if (table.Select(string.Format("[{0}] is not null", column.ColumnName)).Length == 0)
                        {
                            // Non-string columns are collected in a list because removing columns
                            // while enumerating table.Columns would break the enumeration.
                            if (!column.DataType.Equals(typeof(String)))
                            {
                                colorsNull.Add(column);
                            }
                            else
                            {
                                table.Rows[0][column] = string.Empty;
                            }
                        }
                    }

                    foreach (DataColumn column in colorsNull)
                    {
                        // The ordinal is taken before removal so SetOrdinal can put the
                        // replacement column back in the same position.
                        int ordinal = table.Columns.IndexOf(column);
                        table.Columns.Remove(column);

                        DataColumn colTmp = table.Columns.Add(column.ColumnName, typeof(string));
                        colTmp.DefaultValue = string.Empty;
                        colTmp.SetOrdinal(ordinal);
                        table.Rows[0][column.ColumnName] = string.Empty;
                    }
                }
            }

            // AcceptChanges marks the row edits made above as committed, so the copy carries no
            // pending changes.
            dsTmp.AcceptChanges();
            return dsTmp;
        }

        /// <summary>
        /// Scalar commands return their first value. Every other command returns the affected-row
        /// count from ExecuteNonQuery. The parameters in the result are the command's
        /// ParameterCollection after normalization, so only parameters still referenced in the
        /// final text are there for output values to land in.
        /// </summary>
        public virtual NonReaderResult ExecuteNonReader(SecurityToken token, string domain, SqlDataCommand command, ParameterCollection parameters, Action<string, object> handler)
        {
            using (DbCommand dc = this.GetDataAdapterCommand(token, domain, null, command, parameters))
            {
                OpenConnection(command.CaseSensitive);
                LogHelper.Debug(Logger, LocManager.LogsDebug.D1900003, dc.CommandText);

                // executes query using the appropriate method
                object result = null;
                NonReaderResult dataResult;
                if (command is ScalarSqlDataCommand)
                {
                    result = dc.ExecuteScalar();
                    dataResult = new ScalarResult(command.Code, result, command.ParameterCollection);
                }
                else
                {
                    result = dc.ExecuteNonQuery();
                    dataResult = new NonQueryResult(command.Code, result, command.ParameterCollection);
                }

                // Output values are only readable after execution, so this must run after
                // ExecuteScalar or ExecuteNonQuery.
                ProcessNonReaderResult(dataResult, dc.Parameters, handler);
                return dataResult;
            }
        }

        /// <summary>
        /// For each output, input-output or return-value database parameter that has a same-named
        /// entry in the result, the converted value is stored on that entry and the handler is
        /// called with the upper-cased name and the raw provider value. Output parameters with no
        /// matching entry are skipped and the handler is not called for them.
        /// </summary>
        protected virtual void ProcessNonReaderResult(NonReaderResult result, DbParameterCollection parameters, Action<string, object> handler)
        {
            ParameterCollection resultParameters = result.Parameters;
            Parameter p;
            foreach (DbParameter dbParam in parameters)
            {
                if (dbParam.Direction == ParameterDirection.InputOutput || dbParam.Direction == ParameterDirection.Output || dbParam.Direction == ParameterDirection.ReturnValue)
                {
                    if (resultParameters.TryGetParameterByName(dbParam.ParameterName, out p))
                    {
                        p.Value = GetReturnValue(dbParam.Value);
                        handler(dbParam.ParameterName.ToUpper(), dbParam.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Interprets a command result as a truth value. Null and DBNull are false, strings go
        /// through SafeStringToBool, and Int32, Double and Decimal are true when non-zero. Any
        /// other type, including other numeric types such as Int64, falls through to true.
        /// </summary>
        public virtual bool IsPositive(object result)
        {
            if (result == null)
            {
                return false;
            }
            else if (Convert.IsDBNull(result))
            {
                return false;
            }
            else if (result is string)
            {
                return ConvertHelper.SafeStringToBool(result as string);
            }
            else if (result is Int32)
            {
                return (Int32)result != 0;
            }
            else if (result is Double)
            {
                return (Double)result != 0;
            }
            else if (result is Decimal)
            {
                return (Decimal)result != 0;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Normalizes the given command in place, then builds the provider command from the
        /// rewritten text and filtered parameters. Because the text is rewritten, passing the same
        /// SqlDataCommand a second time processes text whose blocks have already been expanded.
        /// </summary>
        protected virtual DbCommand GetDataAdapterCommand(SecurityToken token, string domain, string versionCode, SqlDataCommand command, ParameterCollection parameters)
        {
            ValidationHelper.ValidateNotNullObject(command, "command");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            NormalizeCommand(token, domain, versionCode, command, parameters);

            if (command.CommandType == CommandType.StoredProcedure)
            {
                return GetStoredProcCommand(command.CommandText, command.Parameters);
            }
            else if (command.CommandType == CommandType.Text)
            {
                return GetSqlStringCommand(command.CommandText, command.Parameters);
            }
            else
            {
                // Only stored procedures and plain text are supported. For example,
                // CommandType.TableDirect ends here.
                throw new DataCommandTypeNotSupportedException(command.CommandType);
            }
        }

        /// <summary>
        /// The order of steps matters. Placeholders are built from the parameter values (a null
        /// value becomes an empty string) and applied first, so the &lt;%= %&gt; blocks are
        /// evaluated on text with substitutions already made. Conditions are processed before
        /// special characters are normalized, so the normalization sees the final SQL.
        /// </summary>
        protected virtual void NormalizeCommand(SecurityToken token, string domain, string versionCode, SqlDataCommand command, ParameterCollection parameters)
        {
            // filling parameters, just to make sure everything is filled.
            command.FillParameters(parameters);

            // preparing placeholders
            NameValueCollection placeholders = new NameValueCollection();
            parameters.ForEach(param => placeholders.Add(param.Name, ((param.Value ?? string.Empty).ToString())));
            command.FillPlaceholders(placeholders);

            // replacing placehold, if any
            command.ApplyPlaceholders();

            // Processing conditions
            this.ProcessConditions(token, domain, versionCode, command);

            // Normalize SpecialChars
            this.NormalizeSpecialChars(command);
        }

        /// <summary>
        /// After expanding the blocks, rebuilds the command's parameter list so it holds only
        /// parameters whose ":name" still appears in the text as a whole token. A parameter used
        /// only inside an IfNotNull block whose condition was false is therefore dropped. Empty
        /// text skips all of this and leaves both text and parameters unchanged.
        /// </summary>
        protected virtual void ProcessConditions(SecurityToken token, string domain, string versionCode, SqlDataCommand command)
        {
            if (string.IsNullOrEmpty(command.CommandText))
            {
            }
            else
            {
                ProcessCommandText(token, domain, versionCode, command);

                ParameterCollection parameters = new ParameterCollection();

                foreach (Parameter param in command.ParameterCollection)
                {
                    string placeholder = ":" + param.Name;

                    // A match counts only when the next character is not a letter, digit or
                    // underscore, or when the match ends the text. For example, for parameter id
                    // in "a = :id_x AND b = :id", the first hit is followed by '_' and skipped,
                    // and the second hit ends the text, so id is kept.
                    int indexStart = command.CommandText.IndexOf(placeholder, StringComparison.InvariantCultureIgnoreCase);
                    while (indexStart > -1)
                    {
                        int indexEnd = indexStart + placeholder.Length;
                        if (indexEnd < command.CommandText.Length)
                        {
                            char tmp = command.CommandText[indexEnd];
                            if (!Char.IsLetterOrDigit(tmp) && tmp != '_')
                            {
                                parameters.Add(param);
                                // break stops after the first valid occurrence, so a parameter
                                // used several times is still added only once.
                                break;
                            }
                        }
                        else
                        {
                            parameters.Add(param);
                            break;
                        }
                        indexStart = command.CommandText.IndexOf(placeholder, indexEnd, StringComparison.InvariantCultureIgnoreCase);
                    }
                }

                command.ParameterCollection = parameters;
            }
        }

        private void NormalizeSpecialChars(SqlDataCommand command)
        {
            command.CommandText = NormalizeSpecialChars(command.CommandText);
        }

        /// <summary>
        /// A single context, holding one persistence service for the domain, serves every block in
        /// the text. The handlers are tried in a fixed order and the first to return true supplies
        /// the replacement. A block that none of them recognises is left in the text unchanged.
        /// </summary>
        protected virtual void ProcessCommandText(SecurityToken token, string domain, string versionCode, SqlDataCommand command)
        {
            // get the default values
            ProcessCommandContext context = new ProcessCommandContext(token,
                                                                      domain,
                                                                      versionCode,
                                                                      GetPersistenceService(domain));

            // Each <%= %> match is replaced by the string the lambda returns.
            command.CommandText = ConditionalRegExp.Replace(command.CommandText, v =>
            {
                if (v.Groups.Count != 2)
                {
                    return v.Value;
                }

                string content = v.Groups[1].Value.Trim();

                string result;
                if (ProcessIfNull(context, command, content, out result))
                {
                    return result;
                }
                if (ProcessSort(context, command, content, out result))
                {
                    return result;
                }
                if (ProcessFilter(context, command, content, out result))
                {
                    return result;
                }
                if (ProcessTable(context, command, content, out result))
                {
                    return result;
                }
                if (ProcessColumn(context, command, content, out result))
                {
                    return result;
                }
                if (ProcessKey(context, command, content, out result))
                {
                    return result;
                }

                return v.Value;
            });
        }

        protected virtual bool ProcessIfNull(ProcessCommandContext context, SqlDataCommand command, string s, out string result)
        {
            result = "";

            Match match = IfNotNullRegex.Match(s);
            if (match.Success)
            {
                string param = match.Groups[1].Value;
                string text = match.Groups[2].Value;

                if (string.IsNullOrEmpty(param) || param == "''")
                {
                    result = "";
                    return true;
                }

                if (param.StartsWith(":"))
                {
                    Parameter p = command.ParameterCollection.GetParameterByName(param.Substring(1));
                    // For example, IfNotNull(":dept", "AND dept = :dept") with dept = 5 emits "AND
                    // dept = :dept". With dept null it emits an empty string, and
                    // ProcessConditions then also drops :dept from the parameters.
                    if (p != null && p.Value != null && !Convert.IsDBNull(p.Value) && p.Value.ToString().ToLower() != "null")
                    {
                        result = text;
                        return true;
                    }
                    else
                    {
                        result = "";
                        return true;
                    }
                }
                else if (param.StartsWith("@") && param.EndsWith("@"))
                {
                    Placeholder p = command.PlaceholdersCollection.GetPlaceholderByName(param.Substring(1, param.Length - 2));
                    if (p != null && p.Value != null && !Convert.IsDBNull(p.Value) && p.Value.ToString().ToLower() != "null")
                    {
                        result = text;
                        return true;
                    }
                    else
                    {
                        result = "";
                        return true;
                    }
                }
                else
                {
                    result = text;
                    return true;
                }
            }

            return false;
        }

        protected virtual bool ProcessSort(ProcessCommandContext context, SqlDataCommand command, string s, out string result)
        {
            result = "";

            Match match = SortRegex.Match(s);
            if (match.Success)
            {
                string sort = match.Groups[1].Value;
                string dir = match.Groups[2].Value ?? "ASC";

                if (string.IsNullOrEmpty(sort) || sort == "''")
                {
                    result = "";
                    return true;
                }

                if (sort.StartsWith(":"))
                {
                    Parameter p = command.ParameterCollection.GetParameterByName(sort.Substring(1));
                    if (p != null && p.Value != null && !Convert.IsDBNull(p.Value) && p.Value.ToString().ToLower() != "null")
                    {
                        result = this.BuildSortBy(p.Value.ToString(), dir);
                        return true;
                    }
                    else
                    {
                        result = "";
                        return true;
                    }
                }
                else if (sort.StartsWith("@") && sort.EndsWith("@"))
                {
                    Placeholder p = command.PlaceholdersCollection.GetPlaceholderByName(sort.Substring(1, sort.Length - 2));
                    if (p != null && p.Value != null && !Convert.IsDBNull(p.Value) && p.Value.ToString().ToLower() != "null")
                    {
                        result = this.BuildSortBy(sort, dir);
                        return true;
                    }
                    else
                    {
                        result = "";
                        return true;
                    }
                }
                else
                {
                    result = this.BuildSortBy(sort, dir);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Puts the sort text and direction into the SQL exactly as given.
        /// </summary>
        protected string BuildSortBy(string sort, string dir)
        {
            ValidationHelper.ValidateNotNullObject(sort, "sort");
            ValidationHelper.ValidateNotNullObject(dir, "dir");

            return string.Format(" ORDER BY {0} {1}", sort, dir);
        }

        /// <summary>
        /// Turns a Filter block into a dialect-specific condition. The arguments are
        /// comma-separated key=value pairs, with keys and values trimmed and upper-cased. OPTION,
        /// VALUE1 and FIELD are required, otherwise false is returned and the block is left in the
        /// text. For example, Filter(option=:opt, value1=:v, field=name) with opt = "GREATER" calls
        /// BuildOp(v, "NAME", "&gt;").
        /// </summary>
        protected virtual bool ProcessFilter(ProcessCommandContext context, SqlDataCommand command, string s, out string result)
        {
            result = "";

            Match match = FilterRegex.Match(s);
            if (match.Success)
            {
                string filter = match.Groups[1].Value;

                string[] option = filter.Split(',');

                Dictionary<string, string> flags = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string o in option)
                {
                    string[] keyValue = o.Split('=');
                    // A pair without exactly one '=' is ignored, and a repeated key keeps its last
                    // value.
                    if (keyValue.Length != 2)
                        continue;

                    string key = keyValue[0].Trim().ToUpper();
                    string value = keyValue[1].Trim().ToUpper();

                    flags[key] = value;
                }

                if (!flags.ContainsKey("OPTION"))
                {
                    return false;
                }
                string option_name = flags["OPTION"];
                // The leading ':' is trimmed so the option can be written as ":opt" or "opt". Note
                // the name has already been upper-cased.
                Parameter optionParameter = command.ParameterCollection.GetParameterByName(option_name.Trim(new char[] { ':' }));

                if (!flags.ContainsKey("VALUE1"))
                {
                    return false;
                }
                string value_name = flags["VALUE1"];
                Parameter valueParameter = command.ParameterCollection.GetParameterByName(value_name.Trim(new char[] { ':' }));

                if (!flags.ContainsKey("FIELD"))
                {
                    return false;
                }
                string field_name = flags["FIELD"];
                if (string.IsNullOrEmpty(field_name))
                {
                    return false;
                }

                // When the option value is not a string or VALUE1 is DBNull, the method reaches
                // the final return true with an empty result, so the whole filter disappears from
                // the SQL.
                if (optionParameter.Value is string && !(valueParameter.Value is DBNull))
                {
                    // An option string that does not parse as a SearchOption falls back to EQUAL.
                    switch (ConvertHelper.SafeStringToEnum<SearchOption>((string)optionParameter.Value, SearchOption.EQUAL))
                    {
                        case SearchOption.LIKE:
                            result = this.BuildLike(valueParameter, field_name);
                            return true;
                        case SearchOption.EQUAL:
                            result = this.BuildOp(valueParameter, field_name, "=");
                            return true;
                        case SearchOption.GREATER:
                            result = this.BuildOp(valueParameter, field_name, ">");
                            return true;
                        case SearchOption.LESS:
                            result = this.BuildOp(valueParameter, field_name, "<");
                            return true;
                        case SearchOption.IN:
                            result = this.BuildIn(valueParameter, field_name);
                            return true;
                        case SearchOption.BETWEEN:
                            if (!flags.ContainsKey("VALUE2"))
                            {
                                return false;
                            }
                            string value_name2 = flags["VALUE2"];
                            Parameter valueParameter2 = command.ParameterCollection.GetParameterByName(value_name2.Trim(new char[] { ':' }));
                            // A DBNull second bound returns true with an empty result, so a
                            // BETWEEN missing its upper value removes the filter.
                            if (valueParameter2.Value is DBNull)
                            {
                                return true;
                            }
                            result = this.BuildBetween(valueParameter, valueParameter2, field_name);
                            return true;
                        default:
                            return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps a model entity name to its physical table name through the domain model. Any lookup
        /// exception is swallowed and the block becomes an empty string. An empty or '' argument
        /// also yields an empty string.
        /// </summary>
        protected virtual bool ProcessTable(ProcessCommandContext context, SqlDataCommand command, string s, out string result)
        {
            result = "";

            Match match = TableRegex.Match(s);
            if (match.Success)
            {
                string table = match.Groups[1].Value;
                if (string.IsNullOrEmpty(table) || table == "''")
                {
                    result = "";
                    return true;
                }

                try
                {
                    result = context.Model.GetDataObjectName(table);
                }
                catch (Exception)
                {
                    result = "";
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Maps an entity and property pair to its physical column name. Either argument being
        /// empty or '', or any lookup exception, yields an empty string.
        /// </summary>
        protected virtual bool ProcessColumn(ProcessCommandContext context, SqlDataCommand command, string s, out string result)
        {
            result = "";

            Match match = ColumnRegex.Match(s);
            if (match.Success)
            {
                string table = match.Groups[1].Value;
                string column = match.Groups[2].Value;

                if (string.IsNullOrEmpty(table) || table == "''")
                {
                    result = "";
                    return true;
                }
                else if (string.IsNullOrEmpty(column) || column == "''")
                {
                    result = "";
                    return true;
                }

                try
                {
                    result = context.Model.GetDataColumnName(table, column);
                }
                catch (Exception)
                {
                    result = "";
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Resolves the column that backs an association of an entity. The optional third argument
        /// selects the mapping mode: when it is absent the mode is null, and when it does not parse
        /// it falls back to Deep.
        /// </summary>
        protected virtual bool ProcessKey(ProcessCommandContext context, SqlDataCommand command, string s, out string result)
        {
            result = "";

            Match match = KeyRegex.Match(s);
            if (match.Success)
            {
                string entity = match.Groups[1].Value;
                string association = match.Groups[2].Value;
                string mappingMode = match.Groups[4].Value;

                if (string.IsNullOrEmpty(entity) || entity == "''")
                {
                    result = "";
                    return true;
                }
                else if (string.IsNullOrEmpty(association) || association == "''")
                {
                    result = "";
                    return true;
                }

                try
                {
                    MappingMode? mode = null;
                    if (!string.IsNullOrEmpty(mappingMode))
                        mode = ConvertHelper.SafeStringToEnum<MappingMode>(mappingMode, MappingMode.Deep);

                    result = context.Model.GetDataColumnNameByAssociation(entity, association, mode);
                }
                catch (Exception)
                {
                    result = "";
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Invalid commands, unsupported command types and missing parameters are let through
        /// without calling the base handling. Execute rethrows them all the same.
        /// </summary>
        protected override void HandleException(Exception exception)
        {
            if (!(exception is InvalidDataCommandException) &&
                !(exception is DataCommandTypeNotSupportedException) &&
                !(exception is ParameterNotFoundException))
            {
                base.HandleException(exception);
            }
        }

        /// <summary>
        /// Creates a new installation and persistence service on every call. ProcessCommandText
        /// calls this once per command.
        /// </summary>
        protected virtual IDirectPersistenceService GetPersistenceService(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            return PersistenceServiceProvider.Create(TenantRegistryConfigurationAdapterProvider.CreateInstallationByDomain(domain));
        }

        /// <summary>
        /// Uses its own connection, opened from the configured connection string, rather than the
        /// adapter's shared connection. The finally block closes it even when ValidateInternal
        /// throws, and the using block disposes it.
        /// </summary>
        public bool Validate(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters, out ValidationInfo validationInfo)
        {
            using (DbConnection conn = this.ProviderFactory.CreateConnection())
            {
                conn.ConnectionString = Configuration.ConnectionString;
                conn.Open();
                try
                {
                    return ValidateInternal(conn, token, domain, versionCode, command as SqlDataCommand, parameters, out validationInfo);
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Runs the full normalization and returns the resulting SQL text without executing it. The
        /// command passed in is rewritten in the same way as for execution.
        /// </summary>
        public virtual string Resolve(SecurityToken token, string domain, string versionCode, DataCommand command, ParameterCollection parameters)
        {
            DbCommand result = this.GetDataAdapterCommand(token, domain, versionCode, command as SqlDataCommand, parameters);
            return result.CommandText;
        }

        #endregion
    }
}
