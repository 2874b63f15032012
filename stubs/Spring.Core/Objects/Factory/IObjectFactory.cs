// Stand-in for Spring.Core (Spring.NET), which no registry serves: the lookup of configured objects by name.
namespace Spring.Objects.Factory
{
    /// <summary>
    /// Gives configured objects by name.
    /// </summary>
    public interface IObjectFactory
    {
        /// <summary>
        /// Tells whether an object of that name (id, name or alias) is defined.
        /// </summary>
        bool ContainsObject(string name);

        /// <summary>
        /// Returns the object of that name, creating it on first use (singletons) or on every call (prototypes).
        /// </summary>
        /// <exception cref="NoSuchObjectDefinitionException">No object of that name is defined.</exception>
        /// <exception cref="ObjectCreationException">The object's type, constructor or a property could not be resolved.</exception>
        object GetObject(string name);
    }
}
