/*
 * Root view model holding an optional logger and a SetProperty helper that subclasses use to store
 * a value and raise change notification.
 */
using ZalreTia.Interfaces.Managers;
using System.Runtime.CompilerServices;

namespace ZalreTia.ViewModel.Common
{
    public class ViewModelBase : NotifyingObject
    {
        protected ILoggerManager _loggerManager;

        public ViewModelBase()
        {

        }

        public ViewModelBase(ILoggerManager loggerManager)
        {
            this._loggerManager = loggerManager;
        }

        /// <summary>
        /// Sets the property.
        /// </summary>
        /// <param name="storage">The storage.</param>
        /// <param name="value">The value.</param>
        /// <param name="propertyName">Name of the property.</param>
        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values, judged by the default comparer for T, return false with no
            // notification. Otherwise the value is stored, the calling property's name (filled in
            // by CallerMemberName) is announced, and the method returns true.
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(storage, value))
                return false;

            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }


    }
}
