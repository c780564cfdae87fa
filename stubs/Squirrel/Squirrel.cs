// Stand-in for Clowd.Squirrel (not served by NuGet here), with only what App.xaml.cs calls. No
// installer, shortcut or release server is rebuilt: the hooks run from the Squirrel arguments, the
// installed version is read from the Squirrel folder layout, and an update has nothing to download.
namespace Squirrel
{
    public class SemanticVersion
    {
        private readonly string version;

        public SemanticVersion(string version)
        {
            // Throws on text that is not a version, such as a folder name without one.
            Version.Parse(version.Split('-', '+')[0]);
            this.version = version;
        }

        public override string ToString() => version;
    }

    public enum ShortcutLocation
    {
        Desktop
    }

    public interface IAppTools
    {
        void CreateShortcutForThisExe(ShortcutLocation location);
        void RemoveShortcutForThisExe(ShortcutLocation location);
        void SetProcessAppUserModelId();
        SemanticVersion CurrentlyInstalledVersion();
    }

    /// <summary>
    /// Shortcuts and the app user model id belong to the Windows shell, so they do nothing here.
    /// </summary>
    internal class AppTools : IAppTools
    {
        public void CreateShortcutForThisExe(ShortcutLocation location)
        {
        }

        public void RemoveShortcutForThisExe(ShortcutLocation location)
        {
        }

        public void SetProcessAppUserModelId()
        {
        }

        /// <summary>
        /// An installed app runs from an "app-X.Y.Z" folder with Update.exe one folder up; from
        /// anywhere else, such as a build folder, there is no installed version.
        /// </summary>
        public SemanticVersion CurrentlyInstalledVersion()
        {
            var appDir = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            if (!appDir.Name.StartsWith("app-") || !File.Exists(Path.Combine(appDir.Parent.FullName, "Update.exe")))
            {
                return null;
            }

            return new SemanticVersion(appDir.Name.Substring("app-".Length));
        }
    }

    public static class SquirrelAwareApp
    {
        /// <summary>
        /// Calls the hook that the process's Squirrel arguments name and then ends the process;
        /// without one, calls onEveryRun.
        /// </summary>
        public static void HandleEvents(
            Action<SemanticVersion, IAppTools, bool> onEveryRun,
            Action<SemanticVersion, IAppTools> onInitialInstall = null,
            Action<SemanticVersion, IAppTools> onAppUninstall = null,
            Action<SemanticVersion, IAppTools> onAppUpdate = null)
        {
            var args = Environment.GetCommandLineArgs().Skip(1).ToArray();
            var tools = new AppTools();
            var hook = args.FirstOrDefault() switch
            {
                "--squirrel-install" => onInitialInstall,
                "--squirrel-updated" => onAppUpdate,
                "--squirrel-uninstall" => onAppUninstall,
                "--squirrel-obsolete" => (version, appTools) => { },
                _ => null
            };

            if (hook != null)
            {
                hook(args.Length > 1 ? new SemanticVersion(args[1]) : null, tools);
                Environment.Exit(0);
            }

            onEveryRun(tools.CurrentlyInstalledVersion(), tools, args.Contains("--squirrel-firstrun"));
        }
    }

    public class UpdateManager : IDisposable
    {
        public UpdateManager(IUpdateSource source)
        {
        }

        public bool IsInstalledApp => new AppTools().CurrentlyInstalledVersion() != null;

        /// <summary>
        /// No release server is reached here, so there is never a newer release to apply.
        /// </summary>
        public Task UpdateApp() => Task.CompletedTask;

        public void Dispose()
        {
        }
    }

    public interface IUpdateSource
    {
    }
}

namespace Squirrel.Sources
{
    /// <summary>
    /// Names the release repository; no release server is reached here.
    /// </summary>
    public class GithubSource : IUpdateSource
    {
        public GithubSource(string repoUrl, string accessToken, bool prerelease)
        {
        }
    }
}
