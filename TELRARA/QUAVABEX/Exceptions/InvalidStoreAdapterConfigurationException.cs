using System;

namespace TELRARA.QUAVABEX.Exceptions
{
    /// <summary>
    /// Exception signaling that the store adapter is not configured properly.
    /// </summary>
    public class InvalidStoreAdapterConfigurationException : Exception
    {
    }
}
