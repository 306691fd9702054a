// Stand-in for MahApps.Metro.Controls.HamburgerMenuImageItem (MahApps.Metro is not served here).
// A menu entry with a label, an image and a command; changes are announced so bound views follow.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Media;

namespace MahApps.Metro.Controls;

public class HamburgerMenuImageItem : INotifyPropertyChanged
{
    private string? _label;
    private ImageSource? _thumbnail;
    private ICommand? _command;

    public event PropertyChangedEventHandler? PropertyChanged;

    public string? Label
    {
        get => _label;
        set => Set(ref _label, value);
    }

    public ImageSource? Thumbnail
    {
        get => _thumbnail;
        set => Set(ref _thumbnail, value);
    }

    public ICommand? Command
    {
        get => _command;
        set => Set(ref _command, value);
    }

    private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
    {
        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
