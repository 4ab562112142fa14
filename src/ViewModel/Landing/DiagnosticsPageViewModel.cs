/*
 * Backs a diagnostics screen that loads a log list from the diagnostic service, filters it by
 * level, and uploads the database and logs on request. The read commands replace LogContent, whose
 * setter raises a change for LogContentFiltered. Each of the four level toggles raises the same
 * change, so the view re-reads that getter, which builds a new filtered collection from LogContent
 * on every read. Sending runs the database upload and then the log upload, sets SendingInProgress
 * around both, and shows one combined result popup. Tapping a log entry shows its details in a
 * popup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.Landing
{
    public class DiagnosticsPageViewModel : PageViewModel
    {
        /// <summary>
        /// Unfiltered source list, null until a read command assigns it; LogContentFiltered treats
        /// null as an empty list.
        /// </summary>
        private List<LogDto> _logContent;
        #region Commands

        /// <summary>
        /// Each command is created on the first read of its property and cached, so later reads
        /// return the same instance.
        /// </summary>
        private ICommand _readLastLogCommand;
        private ICommand _readCurrentLogCommand;
        private ICommand _sendLogs;
        private ICommand _logTapCommand;

        private readonly IDiagnosticSyncService _diagnosticSyncService;
        private readonly IDiagnosticService _diagnosticService;
        private readonly IContinuationHelper _continuationHelper;

        #endregion

        #region Properties

        private bool _sendingInProgress;
        /// <summary>
        /// All four level flags start true, so every level is shown until a toggle is switched off.
        /// </summary>
        private bool _showErrors = true;
        private bool _showWarnings = true;
        private bool _showInfos = true;
        private bool _showDebugs = true;

        #endregion
        public DiagnosticsPageViewModel(IPopupHelper popupHelper, INavigationService navigationService,
            ICommandFactory commandFactory, IMessagingHelper messagingHelper, ILoggerManager loggerManager, IDiagnosticSyncService diagnosticSyncService, ITranslationService translationService, IDiagnosticService diagnosticService, IOperationHelper operation, IContinuationHelper continuationHelper) : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _diagnosticSyncService = diagnosticSyncService;
            _diagnosticService = diagnosticService;
            _continuationHelper = continuationHelper;
        }

        #region Inherited Methods

        public override async Task OnLoading()
        {
            // Start and End bracket the base call so the logger records both sides of the load.
            _loggerManager.Start();
            await base.OnLoading();
            _loggerManager.End();
        }

        public override async Task OnUnLoading()
        {
            _loggerManager.Start();
            await base.OnUnLoading();
            _loggerManager.End();
        }

        #endregion

        #region Properties

        public bool SendingInProgress
        {
            get { return _sendingInProgress; }
            set { SetProperty(ref _sendingInProgress, value); }
        }

        public bool ShowErrors
        {
            get { return _showErrors; }
            set
            {
                // Storing the flag and refreshing the filtered list both happen inside the
                // delegate passed to Operation.Exec.
                Operation.Exec(() =>
                {
                    SetProperty(ref _showErrors, value);

                    RefreshView();
                });

            }
        }
        public bool ShowWarnings
        {
            get { return _showWarnings; }
            set
            {
                Operation.Exec(() =>
                {
                    SetProperty(ref _showWarnings, value);

                    RefreshView();
                });

            }
        }
        public bool ShowInfos
        {
            get { return _showInfos; }
            set
            {
                Operation.Exec(() =>
                {
                    SetProperty(ref _showInfos, value);

                    RefreshView();
                });

            }
        }

        public bool ShowDebugs
        {
            get { return _showDebugs; }
            set
            {
                Operation.Exec(() =>
                {
                    SetProperty(ref _showDebugs, value);

                    RefreshView();

                });


            }
        }

        /// <summary>
        /// Only raises a notification; the filtering itself happens when the binding reads
        /// LogContentFiltered again.
        /// </summary>
        private void RefreshView()
        {
            OnPropertyChanged(nameof(LogContentFiltered));
        }

        public ObservableCollection<LogDto> LogContentFiltered
        {
            get
            {
                // Works on a copy so that RemoveAll never changes the list held in LogContent.
                List<LogDto> data = LogContent != null ? new List<LogDto>(LogContent) : new List<LogDto>();

                // Each hidden level removes entries whose Level string equals that enum value's
                // description, and entries with any other Level text stay. Example: with
                // ShowDebugs and ShowInfos false, entries at Error, Debug, Info and Warn leave
                // Error and Warn.
                if (!ShowErrors)
                {
                    data?.RemoveAll(x => x.Level == LogLevel.Error.GetDescription());
                }

                if (!ShowDebugs)
                {
                    data?.RemoveAll(x => x.Level == LogLevel.Debug.GetDescription());
                }

                if (!ShowWarnings)
                {
                    data?.RemoveAll(x => x.Level == LogLevel.Warn.GetDescription());
                }

                if (!ShowInfos)
                {
                    data?.RemoveAll(x => x.Level == LogLevel.Info.GetDescription());
                }

                // A new collection is returned on each read, so the view gets a whole new instance
                // after every notification rather than item-by-item changes.
                return new ObservableCollection<LogDto>(data);
            }
        }

        public List<LogDto> LogContent
        {
            get { return _logContent; }
            set
            {
                SetProperty(ref _logContent, value);
                // Raised without a condition after SetProperty, so the filtered view is rebuilt
                // from the newly assigned list.
                OnPropertyChanged(nameof(LogContentFiltered));
            }
        }

        #endregion

        #region Commands
        public ICommand ReadLastLogCommand
        {
            get
            {
                return _readLastLogCommand ?? (_readLastLogCommand = CommandFactory.CreateCommand(() =>
                {
                    Operation.UserAction(() =>
                    {
                        // Assigning through the property, not the field, is what triggers the
                        // filtered-view refresh.
                        LogContent = _diagnosticService.LastLogContent;
                    });

                }));
            }
        }

        public ICommand ReadCurrentLogCommand
        {
            get
            {
                return _readCurrentLogCommand ?? (_readCurrentLogCommand = CommandFactory.CreateCommand(() =>
                {
                    Operation.UserAction(() =>
                    {
                        LogContent = _diagnosticService.CurrentLogContent;
                    });

                }));
            }
        }

        public ICommand SendLogs
        {
            get
            {
                return _sendLogs ?? (_sendLogs = CommandFactory.CreateCommand(() =>
                {
                    Operation.UserActionAsync(async () =>
                    {
                        SendingInProgress = true;
                        // The two sends are awaited one after the other rather than in parallel,
                        // and the database result is kept for the combined check below.
                        var sendDbOperationResult = await _continuationHelper.ContinueOnErrorAsync(_diagnosticSyncService.SendDb);
                        var result = await _continuationHelper.ContinueOnErrorAsync(_diagnosticSyncService.SendLogs);
                        // Cleared before either popup is awaited, so the busy state ends before
                        // the message appears.
                        SendingInProgress = false;

                        // The success message appears only when both sends report success; a
                        // failure of either one shows the no-network message.
                        if (result.Success && sendDbOperationResult.Success)
                        {
                            await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Messages;key:Message_SendingLogs_Success"), TranslationService.GetText("group:Mobile_Messages;key:Message_SendingLogs_LogsHasBeenSynchronizedSuccessfully"), TranslationService.GetText("group:Mobile_Messages;key:Message_SendingLogs_OK"));
                        }
                        else
                        {
                            _loggerManager.Info("Manual sending logs failed no network or timeout.");
                            await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Messages;key:Message_SendingLogs_Failed"), TranslationService.GetText("group:Mobile_Main;key:Message_NoNetwork"), TranslationService.GetText("group:Mobile_Messages;key:Message_SendingLogs_OK"));
                        }
                    });
                }));
            }
        }

        public ICommand LogTapCommand
        {
            get
            {
                return _logTapCommand ?? (_logTapCommand = CommandFactory.CreateCommand<LogDto>((item) =>
                {
                    Operation.UserActionAsync(async () =>
                    {
                        // The popup title is the entry's level, and the body is the message and
                        // exception text joined by a newline.
                        await PopupHelper.ShowMessageAsync(item.Level, item.Message + "\n" + item.Exception, "OK");
                    });

                }));
            }
        }

        #endregion

    }
}
