using System;
using Microsoft.Extensions.DependencyInjection;

namespace RackLog.Utility.Helpers
{
    /// <summary>
    /// Holds the app's service registrations and the provider built from them.
    /// </summary>
    public static class IocHelper
    {
        /// <summary>
        /// Registrations are added here first; BuildServiceProvider must run before any Resolve.
        /// </summary>
        public static ServiceCollection ServiceCollection { get; } = new ServiceCollection();

        static IServiceProvider _serviceProvider;

        /// <summary>
        /// Builds the provider from the registrations made so far.
        /// </summary>
        public static void BuildServiceProvider()
        {
            _serviceProvider = ServiceCollection.BuildServiceProvider();
        }

        /// <summary>
        /// Resolves a registered service; an unregistered type throws.
        /// </summary>
        public static T Resolve<T>()
        {
            return _serviceProvider.GetRequiredService<T>();
        }
    }
}
