/*
 * Creates, checks, removes and purges login sessions in SQL Server through stored procedures. Each
 * public ISessionAdapter method validates its arguments, opens the connection, delegates to a
 * protected Internal method, passes any exception to HandleException before rethrowing it
 * unchanged, and closes the connection in finally. Each Internal method builds a stored-procedure
 * command, reads the procedure's integer return value and maps it to a result or a session
 * exception. Codes not mapped locally go to HandleErrorCode, and a code it leaves unmapped ends in
 * a generic exception for that operation.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using TELRARA.Framework.Service.Adapters.Data;
using TELRARA.Framework.Service.Adapters.Domain;
using TELRARA.Framework.Service.Exceptions;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Exceptions;
using TELRARA.Security.Common.Exceptions.AccessSubject;
using TELRARA.Security.Common.Exceptions.Credential;
using TELRARA.Security.Common.Exceptions.Session;
using TELRARA.Security.Exceptions;

namespace TELRARA.Security.Adapters.SqlServer.Session
{
    /// <summary>
    /// Declared without an access modifier, so it is internal; outside this assembly it is used
    /// through the ISessionAdapter interface.
    /// </summary>
    class SqlServerDbAdapter : BaseDatabaseAdapter, ISessionAdapter
    {
        public SqlServerDbAdapter(DbAdapterConfiguration configuration)
            : base(configuration)
        {
        }
        
        public override DbProviderFactory CreateProviderFactory()
        {
            return SqlClientFactory.Instance;
        }

        #region Public methods - ISessionAdapter

        public String CreateSession(String domain, SessionInfo session)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(session, "session");

            // The connection is opened per call and closed in finally, so calls do not share an
            // open connection; the catch only lets HandleException act before the original
            // exception propagates.
            try
            {
                OpenConnection();
                return CreateSessionInternal(domain, session);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        protected virtual String CreateSessionInternal(String domain, SessionInfo session)
        {
            // Rechecked because a subclass can call this virtual method directly without passing
            // through CreateSession.
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(session, "session");

            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CreateSession");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Domain", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_AccessSubjectId", 255, session.AccessSubjectId);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_CreatedDate", session.CreatedDate);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_CreatedBy", 255, session.CreatedBy);
            // The period is sent in seconds; for example, a 20-minute ExpirationPeriod gives 1200.
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_ExpPeriod", session.ExpirationPeriod.TotalSeconds);

            // @v_Sid receives the new session id, and @v_ErrorCode is bound to the procedure's
            // return value, which carries the status code.
            SqlParameter paramSid = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_Sid", SqlDbType.NVarChar, 255, null, ParameterDirection.Output);
            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);

            // Only SqlException is caught, so the session exceptions thrown inside this block
            // reach the public method unchanged.
            try
            {
                cmd.ExecuteNonQuery();

                // A status of 0 returns the new id. 1020 and 1021 name the access subject rather
                // than the session here, and any other code goes to HandleErrorCode.
                int result = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                if (result == 0)
                {
                    return ConvertHelper.SafeObjectToString(paramSid.Value);
                }
                else if (result == 1020)
                {
                    throw new AccessSubjectNotFoundException(domain, session.AccessSubjectId);
                }
                else if (result == 1021)
                {
                    throw new AmbiguousAccessSubjectFoundException(domain, session.AccessSubjectId);
                }
                else
                {
                    HandleErrorCode(domain, result);
                }

                // With the base HandleErrorCode, any code outside 1001–1004 (for example 1999)
                // reaches this line. This means every nonzero status ends in an exception.
                throw new CreateSessionException(domain);
            }
            catch (SqlException e)
            {
                // Database-level failures are wrapped so callers see a CreateSessionException
                // holding the SqlException.
                throw new CreateSessionException(domain, e);
            } 
        }

        public void ValidateSession(String domain, String sid, DateTime? modifiedDate)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(sid, "sid");

            try
            {
                OpenConnection();
                ValidateSessionInternal(domain, sid, modifiedDate);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        protected virtual void ValidateSessionInternal(String domain, String sid, DateTime? modifiedDate)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(sid, "sid");

            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_ValidateSession");
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Domain", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Sid", 255, sid);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_ModifiedDate", modifiedDate);

            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();
                int result = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                // Here 1020 and 1021 refer to the session id. 1004 is handled directly, and also
                // by HandleErrorCode, so an expired session throws SessionExpiredException either
                // way.
                if (result == 0)
                {
                    return;
                }
                else if (result == 1020)
                {
                    throw new SessionNotFoundException(domain, sid);
                }
                else if (result == 1021)
                {
                    throw new AbmiguousSessionException(domain, sid);
                }
                else if (result == 1004)
                {
                    throw new SessionExpiredException(domain, sid);
                }
                else
                {
                    HandleErrorCode(domain, sid, result);
                }

                // This is the fallback for a code that HandleErrorCode does not throw for, so a
                // validation with a nonzero status never returns normally.
                throw new InvalidSessionException(domain, sid);
            }
            catch (SqlException sqlEx)
            {
                throw new InvalidSessionException(domain, sid, sqlEx);
            }
        }

        /// <summary>
        /// The session argument holds the session id and is passed on as sid.
        /// </summary>
        public void RemoveSession(String domain, String session)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(session, "session");

            try
            {
                OpenConnection();
                RemoveSessionInternal(domain, session);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        /// <summary>
        /// Unlike the other Internal methods, this one does not recheck its arguments. A subclass
        /// calling it directly must supply a non-null domain and sid itself.
        /// </summary>
        protected virtual void RemoveSessionInternal(String domain, String sid)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_REMOVESESSION");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Domain", 255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Sid", 255, sid);

            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();

                // This uses the same mapping as validation without the local 1004 branch. An
                // expired status still reaches HandleErrorCode, which throws
                // SessionExpiredException.
                int result = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                if (result == 0)
                {
                    return;
                }
                else if (result == 1020)
                {
                    throw new SessionNotFoundException(domain, sid);
                }
                else if (result == 1021)
                {
                    throw new AbmiguousSessionException(domain, sid);
                }
                else
                {
                    HandleErrorCode(domain, sid, result);
                }

                throw new InvalidSessionException(domain, sid);
            }
            catch (SqlException e)
            {
                throw new InvalidSessionException(domain, sid, e);
            } 
        }

        /// <summary>
        /// It asks the procedure to clear expired sessions in the domain, passing the local current
        /// time, the period in seconds and maxCount, and it returns the ids the procedure reports
        /// back.
        /// </summary>
        protected String[] ClearExpiredSessionsInternal(String domain, TimeSpan expPeriod, int maxCount)
        {
            DbCommand cmd = GetCommand(CommandType.StoredProcedure, "TELRARA_CLEAREXPIREDSESSIONS");

            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_Domain", 255, domain);
            SqlServerDatabaseAdapterHelper.AddDateTimeParam(cmd, "@v_ModifiedDate", DateTime.Now);
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_ExpPeriod", expPeriod.TotalSeconds);
            SqlServerDatabaseAdapterHelper.AddIntParam(cmd, "@v_MaxCount", maxCount);

            // The procedure reports the cleared ids here as one comma-separated string.
            SqlParameter paramSidCSV = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_SidCSV", SqlDbType.NVarChar, 0, "", ParameterDirection.Output);
            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode", SqlDbType.Int, 0, null, ParameterDirection.ReturnValue);

            try
            {
                cmd.ExecuteNonQuery();

                int result = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                if (result == 0)
                {
                    string sidCSV = string.Empty;
                    // If reading the value throws, sidCSV stays empty and the method returns an
                    // empty array instead of failing.
                    try
                    {
                        sidCSV = paramSidCSV.Value.ToString();
                    }
                    catch (Exception)
                    {
                        ;
                    }

                    if (!string.IsNullOrEmpty(sidCSV))
                    {
                        // Empty entries are dropped, so "s1,,s2," yields { "s1", "s2" }.
                        return sidCSV.Split(new String[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    }

                    return new String[0];
                }

                // Any nonzero status here becomes a SessionDbAdapterException carrying the raw
                // code, without HandleErrorCode's mapping.
                throw new SessionDbAdapterException(result);
            }
            catch (SqlException e)
            {
                throw new DbAdapterException("ClearExpiredSessions", e);
            }
        }

        /// <summary>
        /// This overload is for calls that have no session id, such as creation, so any exception
        /// it raises carries a null sid.
        /// </summary>
        protected virtual void HandleErrorCode(String domain, int result)
        {
            HandleErrorCode(domain, null, result);
        }

        /// <summary>
        /// It throws for codes 1001 to 1004 and returns normally for every other code, which leaves
        /// the caller to throw its own fallback exception.
        /// </summary>
        protected virtual void HandleErrorCode(String domain, String sid, int result)
        {
            if (result == 1001)
            {
                throw new CreateSessionException(domain);
            }
            else if (result == 1002)
            {
                throw new SessionNotFoundException(domain, sid);
            }
            else if (result == 1003)
            {
                throw new AbmiguousSessionException(domain, sid);
            }
            else if (result == 1004)
            {
                throw new SessionExpiredException(domain, sid);
            }
        }

        #endregion

        #region Overriden methods

        public override DbCommand CreateCommand()
        {
            return new SqlCommand();
        }

        /// <summary>
        /// InvalidSessionException and SessionNotFoundException skip the base handling. The catch
        /// blocks in the public methods still rethrow them.
        /// </summary>
        protected override void HandleException(Exception exception)
        {
            if (!(exception is InvalidSessionException)
                && !(exception is SessionNotFoundException))
            {
                base.HandleException(exception);
            }            
        }

        #endregion

        #region ISessionAdapter Members


        /// <summary>
        /// It wraps ClearExpiredSessionsInternal in the same open, handle, rethrow and close
        /// pattern as the other public methods. maxCount is passed through without a check.
        /// </summary>
        public string[] ClearExpiredSessions(string domain, TimeSpan expPeriod, int maxCount)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(expPeriod, "expPeriod");

            try
            {
                OpenConnection();
                return ClearExpiredSessionsInternal(domain, expPeriod, maxCount);
            }
            catch (Exception e)
            {
                HandleException(e);
                throw;
            }
            finally
            {
                CloseConnection(false);
            }
        }

        #endregion
    }

}
