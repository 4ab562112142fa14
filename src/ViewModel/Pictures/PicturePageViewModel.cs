/*
 * Shows one stored picture with its comment and lets the user edit the comment, draw on the
 * picture or delete it. The constructor listens for PictureSelected from five gallery view models.
 * Whichever message arrives first sets ImageInfo, and its setter loads the picture, unsubscribes
 * from all five and reloads the page. Drawing uses a round trip: it subscribes to PictureSelected
 * from ImageDrawingViewPageViewModel, opens that page, and then sends it PictureToDrawSelected.
 * When the drawing page reports back, the same setter refreshes the view. LoadPage fills the
 * comment from storage, and losing focus on the comment entry writes it back.
 */
namespace ZalreTia.ViewModel.Pictures;

using System.Windows.Input;
using Common;
using CommonNoninjectables.Enums;
using ZalreTia.Interfaces;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using LEM.PicturesPage;
using Movement.PicturePage;
using Inspections.InspectionPicturesPage;
using Requests;
using Scaffold.ScaffoldGalleryPage;
using CommonNoninjectables.Classes;
using Microsoft.Maui.Controls;

public class PicturePageViewModel : PageViewModel
{
    private readonly IImageStorageService _imageStorageService;
    private readonly IFileHelper _fileHelper;
    private readonly IImageStorageHelper _imageStorageHelper;
    private ICommand? _drawPictureCommand;
    private ICommand? _deletePictureCommand;
    private ICommand? _commentEntryUnfocused;
    private ImageInfo? _imageInfo;
    private string? _comment;

    private ImageSource? _source;

