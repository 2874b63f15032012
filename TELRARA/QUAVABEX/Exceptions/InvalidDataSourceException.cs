using System;

namespace TELRARA.QUAVABEX.Exceptions
{
    /// <summary>
    /// Exception signaling failures in data source validation.
    /// </summary>
    public class InvalidDataSourceException : Exception
    {
    }
}
