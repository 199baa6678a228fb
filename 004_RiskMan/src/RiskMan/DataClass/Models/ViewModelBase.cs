/*
 * Base for bindable models. RaisePropertyChanged notifies INotifyPropertyChanged subscribers by
 * property name, and OnPropertyChanged forwards to it.
 */
using System.ComponentModel;

namespace RiskMan.DataClass.Models
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            // The local copy stops the handler from turning null between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            RaisePropertyChanged(propertyName);
        }
    }
}
