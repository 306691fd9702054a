using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ValneMex
{
    /// <summary>
    /// Base of the bound models: a property setter that raises PropertyChanged when the value
    /// changes.
    /// </summary>
    public class ModelHelper : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void Setter<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }
            field = value;
            InvokeChanged(propertyName);
        }

        protected void InvokeChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
