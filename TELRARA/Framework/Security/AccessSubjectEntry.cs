using System;
using System.Collections.Generic;
using System.Linq;

namespace TELRARA.Framework.Security
{
    /// <summary>
    /// Kind of access subject.
    /// </summary>
    public enum AccessSubjectType
    {
        /// <summary>
        /// Values start at 1, so the default 0 left by the parameterless constructor is none of the
        /// kinds.
        /// </summary>
        User = 1,
        Group = 2,
        Role = 3,
        Pool = 4
    }

    /// <summary>
    /// One access subject of a signed-in user: the user's own, a group's, a role's or a pool's.
    /// </summary>
    [Serializable]
    public class AccessSubjectEntry
    {
        public AccessSubjectEntry()
        {
        }

        public AccessSubjectEntry(string accessSubject, AccessSubjectType type, string name, string title)
        {
            AccessSubject = accessSubject;
            Type = type;
            Name = name;
            Title = title;
        }

        public string AccessSubject { get; set; }

        public AccessSubjectType Type { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }
    }

    /// <summary>
    /// The access subjects of a signed-in user in the domain of the sign-in.
    /// </summary>
    [Serializable]
    public class AccessSubjectEntryCollection : List<AccessSubjectEntry>
    {
        public AccessSubjectEntry GetUserAccessSubject()
        {
            // Throws InvalidOperationException when the collection has no User entry. With
            // several, the first is returned.
            return this.First(x => x.Type == AccessSubjectType.User);
        }

        /// <summary>
        /// The user's own access subject with those of its groups and roles.
        /// </summary>
        public AccessSubjectEntry[] GetAccessSubjectsForDomain(string domain)
        {
            // The domain argument is not used. Every entry except pools is returned.
            return this.Where(x => x.Type != AccessSubjectType.Pool).ToArray();
        }

        /// <summary>
        /// Every access subject of the user, pools included.
        /// </summary>
        public AccessSubjectEntry[] GetAllAccessSubjectsForDomain(string domain)
        {
            // The domain argument is not used. Returns a copy of every entry.
            return ToArray();
        }

        public AccessSubjectEntry[] GetUserGroupAccessSubjects()
        {
            return this.Where(x => x.Type == AccessSubjectType.Group).ToArray();
        }
    }
}
