using Unity;

namespace Intel.Ixterix.Common
{
    /// <summary>
    /// Provides a service locator.
    /// </summary>
    public static class ServiceLocator
    {
        /// <summary>
        /// Gets the current unity container.
        /// </summary>
        public static UnityContainer Current
        {
            // Every caller gets the same container instance, so a type registered once is seen by
            // all of them.
            get { return Singleton<UnityContainer>.Instance; }
        }
    }
}
