/*
 * Turns launch at user logon on or off by writing or deleting a fixed value under the current
 * user's Run key, and checks whether that value exists.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;

namespace TrackPilotOrderUpload.Helper
{
    public static class RegistryHelper
    {
        public static void ToggleAutostart(bool enable)
        {
            using var reg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);

            if (enable)
            {
                // Stores the running executable's full path as the command to launch.
                reg.SetValue("TrackPilotOrderUpload", Process.GetCurrentProcess().MainModule.FileName);
            }
            else
            {
                // Passing false stops the call from throwing when the value is already absent.
                reg.DeleteValue("TrackPilotOrderUpload", false);
            }
        }

        public static bool IsAutoStartEnabled()
        {
            using RegistryKey currentUserKey = Environment.Is64BitOperatingSystem ? RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64) : RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry32);

            return currentUserKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run")?.GetValue("TrackPilotOrderUpload") != null;
        }
    }
}
