namespace TELRARA.Framework.Service.Adapters.Data {
	using System;
	using TELRARA.Framework.Service.Adapters.Domain;
	using TELRARA.Framework.Service.Adapters.Interfaces;
	using TELRARA.Framework.Service.Exceptions;
	using TELRARA.Framework.Service.Parameters;
	using TELRARA.Framework.Util;
	using Common.Logging;
	using Braverex.Localization.Common;
	using Oracle.DataAccess.Client;
	using Oracle.DataAccess.Types;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.Xml;
	using System.Xml.Linq;

	/// <summary>
	/// Base implementation of a database adapter
	/// </summary>
	public abstract class BaseDatabaseAdapter : IDatabaseAdapter
	{
		/// <summary>
		/// TOTAL CONNECTION INSTANCE COUNT
		/// USE LOCK OBJECT
		/// </summary>
		protected static readonly object totalConnLock = new object( );
		/// <summary>
		/// Both counters are static, so they total across every adapter instance in the process,
		/// not per adapter.
		/// </summary>
		protected static int totalOpenConnectionsField = 0;

		/// <summary>
		/// CONNECTION INSTANCE COUNT
		/// USE LOCK OBJECT
		/// </summary>
		protected static readonly object connLock = new object( );
		protected static int connectionsCountField = 0;

		/// <summary>
		/// Name of the DataTable filled from an Oracle ref cursor; it becomes the element name of
		/// each row in the XML from GetSpecificReturnValue.
		/// </summary>
		protected const string SystemCreatedTableNameRoot = "Table";

		/// <summary>
		/// The logger
		/// </summary>
		protected static readonly object loggerLock = new object( );
		protected static ILog loggerField = LogManager.GetLogger(typeof (BaseDatabaseAdapter));

		/// <summary>
		/// Backing variable for CaseSensitive
		/// </summary>
		private bool? caseSensitiveField;

		/// <summary>
		///   The connection
		/// </summary>
		protected DbConnection connectionField;

		/// <summary>
		///   The transaction
		/// </summary>
		protected DbTransaction transactionField;

		/// <summary>
		///   The provider
		/// </summary>
		protected DbProviderFactory providerFactoryField;

		#region Constants

		/// <summary>
		///   It's the string length
		/// </summary>
		protected const int STRING_LENGTH = 255;

		/// <summary>
		/// DOMAIN_LENGTH
		/// </summary>
		protected const int DOMAIN_LENGTH = 255;

		/// <summary>
		/// TENANT_LENGTH
		/// </summary>
		protected const int TENANT_LENGTH = 255;

		/// <summary>
		/// COMPONENT_LENGTH
		/// </summary>
		protected const int COMPONENT_LENGTH = 255;

		/// <summary>
		/// URL_LENGTH
		/// </summary>
		protected const int URL_LENGTH = 1024;
		#endregion Constants

		/// <summary>
		/// Backing variable for Configuration
		/// </summary>
		private DbAdapterConfiguration configurationField;

		/// <summary>
		/// Gets the provider factory.
		/// </summary>
		/// <value>The provider factory.</value>
		public abstract DbProviderFactory CreateProviderFactory( );

		/// <summary>
		/// USE LOCK OBJECT
		/// </summary>
		protected static int TotalConnectionsCount {
			get {
				lock ( totalConnLock ) {
				return totalOpenConnectionsField;
				}
			}
			set {
				lock ( totalConnLock ) {
					totalOpenConnectionsField = value;
				}
			}
		}

		/// <summary>
		/// USE LOCK OBJECT
		/// </summary>
		protected static int ConnectionsCount {
			get {
				lock ( connLock ) {
					return connectionsCountField;
				}
			}
			set {
				lock ( connLock ) {
					connectionsCountField = value;
				}
			}
		}

		/// <summary>
		/// Gets the logger.
		/// </summary>
		/// <value>The logger.</value>
		protected static ILog Logger {
			get {
				lock ( loggerLock ) {
					return loggerField;
				}
			}
		}

		/// <summary>
		/// Gets or sets the configuration.
		/// </summary>
		/// <value>The configuration.</value>
		public DbAdapterConfiguration Configuration {
			get { return configurationField; }
			set { configurationField = value; }
		}

		/// <summary>
		/// Backing variable for Context
		/// </summary>
		private DbAdapterContext contextField;

