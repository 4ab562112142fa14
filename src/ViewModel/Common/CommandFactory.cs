/*
 * Builds MvvmLight relay commands from plain delegates, with or without a parameter of type T and
 * with or without a can-execute check, so view models get an ICommand without depending on
 * RelayCommand themselves.
 */
using System;
using System.Windows.Input;
using ZalreTia.ViewModel.Interfaces;
using GalaSoft.MvvmLight.Command;

namespace ZalreTia.ViewModel.Common
{
    public class CommandFactory : ICommandFactory
    {
        public ICommand CreateCommand<T>(Action<T> executeAction, Func<T, bool> canExecuteFunc)
        {
            // With keepTargetAlive false, the command holds only a weak reference to the
            // delegate's target, so the command alone does not keep that target alive.
            return new RelayCommand<T>(executeAction, canExecuteFunc, keepTargetAlive:false);
        }

        public ICommand CreateCommand<T>(Action<T> executeAction)
        {
            return new RelayCommand<T>(executeAction, keepTargetAlive:false);
        }

        public ICommand CreateCommand(Action executeAction, Func<bool> canExecuteFunc)
        {
            return new RelayCommand(executeAction, canExecuteFunc, keepTargetAlive:false);
        }

        public ICommand CreateCommand(Action executeAction)
        {
            return new RelayCommand(executeAction, keepTargetAlive:false);
        }
    }

}
