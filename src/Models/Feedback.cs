/*
 * Holds the state of one upload notice (a file, a timestamp and a SuccessStatus) and turns it into
 * display values for WPF binding. Setting File, Date or Status raises PropertyChanged for that
 * property. Message, Colors, Icon and ShowDetailsLink are recomputed from those fields on every
 * read. A details command, created on first access, shows an UploadProtocol.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using TrackPilotOrderUpload.Enums;
using TrackPilotOrderUpload.Helper;

namespace TrackPilotOrderUpload.Models;

public class Feedback : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    private ICommand? _onDetailsClick;
    private OrderFile? _file;
    private DateTime _date;
    private SuccessStatus _status;

    /// <summary>
    /// The setters pass the name explicitly; the caller-name default only fills it in when this is
    /// called without an argument.
    /// </summary>
    private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null!)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }



    public ICommand? OnDetailsClick
    {
        get
        {
            // Built on first read and reused after that; the command parameter is ignored.
            _onDetailsClick ??= new RelayCommand(param => OpenDetails());

            return _onDetailsClick;
        }
    }
    public void OpenDetails()
    {
        // Each call creates and shows a new instance.
        var details = new UploadProtocol();
        details.Show();
    }

    public OrderFile? File { 
        get => _file;
        set
        {
            _file = value;
            OnPropertyChanged(nameof(File));
        }
    }

    public DateTime Date
    {
        get => _date;
        set
        {
            _date = value;
            OnPropertyChanged(nameof(Date));
        }
    }

    public SuccessStatus Status
    {
        get => _status;
        set
        {
            _status = value;
            OnPropertyChanged(nameof(Status));
        }
    }

    public string? Message
    {
        get
        {
            // Names longer than 29 characters are cut to 26 plus "...", so the result stays at 29:
            // a 40-character name becomes 26 + 3. A null File or Name leaves name null, which the
            // interpolation renders as empty.
            string? name = File?.Name?.Length > 29 ? File.Name.Substring(0, 26) + "..." : File?.Name;
            // Default and any unlisted status fall to the last arm.
            string msg = Status switch
            {
                SuccessStatus.Success => $"\"{name}\" wurde erfolgreich importiert.\n({Date:dd.MM.yyyy HH:mm:ss})",
                SuccessStatus.Error => $"Fehler bei der Verarbeitung von \"{name}\".\n({Date:dd.MM.yyyy HH:mm:ss})",
                SuccessStatus.InProgress => $"\"{name}\" wird importiert...",
                SuccessStatus.InUse => $"\"{name}\" ist noch geöffnet. \nDie Datei kann erst verarbeitet werden, nachdem sie geschlossen wurde. ",
                _ => $"Noch kein Upload durchgeführt."
            };

            return msg;
        }
    }

    public FeedbackColors Colors
    {
        get {
            FeedbackColors colors = new FeedbackColors();
            // Success and Error each get their own scheme; every other status, InProgress and
            // InUse included, shares the third.
            colors.BackgroundColor = Status switch
            {
                SuccessStatus.Success => "#DFF0D8",
                SuccessStatus.Error => "#F2DEDE",
                _ => "#FCF8E3"
            };
            colors.BorderColor = Status switch
            {
                SuccessStatus.Success => "#D6E9C6",
                SuccessStatus.Error => "#EBCCD1",
                _ => "#FAEBCC"
            };
            colors.FontColor = Status switch
            {
                SuccessStatus.Success => "#3C763D",
                SuccessStatus.Error => "#A94442",
                _ => "#8A6D3B"
            };

            return colors;
        }
    }
    public BitmapImage Icon
    {
        get
        {
            // Default yields an empty image; InProgress and InUse both fall through to
            // inprogress.png.
            if (Status == SuccessStatus.Default) return new BitmapImage();

            string icon = Status switch
            {
                SuccessStatus.Success => "success.png",
                SuccessStatus.Error => "alert.png",
                _ => "inprogress.png"
            };

            // The pack URI resolves the file as an application resource under img/icons.
            return new BitmapImage(new Uri("pack://application:,,,/img/icons/" + icon, UriKind.Absolute));
        }
    }

    /// <summary>
    /// The details link is visible only for Error.
    /// </summary>
    public Visibility ShowDetailsLink => Status switch
    {
        SuccessStatus.Error => Visibility.Visible,
        _ => Visibility.Collapsed,
    };
}
