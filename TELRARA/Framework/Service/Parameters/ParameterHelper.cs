/*
 * Prepares a parameter collection before a query runs and builds the security placeholder values
 * that queries can reference. NormalizeParams renames an incoming "start" to "first", fills paging
 * and sorting defaults, then forces every placeholder from GetPlaceholderValues into the
 * collection as a text input parameter. Parameter names are matched case-insensitively by the
 * collection, so "Start" or "sort" count as existing. GetPlaceholderValues turns one SecurityToken
 * into a name-to-value dictionary; optional entries fall back to an empty string when reading them
 * throws. OracleIsPositive maps a scalar database result, Oracle-typed or plain, to a boolean.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELRARA.Framework.Exceptions;
using TELRARA.Framework.Security;
using TELRARA.Framework.Util;
using System.Data;
using Oracle.DataAccess.Types;
using System.Web;


namespace TELRARA.Framework.Service.Parameters
{
    /// <summary>
    /// Parameters helper methods
    /// </summary>
    public static class ParameterHelper
    {
        /// <summary>
        /// Normalizes paging parameters and security placeholders
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Domain</param>
        /// <param name="parameters">Collection of parameters</param>
        /// <param name="sid">Sid</param>
        public static void NormalizeParams(SecurityToken token, string domain, ParameterCollection parameters, string sid)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            Parameter parameter = null;

            // add support for 'start' parameter
            try
            {
                // The rename must happen before NormalizePagingParams so that a caller's "start"
                // value is treated as the "first" offset rather than replaced by the default 0;
                // the empty catch makes "start" optional.
                parameter = parameters.GetParameterByName("start");
                parameter.Name = "first";
            }
            catch (ParameterNotFoundException)
            { }

            // normalize paging parameters
            ParameterHelper.NormalizePagingParams(parameters);

            // normalize sorting parameters
            ParameterHelper.NormalizeSorting(parameters);

            // normalize security placeholders
            Dictionary<string, object> paramValues = ParameterHelper.GetPlaceholderValues(token, domain, sid);

            // Placeholders win over caller input: an existing parameter named, say, "SID" keeps
            // its object but has its type, direction and value overwritten, so a request cannot
            // supply its own SID or TOKEN.
            foreach (var key in paramValues.Keys)
            {
                if (!parameters.TryGetParameterByName(key, out parameter))
                {
                    parameters.AddParameter(
                        new Parameter(key, ParameterType.btype_text, ParameterDirection.Input, ConvertHelper.SafeObjectToString(paramValues[key])));
                }
                else
                {
                    // Clearing DefaultValue stops a caller-supplied default from standing in for a
                    // placeholder whose value is empty, such as FTS_SID when no sid was passed.
                    parameter.Type = ParameterType.btype_text;
                    parameter.Direction = ParameterDirection.Input;
                    parameter.DefaultValue = null;
                    parameter.Value = ConvertHelper.SafeObjectToString(paramValues[key]);
                }
            }
        }

        /// <summary>
        /// Normalizes paging parameters
        /// </summary>
        /// <param name="parameters">Parameters collection</param>
        public static void NormalizePagingParams(ParameterCollection parameters)
        {
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            Parameter parameter;

            try
            {
                parameter = parameters.GetParameterByName("first");
                parameter.Type = ParameterType.btype_integer;
                // A value that is null or prints as empty becomes 0; any other value is kept as
                // is, so a string "20" stays "20" even though the type is now integer.
                if (parameter.Value == null || string.IsNullOrEmpty(ConvertHelper.SafeObjectToString(parameter.Value)))
                {
                    parameter.Value = 0;
                }
            }
            catch (ParameterNotFoundException)
            {
                parameters.AddParameter(new Parameter("first", ParameterType.btype_integer, ParameterDirection.Input, 0));
            }

            try
            {
                parameter = parameters.GetParameterByName("limit");
                parameter.Type = ParameterType.btype_integer;
                if (parameter.Value == null || string.IsNullOrEmpty(ConvertHelper.SafeObjectToString(parameter.Value)))
                {
                    // int.MaxValue serves as "no limit" when the caller gave none or left it
                    // empty.
                    parameter.Value = int.MaxValue;
                }
            }
            catch (ParameterNotFoundException)
            {
                parameters.AddParameter(new Parameter("limit", ParameterType.btype_integer, ParameterDirection.Input, int.MaxValue));
            }
        }

        /// <summary>
        /// Normalizes sorting
        /// </summary>
        /// <param name="parameters">Parameters collection</param>
        public static void NormalizeSorting(ParameterCollection parameters)
        {
            ValidationHelper.ValidateNotNullObject(parameters, "parameters");

            try
            {
                // The result is discarded; only existence matters, and an existing SORT is left
                // untouched even if its value is empty.
                parameters.GetParameterByName("SORT");
            }
            catch (ParameterNotFoundException)
            {
                parameters.AddParameter(new Parameter("SORT", ParameterType.btype_text, ParameterDirection.Input, string.Empty));
            }

            try
            {
                parameters.GetParameterByName("DIR");
            }
            catch (ParameterNotFoundException)
            {
                // Without a DIR, sorting defaults to ascending; with no SORT, the added SORT value
                // is an empty string.
                parameters.AddParameter(new Parameter("DIR", ParameterType.btype_text, ParameterDirection.Input, "asc"));
            }
        }

        /// <summary>
        /// Adds security placeholders to the query maps
        /// </summary>
        /// <param name="token">Security token</param>
        /// <param name="domain">Domain</param>
        /// <param name="paramValues">Collection os parameters</param>
        public static void AddSystemPlaceholders(SecurityToken token, string domain, Dictionary<string, object> paramValues)
        {
            // Entries are assigned through the indexer, so placeholder keys overwrite same-named
            // entries in paramValues while other entries are kept. No sid is passed, so FTS_SID is
            // always empty here.
            Dictionary<string, object> placeholderValues = GetPlaceholderValues(token, domain);
            foreach (string key in placeholderValues.Keys)
            {
                paramValues[key] = placeholderValues[key];
            }
        }

        /// <summary>
        /// Gets the placeholder values.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="domain">The domain.</param>
        /// <returns></returns>
        public static Dictionary<string, object> GetPlaceholderValues(SecurityToken token, string domain)
        {
            return GetPlaceholderValues(token, domain, null);
        }

        /// <summary>
        /// Gets the placeholder values.
        /// </summary>
        /// <param name="token">The token.</param>
        /// <param name="domain">The domain.</param>
        /// <param name="ftsSid">The FTS sid.</param>
        /// <returns></returns>
        public static Dictionary<string, object> GetPlaceholderValues(SecurityToken token, string domain,
                                                                      string ftsSid)
        {
            var paramValues = new Dictionary<string, object>();

            // These first entries are read without a guard, so an exception here propagates to the
            // caller. Only the later proxy and access-subject entries are wrapped.
            paramValues["SID"] = token.Sid;
            paramValues["DOMAIN"] = domain;
            paramValues["TOKEN"] = SecurityToken.GetSecurityTokenAsString(token);
            paramValues["FTS_SID"] = (ftsSid != null) ? ftsSid : string.Empty;

            //////// new notation
            paramValues["TOKEN_DOMAIN"] = domain;
            paramValues["TOKEN_LOCALECODE"] = token.LocaleCode;
            paramValues["TOKEN_URLENCODED"] = token.GetSecurityTokenAsUrlEncodedString();
            paramValues["TOKEN_NAME"] = token.Name;
            paramValues["TOKEN_LOGIN"] = token.Login;
            paramValues["TOKEN_SYSTEMDOMAINUSER"] = token.SystemUserName;
            paramValues["TOKEN_SYSTEMDOMAIN"] = token.SystemDomain;

            // This reads the entry stored just above, so it must stay after TOKEN_URLENCODED is
            // set; both keys hold the same string.
            paramValues["SECURITY_TOKEN"] = paramValues["TOKEN_URLENCODED"];

            try
            {
                // The proxy token is built from tenant, login, sid and the user's access subject.
                // Any exception, for example a null UserAccessSubject, leaves both proxy entries
                // as empty strings instead of failing the whole call.
                var stp = new SecurityTokenProxy(token.Tenant, token.Login, token.Sid,
                                                 token.UserAccessSubject.AccessSubject);
                var stpToken = stp.GetSecurityTokenAsString();
                paramValues["TOKEN_PROXY"] = stpToken;
                paramValues["TOKEN_PROXY_URLENCODED"] = HttpUtility.UrlEncode(stpToken);
            }
            catch
            {
                paramValues["TOKEN_PROXY"] = string.Empty;
                paramValues["TOKEN_PROXY_URLENCODED"] = string.Empty;
            }

            try
            {
                paramValues["TOKEN_USERACCESSSUBJECT"] = token.UserAccessSubject.AccessSubject;
            }
            catch
            {
                paramValues["TOKEN_USERACCESSSUBJECT"] = string.Empty;
            }

            try
            {
                // Access subjects are joined with commas, so subjects "A" and "B" give "A,B" and
                // an empty sequence gives an empty string; a thrown exception also yields an empty
                // string.
                paramValues["TOKEN_ACCESSSUBJECTS"] = string.Join(",",
                                                                  token.GetAccessSubjectsForDomain(domain).Select(
                                                                      x => x.AccessSubject).ToArray());
            }
            catch
            {
                paramValues["TOKEN_ACCESSSUBJECTS"] = string.Empty;
            }

            try
            {
                paramValues["TOKEN_ALLACCESSSUBJECTS"] = string.Join(",",
                                                                     token.GetAllAccessSubjectsForDomain(domain).Select(
                                                                         x => x.AccessSubject).ToArray());
            }
            catch
            {
                paramValues["TOKEN_ALLACCESSSUBJECTS"] = string.Empty;
            }

            try
            {
                paramValues["TOKEN_GROUPACCESSSUBJECTS"] = string.Join(",", token.UserGroupAccessSubjects
                                                                                    .Select(x => x.AccessSubject)
                                                                                    .ToArray());
            }
            catch
            {
                paramValues["TOKEN_GROUPACCESSSUBJECTS"] = string.Empty;
            }

            return paramValues;
        }

        /// <summary>
        /// Oracle numbers are true/false encoded as 1/0.
        /// </summary>
        /// <param name="result">Result</param>
        /// <returns>true if result is positive</returns>
        public static bool OracleIsPositive(object result)
        {
            // Checks run in order: null, Oracle types, DBNull, then CLR primitives. Nonzero
            // numbers count as true, for example OracleDecimal 1 gives true and 0 gives false.
            if (result == null)
            {
                return false;
            }

            if(result != null)
            {
                if (result is OracleDecimal)
                {
                    return ((OracleDecimal)result).Value != 0;
                }

                if (result is OracleString)
                {
                    // OracleString and plain string values are both interpreted by
                    // ConvertHelper.SafeStringToBool rather than by a nonzero test.
                    return ConvertHelper.SafeStringToBool(((OracleString)result).Value);
                }
            }

            if (Convert.IsDBNull(result))
                return false;
            if (result is string)
                return ConvertHelper.SafeStringToBool(result as string);
            // Only int, double and decimal get a zero test; 0.0 and 0m return false.
            if (result is int)
                return (int)result != 0;
            if (result is double)
                return (double)result != 0;
            if (result is decimal)
                return (decimal)result != 0;

            // Any other type, for example long or bool, reaches this line and counts as positive
            // regardless of its value.
            return true;
        }
    }
}
