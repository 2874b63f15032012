/*
 * Holds fixed English texts as const strings, grouped in nested static classes: debug log texts,
 * error log texts, exception messages and general titles. Texts with {0}, {1} and so on are
 * composite format strings, filled by string.Format or a logger in the order of the arguments
 * given; texts without them are used as they stand. Because the members are const, each assembly
 * that reads one copies its value in when it compiles, so a changed text reaches another assembly
 * only once that assembly is rebuilt.
 */
namespace Braverex.Localization.Common
{
    /// <summary>
    /// Texts of the log entries and exception messages of the framework, Security and QUAVABEX.
    /// </summary>
    public static class LocManager
    {
        public static class LogsDebug
        {
            /// <summary>
            /// The first argument fills the domain and the second the user, so ("d1", "u1", 2)
            /// gives "Authenticating user 'u1' of domain 'd1' with login type 2."
            /// </summary>
            public const string D1100017 = "Authenticating user '{1}' of domain '{0}' with login type {2}.";
            public const string D1900001 = "Executing command: {0}";
            /// <summary>
            /// Needs four arguments: the text refers to index 3, so string.Format throws a
            /// FormatException when fewer are given.
            /// </summary>
            public const string D1900002 = "Parameter '{0}' ({1}, {2}) = '{3}'";
            public const string D1900003 = "Executed command: {0}";
            /// <summary>
            /// Several texts here repeat under different constants, such as D1900006 and D1900009;
            /// none of them has a format item.
            /// </summary>
            public const string D1900006 = "Retrieve";
            public const string D1900007 = "RetrieveAsync";
            public const string D1900008 = "EndRetrieveAsync";
            public const string D1900009 = "Retrieve";
            public const string D1900010 = "Search";
            public const string D1900011 = "ExecuteRuleObject";
            public const string D1900012 = "PurgeCommandCache";
            public const string D1900013 = "Validate";
            public const string D1900014 = "Validate";
            public const string D1900015 = "Command adapter: {0}";
            public const string D1900016 = "Resolve";
            public const string D1900017 = "Resolve";
            public const string D2200001 = "Ensuring connection to '{0}'.";
            public const string D2200002 = "Creating connection to '{0}'.";
            /// <summary>
            /// Takes four arguments in order; ("db1", 0.25, 3, "Open") under the invariant culture
            /// gives "Connection to 'db1' ensured in 0.25 s; connections: 3; state: Open."
            /// </summary>
            public const string D2200003 = "Connection to '{0}' ensured in {1} s; connections: {2}; state: {3}.";
            public const string D2200004 = "Connection already open.";
            public const string D2200005 = "Connection is connecting.";
            public const string D2200006 = "Opening closed or broken connection.";
            public const string D2200007 = "Connection state: {0}.";
            public const string D2200008 = "{0} started.";
            /// <summary>
            /// ("Search", 1.5) under the invariant culture gives "Search took 1.5 s."
            /// </summary>
            public const string D2200009 = "{0} took {1} s.";
            public const string D2200010 = "Response: {0}";
            public const string D2200011 = "Request: {0}";
            public const string D2200012 = "Parameters: {0}";
            public const string D2200013 = "Query string: {0}";
            public const string D2200014 = "Session command: {0}";
            public const string D2200015 = "Temporary file store directory: {0}";
            public const string D9990001 = "Request: {0}";
        }

        public static class LogsError
        {
            /// <summary>
            /// Each error text takes a single argument in {0}.
            /// </summary>
            public const string E2200001 = "Opening the connection failed: {0}";
            public const string E2200002 = "Db adapter exception: {0}";
            public const string E9990004 = "Service exception: {0}";
        }

        public static class Exceptions
        {
            public const string DecisionAdapter_DecisionConditionExpressionTypeMustBedefined = "The decision condition expression type must be defined.";
            public const string DecisionAdapter_DecisionOutputParameterExpressionTypeMustBeDefined = "The expression type of decision output parameter '{0}' must be defined.";
            /// <summary>
            /// The first argument follows "Error" and the second follows the colon.
            /// </summary>
            public const string Validate_DbAdapter_ErrorOccuredDuringSqlCompilation = "Error {0} during SQL compilation: {1}";
            /// <summary>
            /// These exception texts have no format items.
            /// </summary>
            public const string UserSignatures_DbAdapter_CreateUserSignatureFailed = "Creating the user signature failed.";
            public const string UserSignatures_DbAdapter_DeleteUserSignatureFailed = "Deleting the user signature failed.";
            public const string UserSignatures_DbAdapter_GetUserSignaturesInternal = "Reading the user signatures failed.";
            public const string UserSignatures_DbAdapter_UpdateUserSignatureFailed = "Updating the user signature failed.";
            public const string UserStamps_DbAdapter_CreateUserStampFailed = "Creating the user stamp failed.";
            public const string UserStamps_DbAdapter_DeleteUserStampFailed = "Deleting the user stamp failed.";
            public const string UserStamps_DbAdapter_GetUserStampInternal = "Reading the user stamp failed.";
            public const string UserStamps_DbAdapter_GetUserStampsInternal = "Reading the user stamps failed.";
            public const string UserStamps_DbAdapter_UpdateUserStampFailed = "Updating the user stamp failed.";
        }

        public static class General
        {
            /// <summary>
            /// The single argument is placed after "Rule".
            /// </summary>
            public const string Title_RuleWithPl = "Rule {0} with PL/SQL";
        }
    }
}
