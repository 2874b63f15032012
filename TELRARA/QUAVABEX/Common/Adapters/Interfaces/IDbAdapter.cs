using System;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Parameters;

namespace TELRARA.QUAVABEX.Common.Adapters.Interfaces
{
	/// <summary>
	/// Represents an adapter to DB storage.
	/// </summary>
	public interface IDbAdapter
	{
		/// <summary>
		/// Executes the reader.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="command">The command.</param>
		/// <param name="parameters">The parameters.</param>
		/// <returns></returns>
		/// <exception cref="System.Data.Common.DbException">An exception occured when executing query.</exception>
		ReaderResult ExecuteReader(SecurityToken token, string domain, SqlDataCommand command, ParameterCollection parameters,Action<string,object> handler);

		/// <summary>
		/// Executes the non reader.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="command">The command.</param>
		/// <param name="parameters">The parameters.</param>
		/// <returns></returns>
		/// <exception cref="System.Data.Common.DbException">An exception occured when executing query.</exception>
		NonReaderResult ExecuteNonReader(SecurityToken token, string domain, SqlDataCommand command, ParameterCollection parameters,Action<string,object> handler);

		/// <summary>
		/// Determines whether the specified result was succeeded.
		/// </summary>
		/// <param name="result">The result.</param>
		/// <returns>
		/// 	<c>true</c> if the specified result was succeeded; otherwise, <c>false</c>.
		/// </returns>
		bool IsPositive(object result);

		/// <summary>
		/// Disconnects this instance.
		/// </summary>
		void Disconnect();

		/// <summary>
		/// Creates the paginated command.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="command">The command.</param>
		/// <returns></returns>
		SqlDataCommand GetPaginatedCommand(SecurityToken token, string domain, SqlDataCommand command);

		/// <summary>
		/// Gets the count command.
		/// </summary>
		/// <param name="token">The token.</param>
		/// <param name="domain">The domain.</param>
		/// <param name="command">The command.</param>
		/// <returns></returns>
		SqlDataCommand GetCountCommand(SecurityToken token, string domain, SqlDataCommand command);

		/// <summary>
		/// Starts the transaction.
		/// </summary>
		void StartTransaction();

		/// <summary>
		/// Commits the transaction.
		/// </summary>
		void CommitTransaction();

		/// <summary>
		/// Rollbacks the transaction.
		/// </summary>
		void RollbackTransaction();
	}
}
