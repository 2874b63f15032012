#region

using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using TELRARA.Framework.Service.Adapters.Data;
using TELRARA.Framework.Service.Exceptions;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Exceptions.AccessSubject;
using TELRARA.Security.Common.Exceptions.ACL;

#endregion

namespace TELRARA.Security.Adapters.SqlServer.Authorization
{
    /// <summary>
    /// Authorization adapter for SQL Server databases.
    /// </summary>
    internal partial class SqlServerDbAdapter
    {
        /// <summary>
        /// Internal implementation for deleting the ACL's of an access subject.
        /// </summary>
        /// <param name="domain">The domain.</param>
        /// <param name="accessSubject">The accessSubject code.</param>
        /// <exception cref="DbAdapterException">Thrown when deletion failed.</exception>
        /// <exception cref="AccessSubjectNotFoundException">Thrown when the Access subject is unknown.</exception>
        /// <exception cref="AmbiguousAccessSubjectFoundException">Thrown when more than one access subject exists in the matching domain.</exception>
        protected void DeleteAccessInternal(string domain, string accessSubject)
        {
            //Create query
            DbCommand cmd = GetCommand(CommandType.StoredProcedure,
                                        "TELRARA_DELETEACCESS");

            // Needs a connection already opened by the caller. Parameter names must match those of
            // TELRARA_DELETEACCESS.
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_DomainId",
                                                          255, domain);
            SqlServerDatabaseAdapterHelper.AddStringParam(cmd, "@v_AccessSubjectCode",
                                                          255, accessSubject);

            SqlParameter paramErrorCode = SqlServerDatabaseAdapterHelper.AddDbParam(cmd, "@v_ErrorCode",
                                                                                    SqlDbType.Int, 0, null,
                                                                                    ParameterDirection.ReturnValue);
            // Only SqlException is wrapped in DbAdapterException; the exceptions thrown for return
            // codes propagate unchanged.
            try
            {
                //Execute query
                cmd.ExecuteNonQuery();
                int errorCode = ConvertHelper.SafeObjectToInt(paramErrorCode.Value);
                if (errorCode == 0)
                {
                    return;
                }
                // 1020 and 1021 describe the access subject. Every other non-zero code becomes
                // DeleteACLException carrying that code, e.g. "Delete ACL failed. Error '1001'".
                switch (errorCode)
                {
                    case 1020:
                        {
                            throw new AccessSubjectNotFoundException(domain, accessSubject);
                        }
                    case 1021:
                        {
                            throw new AmbiguousAccessSubjectFoundException(domain, accessSubject);
                        }
                    default:
                        {
                            throw new DeleteACLException(string.Format("Delete ACL failed. Error '{0}'", errorCode), errorCode);
                        }
                }
            }
            catch (SqlException e)
            {
                throw new DbAdapterException("DeleteAccess", e);
            }
        }
    }
}
