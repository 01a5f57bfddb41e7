/*
 * Backs a console item for backup. Its three commands hand backup, restore and manage actions to
 * BririRoHelper. The base class calls GetDescriptionStatus on every status update, and the result
 * becomes the item's status text. That method picks a resource key from the plugin status, reads a
 * client name and last backup time from PCInfo when the property bag holds "ClientId", and formats
 * the found resource with them.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Intel.Ixterix.Common.Wpf;
using Intel.Ixterix.Console.Models;
using Intel.Ixterix.Console.NotificationService;
using Intel.Ixterix.Logging;
using JALRINIX.Ixterix;

namespace Intel.Ixterix.Console.ViewModels
{
    public class BackupViewModel : ConsoleItemViewModel
    {
        private const string UnknownStatusResourceKey = "BackupStorageStatusUnknown";

        public ICommand BackupCommand
        {
            get
            {
                // Each read of the property builds a new RelayCommand, and the command ignores its
                // parameter.
                return new RelayCommand(parameter => BririRoHelper.StartBackup());
            }
        }

        public ICommand RestoreCommand
        {
            get
            {
                return new RelayCommand(parameter => BririRoHelper.StartRestore());
            }
        }

        public ICommand ManageCommand
        {
            get
            {
                return new RelayCommand(parameter => BririRoHelper.StartManage());
            }
        }

        protected override string GetDescriptionStatus(PluginInfo pluginInformation)
        {
            // Ok maps to "BackupStorageSpaceNormal". Unknown status or an empty description maps
            // to the unknown key. Any other case uses the description text itself as the resource
            // key, so a Warning with description "X" looks up a resource named "X".
            string resourceKey = PluginStatus.Ok == pluginInformation.Status
                                        ? "BackupStorageSpaceNormal"
                                        : (string.IsNullOrEmpty(pluginInformation.Description) || pluginInformation.Status == PluginStatus.Unknown)
                                            ? UnknownStatusResourceKey
                                            : pluginInformation.Description;

            string clientName = string.Empty;
            DateTime lastBackupTime = DateTime.MinValue;

            if (pluginInformation.PropertyBag.ContainsKey("ClientId"))
            {
                // ClientId must be an integer string: int.Parse is outside the try, so a parse
                // exception reaches the caller.
                int clientId = int.Parse(pluginInformation.PropertyBag["ClientId"]);
                try
                {
                    var pcInfo = new PCInfo(clientId);
                    clientName = pcInfo.Name;
                    lastBackupTime = pcInfo.LastBackupTime;
                }
                catch (Exception ex)
                {
                    // If PCInfo fails, it is logged and the defaults are restored, so the text is
                    // still formatted, with an empty name and DateTime.MinValue.
                    LoggingManager.Logger.LogError(ex);
                    clientName = string.Empty;
                    lastBackupTime = DateTime.MinValue;
                }
            }

            // Without a running Application, or when the key has no resource, the result is an
            // empty string.
            object resourceValue = Application.Current == null ? null : Application.Current.TryFindResource(resourceKey);
            // The resource must be a string; it receives the client name as {0} and the last
            // backup time as {1}.
            return resourceValue == null ? string.Empty : string.Format((string)resourceValue, clientName, lastBackupTime);
        }
    }
}
