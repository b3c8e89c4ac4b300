/*
 * Base for these data classes, giving them PropertyChanged and a helper that raises it with a
 * given property name.
 */
using System.ComponentModel;

namespace PelveDor.NextStation.Data {
    public class NextStationData : INotifyPropertyChanged {
        #region イベント

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region メソッド

        protected virtual void OnPropertyChanged(string propertyName) {
            // Copying the delegate first means a handler removed between the check and the call
            // cannot cause a null call.
            var handler = this.PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
