// Stand-in for ODP.NET (Oracle.DataAccess), which no registry serves, over Npgsql and PostgreSQL:
// OracleConnection over an NpgsqlConnection (the connection string is Npgsql's), and OracleTransaction.
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Oracle.DataAccess.Client
{
    public sealed class OracleConnection : DbConnection
    {
        internal readonly NpgsqlConnection Npgsql = new NpgsqlConnection();

        /// <summary>
        /// The transaction begun on this connection and not yet ended, if any.
        /// </summary>
        internal OracleTransaction Transaction;

        /// <summary>
        /// This takes and returns an Npgsql connection string, unlike ODP.NET, which takes an
        /// Oracle one.
        /// </summary>
        public override string ConnectionString
        {
            get { return Npgsql.ConnectionString; }
            set { Npgsql.ConnectionString = value; }
        }

        public override string Database { get { return Npgsql.Database; } }
        public override string DataSource { get { return Npgsql.DataSource; } }
        /// <summary>
        /// This reports the PostgreSQL server's version, not the Oracle version that ODP.NET
        /// reports.
        /// </summary>
        public override string ServerVersion { get { return Npgsql.ServerVersion; } }
        public override ConnectionState State { get { return Npgsql.State; } }

        public override void ChangeDatabase(string databaseName)
        {
            Npgsql.ChangeDatabase(databaseName);
        }

        public override void Open()
        {
            try
            {
                Npgsql.Open();
            }
            catch (NpgsqlException ex)
            {
                // The OracleException thrown here carries only PostgreSQL's message text. Unlike
                // ODP.NET's, it has no Oracle error number.
                throw OracleException.From(ex);
            }
        }

        public override void Close()
        {
            Transaction = null;
            Npgsql.Close();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            try
            {
                Transaction = new OracleTransaction(this, Npgsql.BeginTransaction(isolationLevel));
                return Transaction;
            }
            catch (NpgsqlException ex)
            {
                throw OracleException.From(ex);
            }
        }

        protected override DbCommand CreateDbCommand()
        {
            return new OracleCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Transaction = null;
                Npgsql.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    public sealed class OracleTransaction : DbTransaction
    {
        private readonly OracleConnection connection;
        private readonly NpgsqlTransaction transaction;

        internal OracleTransaction(OracleConnection connection, NpgsqlTransaction transaction)
        {
            this.connection = connection;
            this.transaction = transaction;
        }

        public override IsolationLevel IsolationLevel { get { return transaction.IsolationLevel; } }
        protected override DbConnection DbConnection { get { return connection; } }

        public override void Commit()
        {
            try
            {
                transaction.Commit();
            }
            catch (NpgsqlException ex)
            {
                throw OracleException.From(ex);
            }
            finally
            {
                End();
            }
        }

        public override void Rollback()
        {
            try
            {
                transaction.Rollback();
            }
            catch (NpgsqlException ex)
            {
                throw OracleException.From(ex);
            }
            finally
            {
                End();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                transaction.Dispose();
                End();
            }
            base.Dispose(disposing);
        }

        private void End()
        {
            if (connection.Transaction == this) connection.Transaction = null;
        }
    }
}
