/*
 * Base class that raises PropertyChanged for a named property. Nothing happens when no handler is
 * attached.
 */
using System.ComponentModel;

namespace Visio
{
    public class BaseINPC : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }
    }
}
