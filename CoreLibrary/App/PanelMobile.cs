/*
 * Holds the app-wide service registry and runs start-up. Initialize sets the path root, creates
 * both databases, lets the platform register its services through Provide, then configures
 * ConfigService with the registered IFileManager and schedules system jobs. GetService throws
 * until the wanted type has been provided.
 */
using System;
using System.Collections.Concurrent;
using CoreLibrary.App.Configs;
using CoreLibrary.Common;
using CoreLibrary.Data;

namespace CoreLibrary.App
{
    public class PanelMobile
    {
        public static PanelMobile Instance { get; } = new PanelMobile();

        /// <summary>
        /// Keyed by the static type argument, so a service provided as AndroidLocationManager is
        /// not found by GetService&lt;ILocationManager&gt;.
        /// </summary>
        private readonly ConcurrentDictionary<Type, object> _services = new ConcurrentDictionary<Type, object>();

        public void Initialize(IPlatformInitializer platformInitializer)
        {
            PanelMobilePathProvider.Instance.Initialize(platformInitializer.GetRoot());
            // The services read preferences as they are created, so the tables come first.
            new CoreDatabaseManager().CreateDatabase();
            new DeviceDatabaseManager().CreateDatabase();
            platformInitializer.InitializeServices();
            // Needs an IFileManager to have been provided during InitializeServices; otherwise
            // GetService throws here.
            ConfigService.Initialize(GetService<IFileManager>());
            platformInitializer.RegisterSystemScheduledJobs();
        }

        public void Provide<T>(T service)
        {
            // A second Provide for the same type replaces the first.
            _services[typeof(T)] = service;
        }

        public T GetService<T>()
        {
            if (_services.TryGetValue(typeof(T), out var service))
            {
                return (T)service;
            }
            throw new PanelMobileMissingServiceException(typeof(T));
        }
    }
}
