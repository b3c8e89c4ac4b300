/*
 * Base for view models that raise PropertyChanged by property name.
 */
using System.ComponentModel;
using System.Xml.Serialization;
using System.Windows;

namespace PelveDor.NextStation.ViewModel
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first avoids calling null if the last handler unsubscribes
            // between the check and the call.
            var eh = PropertyChanged;
            if (eh != null)
            {
                eh(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
