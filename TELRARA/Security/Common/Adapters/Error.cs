/*
 * Integer status codes returned by the security procedures, grouped by meaning. Many names share
 * one value, so a code tells only the kind of failure, and the call that was made tells which
 * entity it concerns.
 */
namespace TELRARA.Security.Common.Adapters
{
    /// <summary>
    /// Status codes returned by the security database procedures.
    /// </summary>
    public static class Error
    {
        public const int Success = 0;

        /// <summary>
        /// Because these names share a value, a switch cannot list two of them as separate case
        /// labels.
        /// </summary>
        public const int AlreadyExists = 1004;
        public const int UserAlreadyExists = 1004;
        public const int GroupAlreadyExists = 1004;
        public const int RoleAlreadyExists = 1004;
        public const int UserSignatureAlreadyExists = 1004;
        public const int UserStampAlreadyExists = 1004;

        public const int UserNotFound = 1020;
        public const int GroupNotFound = 1020;
        public const int RoleNotFound = 1020;
        public const int UserSignatureNotFound = 1020;
        public const int UserStampNotFound = 1020;
        public const int UserByCodeNotFound = 1020;
        public const int GroupByCodeNotFound = 1020;

        public const int AmbiguousUserFound = 1021;
        public const int AmbiguousGroupFound = 1021;
        public const int AmbiguousRoleFound = 1021;
        public const int AmbiguousUserSignatureFound = 1021;
        public const int AmbiguousUserStampFound = 1021;
        public const int AmbiguousUserByCodeFound = 1021;
        public const int AmbiguousGroupByCodeFound = 1021;

        public const int UserIsInUse = 1023;
        public const int GroupIsInUse = 1023;
        public const int RoleIsInUse = 1023;

        /// <summary>
        /// These differ from GroupNotFound and AmbiguousGroupFound by 10000, so they can be told
        /// apart from 1020 and 1021.
        /// </summary>
        public const int GroupNotFoundTarget = 11020;
        public const int AmbiguousGroupFoundTarget = 11021;
    }
}
