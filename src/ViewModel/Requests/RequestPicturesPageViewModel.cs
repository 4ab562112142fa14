/*
 * Lists, adds and deletes the pictures of one request, which are stored as image files in the
 * request-form image folder and matched to the request by id. The request only becomes known when
 * a RequestAddPictureTapped message arrives from the request list. The handler fetches it, and
 * UpdateView rebuilds Images from storage and sets NoPictures and the read-only mode. The camera
 * and gallery commands collapse the add menu, save the picked stream under a timestamp name tagged
 * with the current request id, and call UpdateView again. The ShowUploaded toggle is kept as an
 * app setting of "1" or "0" and is read again on every filter pass.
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
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Requests.RequestListPage;

namespace ZalreTia.ViewModel.Requests;

public class RequestPicturesPageViewModel : PageViewModel
{
    // Services 
    private readonly IPhotoHelper                _photoHelper;
    private readonly IImageStorageService        _imageStorageService;
    private readonly IRequestDataService         _requestDataService;
    private readonly IAppSettingsHelper          _appSettings;
    private readonly IConstService               _consts;
    private readonly IImageStorageHelper         _imageStorageHelper;
    private readonly IRequestService             _requestService;
    private readonly IDeviceHelper               _deviceHelper;

    // Commands
    private ICommand _useCameraCommand;
    private ICommand _useGalleryCommand;
    private ICommand _openPictureCommand;
    private ICommand _deletePictureCommand;
    private ICommand _showUploadedCommand;
    private ICommand _addCommand;

    // Members
    private ObservableCollection<ImageInfo>     _images;
    private RequestModel                        _requestModel;
    private bool                                _addMenuIsExpanded;
    private bool                                _isReadOnly;
    private bool                                _noPictures;

    public RequestPicturesPageViewModel(INavigationService     navigationService,
                                        ICommandFactory        commandFactory,
                                        IRequestDataService    requestDataService,
                                        IPopupHelper           popupHelper,
                                        IMessagingHelper       messagingHelper,
                                        ILoggerManager         loggerManager,
                                        IPhotoHelper           photoHelper,
                                        IImageStorageService   imageStorageService,
                                        IOperationHelper       operation,
                                        IAppSettingsHelper     appSettings,
                                        ITranslationService    translationService,
                                        IConstService          consts,
                                        IImageStorageHelper    imageStorageHelper,
                                        IRequestService        requestService,
                                        IDeviceHelper          deviceHelper
                                        ) : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService, operation)
    {
        _photoHelper            = photoHelper;
        _imageStorageService    = imageStorageService;
        _requestDataService     = requestDataService;
        _appSettings            = appSettings;
        _consts                 = consts;
        _imageStorageHelper     = imageStorageHelper;
        _requestService         = requestService;
        _deviceHelper           = deviceHelper;

        // The subscription is made in the constructor and removed in OnUnLoading. Until a message
        // arrives, _requestModel stays null, so UpdateView leaves Images as they are and the page
        // stays read-only.
        MessagingHelper.Subscribe<RequestListPageViewModel, string>(this, MessagesTypes.RequestAddPictureTapped, (sender, requestId) =>
        {
            Operation.ExecAsync(async () =>
            {
                // Set request
                _requestModel = await _requestDataService.GetRequest(requestId);

                // Update view
                UpdateView();
            });
        });

    }

    // UI to Code Props
    public bool AddMenuIsExpanded
    {
        get => _addMenuIsExpanded;
        set => SetProperty(ref _addMenuIsExpanded, value);
    }
    public ObservableCollection<ImageInfo> Images
    {
        // The collection is created on first read, so bindings never see null even before
        // UpdateView has run.
        get => _images ?? (_images = new ObservableCollection<ImageInfo>());
        set => SetProperty(ref _images, value);
    }

    public bool IsReadOnly
    {
        get => _isReadOnly;
        set => SetProperty(ref _isReadOnly, value);
    }

    public bool NoPictures
    {
        get => _noPictures;
        set => SetProperty(ref _noPictures, value);
    }

    public bool ShowUploaded
    {
        get
        {
            // A missing setting counts as "0", so uploaded images stay hidden until the user turns
            // them on; any value other than "1" also means off.
            return _appSettings.GetAppSettingOrDefault(_consts.AppSettings.SHOW_UPLOADED_IMAGES, "0").IsEqualTo("1");
        }

        set
        {
            Operation.Exec(() =>
            {
                // The setting is saved before UpdateView because the filter reads ShowUploaded
                // through the getter. Refreshing first would filter with the old value.
                _appSettings.SaveAppSetting(_consts.AppSettings.SHOW_UPLOADED_IMAGES, value ? "1" : "0");
                OnPropertyChanged();

                UpdateView();
            });
        }
    }


    // Commands
    public ICommand AddCommand
    {
        get
        {
            return _addCommand ??= CommandFactory.CreateCommand(() =>
            {
                Operation.UserAction(() =>
                {
                    AddMenuIsExpanded = !AddMenuIsExpanded;
                });
            });

        }
    }

    public ICommand ShowUploadedCommand
    {
        get
        {
            return _showUploadedCommand ??= CommandFactory.CreateCommand(() =>
            {
                Operation.UserAction(() =>
                {
                    // Reading the getter and assigning its negation goes through the setter, which
                    // both stores the new value and refreshes the list.
                    ShowUploaded = !ShowUploaded;
                });
            });

        }
    }

    public ICommand UseCameraCommand
    {
        get
        {
            return _useCameraCommand ??= CommandFactory.CreateCommand(() =>
            {
                Operation.UserActionAsync(async () =>
                {
                    // The menu is collapsed before the picker opens, so it is not left expanded
                    // when the page comes back.
                    AddMenuIsExpanded = false;
                    await GetPictureFromCamera();
                });
            });

        }
    }

    public ICommand UseGalleryCommand
    {
        get
        {
            return _useGalleryCommand ??= CommandFactory.CreateCommand(() =>
            {
                Operation.UserActionAsync(async () =>
                {
                    AddMenuIsExpanded = false;
                    await GetPictureFormGallery();
                });
            });

        }
    }

    public ICommand OpenPictureCommand
    {
        get
        {
            return _openPictureCommand ??= CommandFactory.CreateCommand<ImageInfo>(imageInfo =>
            {
                Operation.UserActionAsync(async () =>
                {
                    await OpenPicture(imageInfo);
                });
            });

        }
    }

    public ICommand DeletePictureCommand
    {
        get
        {
            return _deletePictureCommand ??= CommandFactory.CreateCommand<ImageInfo>(imageInfo =>
            {
                Operation.UserActionAsync(async () =>
                {
                    await DeletePictureAsync(imageInfo);
                });
            });

        }
    }

    /// <summary>
    /// OnLoading only runs LoadPage, and the request still arrives through the message
    /// subscription.
    /// </summary>
    public async override Task OnLoading()
    {
        _loggerManager.Start();

        await LoadPage();

        _loggerManager.End();
    }

    public override Task OnUnLoading()
    {
        _loggerManager.Start();
        // The handler is removed here so a page that has been unloaded no longer reloads a request
        // or touches storage when the list sends another tap.
        MessagingHelper.Unsubscribe<RequestListPageViewModel, string>(this, MessagesTypes.RequestAddPictureTapped);

        var task = base.OnUnLoading();

        _loggerManager.End();

        return task;
    }

    protected override async Task LoadPage()
    {
        _loggerManager.Start();
        // Without a request this only sets read-only mode; with one it also reloads the pictures
        // from storage.
        UpdateView();

        _loggerManager.End();
    }

    public override void OnDataLoadingIndicatorChange()
    { 
        _loggerManager.Start();
        base.OnDataLoadingIndicatorChange();
        // This only raises a change notification; the stored NoPictures value is recomputed only
        // in UpdateView.
        OnPropertyChanged(nameof(NoPictures));

        _loggerManager.End();
    }

    public async override Task OnBackButton()
    {
        _loggerManager.Start();
        await base.OnBackButton();

        _loggerManager.End();
    }

    public override void DeviceOrientationChanged()
    {
        // Wrapping the same items in a new collection replaces the Images instance, and the setter
        // raises a property change, so bound views redraw their layout for the new orientation.
        Images = new ObservableCollection<ImageInfo>(Images);
    }

    // Methods
    private void UpdateView()
    {
        if (_requestModel != null)
        {
            var images = _imageStorageService.GetImageInfos(_imageStorageHelper.GetPath(ImageStorageFolder.RequestFormImage));

            // An image is kept when its RequestFormId equals the current request id, and when it
            // is either not yet uploaded or ShowUploaded is on. For example, with the setting at
            // "0", an image of this request with IsUploaded true is dropped, while images with a
            // null RequestFormId are never shown.
            Images = new ObservableCollection<ImageInfo>(images.Where(x => x.RequestFormId != null
                                                                                        && x.RequestFormId == _requestModel.Id
                                                                                        && (!x.IsUploaded || ShowUploaded)));


            // While a load is running, NoPictures stays false even for an empty list, so the
            // empty-state view does not flash during a save.
            NoPictures = Images.Count == 0 && !IsLoadingData;
        }

        SeRequestPicturePageMode();
    }

    private void SeRequestPicturePageMode()
    {
        // The page is read-only when no request has been loaded yet, or when the request service
        // reports the request as read-only.
        if (_requestModel == null || _requestService.RequestIsReadOnly(_requestModel))
        {
            IsReadOnly = true;
        }
        else
        {
            IsReadOnly = false;
        }
    }

    private async Task GetPictureFormGallery()
    {
        _loggerManager.Start();
        IsLoadingData = true;

        Stream imageStream = await _photoHelper.GetFromGalleryAsync();

        // Both null and Stream.Null count as nothing picked. The loading flag is cleared and the
        // list is left unchanged without a refresh.
        if(imageStream != Stream.Null && imageStream is not null)
        {
            await SaveImage(imageStream);
        }
        else 
        {
            IsLoadingData = false;
            _loggerManager.End();
            return;
        }

        // Update view
        UpdateView();
        IsLoadingData = false;

        _loggerManager.End();
    }

    private async Task GetPictureFromCamera()
    {
        _loggerManager.Start();
        IsLoadingData = true;

        var (imageStream, fileName) = await _photoHelper.GetFromCameraAsync();

        // A missing stream or a missing file name is treated as a cancelled capture. The file name
        // is used only for this check and is not passed to SaveImage.
        if (imageStream == null || fileName == null)
        {
            IsLoadingData = false;
            _loggerManager.End();
            return;
        }


        // Save picture in the App directory
        using (imageStream)
        {
            await SaveImage(imageStream);
        }

        // Update view
        UpdateView();
        // UpdateView runs while IsLoadingData is still true, so NoPictures is computed as false at
        // that moment.
        IsLoadingData = false;

        _loggerManager.End();
    }

    private async Task SaveImage(Stream imageStream)
    {
        if (imageStream != null)
        {
            // The name is built from digits only, with empty quoted literals between the parts, a
            // literal T between date and time, and a literal trailing Z, in the pattern
            // yyyyMMddTHHmmssfffZ. The time comes from DateTime.Now, the local time, even though
            // it ends in Z. Milliseconds are included, so two saves within the same second get
            // different names.
            var date = DateTime.Now.ToString("yyyy''MM''dd'T'HH''mm''ss''fff'Z'", System.Globalization.CultureInfo.InvariantCulture);
           // The ImageInfo carries the current request id as RequestFormId, and UpdateView later
           // filters on that value. This line reads _requestModel.Id, so it needs a loaded
           // request.
           await _imageStorageService.SaveImageFromStream(imageStream, _imageStorageHelper.GetPath(ImageStorageFolder.RequestFormImage), date, new ImageInfo { RequestFormId = _requestModel.Id });
        }
    }

    private async Task OpenPicture(ImageInfo imageInfo)
    {
        _loggerManager.Start();


        // The message is sent only after the push has completed, so the picture page must already
        // be subscribed to PictureSelected to receive the image.
        await NavigationService.PushViewAsync(typeof(Pictures.PicturePageViewModel));
        MessagingHelper.SendMessage<RequestPicturesPageViewModel, ImageInfo>(this, MessagesTypes.PictureSelected, imageInfo);

        _loggerManager.End();
    }

    private void DeletePicturesAndUpdateView(ImageInfo imageInfo)
    {
        // The image is deleted through the storage service, and the list is then rebuilt from
        // storage rather than having the item removed from Images directly.
        _imageStorageService.DeleteImage(imageInfo);
        UpdateView();
    }

    private async Task DeletePictureAsync(ImageInfo imageInfo)
    {
        _loggerManager.Start();
        // Send confirmation message
        var confirmation = await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_Confirmation"),
                                                                TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_AllYouSureToDeletePhoto"),
                                                                TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_OK"),
                                                                TranslationService.GetText("group:Mobile_Picture;key:PicturesPage_Message_Delete_Cancel"));
        // Cancelling still calls UpdateView, so both answers leave the list freshly read from
        // storage.
        if (confirmation)
        {
            DeletePicturesAndUpdateView(imageInfo);
        }
        else 
        {
            UpdateView();
        }

        _loggerManager.End();
    }
}
