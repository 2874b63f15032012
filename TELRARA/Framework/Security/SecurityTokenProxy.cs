/*
 * A lightweight token that carries Tenant, Login, Sid and UserAccessSubject inside its own string
 * form, so it can be rebuilt without a token store. The four values are written as a query string,
 * encrypted with Rijndael under PassPhrase, and then have '$', '&' and '+' replaced by substitute
 * strings. GetSecurityTokenProxyFromString undoes these steps in reverse order.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

using TELRARA.Framework.Util;

namespace TELRARA.Framework.Security
{
    public class SecurityTokenProxy : IPrincipalToken, ISecurityToken
    {
        #region Security Token
        /// <summary>
        /// Must be the same when writing and reading for a string to decode.
        /// </summary>
        internal static string PassPhrase = "<pass-phrase>";

        private string _tenant;
        public string Tenant
        {
            get => _tenant;
            set => _tenant = value;
        }

        private string _login;
        public string Login
        {
            get => _login;
            set => _login = value;
        }

        private string _sid;
        public string Sid
        {
            get => _sid;
            set => _sid = value;
        }

        private string _userAccessSubject;
        public string UserAccessSubject
        {
            get => _userAccessSubject;
            set => _userAccessSubject = value;
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Runs no checks, so the fields may stay null; the four-argument constructor checks each
        /// value with ValidationHelper.
        /// </summary>
        public SecurityTokenProxy() { }
        public SecurityTokenProxy(string tenant, string login, string sid, string userAccessSubject)
        {
            ValidationHelper.ValidateNotNullString(tenant, "tenant");
            ValidationHelper.ValidateNotNullString(login, "login");
            ValidationHelper.ValidateNotNullString(sid, "sid");
            ValidationHelper.ValidateNotNullString(userAccessSubject, "userAccessSubject");

            Tenant = tenant;
            Login = login;
            Sid = sid;
            UserAccessSubject = userAccessSubject;
        }
        #endregion

        #region Security token
        public string GetSecurityTokenAsString()
        {
            return GetSecurityTokenAsString(this);
        }

        private readonly static string[] BAD_CHARS = new string[] { "$", "&", "+" };
        private readonly static string[] GOOD_CHARS = new string[] { "dol1a9r2", "7a2m6p5", "1p8l5u3s" };

        public static string GetSecurityTokenAsString(SecurityTokenProxy token)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");

            return RemoveBadChars(CryptHelper.EncryptRijndael(GetSecurityTokenTxt(token), PassPhrase));
        }

        /// <summary>
        /// Restores the substitute strings first, because decryption needs the original ciphertext.
        /// It then decrypts and reads the four values back under the same keys GetSecurityTokenTxt
        /// wrote.
        /// </summary>
        public static SecurityTokenProxy GetSecurityTokenProxyFromString(string s)
        {
            ValidationHelper.ValidateNotNullString(s, "s");

            var st = CryptHelper.DecryptRijndael(RestoreBadChars(s), PassPhrase);
            var nvc = WebHelper.ParseQueryString(st);
            return new SecurityTokenProxy()
                   {
                       Tenant = nvc["Tenant"],
                       Login = nvc["Login"],
                       Sid = nvc["Sid"],
                       UserAccessSubject = nvc["UserAccessSubject"]
                   };
        }

        /// <summary>
        /// Any serves only as a loop: the lambda returns false every time, so all three
        /// replacements run in array order, each swapping a character for the string at the same
        /// index of GOOD_CHARS.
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
        /// Reverse mapping: each GOOD_CHARS string becomes the BAD_CHARS character at its index.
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
        /// The key names here must match those read in GetSecurityTokenProxyFromString.
        /// </summary>
        private static string GetSecurityTokenTxt(SecurityTokenProxy token)
        {
            ValidationHelper.ValidateNotNullObject(token, "token");

            var nvc = new NameValueCollection();
            nvc["Tenant"] = token.Tenant;
            nvc["Login"] = token.Login;
            nvc["Sid"] = token.Sid;
            nvc["UserAccessSubject"] = token.UserAccessSubject;
            return WebHelper.GenerateQueryString(nvc);
        }
        #endregion
    }
}
