namespace TELRARA.Framework.Service.Configuration
{
    using System;

    /// <summary>
    /// Some constants
    /// </summary>
    public static class Consts
    {
        /// <summary>
        /// Authorization provider connection string
        /// </summary>
        public const string AUTHORIZATION_CONNECTION_STRING = "AUTHORIZATION_CONNECTION_STRING";

        /// <summary>
        /// Domain provider connection string
        /// </summary>
        public const string DOMAIN_CONNECTION_STRING = "DOMAIN_CONNECTION_STRING";

        /// <summary>
        /// Principal provider connection string
        /// </summary>
        public const string PRINCIPAL_CONNECTION_STRING = "PRINCIPAL_CONNECTION_STRING";

        /// <summary>
        /// The session provider connection string.
        /// </summary>
        public const string SESSION_CONNECTION_STRING = "SESSION_CONNECTION_STRING";

       /// <summary>
        /// LDAP authentication provider connection string
        /// </summary>
        public const string LDAP_AUTHENTICATION_CONNECTION_STRING = "LDAP_AUTHENTICATION_CONNECTION_STRING";

        /// <summary>
        /// Authentication provider connection string
        /// </summary>
        public const string AUTHENTICATION_CONNECTION_STRING = "AUTHENTICATION_CONNECTION_STRING";

        /// <summary>
        /// Tenant configuration connection string
        /// </summary>
        public const string TENANT_CONFIGURATION_CONNECTION_STRING = "TENANT_CONFIGURATION_CONNECTION_STRING";

        /// <summary>
        /// Component configuration connection string
        /// </summary>
        public const string COMPONENT_CONFIGURATION_CONNECTION_STRING = "COMPONENT_CONFIGURATION_CONNECTION_STRING";
        
        /// <summary>
        /// The domain configuration connection string.
        /// </summary>
        public const string DOMAIN_CONFIGURATION_CONNECTION_STRING = "DOMAIN_CONFIGURATION_CONNECTION_STRING";

        /// <summary>
        /// Tenant registry connection string.
        /// </summary>
        public const string TENANT_REGISTRY_CONNECTION_STRING = "TENANT_REGISTRY_CONNECTION_STRING";

        /// <summary>
        /// Tenant configuration store application directory (e.g. Configurations/{0}/).
        /// </summary>
        /// <remarks>
        /// Configurations/{0}/
        /// </remarks>
        public const string TENANT_CONFIGURATION_DIR = "TENANT_CONFIGURATION_DIR";

        /// <summary>
        /// Environment configuration store global directory.
        /// </summary>
        public const string ENVIRONMENT_CONFIGURATION_DIR = "ENVIRONMENT_CONFIGURATION_DIR";

        /// <summary>
        /// The tenant system domain name
        /// </summary>
        public const string TENANT_SYSTEM_DOMAIN = "TENANT_SYSTEM_DOMAIN";

        /// <summary>
        /// The tenant system username
        /// </summary>
        public const string TENANT_SYSTEM_USERNAME = "TENANT_SYSTEM_USERNAME";

        /// <summary>
        /// CMS connection string
        /// </summary>
        public const string CMS_CONNECTION_STRING = "CMS_CONNECTION_STRING";

        /// <summary>
        /// CMS repository root directory.
        /// </summary>
        public const string CMS_ROOT_DIR = "CMS_ROOT_DIR";

        /// <summary>
        /// CMS repository tmp directory.
        /// </summary>
        public const string CMS_TMP_DIR = "CMS_TMP_DIR";

        /// <summary>
        /// The exportdata connection string.
        /// </summary>
        public const string EXPORTDATA_CONNECTION_STRING = "EXPORTDATA_CONNECTION_STRING";

        /// <summary>
        /// Registry connection string.
        /// </summary>
        public const string REGISTRY_CONNECTION_STRING = "REGISTRY_CONNECTION_STRING";

        /// <summary>
        /// The locking  connection string
        /// </summary>
        public const string LOCKING_CONNECTION_STRING = "LOCKING_CONNECTION_STRING";

        /// <summary>
        /// QUAVABEX compilation directory
        /// </summary>
        public const string QUAVABEX_COMPILED_DIR = "QUAVABEX_COMPILED_DIR";

        /// <summary>
        /// QUAVABEX temp directory
        /// </summary>
        public const string QUAVABEX_TEMP_DIR = "QUAVABEX_TEMP_DIR";

        /// <summary>
        /// QUAVABEX common libraries directory
        /// </summary>
        public const string QUAVABEX_COMMON_LIBS_DIR = "QUAVABEX_COMMON_LIBS_DIR";

        /// <summary>
        /// Data connection string
        /// </summary>
        public const string DATA_CONNECTION_STRING = "DATA_CONNECTION_STRING";

        /// <summary>
        /// Event configuration connection string
        /// </summary>
        public const string EVENT_CONFIGURATION_CONNECTION_STRING = "EVENT_CONFIGURATION_CONNECTION_STRING";

