namespace TELRARA.Framework.Service.Adapters.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;

    using TELRARA.Framework.Service.Parameters;

    /// <summary>
    /// Database adapter
    /// </summary>
    public interface IDatabaseAdapter
    {              
        /// <summary>
        /// Start transaction
        /// </summary>
        void StartTransaction();
 
        /// <summary>
        /// Commit transaction
        /// </summary>
        void CommitTransaction();

        /// <summary>
        /// Rollback transaction
        /// </summary>
        void RollbackTransaction();

        /// <summary>
        /// Gets connection string without password
        /// </summary>
        /// <param name="connectionString">Native ADO connection string</param>
        /// <returns>Connection string without password</returns>
        string GetConnectionStringWithoutPassword(string connectionString);

        /// <summary>
        /// Release allocated connection.
        /// </summary>
        void CloseConnection();

        /// <summary>
        /// Gets the provider factory.
        /// </summary>
        /// <returns>Provider factory.</returns>
        DbProviderFactory CreateProviderFactory();        
 
        /// <summary>
        /// Creates the command.
        /// </summary>
        /// <returns>Creates the command object.</returns>
        DbCommand CreateCommand();

        /// <summary>
        /// Creates the connection.
        /// </summary>
        /// <returns>Creates the connection.</returns>
        DbConnection CreateConnection();

        /// <summary>
        /// Creates the data adapter.
        /// </summary>
        /// <returns>Creates the data adapter.</returns>
        DbDataAdapter CreateDataAdapter();

        /// <summary>
        /// Creates the parameter.
        /// </summary>
        /// <returns>Creates the parameter.</returns>
        DbParameter CreateParameter();

        /// <summary>
        /// Gets the command
        /// </summary>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns>
        /// The command
        /// </returns>
        DbCommand GetCommand(CommandType commandType, string commandText);
        
        /// <summary>
        /// Creates command by specified command type
        /// </summary>
        /// <param name="commandType">Type of the command.</param>
        /// <param name="commandText">The command text.</param>
        /// <returns>
        /// The command
        /// </returns>
        DbCommand CreateCommandByCommandType(CommandType commandType, string commandText);

        /// <summary>
        /// Gets the stored proc command
        /// </summary>
        /// <param name="storedProcedureName">Name of the stored procedure.</param>
        /// <param name="parameters">Parameters</param>
        /// <returns>Command</returns>
        DbCommand GetStoredProcCommand(string storedProcedureName, IEnumerable<Parameter> parameters);

        /// <summary>
        /// Gets the stored proc command
        /// </summary>
        /// <param name="storedProcedureName">Name of the stored procedure.</param>
        /// <returns>Command</returns>
        DbCommand GetStoredProcCommand(string storedProcedureName);

        /// <summary>
        /// Gets the SQL string command
        /// </summary>
        /// <param name="query">The query.</param>
        /// <param name="parameters">Query parameters.</param>
        /// <returns>
        /// Command
        /// </returns>
        DbCommand GetSqlStringCommand(string query, IEnumerable<Parameter> parameters);

        /// <summary>
        /// Gets the SQL string command
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns>
        /// Command
        /// </returns>
        DbCommand GetSqlStringCommand(string query);
        
        /// <summary>
        /// Wires up the parameters for a command with the specified parameter collection            
        /// </summary>
        /// <param name="command">The command to add the parameters to</param>
        /// <param name="parameters">The parameters to add to the command</param>
        void AddCommandParameters(DbCommand command, IEnumerable<Parameter> parameters);                         

        /// <summary>
        /// Assigns (fills) parameter values against database and replaces placeholders
        /// </summary>
        /// <param name="command">Command.</param>
        /// <param name="parameters">Parameters.</param>
        void AssignParameterValues(DbCommand command, IEnumerable<Parameter> parameters);

        /// <summary>
        /// Sets the parameter value.
        /// </summary>
        /// <param name="dbParameter">The db parameter.</param>
        /// <param name="parameter">The parameter.</param>
        void SetParameterValue(DbParameter dbParameter, Parameter parameter);
        
        /// <summary>
        /// Converts parameter value
        /// </summary>
        /// <param name="dbParameter">The parameter</param>
        /// <param name="parameter">Parameter metadata</param>
        /// <returns>converted value</returns>
        object ConvertParameterValue(DbParameter dbParameter, Parameter parameter);                

        /// <summary>
        /// Builds parameter name for custom DBMS
        /// </summary>
        /// <param name="name">Name.</param>
        /// <returns>name for custom DBMS</returns>
        string BuildParameterName(string name);

        /// <summary>
        /// Get command separator
        /// </summary>
        /// <returns>command separator</returns>
        string GetCommandSeparator();

        /// <summary>
        /// Configure parameter (name, direction, DB value, DB type)
        /// </summary>
        /// <param name="dbParameter">DB parameter</param>
        /// <param name="parameter">Parameter</param>
        void ConfigureParameter(DbParameter dbParameter, Parameter parameter);

        /// <summary>
        /// Configure parameter type
        /// </summary>
        /// <param name="dbParameter">DB parameter</param>
        /// <param name="parameter">Parameter</param>
        void ConfigureParameterDbType(DbParameter dbParameter, Parameter parameter);

        /// <summary>
        /// Gets return value type (e.g. for def (out) parameter DbType has to be set)
        /// </summary>
        /// <param name="x">Object</param>
        /// <returns>return value</returns>
        Type GetReturnValueType(Object x);


        /// <summary>
        /// Gets type of value of DB specific type like Oracle.DataAccess.Types.OracleDecimal
        /// </summary>
        /// <param name="x">Object</param>
        /// <returns>return value</returns>
        Type GetSpecificReturnValueType(Object x);

        /// <summary>
        /// Gets return value (value of return variable)
        /// </summary>
        /// <param name="x">Object</param>
        /// <returns>return value</returns>
        Object GetReturnValue(Object x);

        /// <summary>
        /// Gets the parameter for DB specific type like Oracle.DataAccess.Types.OracleDecimal
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>specific return value</returns>
        object GetSpecificReturnValue(object parameter);

        /// <summary>
        /// Check if object is simple type (Int16/32/64/Single/Double/Boolean/Char/String/Decimal/Byte/SByte/UInt16/UInt32/UInt64)
        /// </summary>
        /// <param name="x">Object</param>
        /// <returns>if object is simple type</returns>
        bool IsSimpleType(object x);
    }
}
