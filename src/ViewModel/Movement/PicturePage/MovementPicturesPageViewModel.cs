/*
 * Shows the pictures attached to the current movement and lets the user add them from the camera
 * or gallery, open one, or delete one. LoadPage fetches the current movement once, initialises the
 * persistence logic and sets the page mode. Every later change funnels into UpdateView, which
 * rereads all image infos from the movement image folder and keeps those whose MovementId matches
 * the movement, hiding uploaded ones unless the ShowUploaded app setting is on. Commands are
 * created lazily and cached, and each wraps its work in Operation.UserAction or UserActionAsync.
 * Opening a picture pushes the picture page and hands it the chosen image by message.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Interfaces.Movement.Logic;
using ZalreTia.ViewModel.Pictures;

namespace ZalreTia.ViewModel.Movement.PicturePage
{
    public class MovementPicturesPageViewModel : PageViewModel
    {
        private readonly IPhotoHelper _photoHelper;
        private readonly IImageStorageService _imageStorageService;
        private readonly IMovementDataService _movementDataService;
        private readonly ICommonMovementPersistenceLogic _persistenceLogic;
        private readonly IAppSettingsHelper _appSettings;
        private readonly IConstService _consts;
        private readonly IImageStorageHelper _imageStorageHelper;

        /// <summary>
        /// Backing fields for the commands; each is filled on the first access of its property and
        /// reused afterwards.
        /// </summary>
        private ICommand _useCameraCommand;
        private ICommand _useGalleryCommand;
        private ICommand _openPictureCommand;
        private ICommand _deletePictureCommand;
        private ICommand _showUploadedCommand;
        private ICommand _addCommand;

        private ObservableCollection<ImageInfo> _images;
        /// <summary>
        /// The current movement, loaded once in LoadPage. UpdateView and SaveImage read its Id, so
        /// they rely on LoadPage having run first.
        /// </summary>
        private MovementModel _movement;
        private bool _addMenuIsExpanded;
        private bool _noPictures;

        /// <summary>
        /// Keeps the movement, photo, storage, settings and constant services. Navigation,
        /// commands, popups, messaging, logging, translation and the operation helper are passed to
        /// the base class.
        /// </summary>
        public MovementPicturesPageViewModel(INavigationService navigationService, ICommandFactory commandFactory,
                                             IMovementDataService movementDataService, ICommonMovementPersistenceLogic persistenceLogic,
                                             IPopupHelper popupHelper, IMessagingHelper messagingHelper,
                                             ILoggerManager loggerManager, IPhotoHelper photoHelper,
                                             IImageStorageService imageStorageService, IOperationHelper operation,
                                             IAppSettingsHelper appSettings, ITranslationService translationService, 
                                             IConstService consts, IImageStorageHelper imageStorageHelper)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _photoHelper = photoHelper;
            _imageStorageService = imageStorageService;
            _movementDataService = movementDataService;
            _persistenceLogic = persistenceLogic;
            _appSettings = appSettings;
            _consts = consts;
            _imageStorageHelper = imageStorageHelper;
        }

        public bool AddMenuIsExpanded
        {
            get => _addMenuIsExpanded;
            set => SetProperty(ref _addMenuIsExpanded, value);
        }

        public ObservableCollection<ImageInfo> Images
        {
            // Creates an empty collection on first read, so bindings never see null before
            // UpdateView assigns the filtered list.
            get => _images ?? (_images = new ObservableCollection<ImageInfo>());
            set => SetProperty(ref _images, value);
        }

        /// <summary>
        /// Recomputed only in UpdateView. It is true when the filtered list is empty and no loading
        /// is in progress, so the empty message is not shown while a pick is underway.
        /// </summary>
        public bool NoPictures
        {
            get => _noPictures;
            set => SetProperty(ref _noPictures, value);
        }

        public bool ShowUploaded
        {
            // Kept in app settings as "1" or "0" rather than in a field. A missing setting reads
            // as "0", so uploaded images are hidden by default.
            get => _appSettings.GetAppSettingOrDefault(_consts.AppSettings.SHOW_UPLOADED_IMAGES, "0").IsEqualTo("1");
            set =>
                //MPEX-2900 is done with Exec in order to avoid the recursive SetProperty and then call on the OnPropertyChanged again
                Operation.Exec(() =>
                     {
                         _appSettings.SaveAppSetting(_consts.AppSettings.SHOW_UPLOADED_IMAGES, value ? "1" : "0");
                         OnPropertyChanged();
                         
                         // Refilters the list at once, so uploaded images appear or disappear
                         // together with the toggle.
                         UpdateView();
                     });
        }

        public ICommand AddCommand =>
            _addCommand ?? (_addCommand = CommandFactory.CreateCommand(() => Operation.UserAction(() =>
                                                                         {
                                                                             // Opens or closes the add menu; the camera and
                                                                             // gallery commands close it before picking.
                                                                             AddMenuIsExpanded = !AddMenuIsExpanded;
                                                                         })));

        public ICommand ShowUploadedCommand =>
            _showUploadedCommand ?? (_showUploadedCommand = CommandFactory.CreateCommand(() => Operation.UserAction(() =>
                                                                                           {
                                                                                               // Goes through the ShowUploaded setter, which saves
                                                                                               // the setting and refreshes the list.
                                                                                               ShowUploaded = !ShowUploaded;
                                                                                           })));

        public ICommand UseCameraCommand =>
            _useCameraCommand ?? (_useCameraCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
                                                                                          {
                                                                                              AddMenuIsExpanded = false;
                                                                                              await GetPictureFromCamera();
                                                                                          })));

        public ICommand UseGalleryCommand =>
            _useGalleryCommand ?? (_useGalleryCommand = CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
                                                                                            {
                                                                                                AddMenuIsExpanded = false;
                                                                                                await GetPictureFormGallery();
                                                                                            })));

        public ICommand OpenPictureCommand =>
            _openPictureCommand ?? (_openPictureCommand = CommandFactory.CreateCommand<ImageInfo>(imageInfo => Operation.UserActionAsync(async () =>
                                                                                                 {
                                                                                                     await OpenPicture(imageInfo);
                                                                                                 })));

        public ICommand DeletePictureCommand =>
            _deletePictureCommand ?? (_deletePictureCommand = CommandFactory.CreateCommand<ImageInfo>(imageInfo => Operation.UserActionAsync(async () =>
                                                                                                    {
                                                                                                        await DeletePictureAsync(imageInfo);
                                                                                                    })));

        /// <summary>
        /// Asks for confirmation using translated texts. On OK the image is deleted through the
        /// storage service. In either case the list is rebuilt from storage, so the view matches
        /// what is stored.
        /// </summary>
        private async Task DeletePictureAsync(ImageInfo imageInfo)
        {
            _loggerManager.Start();

            var confirmResult = await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_Confirmation"),
                                                                    TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_AllYouSureToDeletePhoto"),
                                                                    TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_OK"),
                                                                    TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_Cancel"));

            if (confirmResult)
            {
                DeletePicturesAndUpdateView(imageInfo);
            }
            else
            {
                UpdateView();
            }

            _loggerManager.End();
        }

        private void DeletePicturesAndUpdateView(ImageInfo imageInfo)
        {
            _imageStorageService.DeleteImage(imageInfo);

            UpdateView();
        }

        public override async Task OnLoading()
        {
            _loggerManager.Start();
            await LoadPage();
            _loggerManager.End();
        }

        protected override async Task LoadPage()
        {
            _loggerManager.Start();

            // Only the first load fetches the movement and initialises persistence. Later loads
            // skip these steps and just refresh the list.
            if (_movement == null)
            {
                _movement = await _movementDataService.GetCurrent();

                await _persistenceLogic.Init();

                // The page mode is chosen from the movement's IsLocalOnly flag.
                SetPageMode(_movement.IsLocalOnly);
            }

            UpdateView();

            _loggerManager.End();
        }

        public override void OnDataLoadingIndicatorChange()
        {
            base.OnDataLoadingIndicatorChange();
            // Re-raises NoPictures so bindings reread it when the loading indicator changes; the
            // value itself is recalculated only by UpdateView.
            OnPropertyChanged(nameof(NoPictures));
        }

        public override async Task OnBackButton()
        {
            _loggerManager.Start();

            await base.OnBackButton();

            // Clears the current movement id once the base back handling has finished.
            _movementDataService.SetCurrentId(null);

            _loggerManager.End();
        }

        public override void DeviceOrientationChanged()
        {
            // Replaces the collection with a new one holding the same items. The setter therefore
            // sees a new reference and notifies bound views after the rotation.
            Images = new ObservableCollection<ImageInfo>(Images);
        }

        private async Task GetPictureFormGallery()
        {
            _loggerManager.Start();
            IsLoadingData = true;

            var imageStream = await _photoHelper.GetFromGalleryAsync();

            // A null stream or Stream.Null means nothing was picked. In that case the loading flag
            // and the log scope are reset and nothing is saved.
            if (imageStream == null || imageStream == Stream.Null)
            {
                IsLoadingData = false;
                _loggerManager.End();
                return;
            }

            await SaveImage(imageStream);

            // IsLoadingData is still true here, so this refresh leaves NoPictures false even if
            // the list is empty.
            UpdateView();

            IsLoadingData = false;
            _loggerManager.End();
        }

        private async Task GetPictureFromCamera()
        {
            _loggerManager.Start();
            IsLoadingData = true;

            var (imageStream, extension) = await _photoHelper.GetFromCameraAsync();

            // A missing stream or a missing extension counts as a cancelled capture and ends
            // without saving.
            if (imageStream == null || extension == null)
            {
                IsLoadingData = false;
                _loggerManager.End();
                return;
            }

            // The camera stream is disposed once SaveImage has finished with it.
            using (imageStream)
            {
                await SaveImage(imageStream);
            }

            UpdateView();

            IsLoadingData = false;
            _loggerManager.End();
        }

        private void UpdateView()
        {
            // Reads every image info in the movement image folder, then keeps only those tagged
            // with this movement's Id. An uploaded image passes only when ShowUploaded is true:
            // with the setting off, an uploaded picture of this movement is hidden while its
            // not-yet-uploaded ones stay.
            var allImages = _imageStorageService.GetImageInfos(_imageStorageHelper.GetPath(ImageStorageFolder.MovementImage));
            Images = new ObservableCollection<ImageInfo>(allImages.Where(x => x.MovementId != null &&
                                                                               x.MovementId == _movement.Id &&
                                                                               (!x.IsUploaded || ShowUploaded)));
            
            NoPictures = Images.Count == 0 && !IsLoadingData ; 
        }
        
        private async Task SaveImage(Stream imageStream)
        {
            if (imageStream != null)
            {
                // The name is the current time written as year, month, day, a literal T, hours,
                // minutes, seconds, milliseconds and a literal Z, with no separators. The empty
                // quoted pairs add nothing to the output.
                var imageName = DateTime.Now.ToString("yyyy''MM''dd'T'HH''mm''ss''fff'Z'", CultureInfo.InvariantCulture);
                // The new image info carries only the movement Id, which is what UpdateView later
                // filters on.
                await _imageStorageService.SaveImageFromStream(imageStream, _imageStorageHelper.GetPath(ImageStorageFolder.MovementImage), imageName, new ImageInfo
                                                                                                                                                       {
                                                                                                                                                           MovementId = _movement.Id,
                                                                                                                                                       });
            }
        }

        private async Task OpenPicture(ImageInfo imageInfo)
        {
            _loggerManager.Start();

            // The push is awaited before the message is sent, so the selected image is sent only
            // after the picture page has been pushed.
            await NavigationService.PushViewAsync(typeof(PicturePageViewModel));
            MessagingHelper.SendMessage(this, MessagesTypes.PictureSelected, imageInfo);

            _loggerManager.End();
        }
    }
}
