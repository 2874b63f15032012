using System;
using System.Collections.Generic;
using System.Linq;
using TELRARA.Framework.Exceptions;

namespace TELRARA.Framework.Util.Enumeration
{
    /// <summary>
    /// Enumeration extension methods
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Find objects by code value in enum classes
        /// </summary>
        /// <typeparam name="T">Enum type</typeparam>
        /// <typeparam name="TResult">Container type</typeparam>
        /// <param name="codes">Getted code list</param>
        /// <param name="getAllObjects">Get all object expression</param>
        /// <param name="condition">Comparer expression</param>
        /// <returns></returns>
        public static T[] FindObjects<T, TResult>(this IEnumerable<string> codes, Func<TResult> getAllObjects, Func<T, string, bool> condition) where TResult: IEnumerable<T>
        {
            // Returns null when codes, either delegate or the object list is null. Otherwise it
            // returns an array, which is empty if nothing matched.
            if (codes != null && getAllObjects != null && condition != null)
            {
                // getAllObjects is called once, and every code is matched against that single
                // result.
                var result = getAllObjects();
                if (result != null)
                {
                    var found = new List<T>();
                    foreach (var code in codes)
                    {
                        if (!string.IsNullOrEmpty(code))
                        {
                            // Only the first match per code is kept and null or empty codes are
                            // skipped. An object hit by several codes appears once, in the order
                            // of its first matching code.
                            var o = result.FirstOrDefault(c => condition(c, code));
                            if (o != null && !found.Contains(o))
                            {
                                found.Add(o);
                            }
                        }
                    }

                    return found.ToArray();
                }
            }

            return null;
        }
    }
}
