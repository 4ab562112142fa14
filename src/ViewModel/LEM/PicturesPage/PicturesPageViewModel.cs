/*
 * Shows and manages the pictures of the current work package. LoadPage fetches the work package
 * and LEM once and sets the page mode. UpdateView then rebuilds Images from the scaffold's gallery
 * folder, keeping only images of this work package and hiding uploaded ones unless ShowUploaded is
 * on. Camera and gallery picks are saved into that folder tagged with the work package, and
 * deleting asks for confirmation first. _workPackage is dereferenced with a non-null assertion in
 * UpdateView and SaveImage, so LoadPage must complete before any of them run. ShowUploaded is kept
 * as an app setting, so the choice persists between visits.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Input;
using ZalreTia.ViewModel.Common;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Pictures;

namespace ZalreTia.ViewModel.LEM.PicturesPage;

public class PicturesPageViewModel(
    INavigationService navigationService,
    ICommandFactory commandFactory,
    ILemManager lemManager,
    IWorkPackageManager workPackageManager,
    IPopupHelper popupHelper,
    IMessagingHelper messagingHelper,
    ILoggerManager loggerManager,
    IPhotoHelper photoHelper,
    IImageStorageService imageStorageService,
    IOperationHelper operation,
    IAppSettingsHelper appSettings,
    ITranslationService translationService,
    IConstService consts,
    IImageStorageHelper imageStorageHelper,
    IDeviceHelper deviceHelper
) : PageViewModel(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
{
    private readonly IPhotoHelper _photoHelper = photoHelper;
    private readonly IImageStorageService _imageStorageService = imageStorageService;
    private readonly ILemManager _lemManager = lemManager;
    private readonly IWorkPackageManager _workPackageManager = workPackageManager;
    private readonly IAppSettingsHelper _appSettings = appSettings;
    private readonly IConstService _consts = consts;
    private readonly IImageStorageHelper _imageStorageHelper = imageStorageHelper;
    private readonly IDeviceHelper _deviceHelper = deviceHelper;
    private ICommand? _useCameraCommand;
    private ICommand? _useGalleryCommand;
    private ICommand? _openPictureCommand;
    private ICommand? _deletePictureCommand;
    private ICommand? _showUploadedCommand;
    private ICommand? _addCommand;

    private ObservableCollection<ImageInfo>? _images;
    /// <summary>
    /// Null until the first LoadPage; later loads reuse it without fetching again.
    /// </summary>
    private WorkPackageModel? _workPackage;
    private bool _addMenuIsExpanded;
    
    private bool _noPictures;

    public bool AddMenuIsExpanded
    {
        get => _addMenuIsExpanded;
        set => SetProperty(ref _addMenuIsExpanded, value);
    }

    public ObservableCollection<ImageInfo> Images
    {
        get => _images ?? (_images = []);
        set => SetProperty(ref _images, value);
    }

    public bool NoPictures
    {
        get => _noPictures;
        set => SetProperty(ref _noPictures, value);
    }

    public bool ShowUploaded
    {
        // The stored value defaults to "0", and the result is true only when it compares equal to
        // "1" via IsEqualTo.
        get => _appSettings.GetAppSettingOrDefault(_consts.AppSettings.SHOW_UPLOADED_IMAGES, "0").IsEqualTo("1");
        // Saves the flag as "1" or "0", notifies, then rebuilds Images so uploaded pictures appear
        // or disappear immediately.
        set => Operation.Exec(() =>
        {
            _appSettings.SaveAppSetting(_consts.AppSettings.SHOW_UPLOADED_IMAGES, value ? "1" : "0");
            OnPropertyChanged(nameof(ShowUploaded));
            UpdateView();
        });
    }

    // COMMANDS

    public ICommand AddCommand
    {
        // Each command is created once on first access and then cached. This one only toggles the
        // add menu.
        get => _addCommand ?? (_addCommand = CommandFactory.CreateCommand(
            () => Operation.UserAction(methodName: nameof(AddCommand), action: () => { AddMenuIsExpanded = !AddMenuIsExpanded; })
        ));
    }

    public ICommand ShowUploadedCommand
    {
        // Goes through the ShowUploaded setter, so the toggle is persisted and the list is
        // refreshed.
        get => _showUploadedCommand ?? (_showUploadedCommand = CommandFactory.CreateCommand(
            () => Operation.UserAction(methodName: nameof(ShowUploadedCommand), action: () => { ShowUploaded = !ShowUploaded; })
        ));
    }

    public ICommand UseCameraCommand
    {
        get => _useCameraCommand ?? (_useCameraCommand = CommandFactory.CreateCommand(
            () => Operation.UserActionAsync(methodName: nameof(UseCameraCommand), task: async () =>
            {
                // The menu is collapsed before the picker opens.
                AddMenuIsExpanded = false;
                await GetPictureFromCamera();
            })
        ));
    }

    public ICommand UseGalleryCommand
    {
        get => _useGalleryCommand ?? (_useGalleryCommand = CommandFactory.CreateCommand(
            () => Operation.UserActionAsync(methodName: nameof(UseGalleryCommand), task: async () =>
            {
                AddMenuIsExpanded = false;
                await GetPictureFormGallery();
            })
        ));
    }

    public ICommand OpenPictureCommand
    {
        // Receives the tapped ImageInfo as the command parameter.
        get => _openPictureCommand ?? (_openPictureCommand = CommandFactory.CreateCommand<ImageInfo>(imageInfo =>
            Operation.UserActionAsync(methodName: nameof(OpenPictureCommand), task: async () => await OpenPicture(imageInfo))));
    }

    public ICommand DeletePictureCommand
    {
        get => _deletePictureCommand ?? (_deletePictureCommand = CommandFactory.CreateCommand<ImageInfo>(imageInfo =>
            Operation.UserActionAsync(methodName: nameof(DeletePictureCommand), task: async () => await DeletePictureAsync(imageInfo))));
    }

    private async Task DeletePictureAsync(ImageInfo imageInfo)
    {
        _loggerManager.Start();

        // The image is deleted only if the user confirms; if they cancel, the list is still
        // rebuilt from storage.
        if (await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_Confirmation"),
                TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_AllYouSureToDeletePhoto"),
                TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_OK"),
                TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_Cancel")))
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
        // Deletes from storage first, then rebuilds Images from what remains on disk.
        _imageStorageService.DeleteImage(imageInfo);
        UpdateView();
    }

    #region PageViewModel

    public override async Task OnLoading()
    {
        _loggerManager.Start();
        await LoadPage();
        _loggerManager.End();
    }

    protected override async Task LoadPage()
    {
        _loggerManager.Start();

        // Only the first load fetches the work package and LEM and sets the page mode; later loads
        // just refresh the list.
        if (_workPackage == null)
        {
            _workPackage = await _workPackageManager.GetCurrent();
            var currentLem = await _lemManager.GetCurrent();
            SetPageMode(currentLem.IsLocalOnly, _lemManager.IsNewLem);
        }
        UpdateView();

        _loggerManager.End();
    }

    public override void OnDataLoadingIndicatorChange()
    {
        base.OnDataLoadingIndicatorChange();
        // NoPictures depends on IsLoadingData, so its binding is notified whenever the loading
        // indicator changes.
        OnPropertyChanged(nameof(NoPictures));
    }
    
    public override void DeviceOrientationChanged()
    {
        // Replaces Images with a new collection holding the same items, so bound views receive a
        // new instance after rotation.
        Images = new ObservableCollection<ImageInfo>(Images);
    }

    #endregion

    private void UpdateView()
    {
        // Images are stored per scaffold, so this folder can also hold pictures of other work
        // packages.
        var storagedImages = _imageStorageService.GetImageInfos(
            _imageStorageHelper.GetPath(ImageStorageFolder.ScaffoldGalleryImage, _workPackage!.ScaffoldId));

        // Keeps images with a matching WorkPackageId; uploaded ones pass only when ShowUploaded is
        // on. For example, with the setting off, an uploaded image of this package is hidden.
        Images = new ObservableCollection<ImageInfo>(storagedImages.Where(x =>
            x.WorkPackageId != null && x.WorkPackageId == _workPackage.Id
                                    && (!x.IsUploaded || ShowUploaded)));
        
        // Stays false while loading, so the empty state is not shown during a save.
        NoPictures = Images.Count == 0 && !IsLoadingData;
    }

    private async Task GetPictureFormGallery()
    {
        _loggerManager.Start();
        // The loading flag is set before the picker opens, and each exit path below clears it.
        IsLoadingData = true;
        var imageStream = await _photoHelper.GetFromGalleryAsync();
        
        // Both null and Stream.Null count as a cancelled pick; nothing is saved and the list is
        // not rebuilt.
        if (imageStream != Stream.Null && imageStream != null)
        {
            await SaveImage(imageStream);
        }
        else
        {
            IsLoadingData = false;
            _loggerManager.End();
            return;
        }

        UpdateView();
        IsLoadingData = false;
        _loggerManager.End();
    }

    private async Task GetPictureFromCamera()
    {
        _loggerManager.Start();
        IsLoadingData = true;
        var (imageStream, fileName) = await _photoHelper.GetFromCameraAsync();

        // A missing stream or file name counts as a cancelled capture.
        if (imageStream == null || fileName == null)
        {
            IsLoadingData = false;
            _loggerManager.End();
            return;
        }

        // The camera stream is disposed once the save has finished.
        using (imageStream)
        {
            await SaveImage(imageStream);
        }

        UpdateView();
        IsLoadingData = false;
        _loggerManager.End();
    }

    private async Task SaveImage(Stream imageStream)
    {
        if (imageStream != null)
        {
            // A timestamp from local time with no separators and literal T and Z, since the empty
            // quoted literals add nothing; it is passed as the third argument of
            // SaveImageFromStream.
            string datetime = DateTime.Now.ToString("yyyy''MM''dd'T'HH''mm''ss''fff'Z'", CultureInfo.InvariantCulture);

            await _imageStorageService.SaveImageFromStream(
                imageStream,
                _imageStorageHelper.GetPath(ImageStorageFolder.ScaffoldGalleryImage, _workPackage!.ScaffoldId),
                datetime,
                new ImageInfo()
                {
                    ScaffoldId = _workPackage.ScaffoldId,
                    WorkPackageId = _workPackage.Id
                });
        }
    }

    private async Task OpenPicture(ImageInfo imageInfo)
    {
        _loggerManager.Start();
        // The picture page is pushed first; the selected image is sent by message only after that.
        await NavigationService.PushViewAsync(typeof(PicturePageViewModel), true);
        MessagingHelper.SendMessage<PicturesPageViewModel, ImageInfo>(this, MessagesTypes.PictureSelected, imageInfo!);
        _loggerManager.End();
    }
}
