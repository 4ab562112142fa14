/*
 * Shows, adds, opens and deletes the photos attached to the current inspection. On first load it
 * fetches the current inspection, initialises persistence and sets the page mode from whether the
 * criteria list is local only. After that, every change (camera or gallery capture, deletion,
 * toggling the uploaded filter) re-reads the images stored in that inspection's scaffold gallery
 * folder and rebuilds the bound list through UpdateView. Captures set IsLoadingData around the
 * save so the empty-state flag stays off while work is in progress. The "show uploaded" choice is
 * stored as an app setting, not in a field, so it persists between visits.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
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
using ZalreTia.ViewModel.Interfaces.InspectionTask.Logic;
using ZalreTia.ViewModel.Pictures;

namespace ZalreTia.ViewModel.Inspections.InspectionPicturesPage
{
    public class InspectionPicturesPageViewModel : PageViewModel
    {
        private readonly IPhotoHelper _photoHelper;
        private readonly IImageStorageService _imageStorageService;
        private readonly IInspectionDataService _inspectionDataService;
        private readonly IInspectionTaskPersistenceLogic _persistenceLogic;
        private readonly IAppSettingsHelper _appSettings;
        private readonly IConstService _consts;
        private readonly IImageStorageHelper _imageStorageHelper;
        private ICommand _useCameraCommand;
        private ICommand _useGalleryCommand;
        private ICommand _openPictureCommand;
        private ICommand _deletePictureCommand;
        private ICommand _showUploadedCommand;
        private ICommand _addCommand;
        private ObservableCollection<ImageInfo> _images;
        /// <summary>
        /// Null until the first LoadPage; UpdateView and SaveImage dereference it, so neither may
        /// run before loading.
        /// </summary>
        InspectionTaskModel _inspection;

        private bool _addMenuIsExpanded;
        private bool _noPictures;
        public InspectionPicturesPageViewModel(
            INavigationService navigationService,
            ICommandFactory commandFactory,
            IInspectionDataService inspectionDataService,
            IInspectionTaskPersistenceLogic persistenceLogic,
            IPopupHelper popupHelper, 
            IMessagingHelper messagingHelper, 
            ILoggerManager loggerManager,
            IPhotoHelper photoHelper, 
            IImageStorageService imageStorageService,
            IOperationHelper operation,
            IAppSettingsHelper appSettings,
            ITranslationService translationService,
            IConstService consts,
            IImageStorageHelper imageStorageHelper)
            : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
        {
            _photoHelper = photoHelper;
            _imageStorageService = imageStorageService;
            _inspectionDataService = inspectionDataService;
            _persistenceLogic = persistenceLogic;
            _appSettings = appSettings;
            _consts = consts;
            _imageStorageHelper = imageStorageHelper;
        }
        #region Properties

        public bool AddMenuIsExpanded
        {
            get => _addMenuIsExpanded;
            set => SetProperty(ref _addMenuIsExpanded, value);
        }

        public ObservableCollection<ImageInfo> Images
        {
            // Lazily creates an empty collection so bindings read an empty list rather than null
            // before the first UpdateView.
            get => _images ?? (_images = new ObservableCollection<ImageInfo>());
            set => SetProperty(ref _images, value);
        }

        public bool NoPictures
        {
            get => _noPictures;
            set => SetProperty(ref _noPictures, value);
        }

        public bool ShowUploaded
        {
            // Read from app settings on every access, including once per image inside UpdateView's
            // filter; only the stored string "1" counts as true, and a missing setting defaults to
            // "0".
            get => _appSettings.GetAppSettingOrDefault(_consts.AppSettings.SHOW_UPLOADED_IMAGES, "0").IsEqualTo("1");
            set
            {
                Operation.Exec(() =>
                {
                    // The setting is saved before the list is rebuilt, because UpdateView reads
                    // ShowUploaded back from settings while filtering.
                    _appSettings.SaveAppSetting(_consts.AppSettings.SHOW_UPLOADED_IMAGES, value ? "1" : "0");
                    OnPropertyChanged(nameof(ShowUploaded));
                    UpdateView();
                });
            }
        }

        public ICommand AddCommand
        {
            get => _addCommand ?? (_addCommand = CommandFactory.CreateCommand(() =>
            {
                // Toggles the add menu that offers the camera and gallery commands.
                Operation.UserAction(() => { AddMenuIsExpanded = !AddMenuIsExpanded; });
            }));
        }

        public ICommand ShowUploadedCommand
        {
            get => _showUploadedCommand ?? (_showUploadedCommand = CommandFactory.CreateCommand(() =>
            {
                Operation.UserAction(() => { ShowUploaded = !ShowUploaded; });
            }));
        }

        public ICommand UseCameraCommand
        {
            get => _useCameraCommand ?? (_useCameraCommand = CommandFactory.CreateCommand(() =>
            {
                Operation.UserActionAsync(async () =>
                {
                    // Each picker collapses the add menu before it opens.
                    AddMenuIsExpanded = false;
                    await GetPictureFromCamera();
                });
            }));
        }

        public ICommand UseGalleryCommand
        {
            get => _useGalleryCommand ?? (_useGalleryCommand = CommandFactory.CreateCommand(() =>
            {
                Operation.UserActionAsync(async () =>
                {
                    AddMenuIsExpanded = false;
                    await GetPictureFormGallery();
                });
            }));
        }

        public ICommand OpenPictureCommand
        {
            get => _openPictureCommand ?? (_openPictureCommand = CommandFactory.CreateCommand<ImageInfo>((imageInfo) =>
            {
                Operation.UserActionAsync(async () => { await OpenPicture(imageInfo); });
            }));
        }

        public ICommand DeletePictureCommand
        {
            get => _deletePictureCommand ?? (_deletePictureCommand = CommandFactory.CreateCommand<ImageInfo>((imageInfo) =>
            {
                Operation.UserActionAsync(async () => { await DeletePictureAsync(imageInfo); });
            }));
        }
        private async Task DeletePictureAsync(ImageInfo imageInfo)
        {
            _loggerManager.Start(nameof(DeletePictureAsync));
            // Only a confirmed dialog deletes the image.
            if (await PopupHelper.ShowConfirmAsync(
                    TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_Confirmation"),
                    TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_AllYouSureToDeletePhoto"),
                    TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_OK"),
                    TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_Cancel")))
            {
                DeletePicturesAndUpdateView(imageInfo);
            }
            else
            {
                // On cancel the list is still rebuilt from storage, which resets the displayed
                // items.
                UpdateView();
            }
            _loggerManager.End("8406306");
        }

        private void DeletePicturesAndUpdateView(ImageInfo imageInfo)
        {
            _imageStorageService.DeleteImage(imageInfo);
            UpdateView();
        }
        #endregion

        #region PageViewModel

        public override async Task OnLoading()
        {
            _loggerManager.Start(nameof(OnLoading));
            await LoadPage();
            _loggerManager.End("4194178");
        }
        protected override async Task LoadPage()
        {
            _loggerManager.Start(nameof(LoadPage));
            // The inspection is fetched only once per view model instance; later loads just
            // refresh the image list.
            if (_inspection == null)
            {
                // Try to get the current inspection.
                _inspection = await _inspectionDataService.GetCurrent();
                await _persistenceLogic.Init();
                // Needs _inspection, so it must follow GetCurrent; the result decides the page
                // mode passed to SetPageMode.
                var isLocal = await _inspectionDataService.IsCriteriaListLocalOnly(_inspection);
                SetPageMode(isLocal);
            }
            // Runs after _inspection is set, since UpdateView reads its ScaffoldId and Id.
            UpdateView();
            _loggerManager.End("6139040");
        }
        public override void OnDataLoadingIndicatorChange()
        {
            base.OnDataLoadingIndicatorChange();
            // Hack
            // When isLoading is turned from true to false xaml does not refresh bindings. (it properly does when 
            // Changing from false to true - as it should.
            OnPropertyChanged(nameof(NoPictures));
        }

        public override async Task OnBackButton()
        {
            _loggerManager.Start(nameof(OnBackButton));
            await base.OnBackButton();
            // Clears the current inspection id after the base back handling has run.
            _inspectionDataService.SetCurrentId(null);
            _loggerManager.End("9343765");
        }

        public override void DeviceOrientationChanged()
        {
            // Replaces the collection with a new instance holding the same items so the Images
            // setter runs and bound views rebuild after rotation.
            Images = new ObservableCollection<ImageInfo>(Images);
        }

        #endregion

        private void UpdateView()
        {
            // Images are stored per scaffold, so the folder may also hold pictures from other
            // inspections of the same scaffold; the filter below keeps only this inspection's.
            var images = _imageStorageService.GetImageInfos(_imageStorageHelper.GetPath(ImageStorageFolder.ScaffoldGalleryImage, _inspection.ScaffoldId));
            Images = new ObservableCollection<ImageInfo>(
                images.Where(x => x.InspectionId != null && x.InspectionId == _inspection.Id && (!x.IsUploaded || ShowUploaded)));
            // Stays false while loading, so the empty state is not shown during a capture even if
            // the list is momentarily empty.
            NoPictures = Images.Count == 0 && !IsLoadingData;
        }

        private async Task GetPictureFormGallery()
        {
            _loggerManager.Start(nameof(GetPictureFormGallery));
            IsLoadingData = true;
            Stream stream = await _photoHelper.GetFromGalleryAsync();
            // A null stream or Stream.Null means nothing was picked; the method then only resets
            // the loading flag and returns without refreshing the list.
            if (stream != Stream.Null && stream != null)
            {
                await SaveImage(stream);
            }
            else
            {
                IsLoadingData = false;
                _loggerManager.End("4323674");
                return;
            }

            UpdateView();
            IsLoadingData = false;
            _loggerManager.End("1540177");
        }
        private async Task GetPictureFromCamera()
        {
            _loggerManager.Start(nameof(GetPictureFromCamera));
            IsLoadingData = true;
            (Stream? stream,string? filename) = await _photoHelper.GetFromCameraAsync();
            // Both the stream and the file name must be present; the name itself is not used,
            // since SaveImage builds its own.
            if (stream == null || filename == null)
            {
                IsLoadingData = false;
                _loggerManager.End("7329456");
                return;
            }

            // The camera stream is disposed once it has been saved.
            using (stream)
                await SaveImage(stream);
            UpdateView();
            IsLoadingData = false;
            _loggerManager.End("8019999");
        }

        private async Task SaveImage(Stream imageStream)
        {
            // A null stream is skipped silently and nothing is saved.
            if (imageStream != null)
            {
                // The file name is the local time as four-digit year, month, day, a literal T,
                // then hours, minutes, seconds and milliseconds, ending with a literal Z; each ''
                // pair is an empty literal and adds nothing, and invariant culture keeps the
                // digits independent of the device locale.
                var fileName = DateTime.Now.ToString("yyyy''MM''dd'T'HH''mm''ss''fff'Z'", System.Globalization.CultureInfo.InvariantCulture);
                await _imageStorageService.SaveImageFromStream(imageStream, 
                    _imageStorageHelper.GetPath(ImageStorageFolder.ScaffoldGalleryImage, _inspection.ScaffoldId), 
                    fileName, new ImageInfo() { ScaffoldId = _inspection.ScaffoldId, InspectionId = _inspection.Id });
            }
        }

        private async Task OpenPicture(ImageInfo imageInfo)
        {
            _loggerManager.Start(nameof(OpenPicture));
            // The picture page is pushed first, then the selected image is sent to it with a
            // PictureSelected message.
            await NavigationService.PushViewAsync(typeof(PicturePageViewModel), true);
            MessagingHelper.SendMessage(this, MessagesTypes.PictureSelected, imageInfo);
            _loggerManager.End("1698803");
        }
    }
}
