/*
 * Pairs a domain name with a flag marking it as a system domain, plus a list type for groups of
 * such pairs; neither checks the values it holds.
 */
using System.Collections.Generic;

namespace TELRARA.Framework.Security
{
    public class DomainTokenCollection : List<DomainToken>
    {
        public DomainTokenCollection()
        {
        }

        /// <summary>
        /// Copies the entries of the given sequence into the new list.
        /// </summary>
        public DomainTokenCollection(IEnumerable<DomainToken> list)
            : base(list)
        {
        }
    }

    public class DomainToken
    {
        private string _domain;

        public string Domain
        {
            get { return _domain; }
            set { _domain = value; }
        }

        private bool _isSystem;

        public bool IsSystem
        {
            get { return _isSystem; }
            set { _isSystem = value; }
        }

        public DomainToken()
        {
        }

        public DomainToken(string domain, bool isSystem)
        {
            Domain = domain;
            IsSystem = isSystem;
        }
    }
}