        /// <summary>
        /// Queue server
        /// </summary>
        public const string QUEUE_SERVER = "QUEUE_SERVER";
        /// <summary>
        /// Configuration key for the queue system domain, paired with QUEUE_SERVER. Like every key
        /// in this class, the string value is identical to the constant name. Renaming the constant
        /// does not change the key, but editing the string changes the key that every caller
        /// passes.
        /// </summary>
        public const string QUEUE_SYSTEM_DOMAIN = "QUEUE_SYSTEM_DOMAIN";

        /// <summary>
        /// Full text search server
        /// </summary>
        public const string FTS_SERVER = "FTS_SERVER";
        /// <summary>
        /// Full text search key, paired with FTS_SERVER. The value must stay equal to the name, as
        /// with the other keys here.
        /// </summary>
        public const string FTS_DOCIDPATH = "FTS_DOCIDPATH";

        /// <summary>
        /// Subscriber settings for the tenant creation notification
        /// </summary>
        public const string CREATE_TENANT_SUBSCRIBER_CODE = "CREATE_TENANT_SUBSCRIBER_CODE";
        /// <summary>
        /// This key and the three after it belong with CREATE_TENANT_SUBSCRIBER_CODE under the
        /// tenant creation subscriber comment above. Keep the shared CREATE_TENANT_SUBSCRIBER_
        /// prefix so the group reads together.
        /// </summary>
        public const string CREATE_TENANT_SUBSCRIBER_NAME = "CREATE_TENANT_SUBSCRIBER_NAME";
        /// <summary>
        /// Subscriber queue path key for the tenant creation notification.
        /// </summary>
        public const string CREATE_TENANT_SUBSCRIBER_QUEUEPATH = "CREATE_TENANT_SUBSCRIBER_QUEUEPATH";
        /// <summary>
        /// Subscriber type key for the tenant creation notification, the last in the subscriber
        /// group.
        /// </summary>
        public const string CREATE_TENANT_SUBSCRIBER_TYPE = "CREATE_TENANT_SUBSCRIBER_TYPE";
        /// <summary>
        /// Configuration key whose value is its own name, like the connection string keys above.
        /// </summary>
        public const string SYSTEM_DOMAIN_USER_NAME = "SYSTEM_DOMAIN_USER_NAME";
        /// <summary>
        /// Tenant registry key for a messaging directory path. It is a key name, not a path, unlike
        /// the directory-name constants below that hold literal names such as "Rules".
        /// </summary>
        public const string TENANT_REGISTRY_MESSAGING_DIRECTORY_PATH = "TENANT_REGISTRY_MESSAGING_DIRECTORY_PATH";
        /// <summary>
        /// Connection string key, named in the same pattern as the other _CONNECTION_STRING keys in
        /// this class.
        /// </summary>
        public const string APPLIBRARY_CONNECTION_STRING = "APPLIBRARY_CONNECTION_STRING";

        /// <summary>
        /// Business logic resource directory
        /// </summary>
        public const string RESRULES_DIR_NAME = "Rules";

        /// <summary>
        /// User interface resource directory
        /// </summary>
        public const string RESPAGES_DIR_NAME = "Pages";

        /// <summary>
        /// Extension directory name
        /// </summary>
        public const string EXTENSION_DIR_NAME = "Ext";

        /// <summary>
        /// Implicit "Resources" directory name
        /// </summary>
        public const string RESOURCE_DIR_NAME = "Resources";

        /// <summary>
        /// Implicit "Import" directory name
        /// </summary>
        public const string UPLOADIMPORT_DIR_NAME = "Import";

        /// <summary>
        /// Implicit directory to store "ResourcesManifest.xml"
        /// </summary>
        public const string RESOURCE_MANIFEST_DIR_NAME = "ResourcesManifest";

        /// <summary>
        /// Resource manifest file extention
        /// </summary>
        public const string RESOURCE_MANIFEST_EXTENTION = "manifest";

        /// <summary>
        /// The quavabex compiled directory name
        /// </summary>
        public const string QUAVABEX_COMPILED_DIR_NAME = @"QUAVABEX\CompiledDir";

        /// <summary>
        /// The quavabex temp directory name
        /// </summary>
        public const string QUAVABEX_TEMP_DIR_NAME = @"QUAVABEX\TempDir";
        
        /// <summary>
        /// The quavabex common libs directory name
        /// </summary>
        public const string QUAVABEX_COMMON_LIBS_DIR_NAME = @"QUAVABEX\CommonLibs";

        /// <summary>
        /// User / Tenant photos directory name
        /// </summary>
        public const string USERPHOTOS_DIR_NAME = "Photos";
        
        /// <summary>
        /// User stamps directory name
        /// </summary>
        public const string USERSTAMPS_DIR_NAME = "Stamps";
	
	/// <summary>
        /// MailMerge directory name
        /// </summary>
        public const string MAILMERGE_DIR_NAME = "MailMerge";

        /// <summary>
        /// The export file extension (exported entity container binary format).
        /// </summary>
        public const string EXPORT_FILE_EXT = ".bin";

        /// <summary>
        /// The rule event value separator
        /// </summary>
        public const string RULE_EVENT_VALUE_SEPARATOR = "AEF1C4793F7646068EAC0B4F496D1BF9";
    }
}
