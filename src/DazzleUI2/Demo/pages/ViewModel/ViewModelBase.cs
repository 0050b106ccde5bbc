/*
 * Base for view models: OnPropertyChanged raises PropertyChanged so bound WPF controls refresh.
 */
namespace DazzleUI2.Demo.pages.ViewModel
{
    class ViewModelBase : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The local copy guards against a handler leaving between check and call.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
