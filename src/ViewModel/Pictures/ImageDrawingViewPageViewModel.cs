/*
 * Loads a picture chosen on the picture page into a SkiaSharp image for drawing, then saves it and
 * returns. The constructor subscribes to PictureToDrawSelected from PicturePageViewModel. Its
 * handler stores the ImageInfo, decodes the resolved file into Image and loads the page. Saving
 * writes the image through the storage service and sends PictureSelected back with the same
 * ImageInfo, which PicturePageViewModel waits for. It then navigates back. Leaving without saving
 * asks for confirmation only when IsImageDirty is set.
 */
namespace ZalreTia.ViewModel.Pictures;

using System.Windows.Input;
using ZalreTia.Interfaces;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using Common;
using CommonNoninjectables.Enums;
using CommonNoninjectables.Classes;
using ZalreTia.Interfaces.Helpers;
using SkiaSharp;

public class ImageDrawingViewPageViewModel : PageViewModel
{
    private readonly IImageStorageService _imageStorageService;
    private ICommand? _savePictureCommand;
    private ICommand? _backCommand;
    /// <summary>
    /// Set from the PictureToDrawSelected message; SavePictureAndBack uses it both to store the
    /// image and as the payload it sends back.
    /// </summary>
    private ImageInfo? _imageInfo;

    private SKImage? _image;
    private bool _isImageDirty;

    public ImageDrawingViewPageViewModel(INavigationService navigationService, ICommandFactory commandFactory,
        IPopupHelper popupHelper, IMessagingHelper messagingHelper, ILoggerManager loggerManager,
        IImageStorageService imageStorageService, IOperationHelper operation,
        ITranslationService translationService, IFileHelper fileHelper)
        : base(navigationService, commandFactory, popupHelper, messagingHelper, loggerManager, translationService,
            operation)
    {
        _imageStorageService = imageStorageService;

        MessagingHelper.Subscribe<PicturePageViewModel, ImageInfo>(this, MessagesTypes.PictureToDrawSelected,
            (sender, imageSource) =>
            {
                _loggerManager.Start();
                Operation.ExecAsync(async () =>
                {
                    _imageInfo = imageSource;
                    // The message carries a stored path that has to be resolved to a real file
                    // path before SKImage can decode it.
                    var filePath = fileHelper.ResolvePath(imageSource.FilePath);
                    Image = SKImage.FromEncodedData(filePath);
                    await LoadPage();
                });
                _loggerManager.End("2763386");
            });
    }

    public SKImage? Image
    {
        get => _image;
        set
        {
            // Every assignment also drops the PictureToDrawSelected subscription. Once the first
            // message has loaded an image, later messages no longer replace it.
            SetProperty(ref _image, value);
            MessagingHelper.Unsubscribe<PicturePageViewModel, ImageInfo>(this, MessagesTypes.PictureToDrawSelected);
        }
    }

    public bool IsImageDirty
    {
        get => _isImageDirty;
        set => SetProperty(ref _isImageDirty, value);
    }

    /// <summary>
    /// The command parameter is the image to store, so the binding has to pass the current drawing
    /// as an SKImage.
    /// </summary>
    public ICommand SavePictureCommand => _savePictureCommand ??= CommandFactory.CreateCommand<SKImage>((image) =>
    {
        Operation.UserActionAsync(() => SavePictureAndBack(image));
    });

    public ICommand BackCommand => _backCommand ??= CommandFactory.CreateCommand(() =>
    {
        Operation.UserActionAsync(Back);
    });

    public override async Task OnBackButton()
    {
        _loggerManager.Start();
        await Back();
        _loggerManager.End("2134981");
    }

    private async Task SavePictureAndBack(SKImage? image)
    {
        _loggerManager.Start();
        IsLoadingData = true;
        // A null image skips the save, but the PictureSelected message is still sent and the page
        // still navigates back.
        if (image != null)
        {
            await _imageStorageService.SaveImage(_imageInfo, image);
        }

        // PicturePageViewModel subscribes to this message before opening the drawing page, and it
        // reloads its view from this ImageInfo.
        MessagingHelper.SendMessage(this, MessagesTypes.PictureSelected, _imageInfo);

        await GoBack();
        IsLoadingData = false;
        _loggerManager.End("4665356");
    }

    private async Task Back()
    {
        _loggerManager.Start();
        // When the drawing is unchanged it leaves at once; otherwise it leaves only if the user
        // confirms that changes will be lost.
        if (IsImageDirty)
        {
            var accept = await PopupHelper.ShowConfirmAsync(
                TranslationService.GetText("group:Mobile_Picture;key:PictureDrawPage_Message_Back_Confirmation"),
                TranslationService.GetText("group:Mobile_Picture;key:PictureDrawPage_Message_Back_GoBackAndLooseChanges"),
                TranslationService.GetText("group:Mobile_Picture;key:PictureDrawPage_Message_Back_OK"),
                TranslationService.GetText("group:Mobile_Picture;key:PictureDrawPage_Message_Back_Cancel"));

            if (accept)
            {
                await GoBack();
            }
        }
        else
        {
            await GoBack();
        }
        _loggerManager.End("8918898");
    }

    private async Task GoBack()
    {
        _loggerManager.Start();
        await NavigationService.NavigateBackAsync(true);
        _loggerManager.End("5850163");
    }
}
