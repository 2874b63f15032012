/*
 * Holds the plain fields of a security token plus its list of access subjects; this is the part
 * that SecurityToken forwards to and that lives in the store. When serialized to XML, its root
 * element is named SecurityToken. The access-subject queries here only pass through to
 * AccessSubjectEntryCollection.
 */
using System;
using System.Xml.Serialization;

using TELRARA.Framework.Util;

namespace TELRARA.Framework.Security
{
    [Serializable]
    [XmlRoot("SecurityToken")]
    public class SecurityTokenData
    {
        private string _tenant;

        public string Tenant
        {
            get =>  _tenant;
            set  => _tenant = value;
        }

        private string _login;
        public string Login
        {
            get => _login;
            set => _login = value;
        }

        private DateTime _createdDate;

        public DateTime CreatedDate
        {
            get => _createdDate;
            set => _createdDate = value;
        }

        private DateTime _expirationDate;

        public DateTime ExpirationDate
        {
            get => _expirationDate;
            set => _expirationDate = value;
        }

        private string _name;
        public string Name
        {
            get => _name;
            set => _name = value;
        }

        private string _systemUserName;
        public string SystemUserName
        {
            get => _systemUserName;
            set => _systemUserName = value;
        }

        private string _systemDomain;

        public string SystemDomain
        {
            get => _systemDomain;
            set => _systemDomain = value;
        }

        private bool _isPublic;
        public bool IsPublic
        {
            get => _isPublic;
            set => _isPublic = value;
        }

        private string _code;

        public string Code
        {
            get => _code;
            set => _code = value;
        }

        private string _localeCode;
        public string LocaleCode 
        {
            get => _localeCode;
            set => _localeCode = value;
        }

        private AccessSubjectEntryCollection accessSubjectCollectionField;
        /// <summary>
        /// Created on first read, so the getter never returns null; the setter checks the value
        /// with ValidationHelper before replacing the list.
        /// </summary>
        public AccessSubjectEntryCollection AccessSubjectList
        {
            get
            {
                if (accessSubjectCollectionField == null)
                {
                    this.accessSubjectCollectionField = new AccessSubjectEntryCollection();
                }

                return this.accessSubjectCollectionField;
            }
            set
            {
                ValidationHelper.ValidateNotNullObject(value, "value");
                this.accessSubjectCollectionField = value;
            }
        }

        /// <summary>
        /// Computed from the current list on every read, so it reflects entries added later.
        /// </summary>
        public AccessSubjectEntry UserAccessSubject
        {
            get
            {
                return AccessSubjectList.GetUserAccessSubject();
            }
        }

        public AccessSubjectEntry[] GetAccessSubjectsForDomain(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            return AccessSubjectList.GetAccessSubjectsForDomain(domain);
        }

        public AccessSubjectEntry[] GetAllAccessSubjectsForDomain(string domain)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            return AccessSubjectList.GetAllAccessSubjectsForDomain(domain);
        }

        /// <summary>
        /// Also computed on every read rather than cached.
        /// </summary>
        public AccessSubjectEntry[] UserGroupAccessSubjects
        {
            get
            {
                return AccessSubjectList.GetUserGroupAccessSubjects();
            }
        }

        /// <summary>
        /// Checks entry, then appends it to AccessSubjectList, creating the list first if needed;
        /// duplicates are not filtered here.
        /// </summary>
        public void AddAccessSubjectEntry(AccessSubjectEntry entry)
        {
            ValidationHelper.ValidateNotNullObject(entry, "entry");

            AccessSubjectList.Add(entry);
        }
    }
}
