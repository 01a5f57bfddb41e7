/*
 * Starts the background notification agent. It builds the configuration provider, points logging
 * at it, creates the notification manager and connects it off the UI thread. On each status change
 * it shows one dialog per warning or error, then dismisses items so they are not shown again. On
 * exit it disposes the manager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Intel.Ixterix.Common;
using Intel.Ixterix.Common.Extensions;
using Intel.Ixterix.Common.Resources;
using Intel.Ixterix.Common.Resources.Managers;
using Intel.Ixterix.ConfigurationProviders;
using Intel.Ixterix.Console.NotificationService;
using Intel.Ixterix.Logging;
using Intel.Ixterix.NotificationAgent.Managers;
using Unity;

namespace Intel.Ixterix.NotificationAgent
{
    /// <summary>
    /// Runs in the background and shows the plugins' new warnings and errors.
    /// </summary>
    public partial class App : Application
    {
        private readonly IDialogManager dialogManager = new DialogManager();
        private NotificationManager notificationManager;

        private void ApplicationStartup(object sender, StartupEventArgs e)
        {
            var commonData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            // The default lies in memory under the file-backed provider; the display window is
            // stored as TimeSpan text, "00:00:20" for 20 seconds.
            var defaults = new Dictionary<string, object>
                {
                    { "NotificationAgent::DisplayEventsWindow", TimeSpan.FromSeconds(20).ToString() },
                };
            var provider = new LocalStorageProvider(
                new MemoryProvider(defaults),
                "{0}\\Intel\\Ixterix\\settings.config".FormatInvariant(commonData));
            // Registered before logging and the manager are set up, so anything resolving
            // ConfigurationProvider from the locator gets this instance.
            ServiceLocator.Current.RegisterInstance<ConfigurationProvider>(provider);

            LoggingManager.Logger.ConfigurationProvider = provider;
            // Logging takes its settings from the same provider and writes under the common
            // application data folder.
            LoggingManager.Logger.Initialize("ixterix-notificationagent", Path.Combine(commonData, "Intel\\Ixterix\\Logs"));

            this.notificationManager = new NotificationManager();
            this.notificationManager.StatusChanged += this.NotificationManagerStatusChanged;

            // Connected from a pool thread, so the service's callbacks do not wait for the UI thread.
            ThreadPool.QueueUserWorkItem(state => this.notificationManager.Initialize());
        }

        private void NotificationManagerStatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Materialized once because the list is walked twice, first for the dialogs and then
            // for the error check.
            var shown = e.StatusList
                .Where(x => x.Status == PluginStatus.Warning || x.Status == PluginStatus.Error)
                .ToList();

            foreach (var status in shown)
            {
                this.dialogManager.ShowDialog(
                    status.Name,
                    status.Description,
                    status.Status == PluginStatus.Error ? NotificationType.Error : NotificationType.Warning);
            }

            // Example: one warning and one error give two dialogs, then DismissAll. Only warnings
            // give DismissWarnings, which leaves error items unseen, so they can come back on a
            // later change.
            if (shown.Any(x => x.Status == PluginStatus.Error))
            {
                this.notificationManager.DismissAll();
            }
            else
            {
                this.notificationManager.DismissWarnings();
            }
        }

        private void ApplicationExit(object sender, ExitEventArgs e)
        {
            // Null if the application exits before startup created the manager.
            if (this.notificationManager != null)
            {
                this.notificationManager.Dispose();
            }
        }
    }
}
