namespace TELRARA.Framework.Cache
{
    /// <summary>
    /// A named cache of objects by key.
    /// </summary>
    public interface ICache
    {
        /// <summary>
        /// Returns the object kept under the key, null when there is none.
        /// </summary>
        object Get(object key);

        /// <summary>
        /// Keeps the object under the key (a null value removes the key).
        /// </summary>
        void Put(object key, object value);

        /// <summary>
        /// Removes every object of the cache.
        /// </summary>
        void Clear();
    }
}
