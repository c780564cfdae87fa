/*
 * Watches a user-chosen folder for CSV order files, queues them, and uploads them one at a time
 * through ImportService. It shows the last few results in the window and as tray balloon tips.
 * Files enter importQueue either from a scan of the folder (ProcessDirectory) or from
 * FileSystemWatcher events (OnFolderChange, then AddFileToQueue), and AddFeedback both queues a
 * file and puts a status row on top of Feedbacks. A one-shot timer runs ProcessFileQueueAsync,
 * which uploads the queued files on the UI thread and re-arms the timer only when its pass ends,
 * so passes never overlap. Editing the settings saves them and restarts both the watcher and the
 * scan; closing the window only hides it, and the tray menu ends the application.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using TrackPilotOrderUpload.Enums;
using TrackPilotOrderUpload.Helper;
using TrackPilotOrderUpload.Models;
using TrackPilotOrderUpload.Services;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using RichTextBox = System.Windows.Controls.RichTextBox;

namespace TrackPilotOrderUpload
{
    /// <summary>
    /// Interaktionslogik für MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        private FileSystemWatcher fsw;
        private string orderFolderPath;
        /// <summary>
        /// Starts with one placeholder row whose Default status tells AddFeedback to clear the list
        /// before the first real entry.
        /// </summary>
        private ObservableCollection<Feedback> _feedbacks = new()
        {
            new()
            {
                Status = SuccessStatus.Default
            }
        };

        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// The setter raises PropertyChanged so bindings follow a replaced collection; changes
        /// inside the collection are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<Feedback> Feedbacks
        {
            get
            {
                return _feedbacks;
            }
            set
            {
                _feedbacks = value;
                OnPropertyChanged();
            }
        }

        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Feedbacks never grows beyond this many rows; AddFeedback drops the oldest.
        /// </summary>
        private int maxFeedbackCount = 3;
        private System.Windows.Forms.NotifyIcon trayIcon = new();
        /// <summary>
        /// Files waiting for upload, told apart by full path: every adder checks the path first,
        /// and ProcessFileQueueAsync removes an entry once its upload call has returned.
        /// </summary>
        private readonly List<OrderFile> importQueue = new List<OrderFile>();
        /// <summary>
        /// Milliseconds before the first pass, and between the end of one pass and the start of the
        /// next.
        /// </summary>
        private readonly int pollInterval = 1000;
        private System.Threading.Timer processingTimer;
        private UserSettings userSettings = SettingsHelper.UseSettings();

        public MainWindow()
        {
            InitializeComponent();
            InitializeTrayIcon();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            AddNavigationLinks();
            VersionLabel.Text = "Version " + Properties.Settings.Default.AppVersion;
            // A period of Infinite makes the timer fire only once; ProcessFileQueueAsync re-arms
            // it after each pass.
            processingTimer = new System.Threading.Timer(ProcessFileQueueAsync, null, pollInterval, System.Threading.Timeout.Infinite);
            // Bindings in the window resolve against its own properties, such as Feedbacks.
            this.DataContext = this;
            // Filling the text boxes raises their TextChanged handlers, which save the settings
            // and run WatchFiles and ProcessDirectory; the path check in ProcessDirectory keeps
            // the repeated scans from queuing a file twice.
            RestoreSettings();
            ProcessDirectory();
            WatchFiles();
        }

        private void InitializeTrayIcon()
        {
            // The icon is loaded from the img folder next to the executable.
            trayIcon.Icon = new Icon(Path.Combine(AppDomain.CurrentDomain.BaseDirectory!, "img/MI-Portal-fav.ico"));
            trayIcon.MouseClick += NotifyIcon_Click;
            trayIcon.Text = "TrackPilot Order Upload";
            trayIcon.Visible = true;
            trayIcon.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            trayIcon.ContextMenuStrip.Items.Add("Beenden", null, OnTrayCloseApplicationClick);
        }

        private void AddNavigationLinks()
        {
            ImpressumLink.RequestNavigate += (sender, e) =>
            {
                string url = e.Uri.ToString();
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            };

            LicencesLink.Click += (sender, e) =>
            {
                var licencesWindow = new Licences();
                licencesWindow.Show();
            };
        }

        private void OnTrayCloseApplicationClick(object sender, EventArgs e)
        {
            trayIcon.Visible = false;
            Application.Current.Shutdown();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling the close keeps the process and the tray icon alive; the hidden window
            // comes back on a left click on the tray icon.
            e.Cancel = true;
            Hide();
            base.OnClosing(e);
        }

        private void RestoreSettings()
        {
            OrderFolderPathInput.Text = userSettings.OrderPath;
            ApiToken.Text = userSettings.ApiToken;
            // ProcessDirectory reads orderFolderPath, so it is set before any scan runs.
            orderFolderPath = OrderFolderPathInput.Text;
            AutoStartCheckbox.IsChecked = RegistryHelper.IsAutoStartEnabled();
        }

        private void NotifyIcon_Click(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only the left button restores the window; the right button opens the tray context
            // menu.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                WindowState = WindowState.Normal;
                Show();
                Activate();
            }
        }

        private void BrowsePath_Click(object sender, RoutedEventArgs e)
        {
            using var fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.ShowNewFolderButton = true;
            System.Windows.Forms.DialogResult result = fbd.ShowDialog();

            if (result != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            // Setting the text also raises OrderFolderPathInput_TextChanged, so the settings are
            // saved and the folder is scanned more than once; the queue path check keeps entries
            // from being duplicated.
            OrderFolderPathInput.Text = fbd.SelectedPath;
            HandleSettingsChange();
        }

        private void OrderFolderPathInput_TextChanged(object sender, TextChangedEventArgs e)
        {
            userSettings.OrderPath = OrderFolderPathInput.Text;
            HandleSettingsChange();
        }

        private void ApiToken_TextChanged(object sender, TextChangedEventArgs e)
        {
            userSettings.ApiToken = ApiToken.Text;
            HandleSettingsChange();
        }

        private void HandleSettingsChange()
        {
            // Saves first, then moves the watcher to the current folder and queues the CSV files
            // already in it.
            SettingsHelper.UpdateSettings(userSettings);
            WatchFiles();
            ProcessDirectory();
        }

        private void WatchFiles()
        {
            // The watcher follows the text box, not the saved settings.
            orderFolderPath = OrderFolderPathInput.Text;
            // The previous watcher is released before the check, so a path that does not exist
            // leaves no folder watched.
            fsw?.Dispose();

            if (!Directory.Exists(orderFolderPath))
            {
                return;
            }

            // Only top-level CSV files raise events; Created and Changed both go to
            // OnFolderChange, and the several events one write can cause are collapsed by the
            // queue path check.
            fsw = new FileSystemWatcher(orderFolderPath, "*.csv");
            fsw.EnableRaisingEvents = true;
            fsw.IncludeSubdirectories = false;
            fsw.Changed += OnFolderChange;
            fsw.Created += OnFolderChange;
        }

        private void ProcessDirectory()
        {
            // Nothing is queued without a folder and an API token, the same check OnFolderChange
            // makes.
            if (string.IsNullOrEmpty(orderFolderPath) || string.IsNullOrEmpty(ApiToken.Text) || !Directory.Exists(orderFolderPath))
            {
                return;
            }

            var directory = new DirectoryInfo(orderFolderPath);
            var files = directory.GetFiles("*.csv");

            foreach (var file in files)
            {
                var orderFile = new OrderFile { Path = file.FullName, Name = file.Name };

                // A path already queued is skipped, so rescans add only new files; files left in
                // the folder after a failed upload are queued again here.
                if (importQueue.All(o => o.Path != file.FullName))
                {
                    AddFeedback(orderFile);
                }
            }
        }

        private async void ProcessFileQueueAsync(object state = null)
        {
            // A failed pass must neither end the process nor leave the timer unarmed; files still
            // queued are retried on the next pass.
            try
            {
                // Works on a snapshot taken on the UI thread, because the loop removes entries
                // from importQueue while iterating.
                var files = Dispatcher.Invoke(() => importQueue.ToList());
                // The async lambda makes Invoke return its Task, so the await ends only when the
                // whole loop has finished; the loop and its awaits run on the UI thread, where
                // importQueue and Feedbacks are changed.
                await Dispatcher.Invoke(async () =>
                {
                    foreach (OrderFile file in files)
                    {
                        // May be null when the file's row has already been pushed out of
                        // Feedbacks; UpdateFeedbackStatus then does nothing.
                        Feedback feedback = GetFeedbackForFile(file);

                        // A locked file stays queued and is tried again on the next pass.
                        if (ImportService.IsFileInUse(file.Path))
                        {
                            UpdateFeedbackStatus(feedback, SuccessStatus.InUse);
                            continue;
                        }

                        UpdateFeedbackStatus(feedback, SuccessStatus.InProgress);
                        var response = await ImportService.ProcessFile(file);
                        
                        // The entry leaves the queue as soon as ProcessFile returns, whatever the
                        // result; if ProcessFile throws, this line is skipped, the rest of the
                        // pass is abandoned and the file stays queued for the next pass.
                        importQueue.RemoveAll(f => f.Path == file.Path);

                        var responseString = await response.Content.ReadAsStringAsync();
                        var isTimedOut = ImportService.IsTimedOut(responseString);
                        // A timed-out response counts as Success: a non-success status code whose
                        // body IsTimedOut recognises still gives Success, and the file is moved.
                        SuccessStatus statusCode = isTimedOut || response.IsSuccessStatusCode ? SuccessStatus.Success : SuccessStatus.Error;

                        // Update view.
                        UpdateFeedbackStatus(feedback, statusCode);

                        // Show toaster message.
                        SendNotification(statusCode, file);
                        // Creates the Verarbeitet folder when it is missing, so the check below
                        // normally finds it.
                        AddProcessedDirectory();

                        // Only successful uploads leave the watched folder; failed files stay and
                        // are queued again by the next ProcessDirectory scan.
                        if (statusCode == SuccessStatus.Success && Directory.Exists(Path.Combine(orderFolderPath, "Verarbeitet")))
                        {
                            File.Move(file.Path, UniqueFilePath.GetUniquePath(Path.Combine(orderFolderPath, "Verarbeitet", file.Name)));
                        }
                    }
                });
            }
            catch (Exception)
            {
            }

            // Re-arming only here, after the pass, keeps passes from overlapping; each new pass
            // starts pollInterval ms after the previous one ended.
            processingTimer.Change(pollInterval, System.Threading.Timeout.Infinite);
        }

        private void SendNotification(SuccessStatus statusCode, OrderFile file)
        {
            // Only the final states show a balloon; InUse and InProgress stay silent.
            switch (statusCode)
            {
                case SuccessStatus.Success:
                    trayIcon.ShowBalloonTip(300, "TrackPilot Order Upload", "\"" + file.Name + "\" wurde erfolgreich importiert.", System.Windows.Forms.ToolTipIcon.Info);
                    break;
                case SuccessStatus.Error:
                    trayIcon.ShowBalloonTip(300, "TrackPilot Order Upload", "Fehler bei der Verarbeitung von \"" + file.Name + "\"", System.Windows.Forms.ToolTipIcon.Error);
                    break;
            }
        }

        private void UpdateFeedbackStatus(Feedback feedback, SuccessStatus status)
        {
            if (feedback == null)
            {
                return;
            }

            feedback.Status = status;
            feedback.Date = DateTime.Now;
            // Refreshing the default view makes controls bound to Feedbacks re-read the entries,
            // so the new status and time appear.
            CollectionViewSource.GetDefaultView(Feedbacks).Refresh();
        }

        private Feedback GetFeedbackForFile(OrderFile file)
        {
            // Matches on file name and skips rows already marked Success or Error, so a re-queued
            // file updates its newest open row rather than an old finished one.
            return Feedbacks.FirstOrDefault(fb => fb.File.Name == file.Name && fb.Status != SuccessStatus.Success && fb.Status != SuccessStatus.Error);
        }

        private void AddProcessedDirectory()
        {
            // Built from the saved settings path; the folder is created only inside an order
            // folder that exists.
            string processedDir = Path.Combine(userSettings.OrderPath, "Verarbeitet");

            if (Directory.Exists(processedDir))
            {
                return;
            }

            if (Directory.Exists(userSettings.OrderPath))
            {
                Directory.CreateDirectory(processedDir);
            }
        }

        private void OnFolderChange(object sender, FileSystemEventArgs e)
        {
            // Watcher events arrive off the UI thread; the queue and Feedbacks are changed only
            // inside Dispatcher.Invoke.
            Dispatcher.Invoke(() =>
            {
                if (string.IsNullOrEmpty(orderFolderPath) || string.IsNullOrEmpty(ApiToken.Text))
                {
                    return;
                }

                // Wait a few millisec to get the file.
                System.Threading.Thread.Sleep(100);

                // The 100 ms pause runs inside the UI-thread callback, before the file is queued.
                Dispatcher.Invoke(() =>
                {
                    AddFileToQueue(e);
                });
            });
        }

        private void AddFileToQueue(FileSystemEventArgs e)
        {
            // Repeated events for the same path, for instance Created followed by Changed, add
            // nothing.
            if (importQueue.All(o => o.Path != e.FullPath))
            {
                var orderFile = new OrderFile { Path = e.FullPath, Name = e.Name };
                AddFeedback(orderFile);
            }
        }

        private void AddFeedback(OrderFile file)
        {
            var feedback = new Feedback
            {
                File = file,
                Date = DateTime.Now,
                Status = SuccessStatus.InProgress
            };

            // Removes the startup placeholder the first time a real file arrives.
            if (Feedbacks[0].Status == SuccessStatus.Default)
            {
                Feedbacks.Clear();
            }

            // Queuing happens only here, so every queued file also gets a status row.
            importQueue.Add(file);

            // With maxFeedbackCount 3, rows [C, B, A] and a new D drop A, then D is inserted on
            // top, giving [D, C, B].
            if (Feedbacks.Count == maxFeedbackCount)
            {
                Feedbacks.RemoveAt(Feedbacks.Count - 1);
            }

            Feedbacks.Insert(0, feedback);
        }

        private void AutoStart_Checked(object sender, RoutedEventArgs e)
        {
            // Also raised when RestoreSettings sets IsChecked to true, which writes the same
            // autostart setting again.
            RegistryHelper.ToggleAutostart(true);
        }

        private void AutoStart_Unchecked(object sender, RoutedEventArgs e)
        {
            RegistryHelper.ToggleAutostart(false);
        }
    }
}
