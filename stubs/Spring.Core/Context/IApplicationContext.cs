// Stand-in for Spring.Core (Spring.NET), which no registry serves: the application context that ContextRegistry hands out.
using Spring.Objects.Factory;

namespace Spring.Context
{
    /// <summary>
    /// The container configured in the application's config file.
    /// </summary>
    public interface IApplicationContext : IObjectFactory
    {
    }
}
