using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace meltetix
{
    /// <summary>
    /// Base of the view binders and rows: raises PropertyChanged for the named property, or for
    /// all of them when the name is null.
    /// </summary>
    public class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
