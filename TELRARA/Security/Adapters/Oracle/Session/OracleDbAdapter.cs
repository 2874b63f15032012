/*
 * Stores sessions in Oracle through stored procedures. Each public ISessionAdapter method
 * validates its arguments, opens the connection and delegates to an Internal method. That method
 * builds a stored-procedure command, binds named parameters, runs it and turns the integer return
 * code into a result or a typed session exception. The connection is closed in a finally block
 * whether the call succeeds or throws. Failures pass through HandleException before being rethrown
 * unchanged. The Internal methods assume the public wrapper has already opened the connection.
 */
namespace TELRARA.Security.Adapters.Oracle.Session
{
    using System;
    using System.Data;
    using System.Data.Common;

    using global::Oracle.DataAccess.Client;
    using global::Oracle.DataAccess.Types;

    using TELRARA.Framework.Util;
    using TELRARA.Framework.Service.Adapters.Data;
    using TELRARA.Framework.Service.Adapters.Domain;
    using TELRARA.Framework.Service.Exceptions;

    using TELRARA.Security.Exceptions;
    using TELRARA.Security.Common.Adapters.Interfaces;
    using TELRARA.Security.Common.Exceptions;
    using TELRARA.Security.Common.Exceptions.AccessSubject;
    using TELRARA.Security.Common.Exceptions.Session;
    using TELRARA.Security.Common.Domain;

    internal class OracleDbAdapter : BaseDatabaseAdapter, ISessionAdapter
    {
        public OracleDbAdapter(DbAdapterConfiguration configuration, DbAdapterContext context)
            : base(configuration, context)
        {
        }

        /// <summary>
        /// Overrides the base adapter's factory hook so that it works with Oracle client objects.
        /// </summary>
        public override DbProviderFactory CreateProviderFactory()
        {
            return new OracleClientFactory();
        }

        #region ISessionAdapter Members

        /// <summary>
        /// Returns the session id that the TELRARA_CreateSession procedure writes to its v_Sid
        /// output parameter.
        /// </summary>
        public string CreateSession(string domain, SessionInfo session)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(session, "session");

            try
            {
                this.OpenConnection();

                return CreateSessionInternal(domain, session);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                // The bare throw rethrows the original exception with its stack trace after
                // HandleException has seen it.
                throw;
            }
            finally
            {
                // Runs on both success and failure, so the connection opened above never outlives
                // the call.
                this.CloseConnection(false);
            }
        }

