// Stand-in for ODP.NET (Oracle.DataAccess), which no registry serves, over Npgsql and PostgreSQL:
// OracleCommand. A StoredProcedure command named N runs SELECT * FROM n(p => @p, ...) with its Input and InputOutput
// parameters, fills Output, InputOutput and ReturnValue parameters from the result columns of the same name and
// fetches every refcursor before the call's transaction ends. A Text command runs on PostgreSQL after OracleSql's
// rewrites; ALTER SESSION does nothing; the dbms_sql parse block is carried out with PREPARE.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Npgsql;
using Oracle.DataAccess.Types;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleCommand : DbCommand
    {
        private readonly OracleParameterCollection parameters = new OracleParameterCollection();
        private OracleConnection connection;

        public OracleCommand()
        {
            CommandType = CommandType.Text;
            CommandTimeout = 30;
        }

        public bool BindByName { get; set; }
        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbParameterCollection DbParameterCollection { get { return parameters; } }
        protected override DbTransaction DbTransaction { get; set; }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { connection = (OracleConnection)value; }
        }

        /// <summary>
        /// Does nothing in this stub, unlike ODP.NET, which tries to cancel the running command.
        /// </summary>
        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter()
        {
            return new OracleParameter();
        }

        public override int ExecuteNonQuery()
        {
            int affected;
            Execute(false, out affected);
            return affected;
        }

        public override object ExecuteScalar()
        {
            using (DbDataReader reader = ExecuteReader())
            {
                return reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
            }
        }

        /// <summary>
        /// Rows of a text command; for a procedure, the rows of its RefCursor outputs in parameter order.
        /// </summary>
        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            int affected;
            List<DataTable> tables = Execute(true, out affected);
            // The connection is closed at once, once every row is already in memory, whereas
            // ADO.NET's CloseConnection closes it only when the reader is closed.
            if ((behavior & CommandBehavior.CloseConnection) != 0) connection.Close();
            return new OracleDataReader(tables.ToArray(), affected);
        }

        private List<DataTable> Execute(bool wantRows, out int affected)
        {
            if (connection == null) throw new InvalidOperationException("Connection must be set.");
            string text = CommandText ?? "";
            affected = -1;
            try
            {
                if (CommandType == CommandType.StoredProcedure) return ExecuteProcedure(text);
                if (OracleSql.IsAlterSession(text))
                {
                    affected = 0;
                    return new List<DataTable>();
                }
                if (OracleSql.IsParseBlock(text))
                {
                    ExecuteParseBlock();
                    return new List<DataTable>();
                }
                return ExecuteText(text, wantRows, out affected);
            }
            catch (NpgsqlException ex)
            {
                throw OracleException.From(ex);
            }
        }

        private List<DataTable> ExecuteText(string text, bool wantRows, out int affected)
        {
            using (NpgsqlCommand command = NewCommand(OracleSql.Translate(text, name => "@" + name)))
            {
                bool outputs = false;
                foreach (OracleParameter parameter in parameters)
                {
                    if (parameter.IsInput) command.Parameters.Add(parameter.ToNpgsql());
                    if (parameter.Direction != ParameterDirection.Input) outputs = true;
                }
                var tables = new List<DataTable>();
                if (!wantRows && !outputs)
                {
                    affected = command.ExecuteNonQuery();
                    return tables;
                }
                using (NpgsqlDataReader reader = command.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0) tables.Add(Load(reader));
                    }
                    while (reader.NextResult());
                    affected = reader.RecordsAffected;
                }
                if (outputs) SetOutputs(tables.Count > 0 && tables[0].Rows.Count > 0 ? tables[0].Rows[0] : null, null);
                return tables;
            }
        }

        private List<DataTable> ExecuteProcedure(string name)
        {
            var sql = new StringBuilder("SELECT * FROM ").Append(name.Trim().ToLowerInvariant()).Append('(');
            using (NpgsqlCommand command = NewCommand(null))
            {
                foreach (OracleParameter parameter in parameters)
                {
                    if (!parameter.IsInput) continue;
                    if (command.Parameters.Count > 0) sql.Append(", ");
                    sql.Append(parameter.PgName).Append(" => @").Append(parameter.PgName);
                    command.Parameters.Add(parameter.ToNpgsql());
                }
                command.CommandText = sql.Append(')').ToString();

                // A refcursor can only be fetched inside the transaction that opened it, so a call
                // made without an open transaction runs in a local one, committed only after
                // SetOutputs has fetched every cursor.
                NpgsqlTransaction local = connection.Transaction == null ? connection.Npgsql.BeginTransaction() : null;
                try
                {
                    DataTable result;
                    using (NpgsqlDataReader reader = command.ExecuteReader())
                    {
                        result = Load(reader);
                    }
                    var cursors = new List<DataTable>();
                    SetOutputs(result.Rows.Count > 0 ? result.Rows[0] : null, cursors);
                    if (local != null) local.Commit();
                    return cursors;
                }
                catch
                {
                    if (local != null && !local.IsCompleted)
                    {
                        try { local.Rollback(); } catch (Exception) { }
                    }
                    throw;
                }
                finally
                {
                    if (local != null) local.Dispose();
                }
            }
        }

        /// <summary>
        /// Fills the Output, InputOutput and ReturnValue parameters from the columns of the same name;
        /// for a procedure (<paramref name="cursors"/> given), fetches each RefCursor output's rows.
        /// </summary>
        private void SetOutputs(DataRow row, List<DataTable> cursors)
        {
            foreach (OracleParameter parameter in parameters)
            {
                if (parameter.Direction == ParameterDirection.Input) continue;
                object value = DBNull.Value;
                if (row != null && row.Table.Columns.Contains(parameter.PgName))
                {
                    value = row[parameter.PgName];
                }
                else if (cursors != null)
                {
                    throw new OracleException(string.Format("function {0} has no OUT parameter named {1}", CommandText, parameter.PgName), null);
                }

                if (cursors != null && parameter.OracleDbType == OracleDbType.RefCursor)
                {
                    DataTable rows = value is string ? Fetch((string)value) : null;
                    if (rows != null) cursors.Add(rows);
                    parameter.Value = new OracleRefCursor(rows);
                }
                else
                {
                    parameter.SetOutput(value);
                }
            }
        }

        private DataTable Fetch(string portal)
        {
            string quoted = "\"" + portal.Replace("\"", "\"\"") + "\"";
            using (NpgsqlCommand command = NewCommand("FETCH ALL FROM " + quoted + "; CLOSE " + quoted))
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                return Load(reader);
            }
        }

        /// <summary>
        /// The dbms_sql parse block: PREPARE the :v_sql statement (inside a savepoint when a transaction is open)
        /// and set :v_Result (1 valid, 0 not), :v_ErrorCode (the SQLSTATE) and :v_ErrorMessage (the message).
        /// </summary>
        private void ExecuteParseBlock()
        {
            int index = parameters.IndexOf("v_sql");
            object statement = index < 0 ? null : parameters[index].Value;
            string sql = statement is OracleClob ? ((OracleClob)statement).Value : statement as string;
            decimal result = 1;
            string code = null, message = null;
            if (string.IsNullOrWhiteSpace(sql))
            {
                result = 0;
                code = "42601";
                message = "invalid SQL statement";
            }
            else if (OracleSql.IsPreparable(sql))
            {
                int binds;
                string prepared = OracleSql.ForPrepare(sql, out binds);
                bool savepoint = connection.Transaction != null;
                try
                {
                    if (savepoint) Run("SAVEPOINT oracle_parse");
                    Run("PREPARE oracle_parse AS " + prepared);
                    Run("DEALLOCATE oracle_parse");
                    if (savepoint) Run("RELEASE SAVEPOINT oracle_parse");
                }
                catch (PostgresException ex)
                {
                    if (savepoint) Run("ROLLBACK TO SAVEPOINT oracle_parse");
                    // The types of unbound placeholders are not known at parse time: not an error of the statement.
                    if (binds == 0 || (ex.SqlState != "42P18" && ex.SqlState != "42725"))
                    {
                        result = 0;
                        code = ex.SqlState;
                        message = ex.MessageText;
                    }
                }
            }

            foreach (OracleParameter parameter in parameters)
            {
                string name = parameter.PgName;
                if (name == "v_result") parameter.SetOutput(result);
                else if (name == "v_errorcode") parameter.SetOutput(code);
                else if (name == "v_errormessage") parameter.SetOutput(message);
            }
        }

        private void Run(string sql)
        {
            using (NpgsqlCommand command = NewCommand(sql))
            {
                command.ExecuteNonQuery();
            }
        }

        private NpgsqlCommand NewCommand(string sql)
        {
            return new NpgsqlCommand(sql, connection.Npgsql) { CommandTimeout = CommandTimeout };
        }

        /// <summary>
        /// Reads the current result into a table. All-lower-case column names (unquoted in PostgreSQL)
        /// are upper-cased as Oracle names them.
        /// </summary>
        private static DataTable Load(NpgsqlDataReader reader)
        {
            var table = new DataTable();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                string name = reader.GetName(i);
                if (name == name.ToLowerInvariant()) name = name.ToUpperInvariant();
                string unique = name;
                for (int n = 1; table.Columns.Contains(unique); n++) unique = name + n;
                table.Columns.Add(unique, reader.GetFieldType(i));
            }
            var values = new object[reader.FieldCount];
            while (reader.Read())
            {
                reader.GetValues(values);
                table.Rows.Add(values);
            }
            return table;
        }
    }
}
