/*
 * Adds session-creation entry points and connection teardown to a database adapter. The public
 * methods check their arguments and delegate to abstract Do methods that subclasses implement.
 * HandleException keeps three command and parameter exception types from reaching the base
 * handling.
 */
using System;
using TELRARA.Framework.Service.Adapters.Data;
using TELRARA.Framework.Service.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.Framework.Util;
using TELRARA.QUAVABEX.Exceptions;
using TELRARA.Framework.Exceptions;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
	internal abstract class BaseFTSDbAdapter : BaseDatabaseAdapter, IFTSStoreAdapter
	{
		protected BaseFTSDbAdapter(DbAdapterConfiguration configuration, DbAdapterContext context)
			: base(configuration, context)
		{ }

		public void CreateSession(string sid)
		{
			ValidationHelper.ValidateNotNullString(sid, "sid");
			DoCreateSession(sid);
		}

		public void CreateSessionData(string sid, object[] values)
		{
			ValidationHelper.ValidateNotNullString(sid, "sid");
			ValidationHelper.ValidateNotNullObject(values, "values");
			DoCreateSessionData(sid, values);
		}

		public void Disconnect()
		{
			// Closes only when a connection field is set, so Disconnect without an open connection
			// does nothing.
			if (connectionField != null)
			{
				CloseConnection();
			}
		}

		protected override void HandleException(Exception exception)
		{
			if (!(exception is InvalidDataCommandException) && !(exception is DataCommandTypeNotSupportedException) && !(exception is ParameterNotFoundException))
			{
				base.HandleException(exception);
			}
		}

		protected abstract void DoCreateSession(string sid);

		protected abstract void DoCreateSessionData(string sid, object[] values);
	}
}
