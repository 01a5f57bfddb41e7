namespace Intel.Ixterix.Common.Extensions
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Intel.Ixterix.Logging;

    using Unity;
    using Unity.Injection;
    using Unity.Lifetime;

    /// <summary>
    /// Defines a set of extensions for the Unity IoC container
    /// </summary>
    public static class UnityContainerExtensions
    {
        /// <summary>
        /// Registers a from-to singleton type pair that is indexed under no name
        /// </summary>
        /// <typeparam name="TFrom">The type contracted for injection</typeparam>
        /// <typeparam name="TTo">The type resolved for dependency injection</typeparam>
        /// <param name="container">The Unity container to which the type is registered</param>
        /// <param name="injectionMembers">The set of injection members for constructing the resolved type</param>
        [SuppressMessage(
            "Microsoft.Reliability", 
            "CA2000:Dispose objects before losing scope",
            Justification = "This implementation of RegisterSingleton doesn't allow removing the type registration through Unity if the registration succeeds. ContainerControlledLifetimeManager allows someone to remove a type mapping by disposing on the associated LifetimeManager.")]
        [SuppressMessage(
            "Microsoft.Design", 
            "CA1004:GenericMethodsShouldProvideTypeParameter",
            Justification = "In this particular overload of RegisterType, we don't care about the actual values, we care about the types. The design consideration has been made.")]
        public static void RegisterSingleton<TFrom, TTo>(this IUnityContainer container, params InjectionMember[] injectionMembers) 
            where TTo: TFrom
        {
            if (null == container)
            {
                throw new ArgumentNullException("container");
            }

            // params gives an empty array when no members are passed, so null arrives only when a
            // caller passes null explicitly.
            if (null == injectionMembers)
            {
                throw new ArgumentNullException("injectionMembers");
            }

            // Gives one instance per container, since the manager keeps the first resolved object.
            // After a successful registration the container owns the manager.
            ContainerControlledLifetimeManager manager = new ContainerControlledLifetimeManager();

            try
            {
                // The TTo : TFrom constraint makes the mapping type-checked at compile time.
                container.RegisterType<TFrom, TTo>(manager, injectionMembers);
            }
            catch (Exception ex)
            {
                // The container did not take the manager, so it is disposed here. throw; then
                // rethrows with the original stack.
                manager.Dispose();
                LoggingManager.Logger.LogError(ex, "Error registering type mapping (singleton).");
                throw;
            }
        }

        /// <summary>
        /// Registers a from-to singleton type pair that is indexed under a provided name
        /// </summary>
        /// <param name="container">The Unity container to which the type is registered</param>
        /// <param name="from">The type contracted for injection</param>
        /// <param name="to">The type resolved for dependency injection</param>
        /// <param name="name">The name under which this type index should exist in the mapping</param>
        /// <param name="injectionMembers">The set of injection members for constructing the resolved type</param>
        [SuppressMessage("Microsoft.Design", "CA1004:GenericMethodsShouldProvideTypeParameter", Justification = "In this particular overload of RegisterType, we don't care about the actual values, we care about the types. The design consideration has been made.")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "This implementation of RegisterSingleton doesn't allow removing the type registration through Unity if the registration succeeds. ContainerControlledLifetimeManager allows someone to remove a type mapping by disposing on the associated LifetimeManager.")]
        public static void RegisterSingleton(this IUnityContainer container, Type from, Type to, string name, params InjectionMember[] injectionMembers)
        {
            if (null == container)
            {
                throw new ArgumentNullException("container");
            }

            // Same rule as the generic overload; from and to are passed on unchecked.
            if (null == injectionMembers)
            {
                throw new ArgumentNullException("injectionMembers");
            }

            var manager = new ContainerControlledLifetimeManager();

            try
            {
                // A null name registers the default, unnamed mapping.
                container.RegisterType(from, to, name, manager, injectionMembers);
            }
            catch (Exception ex)
            {
                // Disposed because the failed registration left the manager unowned. The original
                // exception is rethrown.
                manager.Dispose();
                LoggingManager.Logger.LogError(ex, "Error registering type mapping (singleton).");
                throw;
            }
        }
    }
}
