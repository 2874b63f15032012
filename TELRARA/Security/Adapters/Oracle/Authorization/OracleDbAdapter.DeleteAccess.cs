/*
 * Deletes every ACL entry of one access subject in a domain by calling the stored procedure
 * TELRARA_DELETEACCESS and turning its integer return code into a normal return or an exception.
 * The code 0 means success. The codes 1020 and 1021 match the not-found and ambiguous codes in
 * Error. Any other code becomes a DeleteACLException that carries the code.
 */
namespace TELRARA.Security.Adapters.Oracle.Authorization
{
    using System.Data;
    using System.Data.Common;

    using TELRARA.Framework.Service.Adapters.Data;

    using global::Oracle.DataAccess.Client;
    using global::Oracle.DataAccess.Types;

    using AccessSubject = TELRARA.Security.Common.Exceptions.AccessSubject;
    using ACL = TELRARA.Security.Common.Exceptions.ACL;

    /// <summary>
    /// Class describes database adapter
    /// </summary>
    internal partial class OracleDbAdapter
    {
        /// <summary>
        /// Delete ACL's for the given Access Subject instance
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="accessSubject">Access subject</param>
        /// <exception cref="AccessSubjectNotFoundException">
        /// Thrown when the access subject is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessSubjectFoundException">
        /// Thrown when the access subject is abmigous
        /// </exception>
        protected void DeleteAccessInternal(string domain, string accessSubject)
        {
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEACCESS");

            // Both inputs are bound as strings of at most 255 characters, under the procedure's
            // parameter names.
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_DomainId", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_AccessSubjectCode", 255, accessSubject);
            // The procedure's return value comes back through this parameter, so it must be added
            // before execution and read only after ExecuteNonQuery.
            OracleParameter errorCode = OracleDatabaseAdapterHelper.AddDbParam(
                command, 
                "v_ErrorCode", 
                OracleDbType.Int32, 
                0, 
                null, 
                ParameterDirection.ReturnValue);

            try
            {
                command.ExecuteNonQuery();

                // The value is read as an OracleDecimal and converted with ToInt32.
                int result = ((OracleDecimal)errorCode.Value).ToInt32();
                if (result == 0)
                {
                    return;
                }

                if (result == 1020)
                {
                    throw new AccessSubject.AccessSubjectNotFoundException(domain, accessSubject);
                }

                if (result == 1021)
                {
                    throw new AccessSubject.AmbiguousAccessSubjectFoundException(domain, accessSubject);
                }

                // For example, a return of 1023 ends here with the message "Delete ACL failed.
                // Error '1023'".
                throw new ACL.DeleteACLException(
                    string.Format("Delete ACL failed. Error '{0}'", result), 
                    result);
            }
            catch (OracleException ex)
            {
                // Errors raised by the Oracle provider are rethrown inside a DbAdapterException
                // tagged with the operation name "DeleteAccess".
                throw new Framework.Service.Exceptions.DbAdapterException("DeleteAccess", ex);
            }
        }
    }
}
