/*
 * Minimal INotifyPropertyChanged base. OnPropertyChanged defaults to the calling member's name, so
 * a property setter can raise it without passing an argument.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace ZalreTia.ViewModel.Common
{
    public class NotifyingObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
