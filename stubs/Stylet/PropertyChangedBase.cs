// Stand-in for Stylet.PropertyChangedBase (Stylet is not served here): INotifyPropertyChanged with
// the two helpers the view models call, SetAndNotify and NotifyOfPropertyChange.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Stylet;

public abstract class PropertyChangedBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>Stores the value and raises PropertyChanged when it differs; returns whether it changed.</summary>
    protected bool SetAndNotify<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return false;
        }

        field = value;
        NotifyOfPropertyChange(propertyName);
        return true;
    }

    protected void NotifyOfPropertyChange([CallerMemberName] string propertyName = "")
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}
