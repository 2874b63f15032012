/*
 * Gives static, lazy access to the Spring application context from ContextRegistry and resolves
 * objects from it by name.
 */
using Spring.Context.Support;

namespace TELRARA.Framework.Spring
{
    public static class SpringApplicationContext
    {
        static bool initializedAlready = false;
        static readonly object contextLock = new object();

        static global::Spring.Context.IApplicationContext contextField;
        /// <summary>
        /// Fetched under the lock on first use, so callers need not call Initialize first.
        /// </summary>
        static global::Spring.Context.IApplicationContext Context
        {
            get
            {
                lock (contextLock)
                {
                    if (contextField == null)
                    {
                        contextField = ContextRegistry.GetContext();
                    }

                    return contextField;
                }
            }
        }

        public static bool Contains(string objectName)
        {
            return Context.ContainsObject(objectName);
        }

        public static object Resolve(string objectName)
        {
            return Context.GetObject(objectName);
        }

        /// <summary>
        /// Casts the resolved object, so a name bound to another type throws InvalidCastException.
        /// </summary>
        public static T Resolve<T>(string objectName)
        {
            return (T)Resolve(objectName);
        }

        /// <summary>
        /// Checks the flag before and after taking the lock. The flag is set in finally, so a
        /// failed fetch is not retried here, though Context tries again on its next use.
        /// </summary>
        public static void Initialize()
        {
            if (initializedAlready)
            {
                return;
            }

            lock (contextLock)
            {
                if(initializedAlready)
                { return; }

                try
                {
                    if (contextField == null)
                    {
                        contextField = ContextRegistry.GetContext();
                    }
                }
                finally
                {
                    initializedAlready = true;
                }
            }
        }
    }
}
