/*
 * Shows the upload protocol: every JSON log file in the log folder becomes one or more rows in a
 * data grid, newest first. ProcessLogFiles reads and flattens the files, MapToEntry shapes each
 * row, and Window_Loaded sorts the rows and adds them to the grid.
 */
using Newtonsoft.Json;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows;
using TrackPilotOrderUpload.Models;
using TrackPilotOrderUpload.Structures;

namespace TrackPilotOrderUpload
{
    /// <summary>
    /// Interaktionslogik für UploadProtocol.xaml
    /// </summary>
    public partial class UploadProtocol : Window
    {
        public UploadProtocol()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Newest first. log.Date is parsed in the format ImportService.LogResponse writes it.
            var logs = ProcessLogFiles().OrderByDescending(log => DateTime.ParseExact(log.Date, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture)).ToList();

            // OrderByDescending is stable, so rows from one log, which share its date, keep their
            // order and stay together.
            foreach (var log in logs)
            {
                uploadProtocolDataGrid.Items.Add(log);
            }
        }

        private static List<UploadRequestModel> ProcessLogFiles()
        {
            // The log folder sits in the parent of the executable's directory.
            var directoryPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + "\\..\\log";
            var files = Directory.GetFiles(directoryPath);
            List<UploadRequestModel> logs = new();

            foreach (var file in files)
            {
                var content = File.ReadAllText(file);
                // Content that yields null, such as an empty file, is skipped by both branches
                // below.
                var log = JsonConvert.DeserializeObject<LogFile>(content);

                if (log?.Errors is not null && log.Errors.Any())
                {
                    // A log with field errors becomes one row per error, and only the last of them
                    // gets IsLastEntry; an error-free log gives a single row, which MapToEntry
                    // marks as last.
                    var entriesWithErrors = log.Errors.Select(error => MapToEntry(log, error)).ToList();
                    entriesWithErrors.Last().IsLastEntry = true;

                    logs = logs.Concat(entriesWithErrors).ToList();
                }
                else if (log is not null)
                {
                    logs.Add(MapToEntry(log));
                }
            }

            return logs;
        }

        private static UploadRequestModel MapToEntry(LogFile log, FieldError? error = null)
        {
            // Without an error the row takes the log's own message and "-" in every error column;
            // with one, DataIndex is shown one-based, so 0 becomes "1". ErrorField is "-" in both
            // cases.
            return new UploadRequestModel
            {
                Date = log.Date,
                FileName = log.FileName,
                Success = log.IsSuccess ? "Erfolgreich" : "Fehler",
                ErrorField = "-",
                ErrorFileIndex = error is not null ? (error.DataIndex + 1).ToString() : "-",
                ErrorReason = error is not null ? error.Reason : "-",
                ErrorMessage = error is not null ? error.Message : log.Message,
                ErrorExternalId = error is not null ? error.ExternalId : "-",
                IsLastEntry = error == null
            };
        }
    }
}
