/*
 * Represents a signed-in principal whose details live in a SecurityTokenData that is loaded lazily
 * from a token store by session id. The token travels between requests as a string that holds only
 * the Sid. That Sid is written as a query string, encrypted with Rijndael under PassPhrase, and
 * has '$', '&' and '+' swapped for substitute strings; reading the string back reverses each step
 * and yields a token whose data loads on first use. Authorization checks prefix object and
 * permission codes with the domain, collect the token's access subjects for that domain and ask a
 * store resolved from the Spring context.
 */
using System;
using System.Linq;
using System.Web;

using Common.Logging;

using TELRARA.Framework.Spring;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Security
{
    [Serializable]
    public class SecurityToken : IPrincipalToken, ISecurityToken
    {
        /// <summary>
        /// Static, so every instance shares one logger; the static string methods below log through
        /// this field directly.
        /// </summary>
        static readonly ILog loggerField = LogManager.GetLogger(typeof(SecurityToken));
        static readonly object loggerLock = new object();

        internal ILog Logger
        {
            get
            {
                lock (loggerLock)
                {
                    return loggerField;
                }
            }
        }

        /// <summary>
        /// Used both to encrypt in GetSecurityTokenAsString and to decrypt in
        /// GetSecurityTokenFromString, so both sides must use the same value for a string to
        /// round-trip.
        /// </summary>
        internal static string PassPhrase = "<pass-phrase>";

        private SecurityTokenData securityTokenDataField;
        /// <summary>
        /// The getter never returns null. It first tries to load the data from the store by Sid if
        /// none is set, and otherwise falls back to an empty SecurityTokenData. Every property
        /// below that forwards to it can therefore trigger a store lookup on first access.
        /// </summary>
        public SecurityTokenData SecurityTokenData
        {
            get
            {
                EnsureLoaded();
                return securityTokenDataField;
            }
            set
            {
                securityTokenDataField = value;
            }
        }

        public string Tenant
        {
            get
            {
                return SecurityTokenData.Tenant;
            }
            set
            {
                SecurityTokenData.Tenant = value;
            }
        }

        public string Login
        {
            get
            {
                return SecurityTokenData.Login;
            }
            set
            {
                SecurityTokenData.Login = value;
            }
        }

        /// <summary>
        /// Kept on the token itself rather than in SecurityTokenData, so reading or setting Sid
        /// never triggers the lazy load; it is the key used for loading, Persist and Delete.
        /// </summary>
        private string sid;

        public string Sid
        {
            get
            {
                return sid;
            }
            set
            {
                this.sid = value;
            }
        }

        public DateTime CreatedDate
        {
            get
            {
                return SecurityTokenData.CreatedDate;
            }
            set
            {
                SecurityTokenData.CreatedDate = value;
            }
        }

        public DateTime ExpirationDate
        {
            get
            {
                return SecurityTokenData.ExpirationDate;
            }
            set
            {
                SecurityTokenData.ExpirationDate = value;
            }
        }

        public string Code
        {
            get
            {
                return SecurityTokenData.Code;
            }
            set
            {
                SecurityTokenData.Code = value;
            }
        }

        public string LocaleCode
        {
            get
            {
                return SecurityTokenData.LocaleCode;
            }
            set
            {
                SecurityTokenData.LocaleCode = value;
            }
        }

        public string Name
        {
            get
            {
                return SecurityTokenData.Name;
            }
            set
            {
                SecurityTokenData.Name = value;
            }
        }

        public string SystemDomain
        {
            get
            {
                return SecurityTokenData.SystemDomain;
            }
            set
            {
                SecurityTokenData.SystemDomain = value;
            }
        }

        public bool IsPublic
        {
            get
            {
                return SecurityTokenData.IsPublic;
            }
            set
            {
                SecurityTokenData.IsPublic = value;
            }
        }

        public SecurityToken() { }

        /// <summary>
        /// Once data is supplied here, later property reads find it set and do not go to the store.
        /// </summary>
        public SecurityToken(string sid, SecurityTokenData data) { ValidationHelper.ValidateNotNullString(sid, "sid"); ValidationHelper.ValidateNotNullObject(data, "data"); Sid = sid; SecurityTokenData = data; }

        public AccessSubjectEntryCollection AccessSubjectList
        {
            get
            {
                return SecurityTokenData.AccessSubjectList;
            }
            set
            {
                SecurityTokenData.AccessSubjectList = value;
            }
        }

        public AccessSubjectEntry UserAccessSubject
        {
            get
            {
                return SecurityTokenData.UserAccessSubject;
            }
        }

        public AccessSubjectEntry[] GetAccessSubjectsForDomain(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            return SecurityTokenData.GetAccessSubjectsForDomain(domain);
        }

        public AccessSubjectEntry[] GetAllAccessSubjectsForDomain(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            return SecurityTokenData.GetAllAccessSubjectsForDomain(domain);
        }

        public AccessSubjectEntry[] UserGroupAccessSubjects
        {
            get
            {
                return SecurityTokenData.UserGroupAccessSubjects;
            }
        }

        public string SystemUserName
        {
            get
            {
                return SecurityTokenData.SystemUserName;
            }
            set
            {
                SecurityTokenData.SystemUserName = value;
            }
        }

        /// <summary>
        /// Parallel arrays: the character at each index of BAD_CHARS is replaced by the string at
        /// the same index of GOOD_CHARS, and the reverse is done on restore.
        /// </summary>
        private readonly static string[] BAD_CHARS = new string[] { "$", "&", "+" };
        private readonly static string[] GOOD_CHARS = new string[] { "dol1a9r2", "7a2m6p5", "1p8l5u3s" };

        public string GetSecurityTokenAsString()
        {
            return GetSecurityTokenAsString( this );
        }

        /// <summary>
        /// Only Sid goes into the encrypted text, so all other token data must already be in the
        /// store (see Persist) for whoever decodes the string to see it.
        /// </summary>
        public static string GetSecurityTokenAsString( SecurityToken token )
        {
            ValidationHelper.ValidateNotNullObject( token, "token" );

            var plainToken = CryptHelper.EncryptRijndael(GetSecurityTokenTxt( token ), PassPhrase);
            loggerField.Debug( "Plain token created" );
            var encodedToken = RemoveBadChars( plainToken );
            loggerField.Debug( "Normalized token created" );
            return encodedToken;
        }

        /// <summary>
        /// URL-encodes the substituted ciphertext so it can be placed in a query string.
        /// </summary>
        public string GetSecurityTokenAsUrlEncodedString()
        {
            return HttpUtility.UrlEncode( GetSecurityTokenAsString(this) );
        }

        /// <summary>
        /// Undoes GetSecurityTokenAsString step by step: restores the substituted characters,
        /// decrypts, parses the query string and keeps only Sid. The returned token has no data
        /// yet. Its first property read loads the data from the store by that Sid, or yields empty
        /// data if the store has nothing.
        /// </summary>
        public static SecurityToken GetSecurityTokenFromString( string s )
        {
            ValidationHelper.ValidateNotNullString( s, "s" );

            var restoredToken = RestoreBadChars( s );
            loggerField.Debug( "Restored token" );
            var plainText = CryptHelper.DecryptRijndael( restoredToken, PassPhrase );

            var nvc = WebHelper.ParseQueryString( plainText );
            return new SecurityToken()
                   {
                       Sid = nvc["Sid"]
                   };
        }

        /// <summary>
        /// Any is used only as a loop: the lambda always returns false, so every element is visited
        /// and its replacement applied to ds in array order. For example, "a+b&amp;c" becomes "a" +
        /// GOOD_CHARS[2] + "b" + GOOD_CHARS[1] + "c".
        /// </summary>
        private static string RemoveBadChars(string ds)
        {
            BAD_CHARS.Any(c =>
                          {
                              ds = ds.Replace(c, GOOD_CHARS[Array.IndexOf(BAD_CHARS, c)]);
                              return false;
                          });

            return ds;
        }

        /// <summary>
        /// Mirror of RemoveBadChars, walking GOOD_CHARS in order and putting back the character at
        /// the same index of BAD_CHARS.
        /// </summary>
        private static string RestoreBadChars(string ds)
        {
            GOOD_CHARS.Any(c =>
                           {
                               ds = ds.Replace(c, BAD_CHARS[Array.IndexOf(GOOD_CHARS, c)]);
                               return false;
                           });
            return ds;
        }

        /// <summary>
        /// Serializes only Sid into a single-pair query string through WebHelper.
        /// </summary>
        private static string GetSecurityTokenTxt( SecurityToken token )
        {
            ValidationHelper.ValidateNotNullObject( token, "token" );

            var nvc = new System.Collections.Specialized.NameValueCollection();
            nvc["Sid"] = token.Sid;
            return WebHelper.GenerateQueryString( nvc );
        }

        protected void EnsureLoaded()
        {
            EnsureLoadedBySid(Sid);
        }

        /// <summary>
        /// Does nothing when data is already set. With no data and a non-empty sid, it resolves the
        /// "securityTokenStore" provider from Spring, fetches the stored token and has that token
        /// copy its data onto this one. If the Sid is empty or the store returns null, an empty
        /// SecurityTokenData is put in place, so callers never see null.
        /// </summary>
        protected virtual void EnsureLoadedBySid(string sid)
        {
            if (securityTokenDataField == null && !string.IsNullOrEmpty(sid))
            {
                ISecurityTokenStoreAdapterProvider provider = SpringApplicationContext.Resolve<ISecurityTokenStoreAdapterProvider>("securityTokenStore");
                var adapter = provider.Create();

                var p = adapter.Get(sid);

                if (p != null)
                {
                    p.CopyTo(this);
                }
            }

            if (securityTokenDataField == null)
            {
                securityTokenDataField = new SecurityTokenData();
            }
        }

        /// <summary>
        /// Assigns the reference, so both tokens then share the same SecurityTokenData instance.
        /// </summary>
        protected virtual void CopyTo(SecurityToken target)
        {
            ValidationHelper.ValidateNotNullObject(target, "target");

            target.SecurityTokenData = SecurityTokenData;
        }

        /// <summary>
        /// Saves the whole token under its Sid through a newly created store adapter; this is what
        /// lets a token rebuilt from its string form recover its data.
        /// </summary>
        public void Persist()
        {
            var provider = SpringApplicationContext.Resolve<ISecurityTokenStoreAdapterProvider>("securityTokenStore");
            var adapter = provider.Create();
            adapter.Save(Sid, this);
        }

        /// <summary>
        /// Removes the stored entry for this Sid through a new adapter; the in-memory data is left
        /// unchanged.
        /// </summary>
        public void Delete()
        {
            var provider = SpringApplicationContext.Resolve<ISecurityTokenStoreAdapterProvider>("securityTokenStore");
            var adapter = provider.Create();
            adapter.DeleteSidFile(Sid);
        }

        /// <summary>
        /// Qualifies both codes with the domain; for example, domain "HR", obj "Payroll" and
        /// permission "Read" become "HR_Payroll" and "HR_Read". These are passed, with the token's
        /// access subjects for that domain and its SystemDomain, to the authorization store, whose
        /// answer is returned as is.
        /// </summary>
        public bool IsAuthorized(string domain, string obj, string permission)
        {
            var provider = SpringApplicationContext.Resolve<ISecurityTokenAuthorizationAdapterProvider>("securityTokenAuthorizationStore");
            var authzStore = provider.Create();

            var aSubList = GetAccessSubjectsForDomain(domain).Select(x => x.AccessSubject).ToArray();
            string codedObj = GetDomainQualifiedCode(domain, obj);
            string codedPerm = GetDomainQualifiedCode(domain, permission);

            return authzStore.IsAuthorized(this, SystemDomain, aSubList, codedObj, codedPerm);
        }

        /// <summary>
        /// Filters the given codes down to those the store returns, keeping input order. Each code
        /// is mapped to its qualified form through Dictionary.Add, so a repeated code in the input
        /// throws. Example: domain "HR" with codes ["a","b"] sends ["HR_a","HR_b"]; if the store
        /// returns ["HR_b"], the result is ["b"].
        /// </summary>
        public string[] GetAuthorized(string domain, string[] accessObjectsCodes, string permission)
        {
            ValidationHelper.ValidateNotNullObject(accessObjectsCodes, "accessObjectsCodes");

            // An empty input returns at once without resolving any store.
            if (accessObjectsCodes.Count() == 0)
                return new string[0];

            var provider = SpringApplicationContext.Resolve<ISecurityTokenAuthorizationAdapterProvider>("securityTokenAuthorizationStore");
            var authzStore = provider.Create();

            var aSubList = GetAccessSubjectsForDomain(domain).Select(x => x.AccessSubject).ToArray();

            var codePairs = new System.Collections.Generic.Dictionary<string, string>();
            accessObjectsCodes.ToList().ForEach(code => codePairs.Add(code, GetDomainQualifiedCode(domain, code)));

            var codedAccessObjectsCodes = codePairs.Select(pair => pair.Value).ToArray();

            var filteredAODomainCodes = authzStore.GetAuthorized(this, SystemDomain, aSubList, codedAccessObjectsCodes, GetDomainQualifiedCode(domain, permission)).ToList();

            return accessObjectsCodes.Where(aoCode => filteredAODomainCodes.Contains(codePairs[aoCode])).ToArray();
        }

        /// <summary>
        /// Both parts are checked with ValidationHelper before being joined with an underscore.
        /// </summary>
        protected string GetDomainQualifiedCode(string domain, string code)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullString(code, "code");

            return domain + "_" + code;
        }
    }
}
