namespace Intel.Ixterix.Common
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.ServiceProcess;
    using System.Threading;

    /// <summary>
    /// Gives one shared instance of a type
    /// </summary>
    /// <typeparam name="T">The type of the instance</typeparam>
    public static class Singleton<T> where T : new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T());

        public static T Instance
        {
            get { return instance.Value; }
        }
    }

    /// <summary>
    /// Sets up an application: its registrations, settings and logging
    /// </summary>
    public abstract class AppInitializerBase
    {
        /// <summary>
        /// Raised once initialization is complete
        /// </summary>
        public event EventHandler Initialized;

        public abstract void Initialize();

        public abstract void Shutdown();

        protected virtual void OnInitializationComplete()
        {
            var handler = this.Initialized;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// The arguments an application was started with, by name
    /// </summary>
    public interface ICommandLineParser
    {
        IDictionary<string, string> Parameters { get; }
    }

    /// <summary>
    /// Queries and starts the Ixterix service
    /// </summary>
    public interface IIxterixServiceStatus
    {
        string ServiceName { get; }

        bool IsServiceInstalled();

        ServiceControllerStatus GetCurrentServiceStatus();

        void StartService(TimeSpan timeout);

        void StartServiceLauncher(TimeSpan timeout);
    }

    /// <summary>
    /// Finds the partitions of the volumes and their space
    /// </summary>
    public interface IPartitionManager
    {
        void Initialize();

        IEnumerable<string> GetVolumeSerialNumbers();

        IEnumerable<string> GetPartitionList(string serialNumber);

        long GetFreeSpace(IEnumerable<string> drives);

        long GetTotalSpace(IEnumerable<string> drives);
    }

    /// <summary>
    /// Thrown when the elevation of a process cannot be read
    /// </summary>
    [Serializable]
    public class ElevationException : Exception
    {
        public ElevationException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// The units of a quantity of bytes; each value is its power of 1024
    /// </summary>
    public enum BytesExtension
    {
        B = 0,
        KB,
        MB,
        GB,
        TB,
        PB,
        EB
    }

    /// <summary>
    /// A quantity of bytes in the unit that reads best
    /// </summary>
    public struct SimplifiedByte
    {
        public double Value { get; set; }

        public BytesExtension Extension { get; set; }
    }

    /// <summary>
    /// Sets up the threads of the application
    /// </summary>
    public static class ThreadManager
    {
        /// <summary>
        /// Gives the current thread the culture of the operating system's user interface
        /// </summary>
        /// <returns>True when the culture was changed</returns>
        public static bool TryChangeCulture()
        {
            try
            {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InstalledUICulture;
                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