        protected virtual string CreateSessionInternal(string domain, SessionInfo session)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(session, "session");

            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CreateSession");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Domain", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_AccessSubjectId", 255, session.AccessSubjectId);
            // CreatedDate must be set, because reading .Value on an empty nullable throws before
            // the procedure runs.
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_CreatedDate", session.CreatedDate.Value);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_CreatedBy", 255, session.CreatedBy);
            // The expiration period is sent as seconds: a 30-minute TimeSpan gives 1800.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_ExpPeriod", session.ExpirationPeriod.TotalSeconds);
            OracleParameter sessionId = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_Sid", OracleDbType.NVarchar2, 255, null, ParameterDirection.Output);
            // The procedure's status code comes back through a ReturnValue parameter rather than
            // as a result set.
            OracleParameter returnValue = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();

                // ODP.NET returns the number as an OracleDecimal, which is unwrapped before it is
                // converted to an int.
                int result = ConvertHelper.SafeObjectToInt(((OracleDecimal)returnValue.Value).Value);

                // Code 0 means success. Codes 1020 and 1021 concern the access subject here, not
                // the session. Codes 1001 to 1004 are thrown by HandleErrorCode, and any other
                // nonzero code ends in a generic CreateSessionException. These throws are not
                // OracleExceptions, so they skip the catch below and reach the caller's
                // HandleException.
                if (result == 0) return ((OracleString)sessionId.Value).Value;

                if (result == 1020) throw new AccessSubjectNotFoundException(domain, session.AccessSubjectId);
                if (result == 1021) throw new AmbiguousAccessSubjectFoundException(domain, session.AccessSubjectId);

                HandleErrorCode(domain, result);
                throw new CreateSessionException(domain);
            }
            catch (OracleException ex)
            {
                // Only driver-level Oracle errors are wrapped here, keeping the original as the
                // inner exception.
                throw new CreateSessionException(domain, ex);
            }

        }

        public void ValidateSession(string domain, string sid, DateTime? modifiedDate)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(sid, "sid");

            try
            {
                OpenConnection();

                ValidateSessionInternal(domain, sid, modifiedDate);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// modifiedDate is nullable, but the caller must supply a value because .Value is read when
        /// the parameters are bound.
        /// </summary>
        protected virtual void ValidateSessionInternal(string domain, string sid, DateTime? modifiedDate)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(sid, "sid");

            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_ValidateSession");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Domain", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Sid", 255, sid);
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_ModifiedDate", modifiedDate.Value);
            OracleParameter returnValue = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();

                int result = ConvertHelper.SafeObjectToInt(((OracleDecimal)returnValue.Value).Value);

                // In this procedure 1020 means no matching session and 1021 means more than one,
                // unlike in CreateSessionInternal. A result of 1004 reports expiry.
                if (result == 0) return;

                if (result == 1020) throw new SessionNotFoundException(domain, sid);
                if (result == 1021) throw new AbmiguousSessionException(domain, sid);
                if (result == 1004) throw new SessionExpiredException(domain, sid);

                // HandleErrorCode throws for codes 1001 to 1004. Any code it does not recognise
                // falls through to the generic InvalidSessionException.
                HandleErrorCode(domain, sid, result);
                throw new InvalidSessionException(domain, sid);
            }
            catch (OracleException ex)
            {
                throw new InvalidSessionException(domain, sid, ex);
            }
        }

        public void RemoveSession(string domain, string session)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(session, "session");

            try
            {
                OpenConnection();

                RemoveSessionInternal(domain, session);
            }
            catch (Exception exception)
            {
                HandleException(exception); ;
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Does not recheck its arguments itself and relies on RemoveSession having validated
        /// domain and sid.
        /// </summary>
        protected virtual void RemoveSessionInternal(string domain, string sid)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_REMOVESESSION");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Domain", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Sid", 255, sid);
            OracleParameter returnValue = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();

                int result = ConvertHelper.SafeObjectToInt(((OracleDecimal)returnValue.Value).Value);

                // Only 0 counts as removed. Not-found (1020) and ambiguous (1021) results surface
                // as exceptions, not as a silent no-op.
                if (result == 0) return;

                if (result == 1020) throw new SessionNotFoundException(domain, sid);
                if (result == 1021) throw new AbmiguousSessionException(domain, sid);

                HandleErrorCode(domain, sid, result);
                throw new InvalidSessionException(domain, sid);
            }
            catch (OracleException ex)
            {
                throw new InvalidSessionException(domain, sid, ex);
            }
        }

        public String[] ClearExpiredSessions(string domain, TimeSpan expPeriod, int maxCount)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(expPeriod, "expPeriod");

            try
            {
                OpenConnection();

                return ClearExpiredSessionsInternal(domain, expPeriod, maxCount);
            }
            catch (Exception exception)
            {
                HandleException(exception);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// The procedure removes expired sessions for the domain and returns their ids as a
        /// comma-separated CLOB.
        /// </summary>
        protected String[] ClearExpiredSessionsInternal(string domain, TimeSpan expPeriod, int maxCount)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CLEAREXPIREDSESSIONS");

            OracleDatabaseAdapterHelper.AddStringParam(cmd, "v_Domain", 255, domain);
            // The expiry cutoff is based on this machine's local clock, not the database server's.
            OracleDatabaseAdapterHelper.AddDateParam(cmd, "v_ModifiedDate", DateTime.Now);
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_ExpPeriod", expPeriod.TotalSeconds);
            // maxCount is passed through unchanged, and whatever limit it imposes is applied
            // inside the procedure.
            OracleDatabaseAdapterHelper.AddIntParam(cmd, "v_MaxCount", maxCount);
            // The output is an NClob with no size limit, so an unbounded number of ids can come
            // back in one value.
            OracleParameter outParam = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_SidCSV", OracleDbType.NClob, 0, "", ParameterDirection.Output);
            OracleParameter returnValue = OracleDatabaseAdapterHelper.AddDbParam(cmd, "v_ErrorCode", OracleDbType.Int32, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();

                int result = ConvertHelper.SafeObjectToInt(((OracleDecimal)returnValue.Value).Value);

                if (result == 0)
                {
                    string sidCSV = string.Empty;

                    try
                    {
                        // If the output is not an OracleClob, the "as" cast yields null and
                        // reading .Value throws. The empty catch then leaves sidCSV empty, so the
                        // method returns no ids instead of failing.
                        sidCSV = (outParam.Value as OracleClob).Value;
                    }
                    catch (Exception){}

                    // Empty entries are dropped: "a,b,,c" gives three ids, a, b and c.
                    if (!string.IsNullOrEmpty(sidCSV)) return sidCSV.Split(new string[]{ ","}, StringSplitOptions.RemoveEmptyEntries);

                    return new string[0];
                }

                // Unlike the other procedures, every nonzero code here becomes a
                // SessionDbAdapterException carrying the raw code, without going through
                // HandleErrorCode.
                throw new SessionDbAdapterException(result);
            }
            catch (OracleException ex)
            {
                throw new DbAdapterException("ClearExpiredSessions", ex);
            }
        }

        #endregion

        /// <summary>
        /// Reads the SID column of the reader's current row as a string. The reader must already be
        /// positioned on a row.
        /// </summary>
        protected string GetSIDFromReader(DbDataReader reader)
        {
            ValidationHelper.ValidateNotNullObject(reader, "reader");

            return ConvertHelper.SafeObjectToString(reader["SID"]);
        }

        /// <summary>
        /// Used on the create path, where no session id exists yet, so the exceptions carry a null
        /// sid.
        /// </summary>
        protected virtual void HandleErrorCode(string domain, int result)
        {
            HandleErrorCode(domain, null, result);
        }

        /// <summary>
        /// Throws for codes 1001 to 1004 and returns normally for anything else. That is why each
        /// caller throws its own generic exception right after this call.
        /// </summary>
        protected virtual void HandleErrorCode(string domain, string sid, int result)
        {
            if (result == 1001) throw new CreateSessionException(domain); ;
            if (result == 1002) throw new SessionNotFoundException(domain, sid);
            if (result == 1003) throw new AbmiguousSessionException(domain, sid);
            if (result == 1004) throw new SessionExpiredException(domain, sid);
        }

        public override DbCommand CreateCommand()
        {
            // BindByName makes ODP.NET match parameters by name rather than by the order they were
            // added. Without it the trailing ReturnValue parameter would misalign with the
            // procedure signature.
            return new OracleCommand() { BindByName = true };
        }

        protected override void HandleException(Exception exception)
        {
            // InvalidSessionException and SessionNotFoundException, including their subclasses,
            // skip the base handling. The caller's throw still rethrows them, so they still reach
            // the client.
            if (!((exception is InvalidSessionException) || (exception is SessionNotFoundException)))
            {
                base.HandleException(exception);
            }
        }

    }
}
