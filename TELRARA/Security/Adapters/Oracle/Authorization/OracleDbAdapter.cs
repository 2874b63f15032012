namespace TELRARA.Security.Adapters.Oracle.Authorization
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;

    using TELRARA.Framework.Service.Adapters.Data;
    using TELRARA.Framework.Service.Adapters.Domain;
    using TELRARA.Framework.Util;
    using TELRARA.Security.Common.Adapters.Interfaces;
    using TELRARA.Security.Common.Domain;
    using TELRARA.Security.Common.Exceptions;

    using global::Oracle.DataAccess.Client;
    using global::Oracle.DataAccess.Types;

    using ACL = TELRARA.Security.Common.Exceptions.ACL;
    using AccessObject = TELRARA.Security.Common.Exceptions.AccessObject;
    using AccessObjectType = TELRARA.Security.Common.Exceptions.AccessObjectType;
    using AccessSubject = TELRARA.Security.Common.Exceptions.AccessSubject;
    using Permission = TELRARA.Security.Common.Exceptions.Permission;
    using Session = TELRARA.Security.Common.Exceptions.Session;

    /// <summary>
    /// Class describes database adapter
    /// </summary>
    internal partial class OracleDbAdapter : BaseDatabaseAdapter, IAuthorizationAdapter
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OracleDbAdapter"/> class.
        /// </summary>
        /// <param name="configuration">
        /// Data adapter configuration instance
        /// <see cref="DbAdapterConfiguration"/>.
        /// </param>
        /// <param name="context">Data adapter context instance <see cref="DbAdapterContext"/></param>
        public OracleDbAdapter(DbAdapterConfiguration configuration, DbAdapterContext context)
            : base(configuration, context)
        {
        }

        /// <summary>
        /// Create provider factory
        /// </summary>
        /// <returns>
        /// Provider factory <see cref="DbProviderFactory"/>
        /// </returns>
        public override DbProviderFactory CreateProviderFactory()
        {
            return new OracleClientFactory();
        }

        #region ============================= IAuthorizationAdapter members =============================

        /// <summary>
        /// Checks if session has access to the object with given permission
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="subjects">List of Subject to check</param>
        /// <param name="obj">Code of object</param>
        /// <param name="permission">Required permission</param>
        /// <returns>true - if session is authorized, false - otherwise</returns>
        /// <exception cref="TELRARA.Security.Common.Exceptions.Session.SessionNotFoundException">
        /// if session is not found
        /// </exception>
        /// <exception cref="TELRARA.Security.Common.Exceptions.Session.AbmiguousSessionException">
        /// if there are more than one session object
        /// </exception>
        public bool IsAuthorized(string domain, string[] subjects, string obj, string permission)
        {
            // Every public member uses the same shape: open a connection, delegate to the matching
            // Internal method, and close in finally. The connection is therefore released on
            // success, on a mapped error code and on a driver failure alike. The Internal methods
            // read every output, ref cursors included, before they return, because a cursor can no
            // longer be read once this finally has closed the connection.
            try
            {
                this.OpenConnection();
                // A session exception raised by HandleErrorCode inside the Internal call is not an
                // OracleException. It is not wrapped on the way out and reaches the caller as
                // thrown.
                return this.IsAuthorizedInternal(domain, subjects, obj, permission);
            }
            catch (Exception exception)
            {
                // The bare throw below rethrows this same exception with its stack trace. Whatever
                // HandleException does, the caller receives the original exception unless
                // HandleException throws one of its own.
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        /// <summary>
        /// Returns true if session is allowed to have access to all given objects
        /// </summary>
        /// <param name="domain">
        /// Domain Id.
        /// </param>
        /// <param name="subjects">
        /// Subject.
        /// </param>
        /// <param name="objects">
        /// Objects list.
        /// </param>
        /// <param name="permission">
        /// Permission required.
        /// </param>
        /// <returns>
        /// A list with accessible objects.
        /// </returns>
        public string[] GetAuthorized(string domain, string[] subjects, string[] objects, string permission)
        {
            try
            {
                this.OpenConnection();
                // An empty array comes back when nothing is allowed, never null.
                return this.GetAuthorizedInternal(domain, subjects, objects, permission);
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        /// <summary>
        /// Returns an array of access objects that can be accessed with the given permission on them
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="subjects">List of Subject to check</param>
        /// <param name="permission">Required permission</param>
        /// <returns>An array of access subjects that can be accessed with the given permission on them</returns>
        public string[] GetAccessObjects(string domain, string[] subjects, string permission)
        {
            try
            {
                this.OpenConnection();
                // Null comes back, not an empty array, when the subjects hold the permission on no
                // object.
                return this.GetAccessObjectsInternal(domain, subjects, permission);
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        /// <summary>
        /// Create AccessObject
        /// </summary>
        /// <param name="domain">
        /// DomainID
        /// </param>
        /// <param name="environment">
        /// Environment code
        /// </param>
        /// <param name="obj">
        /// <see cref="AccessObjectInfo"/>
        /// </param>
        /// <exception cref="AccessObjectTypeNotFoundException">
        /// Thrown when the object type is not found
        /// </exception>
        /// <exception cref="AccessObjectAlreadyExistsException">
        /// Thrown when the object is already exists
        /// </exception>
        /// <exception cref="AmbiguousAccessObjectTypeFoundException">
        /// Thrown when the object is ambigous
        /// </exception>
        /// <returns>
        /// Created object code
        /// </returns>
        public string CreateAccessObject(string domain, string environment, AccessObjectInfo obj)
        {
            try
            {
                this.OpenConnection();
                // The returned code is the one supplied in obj. It is not read back from the
                // database.
                return this.CreateAccessObjectInternal(domain, environment, obj);
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        /// <summary>
        /// Delete AccessObject
        /// </summary>
        /// <param name="domain">
        /// DomainID
        /// </param>
        /// <param name="code">
        /// Code of AccessObject
        /// </param>
        /// <exception cref="AccessObjectNotFoundException">
        /// Thrown when the object is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessObjectFoundException">
        /// Thrown when the object is ambigous
        /// </exception>
        public void DeleteAccessObject(string domain, string code)
        {
            try
            {
                this.OpenConnection();
                this.DeleteAccessObjectInternal(domain, code);
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        /// <summary>
        /// Create access subject
        /// </summary>
        /// <param name="domain">Domain ID</param>
        /// <param name="environment">Environment ID</param>
        /// <param name="obj">Access subject</param>
        /// <returns>Created access subject code</returns>
        /// <exception cref="AccessSubjectAlreadyExistsException">
        /// Thrown when the object already exists
        /// </exception>
        public string CreateAccessSubject(string domain, string environment, AccessSubjectInfo obj)
        {
            try
            {
                this.OpenConnection();
                return this.CreateAccessSubjectInternal(domain, environment, obj);
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        /// <summary>
        /// Delete access subject
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="code">Code</param>
        /// <exception cref="AccessSubjectNotFoundException">
        /// Thrown when the object is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessSubjectFoundException">
        /// Thrown when the object is ambigous
        /// </exception>
        public void DeleteAccessSubject(string domain, string code)
        {
            try
            {
                this.OpenConnection();
                this.DeleteAccessSubjectInternal(domain, code);
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        /// <summary>
        /// Create access object type
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="info">Info on access objects</param>
        /// <returns>Created access object type code</returns>
        /// <exception cref="AccessObjectTypeAlreadyExistsException">
        /// Thrown when the object is already exists
        /// </exception>
        public string CreateAccessObjectType(string domain, AccessObjectTypeInfo info)
        {
            try
            {
                this.OpenConnection();
                return this.CreateAccessObjectTypeInternal(domain, info);
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        /// <summary>
        /// Deletes access object type
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="code">Code</param>
        /// <param name="isDelete">Is delete permissions and ACLs on this Access Object Type </param>
        /// <exception cref="AccessObjectTypeNotFoundException">
        /// Thrown when the object type is 'Not Found'
        /// </exception>
        /// <exception cref="AmbiguousAccessObjectTypeFoundException">
        /// Thrown when the object type is ambigous
        /// </exception>
        /// <exception cref="AccessObjectTypeIsInUseException">
        /// Thrown when the object type is use
        /// </exception>
        public void DeleteAccessObjectType(string domain, string code, bool isDelete)
        {
            try
            {
                this.OpenConnection();
                // The flag is forwarded unchanged and decides whether dependent permissions and
                // ACLs may be removed with the type.
                this.DeleteAccessObjectTypeInternal(domain, code, isDelete);
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        /// <summary>
        /// Create permission
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="environment">Environment ID</param>
        /// <param name="info">Info on accept objects permissions</param>
        /// <returns>Created access object type code</returns>
        /// <exception cref="PermissionAlreadyExistsException">
        /// Thrown when the object is already exists
        /// </exception>
        /// <exception cref="AccessObjectTypeNotFoundException">
        /// Thrown when the object type is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessObjectTypeFoundException">
        /// Thrown when the object type is ambigous
        /// </exception>
        public string CreatePermission(string domain, string environment, PermissionInfo info)
        {
            try
            {
                this.OpenConnection();
                return this.CreatePermissionInternal(domain, environment, info);
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        /// <summary>
        /// Delete permission
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="code">Permission code</param>
        /// <exception cref="PermissionNotFoundException">
        /// Thrown when the object is not found
        /// </exception>
        /// <exception cref="AmbiguousPermissionFoundException">
        /// Thrown when the object is ambigous
        /// </exception>
        public void DeletePermission(string domain, string code)
        {
            try
            {
                this.OpenConnection();
                this.DeletePermissionInternal(domain, code);
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        /// <summary>
        /// Update ACL
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="info">ACl</param>
        /// <exception cref="AccessObjectNotFoundException">
        /// Thrown when the access object is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessObjectFoundException">
        /// Thrown when the access object is abmigous
        /// </exception>
        /// <exception cref="AccessSubjectNotFoundException">
        /// Thrown when the access subject is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessSubjectFoundException">
        /// Thrown when the access subject is abmigous
        /// </exception>
        /// <exception cref="PermissionNotFoundException">
        /// Thrown when the permission is not found
        /// </exception>
        /// <exception cref="AmbiguousPermissionFoundException">
        /// Thrown when the permission is abmigous
        /// </exception>
        /// <exception cref="ACLNotFoundException">
        /// Thrown when the ACL is not found
        /// </exception>
        /// <exception cref="AmbiguousACLFoundException">
        /// Thrown when the ACL is abmigous
        /// </exception>
        public void UpdateAccess(string domain, ACLInfo info)
        {
            try
            {
                this.OpenConnection();
                this.UpdateAccessInternal(domain, info);
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        /// <summary>
        /// Deletes ACL
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="accessSubject">Access subject</param>
        /// <param name="accessObject">Access object</param>
        /// <param name="permission">Permission</param>
        /// <exception cref="AccessObjectNotFoundException">
        /// Thrown when the access object is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessObjectFoundException">
        /// Thrown when the access object is abmigous
        /// </exception>
        /// <exception cref="AccessSubjectNotFoundException">
        /// Thrown when the access subject is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessSubjectFoundException">
        /// Thrown when the access subject is abmigous
        /// </exception>
        /// <exception cref="PermissionNotFoundException">
        /// Thrown when the permission is not found
        /// </exception>
        /// <exception cref="AmbiguousPermissionFoundException">
        /// Thrown when the permission is abmigous
        /// </exception>
        /// <exception cref="ACLNotFoundException">
        /// Thrown when the ACL is not found
        /// </exception>
        /// <exception cref="AmbiguousACLFoundException">
        /// Thrown when the ACL is abmigous
        /// </exception>
        public void DeleteAccess(string domain, string accessSubject, string accessObject, string permission)
        {
            try
            {
                this.OpenConnection();
                this.DeleteAccessInternal(domain, accessSubject, accessObject, permission);
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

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
        public void DeleteAccess(string domain, string accessSubject)
        {
            try
            {
                this.OpenConnection();
                this.DeleteAccessInternal(domain, accessSubject);
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        /// <summary>
        /// Gets Access Subject to Permission Group to Access Object relation objects for the given Access Object
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="accessObject">Code of the Access Object instance</param>
        /// <returns>ACL's array</returns>
        /// <exception cref="AccessObjectNotFoundException">
        /// Thrown when the access object is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessObjectFoundException">
        /// Thrown when the access object is abmigous
        /// </exception>
        public ACLWithAccessSubjectTypeInfo[] GetACLByAccessObject(string domain, string accessObject)
        {
            try
            {
                this.OpenConnection();
                return this.GetACLByAccessObjectInternal(domain, accessObject);
            }
            catch (Exception exception)
            {
                this.HandleException(exception);
                throw;
            }
            finally
            {
                this.CloseConnection(false);
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Checks if the given subjects have access to the object with given permission
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="subjects">List of Subject to check</param>
        /// <param name="obj">Code of object</param>
        /// <param name="permission">Required permission</param>
        /// <returns>true - if authorized, false - otherwise</returns>
        protected bool IsAuthorizedInternal(string domain, string[] subjects, string obj, string permission)
        {
            // The routine is called as a function. Its return value is the error code, and the
            // verdict arrives separately through the v_IsAuthorized output parameter.
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_ISAUTHORIZED");
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_DomainId", 255, domain);
            // All subjects travel as one comma-separated text, e.g. { "u1", "g7" } becomes
            // "u1,g7". An empty array sends an empty text. A null array makes string.Join throw
            // ArgumentNullException before the command runs. Nothing escapes a comma inside a
            // code. The large-text parameter is used because the joined list is not bound by the
            // 255 limit of the single codes.
            OracleDatabaseAdapterHelper.AddLargeTextParam(command, "V_ACCESSSUBJECTCODESCSV", string.Join(",", subjects));
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_AccessObjectCode", 255, obj);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_PermissionCode", 255, permission);
            OracleParameter isAuthorized = OracleDatabaseAdapterHelper.AddDbParam(
                command, 
                "v_IsAuthorized", 
                OracleDbType.Int32, 
                0, 
                null, 
                ParameterDirection.Output);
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

                // With OracleDbType.Int32 the driver hands back an OracleDecimal, hence the cast.
                // A NULL return would make .Value throw OracleNullValueException rather than read
                // as success.
                int result = ConvertHelper.SafeObjectToInt(((OracleDecimal)errorCode.Value).Value);
                if (result == 0)
                {
                    // Only exactly 1 counts as authorized. Zero or any other number gives false.
                    return ((OracleDecimal)isAuthorized.Value).Value == 1;
                }

                // HandleErrorCode throws only for the session codes it knows. For any other code
                // it returns, and the next line turns that code into a generic
                // AuthorizationException.
                this.HandleErrorCode(domain, result);
                throw new AuthorizationException(domain);
            }
            catch (OracleException ex)
            {
                // Driver failures are reported as AuthorizationException for the domain, built
                // from the driver exception.
                throw new AuthorizationException(domain, ex);
            }
        }

        /// <summary>
        /// Returns true if session is allowed to have access to all given objects
        /// </summary>
        /// <param name="domain">
        /// Domain Id.
        /// </param>
        /// <param name="subjects">
        /// Subject.
        /// </param>
        /// <param name="objects">
        /// Objects list.
        /// </param>
        /// <param name="permission">
        /// Permission required.
        /// </param>
        /// <returns>
        /// A list with accessible objects.
        /// </returns>
        protected string[] GetAuthorizedInternal(string domain, string[] subjects, string[] objects, string permission)
        {
            // There is no error-code return here, because the function returns the cursor itself.
            // A failure can only surface as an OracleException.
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_GETALLOWEDAOBYLIST");
            var subjectCodesSvc = string.Join(",", subjects);
            // Object codes are joined like the subjects, e.g. { "doc1", "doc2" } becomes
            // "doc1,doc2". The cursor lists which of them the subjects may use with the
            // permission.
            var arrayArguments = string.Join(",", objects);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_DomainId", 255, domain);
            OracleDatabaseAdapterHelper.AddLargeTextParam(command, "v_AccessSubjectCodesCSV", subjectCodesSvc);
            OracleDatabaseAdapterHelper.AddLargeTextParam(command, "v_AccessObjectCodeList", arrayArguments);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_PermissionCode", 255, permission);
            var cursor = OracleDatabaseAdapterHelper.AddDbParam(
                command, 
                "cv_1", 
                OracleDbType.RefCursor, 
                0, 
                null, 
                ParameterDirection.ReturnValue);

            try
            {
                command.ExecuteNonQuery();

                var accessObjects = new List<string>();

                // The cursor is drained here while the connection opened by the public wrapper is
                // still open.
                using (var reader = ((OracleRefCursor)cursor.Value).GetDataReader())
                {
                    while (reader.Read())
                    {
                        // Rows with a NULL code are skipped rather than returned as null entries.
                        if (!reader.IsDBNull(0))
                        {
                            string accessObject = reader.GetString(0);
                            accessObjects.Add(accessObject);
                        }
                    }

                    if (accessObjects.Count > 0)
                    {
                        return accessObjects.ToArray();
                    }
                }

                // No rows, or only NULL rows, give an empty array, never null.
                // GetAccessObjectsInternal differs here.
                return new string[0];
            }
            catch (OracleException ex)
            {
                throw new AuthorizationException(domain, ex);
            }
        }

        /// <summary>
        /// Returns an array of access objects that can be accessed with the given permission on them
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="subjects">List of Subject to check</param>
        /// <param name="permission">Required permission</param>
        /// <returns>An array of access subjects that can be accessed with the given permission on them</returns>
        protected string[] GetAccessObjectsInternal(string domain, string[] subjects, string permission)
        {
            // This has the same call shape as GetAuthorizedInternal but without an object list.
            // The cursor lists every object the subjects hold the permission on.
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_GETALLOWEDACCESSOBJECTS");
            var subjectCodesSvc = string.Join(",", subjects);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_DomainId", 255, domain);
            OracleDatabaseAdapterHelper.AddLargeTextParam(command, "V_ACCESSSUBJECTCODESCSV", subjectCodesSvc);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_PermissionCode", 255, permission);
            var cursor = OracleDatabaseAdapterHelper.AddDbParam(
                command, 
                "v_cv1", 
                OracleDbType.RefCursor, 
                0, 
                null, 
                ParameterDirection.ReturnValue);

            try
            {
                command.ExecuteNonQuery();

                var accessObjects = new List<string>();

                using (var reader = ((OracleRefCursor)cursor.Value).GetDataReader())
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            accessObjects.Add(reader.GetString(0));
                        }
                    }

                    if (accessObjects.Count > 0)
                    {
                        return accessObjects.ToArray();
                    }
                }

                // No rows, or only NULL rows, give null here, not an empty array. Callers must
                // test for null before using the result.
                return null;
            }
            catch (OracleException ex)
            {
                throw new AuthorizationException(domain, ex);
            }
        }

        /// <summary>
        /// Create AccessObject
        /// </summary>
        /// <param name="domain">
        /// DomainID
        /// </param>
        /// <param name="environment">
        /// Environment code
        /// </param>
        /// <param name="info">
        /// <see cref="AccessObjectInfo"/>
        /// </param>
        /// <exception cref="AccessObjectTypeNotFoundException">
        /// Thrown when the object type is not found
        /// </exception>
        /// <exception cref="AccessObjectAlreadyExistsException">
        /// Thrown when the object is already exists
        /// </exception>
        /// <exception cref="AmbiguousAccessObjectTypeFoundException">
        /// Thrown when the object is ambigous
        /// </exception>
        /// <returns>
        /// Created object code
        /// </returns>
        protected string CreateAccessObjectInternal(string domain, string environment, AccessObjectInfo info)
        {
            // The create routines return 0 on success and 1004 for a duplicate code. Here 1020 and
            // 1021 concern the access object type named in info, not the new object. Any other
            // nonzero code is a generic failure.
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEACCESSOBJECT");

            OracleDatabaseAdapterHelper.AddStringParam(command, "V_DOMAIN", 255, domain);
            // info must not be null, because its members are read here without a check.
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_CODE", 255, info.Code);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_ACCESSOBJECTTYPECODE", 255, info.AccessObjectType);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_Name", 255, info.Name);
            OracleDatabaseAdapterHelper.AddDateParam(command, "v_CreatedDate", info.CreatedDate);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_CreatedBy", 255, info.CreatedBy);
            OracleDatabaseAdapterHelper.AddDateParam(command, "v_ModifiedDate", info.ModifiedDate);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_ModifiedBy", 255, info.ModifiedBy);
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_LOCALCODE", 255, info.LocalCode);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_ENVID", 255, environment);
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

                int result = ((OracleDecimal)errorCode.Value).ToInt32();
                if (result == 0)
                {
                    // The result is the caller's own info.Code. Nothing is read back from the
                    // database.
                    return info.Code;
                }

                if (result == 1020)
                {
                    throw new AccessObjectType.AccessObjectTypeNotFoundException(domain, info.AccessObjectType);
                }

                if (result == 1021)
                {
                    throw new AccessObjectType.AmbiguousAccessObjectTypeFoundException(domain, info.AccessObjectType);
                }

                if (result == 1004)
                {
                    throw new AccessObject.AccessObjectAlreadyExistsException(domain, info.Code);
                }

                // Every unmapped nonzero code ends here, keeping the raw number in the exception.
                throw new AccessObject.CreateAccessObjectException("Create access object failed", result);
            }
            catch (OracleException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Delete AccessObject
        /// </summary>
        /// <param name="domain">
        /// DomainID
        /// </param>
        /// <param name="code">
        /// Code of AccessObject
        /// </param>
        /// <exception cref="AccessObjectNotFoundException">
        /// Thrown when the object is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessObjectFoundException">
        /// Thrown when the object is ambigous
        /// </exception>
        protected void DeleteAccessObjectInternal(string domain, string code)
        {
            // For the delete routines 1020 and 1021 concern the record being deleted itself: no
            // match, or more than one match, for the domain and code.
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEACCESSOBJECT");

            OracleDatabaseAdapterHelper.AddStringParam(command, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_CODE", 255, code);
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

                int result = ((OracleDecimal)errorCode.Value).ToInt32();
                if (result == 0)
                {
                    return;
                }

                if (result == 1020)
                {
                    throw new AccessObject.AccessObjectNotFoundException(domain, code);
                }

                if (result == 1021)
                {
                    throw new AccessObject.AmbiguousAccessObjectFoundException(domain, code);
                }

                // An unmapped code lands in the message, e.g. code 5 gives "Delete access object
                // failed. Error '5'", and is also kept as a number.
                throw new AccessObject.DeleteAccessObjectException(
                    string.Format("Delete access object failed. Error '{0}'", result), 
                    result);
            }
            catch (OracleException)
            {
                throw;
            }
        }

        /// <summary>
        /// Create access subject
        /// </summary>
        /// <param name="domain">Domain ID</param>
        /// <param name="environment">Environment ID</param>
        /// <param name="info">Access subject</param>
        /// <returns>Created access subject code</returns>
        /// <exception cref="AccessSubjectAlreadyExistsException">
        /// Thrown when the object already exists
        /// </exception>
        protected string CreateAccessSubjectInternal(string domain, string environment, AccessSubjectInfo info)
        {
            // Only 1004 is mapped for subjects. There is no type lookup to fail, so 1020 and 1021
            // fall through to the generic exception.
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEACCESSSUBJECT");

            OracleDatabaseAdapterHelper.AddStringParam(command, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_CODE", 255, info.Code);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_Type", 255, info.Type);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_Name", 255, info.Name);
            OracleDatabaseAdapterHelper.AddDateParam(command, "v_CreatedDate", info.CreatedDate);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_CreatedBy", 255, info.CreatedBy);
            OracleDatabaseAdapterHelper.AddDateParam(command, "v_ModifiedDate", info.ModifiedDate);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_ModifiedBy", 255, info.ModifiedBy);
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_LOCALCODE", 255, info.LocalCode);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_ENVID", 255, environment);

            OracleParameter accessSubject = OracleDatabaseAdapterHelper.AddDbParam(
                command, 
                "v_AccessSubjectId", 
                OracleDbType.Int32, 
                0, 
                null, 
                ParameterDirection.Output);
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

                int result = ((OracleDecimal)errorCode.Value).ToInt32();
                if (result == 0)
                {
                    // The result is the caller's own info.Code, as in the other create methods.
                    return info.Code;
                }

                // check primary key violation error or unique constraint violation error
                if (result == 1004)
                {
                    throw new AccessSubject.AccessSubjectAlreadyExistsException(domain, info.Code);
                }

                throw new AccessSubject.CreateAccessSubjectException("Create access subject failed", result);
            }
            catch (OracleException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Delete access subject
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="code">Code</param>
        /// <exception cref="AccessSubjectNotFoundException">
        /// Thrown when the object is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessSubjectFoundException">
        /// Thrown when the object is ambigous
        /// </exception>
        protected void DeleteAccessSubjectInternal(string domain, string code)
        {
            // 1020 means no subject matches the domain and code, and 1021 means several do.
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEACCESSSUBJECT");

            OracleDatabaseAdapterHelper.AddStringParam(command, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_CODE", 255, code);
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

                int result = ((OracleDecimal)errorCode.Value).ToInt32();
                if (result == 0)
                {
                    return;
                }

                if (result == 1020)
                {
                    throw new AccessSubject.AccessSubjectNotFoundException(domain, code);
                }

                if (result == 1021) 
                {
                    throw new AccessSubject.AmbiguousAccessSubjectFoundException(domain, code);
                }

                throw new AccessSubject.DeleteAccessSubjectException(
                    string.Format("Delete access subject failed. Error '{0}'", result), 
                    result);
            }
            catch (OracleException)
            {
                throw;
            }
        }

        /// <summary>
        /// Create access object type
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="info">Info on access objects</param>
        /// <returns>Created access object type code</returns>
        /// <exception cref="AccessObjectTypeAlreadyExistsException">
        /// Thrown when the object is already exists
        /// </exception>
        protected string CreateAccessObjectTypeInternal(string domain, AccessObjectTypeInfo info)
        {
            // There is no environment or local code for types. Only 1004 is mapped, and every
            // other nonzero code, 1020 and 1021 included, becomes CreateAccessObjectTypeException.
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEACCESSOBJECTTYPE");

            OracleDatabaseAdapterHelper.AddStringParam(command, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_CODE", 255, info.Code);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_Name", 255, info.Name);
            OracleDatabaseAdapterHelper.AddDateParam(command, "v_CreatedDate", info.CreatedDate);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_CreatedBy", 255, info.CreatedBy);
            OracleDatabaseAdapterHelper.AddDateParam(command, "v_ModifiedDate", info.ModifiedDate);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_ModifiedBy", 255, info.ModifiedBy);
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

                int result = ((OracleDecimal)errorCode.Value).ToInt32();
                if (result == 0)
                {
                    return info.Code;
                }

                if (result == 1004)
                {
                    throw new AccessObjectType.AccessObjectTypeAlreadyExistsException(domain, info.Code);
                }

                throw new AccessObjectType.CreateAccessObjectTypeException("Create access object type failed", result);
            }
            catch (OracleException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Deletes access object type
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="code">Code</param>
        /// <param name="isDelete">Is delete permissions and ACLs on this Access Object Type </param>
        /// <exception cref="AccessObjectTypeNotFoundException">
        /// Thrown when the object type is 'Not Found'
        /// </exception>
        /// <exception cref="AmbiguousAccessObjectTypeFoundException">
        /// Thrown when the object type is ambigous
        /// </exception>
        /// <exception cref="AccessObjectTypeIsInUseException">
        /// Thrown when the object type is use
        /// </exception>
        protected void DeleteAccessObjectTypeInternal(string domain, string code, bool isDelete)
        {
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEACCESSOBJECTTYPE");

            OracleDatabaseAdapterHelper.AddStringParam(command, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_CODE", 255, code);
            // The flag travels as an integer, true as 1 and false as 0.
            OracleDatabaseAdapterHelper.AddIntParam(command, "V_ISDELETE", isDelete ? 1 : 0);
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

                int result = ((OracleDecimal)errorCode.Value).ToInt32();
                if (result == 0)
                {
                    return;
                }

                if (result == 1020)
                {
                    throw new AccessObjectType.AccessObjectTypeNotFoundException(domain, code);
                }

                if (result == 1021) 
                {
                    throw new AccessObjectType.AmbiguousAccessObjectTypeFoundException(domain, code);
                }

                // 1023 is specific to this routine and reports the type as still in use. This
                // exception carries only the code, not the domain.
                if (result == 1023)
                {
                    throw new AccessObjectType.AccessObjectTypeIsInUseException(code);
                }

                throw new AccessObjectType.DeleteAccessObjectTypeException(
                    string.Format("Delete access object type failed. Error '{0}'", result), 
                    result);
            }
            catch (OracleException)
            {
                throw;
            }
        }

        /// <summary>
        /// Create permission
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="environment">Environment ID</param>
        /// <param name="info">Info on accept objects permissions</param>
        /// <returns>Created access object type code</returns>
        /// <exception cref="PermissionAlreadyExistsException">
        /// Thrown when the object is already exists
        /// </exception>
        /// <exception cref="AccessObjectTypeNotFoundException">
        /// Thrown when the object type is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessObjectTypeFoundException">
        /// Thrown when the object type is ambigous
        /// </exception>
        protected string CreatePermissionInternal(string domain, string environment, PermissionInfo info)
        {
            // Codes map as in CreateAccessObjectInternal. 1020 and 1021 concern
            // info.AccessObjectType, and 1004 is a duplicate permission code.
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_CREATEPERMISSION");
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_CODE", 255, info.Code);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_ACCESSOBJECTTYPECODE", 255, info.AccessObjectType);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_Name", 255, info.Name);
            OracleDatabaseAdapterHelper.AddDateParam(command, "v_CreatedDate", info.CreatedDate);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_CreatedBy", 255, info.CreatedBy);
            OracleDatabaseAdapterHelper.AddDateParam(command, "v_ModifiedDate", info.ModifiedDate);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_ModifiedBy", 255, info.ModifiedBy);
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_LOCALCODE", 255, info.LocalCode);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_ENVID", 255, environment);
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

                int result = ((OracleDecimal)errorCode.Value).ToInt32();
                if (result == 0)
                {
                    return info.Code;
                }
                
                if (result == 1020)
                {
                    throw new AccessObjectType.AccessObjectTypeNotFoundException(domain, info.AccessObjectType);
                }

                if (result == 1021)
                {
                    throw new AccessObjectType.AmbiguousAccessObjectTypeFoundException(domain, info.AccessObjectType);
                }

                if (result == 1004)
                {
                    throw new Permission.PermissionAlreadyExistsException(domain, info.Code);
                }

                throw new Permission.CreatePermissionException("Create permission failed", result);
            }
            catch (OracleException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Delete permission
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="code">Permission code</param>
        /// <exception cref="PermissionNotFoundException">
        /// Thrown when the object is not found
        /// </exception>
        /// <exception cref="AmbiguousPermissionFoundException">
        /// Thrown when the object is ambigous
        /// </exception>
        protected void DeletePermissionInternal(string domain, string code)
        {
            // The permission is looked up by domain and code only. 1020 means no match and 1021
            // means several.
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEPERMISSION");
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_CODE", 255, code);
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

                int result = ((OracleDecimal)errorCode.Value).ToInt32();
                if (result == 0)
                {
                    return;
                }

                if (result == 1020)
                {
                    throw new Permission.PermissionNotFoundException(domain, code);
                }

                if (result == 1021)
                {
                    throw new Permission.AmbiguousPermissionFoundException(domain, code);
                }

                throw new Permission.DeletePermissionException(
                    string.Format("Delete permission failed. Error '{0}'", result), 
                    result);
            }
            catch (OracleException)
            {
                throw;
            }
        }

        /// <summary>
        /// Update ACL
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="info">ACl</param>
        /// <exception cref="AccessObjectNotFoundException">
        /// Thrown when the access object is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessObjectFoundException">
        /// Thrown when the access object is abmigous
        /// </exception>
        /// <exception cref="AccessSubjectNotFoundException">
        /// Thrown when the access subject is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessSubjectFoundException">
        /// Thrown when the access subject is abmigous
        /// </exception>
        /// <exception cref="PermissionNotFoundException">
        /// Thrown when the permission is not found
        /// </exception>
        /// <exception cref="AmbiguousPermissionFoundException">
        /// Thrown when the permission is abmigous
        /// </exception>
        /// <exception cref="ACLNotFoundException">
        /// Thrown when the ACL is not found
        /// </exception>
        /// <exception cref="AmbiguousACLFoundException">
        /// Thrown when the ACL is abmigous
        /// </exception>
        protected void UpdateAccessInternal(string domain, ACLInfo info)
        {
            // The ACL routines return five-digit codes. The leading digit names the lookup that
            // failed and the last four digits keep the common meaning: 1xxxx is the access object,
            // 2xxxx the access subject and 3xxxx the permission. For example, 21020 = 20000 + 1020
            // means the subject was not found. A bare 1020 or 1021 concerns the ACL row itself.
            // Keep this mapping in step with DeleteAccessInternal.
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_UPDATEACL");

            OracleDatabaseAdapterHelper.AddStringParam(command, "V_DOMAIN", 255, domain);
            // AccessType is sent as its numeric enum value, and
            // ACLWithAccessSubjectTypeInfoFromReader converts the stored number back into the same
            // enum. Renumbering the enum changes how existing rows read.
            OracleDatabaseAdapterHelper.AddIntParam(command, "V_TYPE", (int)info.AccessType);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_ASCode", 255, info.AccessSubject);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_AOCode", 255, info.AccessObject);
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_PERMISSIONCODE", 255, info.Permission);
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

                int result = ((OracleDecimal)errorCode.Value).ToInt32();
                if (result == 0)
                {
                    return;
                }

                if (result == 11020)
                {
                    throw new AccessObject.AccessObjectNotFoundException(domain, info.AccessObject);
                }

                if (result == 11021)
                {
                    throw new AccessObject.AmbiguousAccessObjectFoundException(domain, info.AccessObject);
                }

                if (result == 21020)
                {
                    throw new AccessSubject.AccessSubjectNotFoundException(domain, info.AccessSubject);
                }

                if (result == 21021)
                {
                    throw new AccessSubject.AmbiguousAccessSubjectFoundException(domain, info.AccessSubject);
                }

                if (result == 31020)
                {
                    throw new Permission.PermissionNotFoundException(domain, info.Permission);
                }

                if (result == 31021)
                {
                    throw new Permission.AmbiguousPermissionFoundException(domain, info.Permission);
                }

                if (result == 1020)
                {
                    // The exception gets a fresh ACLInfo holding only the three codes. AccessType
                    // is left at its default.
                    throw new ACL.ACLNotFoundException(
                        domain, 
                        new ACLInfo
                        {
                            AccessObject = info.AccessObject, 
                            AccessSubject = info.AccessSubject, 
                            Permission = info.Permission 
                        });
                }

                if (result == 1021)
                {
                    throw new ACL.AmbiguousACLFoundException(
                        domain, 
                        new ACLInfo
                        {
                            AccessObject = info.AccessObject, 
                            AccessSubject = info.AccessSubject, 
                            Permission = info.Permission
                        });
                }

                throw new ACL.UpdateACLException(
                    string.Format("Update ACL failed. Error '{0}'", result), 
                    result);
            }
            catch (OracleException ex)
            {
                // Unlike the create and delete methods above, the ACL methods wrap driver failures
                // in DbAdapterException named after the public operation.
                throw new Framework.Service.Exceptions.DbAdapterException("UpdateAccess", ex);
            }
        }

        /// <summary>
        /// Deletes ACL
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="accessSubject">Access subject</param>
        /// <param name="accessObject">Access object</param>
        /// <param name="permission">Permission</param>
        /// <exception cref="AccessObjectNotFoundException">
        /// Thrown when the access object is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessObjectFoundException">
        /// Thrown when the access object is abmigous
        /// </exception>
        /// <exception cref="AccessSubjectNotFoundException">
        /// Thrown when the access subject is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessSubjectFoundException">
        /// Thrown when the access subject is abmigous
        /// </exception>
        /// <exception cref="PermissionNotFoundException">
        /// Thrown when the permission is not found
        /// </exception>
        /// <exception cref="AmbiguousPermissionFoundException">
        /// Thrown when the permission is abmigous
        /// </exception>
        /// <exception cref="ACLNotFoundException">
        /// Thrown when the ACL is not found
        /// </exception>
        /// <exception cref="AmbiguousACLFoundException">
        /// Thrown when the ACL is abmigous
        /// </exception>
        protected void DeleteAccessInternal(string domain, string accessSubject, string accessObject, string permission)
        {
            // This uses the same code scheme as UpdateAccessInternal. The ACL is identified by the
            // subject, object and permission codes together, and no access type is sent.
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_DELETEACL");

            OracleDatabaseAdapterHelper.AddStringParam(command, "V_DOMAIN", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_ASCode", 255, accessSubject);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_AOCode", 255, accessObject);
            OracleDatabaseAdapterHelper.AddStringParam(command, "V_PERMISSIONCODE", 255, permission);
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

                int result = ((OracleDecimal)errorCode.Value).ToInt32();
                if (result == 0)
                {
                    return;
                }

                if (result == 11020)
                {
                    throw new AccessObject.AccessObjectNotFoundException(domain, accessObject);
                }

                if (result == 11021)
                {
                    throw new AccessObject.AmbiguousAccessObjectFoundException(domain, accessObject);
                }

                if (result == 21020)
                {
                    throw new AccessSubject.AccessSubjectNotFoundException(domain, accessSubject);
                }

                if (result == 21021)
                {
                    throw new AccessSubject.AmbiguousAccessSubjectFoundException(domain, accessSubject);
                }

                if (result == 31020)
                {
                    throw new Permission.PermissionNotFoundException(domain, permission);
                }

                if (result == 31021)
                {
                    throw new Permission.AmbiguousPermissionFoundException(domain, permission);
                }

                if (result == 1020)
                {
                    throw new ACL.ACLNotFoundException(
                        domain, 
                        new ACLInfo
                            {
                                AccessObject = accessObject, 
                                AccessSubject = accessSubject, 
                                Permission = permission
                            });
                }

                if (result == 1021)
                {
                    throw new ACL.AmbiguousACLFoundException(
                        domain, 
                        new ACLInfo
                            {
                                AccessObject = accessObject, 
                                AccessSubject = accessSubject, 
                                Permission = permission
                            });
                }

                throw new ACL.DeleteACLException(
                    string.Format("Delete ACL failed. Error '{0}'", result), 
                    result);
            }
            catch (OracleException ex)
            {
                throw new Framework.Service.Exceptions.DbAdapterException("DeleteAccess", ex);
            }
        }

        /// <summary>
        /// Gets Access Subject to Permission Group to Access Object relation objects for the given Access Object
        /// </summary>
        /// <param name="domain">Domain Id</param>
        /// <param name="accessObject">Code of the Access Object instance</param>
        /// <returns>ACL's array</returns>
        /// <exception cref="AccessObjectNotFoundException">
        /// Thrown when the access object is not found
        /// </exception>
        /// <exception cref="AmbiguousAccessObjectFoundException">
        /// Thrown when the access object is abmigous
        /// </exception>
        protected ACLWithAccessSubjectTypeInfo[] GetACLByAccessObjectInternal(string domain, string accessObject)
        {
            // Here the cursor is an output parameter and the return value is the error code, the
            // reverse of GetAuthorizedInternal.
            DbCommand command = this.GetCommand(CommandType.StoredProcedure, "TELRARA_GETACLINFOBYAO");

            OracleDatabaseAdapterHelper.AddStringParam(command, "v_DomainId", 255, domain);
            OracleDatabaseAdapterHelper.AddStringParam(command, "v_AccessObjectCode", 255, accessObject);
            OracleParameter cursor = OracleDatabaseAdapterHelper.AddDbParam(
                command, 
                "cv_1", 
                OracleDbType.RefCursor, 
                0, 
                null, 
                ParameterDirection.Output);
            OracleParameter errorCode = OracleDatabaseAdapterHelper.AddDbParam(
                command, 
                "v_ErrorCode", 
                OracleDbType.Int32, 
                0, 
                null, 
                ParameterDirection.ReturnValue);

            try
            {
                var list = new List<ACLWithAccessSubjectTypeInfo>();
                command.ExecuteNonQuery();

                int result = ConvertHelper.SafeObjectToInt(((OracleDecimal)errorCode.Value).Value);
                // The cursor is opened only on success. On an error code it is left unread.
                if (result == 0)
                {
                    using (var reader = ((OracleRefCursor)cursor.Value).GetDataReader())
                    {
                        while (reader.Read())
                        {
                            // Rows whose first column is NULL are skipped. The remaining columns
                            // are read by name, so the cursor must expose PermissionCode,
                            // AccessSubjectCode, AccessSubjectType and AccessType.
                            if (!reader.IsDBNull(0))
                            {
                                list.Add(this.ACLWithAccessSubjectTypeInfoFromReader(reader));
                            }
                        }
                    }

                    // An access object with no ACL rows gives an empty array, never null.
                    return list.ToArray();
                }

                if (result == 1020)
                {
                    throw new AccessObject.AccessObjectNotFoundException(domain, accessObject);
                }

                if (result == 1021)
                {
                    throw new AccessObject.AmbiguousAccessObjectFoundException(domain, accessObject);
                }

                // Codes other than 0, 1020 and 1021 become DomainDbAdapterException with the raw
                // number.
                throw new Exceptions.DomainDbAdapterException(result);
            }
            catch (OracleException ex)
            {
                throw new Framework.Service.Exceptions.DbAdapterException("GetACLByAccessObject", ex);
            }
        }

        /// <summary>
        /// Create instance of ACLWithAccessSubjectTypeInfo with values from the current row of 
        /// the given data reader object
        /// </summary>
        /// <param name="reader">Data reader</param>
        /// <returns>Instance of ACLWithAccessSubjectTypeInfo</returns>
        protected ACLWithAccessSubjectTypeInfo ACLWithAccessSubjectTypeInfoFromReader(DbDataReader reader)
        {
            // Only the current row is read, so the caller must already have called Read and got
            // true. A missing column makes the name indexer of DbDataReader throw
            // IndexOutOfRangeException.
            ValidationHelper.ValidateNotNullObject(reader, "reader");
            return new ACLWithAccessSubjectTypeInfo
            {
                Permission = ConvertHelper.SafeObjectToString(reader["PermissionCode"]), 
                AccessSubject = ConvertHelper.SafeObjectToString(reader["AccessSubjectCode"]), 
                AccessSubjectType = ConvertHelper.SafeObjectToString(reader["AccessSubjectType"]), 
                AccessType =
                    ConvertHelper.SafeIntToEnum(ConvertHelper.SafeObjectToInt(reader["AccessType"]), AccessType.Allow)
            };
        }

        /// <summary>
        /// Handle error code.
        /// </summary>
        /// <param name="domain">
        /// Domain Id.
        /// </param>
        /// <param name="result">
        /// Error code
        /// </param>
        protected virtual void HandleErrorCode(string domain, int result)
        {
            // sid is null in this overload, so any session exception raised from it carries no
            // session id.
            HandleErrorCode(domain, null, result);
        }

        /// <summary>
        /// Handle error code.
        /// </summary>
        /// <param name="domain">
        /// Domain Id.
        /// </param>
        /// <param name="sid">
        /// Session Id
        /// </param>
        /// <param name="result">
        /// Error code
        /// </param>
        protected virtual void HandleErrorCode(string domain, string sid, int result)
        {
            // These are the session meanings of the shared codes: 1003 means creation failed, 1020
            // none found, 1021 several found and 1004 expired. In the create routines 1004 means a
            // duplicate, so this mapping suits only session-style results. Codes not listed return
            // without throwing, and the caller must throw its own exception afterwards, as
            // IsAuthorizedInternal does.
            if (result == 1003)
            {
                throw new CreateSessionException(domain);
            }

            if (result == 1020)
            {
                throw new Session.SessionNotFoundException(domain, sid);
            }

            if (result == 1021)
            {
                throw new Session.AbmiguousSessionException(domain, sid);
            }

            if (result == 1004)
            {
                throw new Session.SessionExpiredException(domain, sid);
            }
        }

        #endregion

        #region Overrided methods

        /// <summary>
        /// Create a command object for the given command text.
        /// </summary>
        /// <returns>Returns an instance of DbCommand</returns>
        public override DbCommand CreateCommand()
        {
            // ODP.NET binds parameters by position unless BindByName is set. With it, each
            // parameter name must match a routine parameter, and the order of the Add calls above
            // need not follow the routine signature.
            return new OracleCommand { BindByName = true };
        }

        /// <summary>
        /// Handle exception.
        /// </summary>
        /// <param name="exception">
        /// The exception object.
        /// </param>
        protected override void HandleException(Exception exception)
        {
            // These two exception types skip only the base handling. The public wrappers still
            // rethrow them with their bare throw, so callers see them unchanged.
            if (exception is InvalidSessionException || exception is Session.SessionNotFoundException)
            {
                return;
            }

            base.HandleException(exception);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Validate domain, sid.
        /// </summary>
        /// <param name="domain">
        /// Domain Id.
        /// </param>
        protected virtual void ValidateDomain(string domain)
        {
            // 255 matches the size given to every string parameter in the commands above.
            ValidationHelper.ValidateMaxLength(domain, 255, "domain");
        }

        /// <summary>
        /// Validates <see cref="AccessObjectInfo"/>
        /// </summary>
        /// <param name="info">
        /// Validting object
        /// </param>
        private void ValidateAccessObjectInfo(AccessObjectInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");
            // Code and Name use ValidateMaxLength, while the audit fields and the type code use
            // the NullOr variant. The 255 limits must stay equal to the parameter sizes in
            // CreateAccessObjectInternal.
            ValidationHelper.ValidateMaxLength(info.Code, 255, "code");
            ValidationHelper.ValidateMaxLength(info.Name, 255, "name");
            ValidationHelper.ValidateNullOrMaxLength(info.CreatedBy, 255, "createdBy");
            ValidationHelper.ValidateNullOrMaxLength(info.ModifiedBy, 255, "modifiedBy");
            ValidationHelper.ValidateNullOrMaxLength(info.AccessObjectType, 255, "AccessObjectType");
        }

        /// <summary>
        /// Validates <see cref="AccessObjectTypeInfo"/>
        /// </summary>
        /// <param name="info">
        /// Validting object
        /// </param>
        private void ValidateAccessObjectTypeInfo(AccessObjectTypeInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");
            // A type has no parent type or local code, so only code, name and the audit fields are
            // checked.
            ValidationHelper.ValidateMaxLength(info.Code, 255, "code");
            ValidationHelper.ValidateMaxLength(info.Name, 255, "name");
            ValidationHelper.ValidateNullOrMaxLength(info.CreatedBy, 255, "createdBy");
            ValidationHelper.ValidateNullOrMaxLength(info.ModifiedBy, 255, "modifiedBy");
        }

        /// <summary>
        /// Validates <see cref="PermissionInfo"/>
        /// </summary>
        /// <param name="info">
        /// Validting object
        /// </param>
        private void ValidatePermissionInfo(PermissionInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");
            // These are the same limits as for access objects, matching the parameters of
            // CreatePermissionInternal.
            ValidationHelper.ValidateMaxLength(info.Code, 255, "code");
            ValidationHelper.ValidateMaxLength(info.Name, 255, "name");
            ValidationHelper.ValidateNullOrMaxLength(info.CreatedBy, 255, "createdBy");
            ValidationHelper.ValidateNullOrMaxLength(info.ModifiedBy, 255, "modifiedBy");
            ValidationHelper.ValidateNullOrMaxLength(info.AccessObjectType, 255, "AccessObjectType");
        }

        /// <summary>
        /// Validates <see cref="ACLInfo"/>
        /// </summary>
        /// <param name="info">
        /// Validting object
        /// </param>
        private void ValidateACLInfo(ACLInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");
            // All three ACL codes use the NullOr variant, unlike Code in the other validators.
            // AccessType is not checked.
            ValidationHelper.ValidateNullOrMaxLength(info.AccessSubject, 255, "AccessSubject");
            ValidationHelper.ValidateNullOrMaxLength(info.AccessObject, 255, "AccessObject");
            ValidationHelper.ValidateNullOrMaxLength(info.Permission, 255, "Permission");
        }

        /// <summary>
        /// Validates <see cref="AccessSubjectInfo"/>
        /// </summary>
        /// <param name="info">
        /// Validting object
        /// </param>
        private void ValidateAccessSubjectInfo(AccessSubjectInfo info)
        {
            ValidationHelper.ValidateNotNullObject(info, "info");
            ValidationHelper.ValidateMaxLength(info.Code, 255, "code");
            ValidationHelper.ValidateMaxLength(info.Name, 255, "name");
            ValidationHelper.ValidateNullOrMaxLength(info.CreatedBy, 255, "createdBy");
            ValidationHelper.ValidateNullOrMaxLength(info.ModifiedBy, 255, "modifiedBy");
            // Type uses the stricter check here, matching the 255 size of v_Type in
            // CreateAccessSubjectInternal.
            ValidationHelper.ValidateMaxLength(info.Type, 255, "type");
        }
        #endregion
    }
}