		/// <summary>
		/// Gets or sets the context.
		/// </summary>
		public DbAdapterContext Context {
			get { return contextField; }
			set { contextField = value; }
		}

		/// <summary>
		/// True indicates the instance is case sensitive, otherwise insensitive
		/// </summary>
		public bool CaseSensitive {
			// Until set, this reports the Context default. EnsureCaseSensitive reads the backing
			// field instead, so an unset field always counts as not yet applied to the session.
			get { return (caseSensitiveField ?? Context.DefaultCaseSensitivity); }
			set { caseSensitiveField = value; }
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseDatabaseAdapter"/> class.
		/// </summary>
		/// <param name="configuration">The configuration.</param>
		protected BaseDatabaseAdapter(DbAdapterConfiguration configuration) {
			ValidationHelper.ValidateNotNullObject(configuration, "configuration");
			this.Configuration = configuration;
			// Without a supplied context a default one is used; CaseSensitive and the connection
			// retry settings read from it.
			Context            = new DbAdapterContext( );
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="BaseDatabaseAdapter"/> class.
		/// </summary>
		/// <param name="configuration">The configuration.</param>
		/// <param name="context">The context.</param>
		protected BaseDatabaseAdapter(DbAdapterConfiguration configuration, DbAdapterContext context) {
			ValidationHelper.ValidateNotNullObject(configuration, "configuration");
			ValidationHelper.ValidateNotNullObject(context,       "context");
			this.Configuration = configuration;
			Context            = context;
		}

		/// <summary>
		/// Gets the provider factory.
		/// </summary>
		/// <value>The provider factory.</value>
		protected DbProviderFactory ProviderFactory {
			get {
				// Created once per adapter on first use, then reused for every command,
				// connection, parameter and builder.
				if ( providerFactoryField == null ) {
					providerFactoryField = CreateProviderFactory( );
				}

				return providerFactoryField;
			}
		}

		/// <summary>
		/// Create a transaction to identify all database operations.
		/// </summary>
		public virtual void StartTransaction( ) {
			// Opens or reuses the connection before beginning. One transaction is allowed per
			// adapter, so a second start without a commit or rollback throws.
			if ( transactionField == null ) {
				OpenConnection( );
				transactionField = connectionField.BeginTransaction( );
			}
			else {
				throw new TransactionException("Transaction already started");
			}
		}

		/// <summary>
		///   Commits this transaction.
		/// </summary>
		public virtual void CommitTransaction( ) {
			// The finally clears the transaction and closes and disposes the connection even when
			// a check or Commit throws, so the adapter holds neither afterwards.
			try {
				if ( transactionField == null ) {
					throw new TransactionException("Transaction not started");
				}

				if ( ( connectionField == null )
					|| ( connectionField.State != ConnectionState.Open ) ) {
					throw new TransactionException("Connection is not opened");
				}

				transactionField.Commit( );
				transactionField.Dispose( );
			}
			finally {
				transactionField = null;
				if ( connectionField != null ) {
					connectionField.Close( );
					connectionField.Dispose( );
					connectionField = null;
					ConnectionsCount--;
				}
			}
		}

		/// <summary>
		///   Rollbacks this transaction.
		/// </summary>
		public virtual void RollbackTransaction( ) {
			// As in CommitTransaction, the finally always leaves the adapter without a transaction
			// or a connection, whether or not Rollback succeeded.
			try {
				if ( transactionField == null ) {
					throw new TransactionException("Transaction not started");
				}

				if ( ( connectionField == null )
					|| ( connectionField.State != ConnectionState.Open ) ) {
					throw new TransactionException("Connection is not opened");
				}

				transactionField.Rollback( );
				transactionField.Dispose( );
				ConnectionsCount--;
			}
			finally {
				transactionField = null;
				if ( connectionField != null ) {
					connectionField.Close( );
					connectionField.Dispose( );
					connectionField = null;
				}
			}
		}

		/// <summary>
		/// Gets the connection.
		/// </summary>
		/// <returns></returns>
		protected virtual DbConnection GetConnection( ) {
			// Opens nothing; callers must have gone through OpenConnection or StartTransaction
			// first.
			if ( connectionField == null ) {
				throw new TransactionException("Connection is not opened");
			}

			return connectionField;
		}

		/// <summary>
		/// Ensures the connection state by checking if it's not null if it's null we will open a new connection.
		/// </summary>
		/// <param name="connectionString">The connection string.</param>
		/// <returns>
		/// We return a valid instance of a connection (state may be anything)
		/// </returns>
		protected virtual DbConnection EnsureConnection(string connectionString) {

			var start = DateTime.Now;

			LogHelper.Debug(Logger,
			                LocManager.LogsDebug.D2200001,
			                GetConnectionStringWithoutPassword(connectionString));

			// Only creates and configures the object; it stays closed until OpenConnection. An
			// existing connection is reused as is, and connectionString is then only logged, not
			// applied.
			if ( connectionField == null ) {
				LogHelper.Debug(Logger,
				                LocManager.LogsDebug.D2200002,
				                GetConnectionStringWithoutPassword(connectionString));
				connectionField                  = CreateConnection( );
				connectionField.ConnectionString = connectionString;
			}

			LogHelper.Debug(Logger,
				LocManager.LogsDebug.D2200003,
				GetConnectionStringWithoutPassword(connectionString),
				DateTime.Now.Subtract(start).TotalSeconds,
				ConnectionsCount.ToString(),
				connectionField.State);

			return connectionField;
		}

		/// <summary>
		/// Gets the connection string without password.
		/// </summary>
		/// <param name="connectionString">The connection string.</param>
		/// <returns></returns>
		public virtual string GetConnectionStringWithoutPassword(string connectionString) {
			ValidationHelper.ValidateNotNullString(connectionString, "connectionString");
			// Parsed through the provider's builder so the password is masked wherever it sits in
			// the string; if there was no Password key, one is added holding the mask. The log
			// entries here use this so no password is written.
			DbConnectionStringBuilder builder = ProviderFactory.CreateConnectionStringBuilder();
			builder.ConnectionString          = connectionString;
			builder["Password"]               = "****";

			return builder.ConnectionString;
		}

		/// <summary>
		///   Gets the transaction.
		/// </summary>
		/// <returns></returns>
		protected virtual DbTransaction GetTransaction( ) {
			if ( transactionField == null ) {
				throw new TransactionException("Transaction is not started");
			}

			return transactionField;
		}

		/// <summary>
		///   Opens the connection.
		/// </summary>
		/// <returns></returns>
		protected virtual DbConnection OpenConnection( ) {
			return OpenConnection(Configuration.ConnectionString);
		}

		/// <summary>
		///   Opens the connection.
		/// </summary>
		/// <param name="caseSensitivity"></param>
		/// <returns></returns>
		protected virtual DbConnection OpenConnection(bool caseSensitivity) {
			return OpenConnection(Configuration.ConnectionString,
			                      caseSensitivity);
		}

		/// <summary>
		///   Opens the connection.
		/// </summary>
		/// <param name="connectionString"></param>
		/// <returns></returns>
		protected virtual DbConnection OpenConnection(string connectionString) {
			return OpenConnection(connectionString,
			                      Context.DefaultCaseSensitivity);
		}

		/// <summary>
		/// Opens the connection.
		/// </summary>
		/// <param name="connectionString">The connection string.</param>
		/// <param name="caseSensitivity"></param>
		/// <returns></returns>
		/// <exception cref="TransactionException"></exception>
		protected virtual DbConnection OpenConnection(string connectionString,
			bool caseSensitivity) {

			EnsureConnection(connectionString);

			try {

				// An already open connection was counted when it was opened, so only the session
				// case setting is checked and ConnectionsCount stays the same.
				if ( connectionField.State == ConnectionState.Open ) {
					LogHelper.Debug(Logger, LocManager.LogsDebug.D2200004);
					EnsureCaseSensitive(connectionField, caseSensitivity);
				}
				else if ( connectionField.State == ConnectionState.Connecting ) {
					LogHelper.Debug(Logger, LocManager.LogsDebug.D2200005);
					// Waits for at most MaxOpenConnectionAttempt sleeps of
					// TimeoutConnectionAttempt each; for example, 3 attempts sleep at most 3
					// times. A count of 0 or less skips the wait. If the connection never opens,
					// EnsureCaseSensitive throws and the catch below disposes it.
					var attempt = Context.MaxOpenConnectionAttempt;
					while ( ( connectionField.State != ConnectionState.Open )
						&& ( attempt-- > 0 ) ) {
						System.Threading.Thread.Sleep(Context.TimeoutConnectionAttempt);
					}

					EnsureCaseSensitive(connectionField,
					                    caseSensitivity);
					ConnectionsCount++;
				}
				else if (( connectionField.State == ConnectionState.Closed )
					|| ( connectionField.State == ConnectionState.Broken )) {
					LogHelper.Debug(Logger, LocManager.LogsDebug.D2200006);
					connectionField.Open( );
					// Polls the same bounded way after Open. Unlike the Connecting branch, a
					// connection that is still not open here throws explicitly.
					var attempt = Context.MaxOpenConnectionAttempt;
					while ( ( connectionField.State != ConnectionState.Open )
						&& ( attempt-- > 0 ) ) {
						LogHelper.Debug(Logger, LocManager.LogsDebug.D2200007, connectionField.State);
						System.Threading.Thread.Sleep(Context.TimeoutConnectionAttempt);
					}

					if ( connectionField.State != ConnectionState.Open ) {
						throw new TransactionException("Connection can not be opened");
					}

					// The connection is counted only after the session is set up, so a failure
					// before this point leaves ConnectionsCount untouched.
					EnsureCaseSensitive(connectionField,
					                    caseSensitivity);
					ConnectionsCount++;
				}
				else {
					throw new TransactionException("Connection is in invalid state " + connectionField.State);
				}

				return connectionField;
			}
			catch ( Exception ex ) {

				// Any failure, including one from EnsureCaseSensitive, disposes and forgets the
				// connection so the next call starts with a fresh one. throw; keeps the original
				// stack trace.
				LogHelper.Error(Logger, LocManager.LogsError.E2200001, ex.ToString( ));

				if ( connectionField != null ) {
					connectionField.Dispose( );
					connectionField = null;
				}

				throw;
			}
		}

		/// <summary>
		/// Ensures the case sensitive.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <param name="caseSensitivity"></param>
		/// <exception cref="System.InvalidOperationException">Thrown when the connection is not opened</exception>
		protected virtual void EnsureCaseSensitive(DbConnection connection,
			bool caseSensitivity) {
			ValidationHelper.ValidateNotNullObject(connection, "connection");
			// The statements run through this connection, so it must already be open.
			if (connection.State != ConnectionState.Open) {
				throw new InvalidOperationException("Connection must be opened in order to alter session");
			}

			//don't run this if the caseSensitive is the same as the current (no change)
			if ((caseSensitiveField == null)
				|| (caseSensitiveField.Value != caseSensitivity)) {
				// Runs when this instance has never applied a setting, or when the requested one
				// differs; repeating the same value skips the round trip.
				string[] commandsText = GetCommandsForCaseSensitivity(connection,
				                                                      caseSensitivity);

				foreach (string commandText in commandsText) {
					try {
						DbCommand command = CreateCommand();
						command.Connection  = connection;
						command.CommandType = CommandType.Text;
						command.CommandText = commandText;
						// Splitting on ';' leaves empty entries: "A;B;" gives "A", "B" and "".
						// Blank entries are skipped rather than sent.
						if (!string.IsNullOrEmpty(commandText))
							command.ExecuteNonQuery();
					}
					finally {
						// Logged in finally, so the statement reaches the log even when it fails;
						// the exception still propagates and CaseSensitive keeps its old value.
						LogHelper.Debug(Logger, LocManager.LogsDebug.D2200014, commandText);
					}
				}

				// Recorded only after every statement has run.
				CaseSensitive = caseSensitivity;
			}
		}

		/// <summary>
		/// Gets the commands text for case sensitivity.
		/// </summary>
		/// <param name="connection">The connection.</param>
		/// <param name="caseSensitivity">if set to <c>true</c> [case sensitivity].</param>
		/// <returns></returns>
		protected virtual string[] GetCommandsForCaseSensitivity(DbConnection connection,
			bool caseSensitivity) {
			// A null statement list becomes one empty entry, so nothing executes but the flag is
			// still recorded as applied.
			return caseSensitivity ? (Context.CaseSensitiveStatements ?? "").Split(';') : (Context.CaseInSensitiveStatements ?? "").Split(';');
		}

		/// <summary>
		/// Closes the connection.
		/// </summary>
		/// <param name="forceClosingConnection">If set to true [force closing the connection].</param>
		protected virtual void CloseConnection(bool forceClosingConnection) {

			// Needs an existing connection and no open transaction. CommitTransaction and
			// RollbackTransaction close the connection themselves.
			if ( connectionField == null ) {
				throw new TransactionException("Connection is not opened");
			}

			if ( transactionField != null ) {
				throw new TransactionException("Transaction must be either commited or rolled back before closing connection");
			}

			try {
				// Check if we can close the connection
				if ( connectionField.State != ConnectionState.Closed ) {
					connectionField.Close( );
					ConnectionsCount--;
				}
			}
			finally {

				// Disposed and forgotten even when Close throws.
				if ( connectionField != null ) {
					connectionField.Dispose( );
					connectionField = null;
				}
			}
		}

		/// <summary>
		///   Closes the connection.
		/// </summary>
		public virtual void CloseConnection( ) {
			CloseConnection(true);
		}

		/// <summary>
		/// This method logs the exception and throws it again.
		/// </summary>
		/// <param name="exception">The exception.</param>
		/// <exception cref="DbAdapterException"></exception>
		protected virtual void HandleException(Exception exception) {

			// Never returns normally; it always throws a DbAdapterException wrapping the original.
			LogHelper.Debug(Logger,
			                LocManager.LogsError.E2200002,
			                exception.ToString( ));

			throw new DbAdapterException("Db adapter exception",
				                         exception);
		}

		/// <summary>
		/// Creates the command.
		/// </summary>
		/// <returns></returns>
		public virtual DbCommand CreateCommand( ) {
			return ProviderFactory.CreateCommand( );
		}

		/// <summary>
		/// Creates a connection.
		/// </summary>
		/// <returns></returns>
		public virtual DbConnection CreateConnection( ) {
			return ProviderFactory.CreateConnection( );
		}

		/// <summary>
		/// Creates the data adapter.
		/// </summary>
		/// <returns></returns>
		public virtual DbDataAdapter CreateDataAdapter( ) {
			return ProviderFactory.CreateDataAdapter( );
		}

		/// <summary>
		/// Creates a new Parameter object.
		/// </summary>
		/// <returns></returns>
		public virtual DbParameter CreateParameter( ) {
			return ProviderFactory.CreateParameter( );
		}

		#region ICommand Implementation

		/// <summary>
		/// Gets a command.
		/// </summary>
		/// <param name="commandType">The type of command.</param>
		/// <param name="commandText">The command text.</param>
		/// <returns></returns>
		public virtual DbCommand GetCommand(CommandType commandType,
			string commandText) {
			// Command builder
			DbCommand command = CreateCommand( );
			// EnsureConnection does not open, so the command may carry a closed connection until
			// OpenConnection or StartTransaction has run.
			command.Connection  = EnsureConnection(Configuration.ConnectionString);
			command.CommandType = commandType;
			command.CommandText = commandText;

			// Enlists the command in the current transaction if there is one; commands created
			// before StartTransaction are not enlisted.
			if( transactionField != null ) {
				command.Transaction = GetTransaction( );
			}

			return command;
		}

		/// <summary>
		/// Creates a command by its type and text.
		/// </summary>
		/// <param name="commandType">The command type.</param>
		/// <param name="commandText">The command text.</param>
		/// <returns></returns>
		public virtual DbCommand CreateCommandByCommandType(CommandType commandType,
			string commandText) {
			ValidationHelper.ValidateNotNullString(commandText, "commandText");

			DbCommand command = GetCommand(commandType,
			                                commandText);

			return command;
		}

		/// <summary>
		///   Creates a stored procedure command using the specified procedure name.
		/// </summary>
		/// <param name="storedProcedureName">Name of the stored procedure.</param>
		/// <param name="parameters">Parameters supplied to the stored procedure.</param>
		/// <returns></returns>
		public virtual DbCommand GetStoredProcCommand(string storedProcedureName,
			IEnumerable<Parameter> parameters) {

			ValidationHelper.ValidateNotNullString(storedProcedureName, "storedProcedureName");

			DbCommand command = CreateCommandByCommandType(CommandType.StoredProcedure,
				                                            storedProcedureName);

			// Null parameters means none. All parameters are added first and their values assigned
			// afterwards, because assignment looks each one up in the command by name.
			if ( parameters != null ) {
				AddCommandParameters(command,
				                     parameters);
				AssignParameterValues(command,
				                      parameters);
			}

			return command;
		}

		/// <summary>
		///   Creates a stored procedure command using the specified procedure name.
		/// </summary>
		/// <param name="storedProcedureName">Name of the stored procedure.</param>
		/// <returns></returns>
		public virtual DbCommand GetStoredProcCommand(string storedProcedureName) {
			return GetStoredProcCommand(storedProcedureName,
			                            null);
		}

		/// <summary>
		///   Creates a text command using the specified query string.
		/// </summary>
		/// <param name="query">Query string.</param>
		/// <param name="parameters">Parameters supplied to the query string.</param>
		/// <returns></returns>
		public virtual DbCommand GetSqlStringCommand(string query,
			IEnumerable<Parameter> parameters) {
			ValidationHelper.ValidateNotNullString(query, "query");
			ValidationHelper.ValidateNotNullObject(parameters, "parameters");

			DbCommand command = CreateCommandByCommandType(CommandType.Text,
				                                            query);

			if ( parameters != null ) {
				AddCommandParameters(command,
				                     parameters);
				AssignParameterValues(command,
				                      parameters);
			}

			return command;
		}

		/// <summary>
		///   Creates a text command using the specified query string.
		/// </summary>
		/// <param name="query"></param>
		/// <returns></returns>
		public virtual DbCommand GetSqlStringCommand(string query) {
			// Passes an empty array, because the two-argument overload rejects null.
			return GetSqlStringCommand(query,
			                           new Parameter[0]);
		}

		/// <summary>
		///   Adds any command parameter that are known.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="parameters">The parameters.</param>
		public virtual void AddCommandParameters(DbCommand command,
			IEnumerable<Parameter> parameters) {
			foreach ( Parameter parameter in parameters ) {
				DbParameter dbParameter = CreateParameter( );
				ConfigureParameter(dbParameter,
				                    parameter);

				// Each parameter is added holding DBNull; AssignParameterValues fills in the
				// values afterwards.
				command.Parameters.Add(dbParameter);
			}
		}

		/// <summary>
		///   Assigns the the value of the parameters to the specified command.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="parameters">The parameters.</param>
		/// <exception cref="TELRARA.Framework.Exceptions.ParameterNotFoundException" />
		public virtual void AssignParameterValues(DbCommand command,
			IEnumerable<Parameter> parameters) {
			foreach ( Parameter parameter in parameters ) {
				// The lookup uses parameter.Name, while ConfigureParameter stored
				// BuildParameterName(parameter.Name); an override that renames parameters must
				// keep this lookup finding them.
				DbParameter dbParameter = command.Parameters[parameter.Name];

				if ( dbParameter == null ) {
					throw new TELRARA.Framework.Exceptions.ParameterNotFoundException(parameter.Name);
				}

				SetParameterValue(dbParameter,
				                   parameter);
			}
		}

		/// <summary>
		///  Sets the specified parameter's value.
		/// </summary>
		/// <param name="dbParameter">Parameter for which will configure value.</param>
		/// <param name="parameter">Parameter.</param>
		public virtual void SetParameterValue(DbParameter dbParameter,
			Parameter parameter) {
			ValidationHelper.ValidateNotNullObject(dbParameter, "dbParameter");
			ValidationHelper.ValidateNotNullObject(parameter,   "parameter");

			// A null result from conversion becomes DBNull.Value, which is how SQL NULL is passed
			// to the provider.
			dbParameter.Value = ( ConvertParameterValue(dbParameter,
			                                             parameter) ?? DBNull.Value );
		}

		/// <summary>
		/// Converts the parameter value into one that is compatible with the specified dbparameter's type.
		/// </summary>
		/// <param name="dbParameter">DBParameter object whose DbType will be used.</param>
		/// <param name="parameter">Parameter whose value will be converted.</param>
		/// <returns>
		/// The converted value as an object.
		/// </returns>
		/// <exception cref="InvalidTypeConversionException">Thrown when a string value can not be converted to the database type of the parameter</exception>
		public virtual object ConvertParameterValue(DbParameter dbParameter,
			Parameter parameter) {

			ValidationHelper.ValidateNotNullObject(dbParameter, "dbParameter");
			ValidationHelper.ValidateNotNullObject(parameter, "parameter");

			object value = parameter.Value;
			// Null and DBNull pass through unchanged; SetParameterValue turns null into DBNull.
			if ((value == null) || Convert.IsDBNull(value))
				return value;

			Type parameterType = value.GetType();
			DbType dbParameterType = dbParameter.DbType;

			//if the value is string we should convert it to the right type
			if (parameterType == typeof(string)) {
				// These targets have no string conversion here, so a string value bound to them is
				// rejected.
				if (dbParameterType == DbType.Binary
					|| dbParameterType == DbType.VarNumeric
					|| dbParameterType == DbType.Xml) {
					throw new InvalidTypeConversionException(parameterType,
						 dbParameterType);
				}

				// Conversion uses Convert with the current culture, so parsing "1,5" as Decimal
				// depends on the thread culture. Malformed text throws FormatException, and
				// out-of-range text throws OverflowException, as "300" does for Byte. DbTypes not
				// listed, such as String or Guid, keep the string unchanged.
				switch (dbParameterType) {
					case DbType.Boolean:
						value = Convert.ToBoolean(value);
						break;
					case DbType.Byte:
						value = Convert.ToByte(value);
						break;
					case DbType.Currency:
						value = Convert.ToDecimal(value);
						break;
					case DbType.Date:
					case DbType.DateTime:
					case DbType.Time:
					case DbType.DateTime2:
						value = Convert.ToDateTime(value);
						break;
					case DbType.Decimal:
						value = Convert.ToDecimal(value);
						break;
					case DbType.Double:
						value = Convert.ToDouble(value);
						break;
					case DbType.Int16:
						value = Convert.ToInt16(value);
						break;
					case DbType.Int32:
						value = Convert.ToInt32(value);
						break;
					case DbType.Int64:
						value = Convert.ToInt64(value);
						break;
					case DbType.SByte:
						value = Convert.ToSByte(value);
						break;
					case DbType.Single:
						value = Convert.ToSingle(value);
						break;
					case DbType.UInt16:
						value = Convert.ToUInt16(value);
						break;
					case DbType.UInt32:
						value = Convert.ToUInt32(value);
						break;
					case DbType.UInt64:
						value = Convert.ToUInt64(value);
						break;
				}
			}

			// Setup ParameterType
			parameterType = value.GetType();

			//set up the like query. it's just a > attribute_name < mask
			if (!string.IsNullOrEmpty(parameter.LikeMask) && parameterType == typeof(string)) {
				// The mask applies, after conversion, only to a string value bound to a string
				// DbType. It is a string.Format pattern: mask "%{0}%" with "abc" gives "%abc%".
				if (dbParameterType == DbType.AnsiString
					|| dbParameterType == DbType.AnsiStringFixedLength
					|| dbParameterType == DbType.StringFixedLength
					|| dbParameterType == DbType.String) {
					value = string.Format(parameter.LikeMask, (string)value);
				}
			}

			return value;
		}

		/// <summary>
		/// Builds the name of the parameter.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <returns></returns>
		public virtual string BuildParameterName(string name) {
			return name;
		}

		/// <summary>
		/// Gets the command separator.
		/// </summary>
		/// <returns></returns>
		public virtual string GetCommandSeparator( ) {
			return ";";
		}

		/// <summary>
		/// Configures the parameter for the specified database parameter.
		/// </summary>
		/// <param name="dbParameter">The database parameter.</param>
		/// <param name="parameter">The parameter.</param>
		public virtual void ConfigureParameter(DbParameter dbParameter,
			Parameter parameter) {
			ValidationHelper.ValidateNotNullObject(dbParameter, "dbParameter");
			ValidationHelper.ValidateNotNullObject(parameter, "parameter");

			// Size is set only when given and SourceColumn only when non-empty; otherwise the
			// provider defaults remain.
			dbParameter.ParameterName = BuildParameterName(parameter.Name);
			if (parameter.Size.HasValue) {
				dbParameter.Size = parameter.Size.Value;
			}

			dbParameter.Direction = parameter.Direction;
			dbParameter.IsNullable = parameter.IsNullable;
			// A placeholder until AssignParameterValues sets the real value.
			dbParameter.Value = DBNull.Value;

			if (!string.IsNullOrEmpty(parameter.SourceColumn))
			{
				dbParameter.SourceColumn = parameter.SourceColumn;
			}

			dbParameter.SourceVersion = parameter.SourceVersion;
			// DbType is left to this hook. ConvertParameterValue chooses the string conversion
			// from DbType, so a subclass must set it here for any conversion to happen.
			ConfigureParameterDbType(dbParameter,
				                        parameter);
		}

		/// <summary>
		/// Configures the database type of the specified parameter.
		/// </summary>
		/// <param name="dbParameter">Parameter whose type will be configured.</param>
		/// <param name="parameter">Parameter that must bee configured.</param>
		public virtual void ConfigureParameterDbType(DbParameter dbParameter,
			Parameter parameter) {
			ValidationHelper.ValidateNotNullObject(dbParameter, "dbParameter");
			ValidationHelper.ValidateNotNullObject(parameter,   "parameter");
		}

		#endregion

		/// <summary>
		/// Gets the type of the return value.
		/// </summary>
		/// <param name="x">The result object.</param>
		/// <returns></returns>
		public virtual Type GetReturnValueType(object x) {

			// Null and DBNull report string as their type, the same fallback
			// GetSpecificReturnValueType uses.
			if ( ( x == null )
				|| Convert.IsDBNull(x) ) {
				return typeof (string);
			}

			// Structs such as DateTime, decimal and Guid count as simple and report their own
			// type; anything else goes to the provider-specific hook.
			return IsSimpleType(x)
					   ? x.GetType( )
					   : GetSpecificReturnValueType(x);
		}

		/// <summary>
		/// Gets the type of the specific return value.
		/// </summary>
		/// <param name="x">The result object.</param>
		/// <returns></returns>
		public virtual Type GetSpecificReturnValueType(object x) {
			return typeof (string);
		}

		/// <summary>
		/// Gets the return value.
		/// </summary>
		/// <param name="x">The result object.</param>
		/// <returns></returns>
		public virtual object GetReturnValue(object x) {

			if ( ( x == null )
				|| Convert.IsDBNull(x) ) {
				return DBNull.Value;
			}

			// The same split as GetReturnValueType; null and DBNull come back as DBNull.Value.
			return IsSimpleType(x) ? x : GetSpecificReturnValue(x);
		}

		/// <summary>
		/// Gets the return value based on database-specific types.
		/// </summary>
		/// <param name="x">The result object.</param>
		/// <returns></returns>
		public virtual object GetSpecificReturnValue(object x) {

			ValidationHelper.ValidateNotNullObject(x, "x");

			// Support for Oracle
			if ( x is OracleRefCursor ) {

				// The cursor is read fully into a DataTable named "Table", written out as XML by
				// the DataSet, and parsed back. The result is the root's child elements, one per
				// row. The using disposes the reader, while the parsed document stays in memory,
				// so the elements remain usable.
				using ( var r = ( x as OracleRefCursor ).GetDataReader( ) ) {

					var ds = new DataSet( );
					var dt = new DataTable { TableName = SystemCreatedTableNameRoot };
					ds.Tables.Add(dt);
					dt.Load(r);

					return XDocument.Parse(ds.GetXml( ))
									.Root
									.Elements( );
				}
			}

			// Support for Oracle CLOB type
			if ( x is OracleClob ) {
				// A CLOB is returned as its full string.
				return ( x as OracleClob ).Value;
			}

			// Any other non-simple type yields null, which GetReturnValue passes on.
			return null;
		}

		/// <summary>
		/// Checks if a given object is .net simple type or not. This method needs to be implemented by each provider in relation to the particular type systems
		/// </summary>
		/// <param name="x">object to check its type</param>
		/// <returns>True if type is simple, false otherwise.</returns>
		public virtual bool IsSimpleType(object x) {
			// Any value type counts, enums and user structs included; string is the only reference
			// type treated as simple.
			return ( x.GetType( ).IsPrimitive
					   || x.GetType( ).IsValueType
					   || ( x.GetType( ) == typeof (string) ) );
		}

		/// <summary>
		/// Determines whether the specified column exists within the IDataReader.
		/// </summary>
		/// <param name="reader">The reader.</param>
		/// <param name="columnName">Name of the column.</param>
		/// <returns>
		/// 	<c>true</c> if the specified reader has column; otherwise, <c>false</c>.
		/// </returns>
		public static bool IsColumnExist(IDataReader  reader,
			                             string       columnName) {

			if ( reader == null )
				throw new ArgumentNullException("reader");

			if ( columnName == null )
				throw new ArgumentNullException("columnName");

			int fieldCount = reader.FieldCount, i = 0;

			for ( ; i < fieldCount; i++ ) {

				// Names are compared case-insensitively through ToUpper. The result is true only
				// when the column exists and the current row's value is not DBNull, so the reader
				// must be positioned on a row.
				if ( reader.GetName(i).ToUpper( ) == columnName.ToUpper( ) ) {
					return !Convert.IsDBNull(reader[columnName]);
				}
			}

			return false;
		}
	}
}
