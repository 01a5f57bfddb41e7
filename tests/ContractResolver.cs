namespace Intel.Ixterix.Tests
{
    using System;
    using System.Linq;

    /// <summary>
    /// Mono's WCF finds the contract an App.config endpoint names by reading the types of every
    /// loaded assembly, and the types of the WPF assemblies cannot load under Mono; this finds the
    /// contract by its full name first, so a test process that loaded them can still make clients.
    /// </summary>
    internal static class ContractResolver
    {
        static ContractResolver()
        {
            AppDomain.CurrentDomain.TypeResolve += (sender, e) =>
                AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(assembly => !assembly.IsDynamic && assembly.GetType(e.Name, false) != null);
        }

        internal static void Install()
        {
        }
    }
}