    public PicturePageViewModel(INavigationService navigationService, ICommandFactory commandFactory,
        IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager, IImageStorageService imageStorageService,
        IOperationHelper operation, IFileHelper fileHelper, ITranslationService translationService, IImageStorageHelper imageStorageHelper)
        : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService,
            operation)
    {
        _imageStorageService = imageStorageService;
        _fileHelper = fileHelper;
        _imageStorageHelper = imageStorageHelper;

        // The five subscriptions differ only in sender type, and each routes the ImageInfo into
        // OnPictureSelected.
        MessagingHelper.Subscribe<PicturesPageViewModel, ImageInfo>(this, MessagesTypes.PictureSelected,
            (sender, source) =>
            {
                Operation.Exec(() =>
                {
                    OnPictureSelected(source);
                });
            });

        MessagingHelper.Subscribe<ScaffoldGalleryPageViewModel, ImageInfo>(this, MessagesTypes.PictureSelected,
            (sender, source) =>
            {
                Operation.Exec(() =>
                {
                    OnPictureSelected(source);
                });
            });

        MessagingHelper.Subscribe<InspectionPicturesPageViewModel, ImageInfo>(this, MessagesTypes.PictureSelected,
            (sender, source) =>
            {
                Operation.Exec(() =>
                {
                    OnPictureSelected(source);
                });
            });

        MessagingHelper.Subscribe<RequestPicturesPageViewModel, ImageInfo>(this, MessagesTypes.PictureSelected,
            (sender, source) =>
            {
                Operation.Exec(() =>
                {
                    OnPictureSelected(source);
                });
            });

        MessagingHelper.Subscribe<MovementPicturesPageViewModel, ImageInfo>(this, MessagesTypes.PictureSelected,
            (sender, source) =>
            {
                Operation.Exec(() =>
                {
                    OnPictureSelected(source);
                });
            });
    }

    /// <summary>
    /// Assigning through the property rather than the field runs the setter's loading and
    /// unsubscribing before the extra LoadPage call.
    /// </summary>
    private void OnPictureSelected(ImageInfo imageInfo)
    {
        ImageInfo = imageInfo;
        LoadPage();
    }

    public ImageSource? Source
    {
        get => _source;
        set => SetProperty(ref _source, value);
    }

    public string? Comment
    {
        get => _comment;
        set => SetProperty(ref _comment, value);
    }

    /// <summary>
    /// With no ImageInfo yet, the picture counts as uploaded. For example, _imageInfo null gives
    /// true, and a picture whose IsUploaded is false gives false.
    /// </summary>
    public bool IsUploaded => _imageInfo?.IsUploaded ?? true;

    private ImageInfo? ImageInfo
    {
        get => _imageInfo;
        set
        {
            SetProperty(ref _imageInfo, value);
            // Source changes only when a file path is present and the file exists on the device.
            // Otherwise the previously shown Source stays in place.
            if (!string.IsNullOrEmpty(value.FilePath) && _fileHelper.FileExists(value.FilePath))
            {
                var filePath = _fileHelper.ResolvePath(value.FilePath);
                Source = ImageSource.FromFile(filePath);
            }
            // IsUploaded is computed from _imageInfo, so bindings are told it changed whenever the
            // info is replaced.
            OnPropertyChanged(nameof(IsUploaded));
            // All five gallery subscriptions are dropped after the first picture is set, so a
            // later selection elsewhere does not replace the picture shown here.
            MessagingHelper.Unsubscribe<PicturesPageViewModel, ImageInfo>(this, MessagesTypes.PictureSelected);
            MessagingHelper.Unsubscribe<ScaffoldGalleryPageViewModel, ImageInfo>(this, MessagesTypes.PictureSelected);
            MessagingHelper.Unsubscribe<InspectionPicturesPageViewModel, ImageInfo>(this, MessagesTypes.PictureSelected);
            MessagingHelper.Unsubscribe<RequestPicturesPageViewModel, ImageInfo>(this, MessagesTypes.PictureSelected);
            MessagingHelper.Unsubscribe<MovementPicturesPageViewModel, ImageInfo>(this, MessagesTypes.PictureSelected);
            ReloadPage();
        }
    }

    public ICommand DrawPictureCommand => _drawPictureCommand ??= CommandFactory.CreateCommand(() =>
    {
        Operation.UserActionAsync(DrawPictureAsync);
    });

    public ICommand DeletePictureCommand => _deletePictureCommand ??= CommandFactory.CreateCommand(() =>
    {
        Operation.UserActionAsync(DeletePictureAsync);
    });

    public ICommand CommentEntryUnfocused => _commentEntryUnfocused ??= CommandFactory.CreateCommand(() =>
    {
        Operation.UserAction(() =>
        {
            // Saves the current comment against the picture's storage path each time the entry
            // loses focus, even if the text did not change.
            _imageStorageService.UpdateImageComment(_imageInfo, _imageStorageHelper.GetPath(_imageInfo), _comment);
        });
    });

    protected override Task LoadPage()
    {
        // Looks up the stored record by storage path and file name. Comment is overwritten only
        // when a record is found; otherwise the current text stays.
        var image = _imageStorageService.GetImageInfo(_imageStorageHelper.GetPath(_imageInfo), _imageInfo.FileName);
        if (image != null) 
        {
            Comment = image.Comment;
        }
        return base.LoadPage();
    }

    private async Task DrawPictureAsync()
    {
        // Uploaded pictures cannot be edited, so this shows an information popup and never opens
        // the drawing page.
        if(ImageInfo.IsUploaded)
        {
            await PopupHelper.ShowMessageAsync(
                TranslationService.GetText("group:Mobile_Picture;key:PicturePage_Message_PictureIsUploaded_Information"), 
                TranslationService.GetText("group:Mobile_Picture;key:PicturePage_Message_PictureIsUploaded_PictureIsAlreadyUploadedAndCannotBeEdited"), 
                TranslationService.GetText("group:Mobile_Picture;key:PicturePage_Message_PictureIsUploaded_OK"));
            return;
        }
        // Subscribing before navigating ensures the reply from the drawing page is not missed. The
        // handler unsubscribes itself, so each drawing session updates this page once.
        MessagingHelper.Subscribe<ImageDrawingViewPageViewModel, ImageInfo>(this, MessagesTypes.PictureSelected,
            (sender, imageInfo) =>
            {
                MessagingHelper.Unsubscribe<ImageDrawingViewPageViewModel, ImageInfo>(this,
                    MessagesTypes.PictureSelected);
                ImageInfo = imageInfo;
                LoadPage();
            });

        await NavigationService.PushViewAsync(typeof(ImageDrawingViewPageViewModel), true);
        // The picture is sent only after the push is awaited, because the drawing page registers
        // its PictureToDrawSelected handler in its constructor.
        MessagingHelper.SendMessage(this, MessagesTypes.PictureToDrawSelected, ImageInfo);
    }

    private async Task DeletePictureAsync()
    {
        var result = await PopupHelper.ShowConfirmAsync(TranslationService.GetText("group:Mobile_Picture;key:PicturePage_Message_DeletePicture_Confirmation"), 
            TranslationService.GetText("group:Mobile_Picture;key:PicturePage_Message_DeletePicture_AreYouSureToDeletePhotoFromDevice"),  
            TranslationService.GetText("group:Mobile_Picture;key:PicturePage_Message_DeletePicture_OK"), 
            TranslationService.GetText("group:Mobile_Picture;key:PicturePage_Message_DeletePicture_Cancel"));
        if (result)
        {
            await DeletePicturesAndUpdateView(ImageInfo);
        }
    }

    private async Task DeletePicturesAndUpdateView(ImageInfo imageInfo)
    {
        // The picture is removed from device storage before leaving; this page shows only that
        // picture, so there is nothing left to display.
        _imageStorageService.DeleteImage(imageInfo);
        await NavigationService.NavigateBackAsync(true);
    }
}
