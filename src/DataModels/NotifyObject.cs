using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FlashOrderBox.DataModels
{
    /// <summary>
    /// Base of the widget's bindable rows and view models: every set raises PropertyChanged.
    /// </summary>
    public class NotifyObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged, also when the value is unchanged (the view
        /// relies on an assignment of the same NumberSetterOperatingType still raising it).
        /// </summary>
        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
