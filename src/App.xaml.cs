/*
 * Starts the WPF app. It first hooks a dispatcher-level error handler and lets Squirrel dispatch
 * its install, uninstall, update and every-run hooks. It then starts an update check and shows the
 * main window, unless another process with the same name is running. The every-run hook stores the
 * installed version in settings and backs settings up when no backup file sits beside the install
 * folder; a finished update backs them up again.
 */
using System;
using System.Windows;
using Squirrel;
using TrackPilotOrderUpload.Helper;
using TrackPilotOrderUpload.Properties;
using System.Linq;
using System.Diagnostics;
using System.Windows.Threading;
using System.Reflection;
using System.IO;
using Microsoft.Win32;

namespace TrackPilotOrderUpload
{
    public partial class App : Application
    {
        protected override async void OnStartup(StartupEventArgs e)
        {
            Current.Dispatcher.UnhandledException += OnDispatcherUnhandledException;

            // Called before any window exists; onEveryRun also fires on ordinary launches, not
            // only during install events.
            SquirrelAwareApp.HandleEvents(
                onEveryRun: OnAppRun,
                onInitialInstall: OnAppInstall,
                onAppUninstall: OnAppUninstall,
                onAppUpdate: OnAppUpdate);

            base.OnStartup(e);

            // Not awaited, so startup continues and the window can appear while the update is
            // still in progress.
            UpdateToLatestVersion();

            var mainWindow = new MainWindow();
            MainWindow = mainWindow;

            // The count includes this process, so any value above one means a second copy is
            // running.
            if (Process.GetProcesses().Count(p => p.ProcessName == Process.GetCurrentProcess().ProcessName) > 1)
            {
                // Another instance of the application is already running, so close this one.
                Current.Shutdown();
                return;
            }

            mainWindow.Show();
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var errorMessage = "An unhandled exception occurred: " + e.Exception.Message;
            MessageBox.Show(errorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            // Marking the exception handled keeps the app running after the message box closes.
            e.Handled = true;
        }

        private static void OnAppInstall(SemanticVersion version, IAppTools tools)
        {
            tools.CreateShortcutForThisExe(ShortcutLocation.Desktop);
        }

        private static void OnAppUninstall(SemanticVersion version, IAppTools tools)
        {
            var registryKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
            // The null check skips a missing key, and false stops DeleteValue from throwing when
            // the value is absent.
            registryKey?.DeleteValue("TrackPilotOrderUpload", false);

            tools.RemoveShortcutForThisExe(ShortcutLocation.Desktop);
        }

        private static void OnAppUpdate(SemanticVersion version, IAppTools tools)
        {
            // Rewrites the autostart entry only when autostart is already enabled.
            if (RegistryHelper.IsAutoStartEnabled())
            {
                RegistryHelper.ToggleAutostart(true);
            }
        }

        private async void UpdateToLatestVersion()
        {
            var repoUrl = SettingsHelper.GetAppUrls().RepoUrl;

            using var manager = new UpdateManager(new Squirrel.Sources.GithubSource(repoUrl, "<github-access-token>", false));

            // Only an installed copy updates, so running from a build folder skips the update.
            if (manager.IsInstalledApp)
            {
                await manager.UpdateApp();

                SettingsHelper.BackupSettings();
            }
        }

        private static void OnAppRun(SemanticVersion version, IAppTools tools, bool firstRun)
        {
            tools.SetProcessAppUserModelId();

            // Parent of the executable's folder, where the settings backup file is expected.
            var dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\..";

            if (!File.Exists(dir + @"\userSettings.json"))
            {
                SettingsHelper.BackupSettings();
            }

            // Falls back to "dev" when no installed version is reported.
            Settings.Default.AppVersion = tools.CurrentlyInstalledVersion()?.ToString() ?? "dev";
        }
    }
}
