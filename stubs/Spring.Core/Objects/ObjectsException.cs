// Stand-in for Spring.Core (Spring.NET), which no registry serves: the exceptions the container throws.
using System;

namespace Spring.Objects
{
    /// <summary>
    /// Base of the container's exceptions.
    /// </summary>
    public class ObjectsException : ApplicationException
    {
        public ObjectsException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}

namespace Spring.Objects.Factory
{
    /// <summary>
    /// No object of the asked name is defined.
    /// </summary>
    public class NoSuchObjectDefinitionException : ObjectsException
    {
        public NoSuchObjectDefinitionException(string name)
            : base("No object named '" + name + "' is defined.")
        {
            ObjectName = name;
        }

        public string ObjectName { get; private set; }
    }

    /// <summary>
    /// A defined object could not be created.
    /// </summary>
    public class ObjectCreationException : ObjectsException
    {
        public ObjectCreationException(string name, string message, Exception innerException = null)
            : base("Error creating object '" + name + "': " + message, innerException)
        {
            ObjectName = name;
        }

        public string ObjectName { get; private set; }
    }
}
