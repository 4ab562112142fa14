/*
 * Base view model for form pages that tracks unsaved edits through IsDirty. It asks the user
 * before leaving a page that has them. OnBackButton goes straight to the base navigation when
 * nothing is dirty. Otherwise it shows a translated confirmation, and only on acceptance does it
 * set CancelChanges and navigate.
 */
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.Common
{
    public class FormPageViewModel : PageViewModel
    {
        private bool _isDirty;
        public FormPageViewModel(INavigationService navigationService, ICommandFactory commandFactory, IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager, ITranslationService translationService, IOperationHelper operation)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            IsDirty = false;
        }

        public bool IsDirty
        {
            get { return _isDirty; }
            set { SetProperty(ref _isDirty, value); }
        }

        /// <summary>
        /// Returns the list's own entry whose Id equals the given item's Id, so the result can be a
        /// different instance from item. It returns null when no entry matches.
        /// </summary>
        protected T GetItem<T>(T item, List<T> list) where T : PairViewModel
        {
            return list.FirstOrDefault(x => x.Id.Equals(item?.Id));
        }

        public async override Task OnBackButton()
        {
            _loggerManager.Start("OnBackButton");

            if (IsDirty)
            {
                // A true result means the user chose to go back and lose the changes.
                if (await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_TimeRecording;key:FormPage_Message_Back_Confirmation"), TranslationService.GetText("group:Mobile_TimeRecording;key:FormPage_Message_Back_GoBackAndLooseChanges"), TranslationService.GetText("group:Mobile_TimeRecording;key:FormPage_Message_Back_OK"), TranslationService.GetText("group:Mobile_TimeRecording;key:FormPage_Message_Back_Cancel")))
                {
                    CancelChanges = true;
                    await base.OnBackButton();
                }
                else
                {
                    // The user declined, so no navigation happens and the page keeps its edits.
                    CancelChanges = false;
                }
            }
            else
            {
                await base.OnBackButton();
            }

            _loggerManager.End();
        }
    }
}
