/*
 * Finds pictures stored on the device that are not yet uploaded and whose owning record passes an
 * eligibility check. Each one is resized to the configured quality and posted one at a time, with
 * progress reports and a success or failure summary entry. AnyPictureToUpload,
 * PicturesToUploadCount and the upload all use the same CanPictureBeUploaded check, so they agree
 * on what counts. Uploading first prepares the full list, holding every resized image in memory,
 * and only then posts. A successful post marks the picture as uploaded, so later scans skip it.
 * Cancellation and timeouts end the run, while other failures are recorded and the loop goes on.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Communication;
using ZalreTia.Interfaces.Communication.SyncServices;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.ImageResizer;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalreTia.Interfaces.Services.Request;

namespace ZalreTia.Communication.SyncServices
{
    public class PicturesUploadSyncService : CancelableProcessBaseSyncService, IPicturesUploadSyncService
    {
        private readonly IImageStorageService _imageStorageService;
        private readonly ISyncWebClient _syncWebClient;
        private readonly IConnectionStateService _connectionStateService;
        private readonly IImageResizer _imageResizer;
        private readonly IFileHelper _fileHelper;
        private readonly IContinuationHelper _continuationHelper;
        private readonly ITranslationService _translationService;
        private readonly IConstService _consts;
        private readonly IRequestService _requestService;

        public PicturesUploadSyncService(IAppSettingsHelper appSettings, ILoggerManager loggerManager, IImageStorageService imageStorageService, ISyncWebClient syncWebClient, IConnectionStateService connectionStateService,
            IImageResizer imageResizer, IFileHelper fileHelper, IContinuationHelper continuationHelper, ITranslationService translationService, IConstService consts, IRequestService requestDataService) : base(appSettings, loggerManager)
        {
            _imageStorageService = imageStorageService;
            _syncWebClient = syncWebClient;
            _connectionStateService = connectionStateService;
            _imageResizer = imageResizer;
            _fileHelper = fileHelper;
            _continuationHelper = continuationHelper;
            _translationService = translationService;
            _consts = consts;
            _requestService = requestDataService;
        }

        public async Task<SyncOperationResult> UploadPicturesAsync(string userId)
        {
            _loggerManager.Start();
            // The user id is set on the web client before any request so every post in this run
            // carries it.
            _syncWebClient.UserId = userId;

            if (_connectionStateService.NetworkDevicesDisabled())
            {
                throw new CommonNoninjectables.CustomExceptions.NetworkException(ErrorCode.NetworkNotEnabled);
            }

            // A fresh source is shared with the client, and it is checked between pictures during
            // both preparation and posting.
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();
            _syncWebClient.CancellationTokenSource = _cancellationTokenSource;

            // Every eligible picture is read and resized before the first post, so a cancel during
            // this phase means nothing has been sent yet.
            List<UploadPictureDto> picturesToUploadDto = await PreparePicturesToUpload();

            List<OperationStepInfo> summaryItems = new List<OperationStepInfo>();

            for (int i = 0; i < picturesToUploadDto.Count; i++)
            {
                _cancellationTokenSource.Token.ThrowIfCancellationRequested();
                // Progress is 1-based and reported before each post, so three pictures report 1/3,
                // 2/3 and 3/3, and an empty list reports nothing.
                ChangeWorkProgress(i + 1, picturesToUploadDto.Count);

                var pictureDto = picturesToUploadDto[i];

                // The post is wrapped so that a failure comes back as a result carrying an
                // ErrorCode, an Exception and a Success flag.
                var operationResult = await _continuationHelper.ContinueOnErrorAsync(async () => await _syncWebClient.Post<CommunicationDto<UploadPictureDto>>(_consts.ApiEndpoints.UploadPictures, pictureDto));

                // Cancellation and timeout are rethrown, ending the whole run with no summary
                // returned, while any other error falls through to the failure branch.
                if (operationResult.ErrorCode == ErrorCode.OperationCancelled || operationResult.ErrorCode == ErrorCode.Timeout)
                {
                    throw operationResult.Exception;
                }

                if (operationResult.Success)
                {
                    summaryItems.Add(new OperationStepInfo()
                    {
                        Label = _fileHelper.GetFileName(pictureDto.Path) ?? "",
                        Success = true
                    });

                    // Marking happens only after a successful post, so CanPictureBeUploaded
                    // rejects this picture from then on.
                    _imageStorageService.MarkImageAsUploaded(pictureDto.Path);
                }
                else
                {
                    // The label shows the scaffold id, and the message uses the path segment after
                    // the last '/', so "a/b/p1.jpg" gives "p1.jpg".
                    summaryItems.Add(new OperationStepInfo()
                    {
                        Label = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_Scaffold{0}"), pictureDto.ScaffoldId),
                        Success = false,
                        ErrorMessage = string.Format(_translationService.GetText("group:Mobile_Main;key:SynchronizationPage_Photo{0}HasNotBeenUploaded"), pictureDto.Path.Split('/').LastOrDefault())
                    });
                }
            }

            _loggerManager.End("6623721");
            // The result holds every prepared picture, including the ones that failed, together
            // with the per-picture summary.
            return new SyncOperationResult<List<UploadPictureDto>>(picturesToUploadDto)
            {
                SyncSummaryItems = summaryItems
        };
        }

        /// <summary>
        /// Returns at the first eligible picture it finds and uses the same check as the count and
        /// the upload.
        /// </summary>
        public async Task<bool> AnyPictureToUpload()
        {
            var directoriesContainingPictures = _imageStorageService.GetAllDirectoriesContainingImages();

            foreach (var directory in directoriesContainingPictures)
            {
                var pictureInfos = _imageStorageService.GetImageInfos(directory);

                foreach (var imageInfo in pictureInfos)
                {
                    if (await CanPictureBeUploaded(imageInfo))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// For request-form pictures, each eligibility check calls the request service, so counting
        /// costs one such call per picture of that kind.
        /// </summary>
        public async Task<int> PicturesToUploadCount()
        {
            int count = 0;

            foreach (var directory in _imageStorageService.GetAllDirectoriesContainingImages())
            {
                foreach (var imageInfo in _imageStorageService.GetImageInfos(directory))
                {
                    if (await CanPictureBeUploaded(imageInfo))
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        private async Task<List<UploadPictureDto>> PreparePicturesToUpload()
        {
            var directoriesContainingPictures = _imageStorageService.GetAllDirectoriesContainingImages();

            List<UploadPictureDto> picturesToUploadDto = new List<UploadPictureDto>();

            foreach (string directory in directoriesContainingPictures)
            {
                var pictureInfos = _imageStorageService.GetImageInfos(directory);

                foreach (ImageInfo imageInfo in pictureInfos)
                {
                    if (await CanPictureBeUploaded(imageInfo))
                    {
                        byte[] imageBytes = _imageStorageService.GetImageBytes(imageInfo.FilePath);
                        // The setting is read again for each picture and falls back to Medium when
                        // it is absent.
                        string pictureQuality = _appSettings.GetAppSettingOrDefault(_consts.AppSettings.PICTURE_QUALITY, PictureQuality.Medium.ToString());
                        var resizedImageBytes = _imageResizer.Resize(imageBytes, pictureQuality);

                        var pictureDto = new UploadPictureDto()
                        {
                            ScaffoldId = imageInfo.ScaffoldId,
                            WorkPackageId = imageInfo.WorkPackageId,
                            InspectionId = imageInfo.InspectionId,
                            RequestId = imageInfo.RequestFormId,
                            MovementId = imageInfo.MovementId,
                            Path = imageInfo.FilePath,
                            Comment = imageInfo.Comment,
                            Picture = resizedImageBytes
                        };

                        picturesToUploadDto.Add(pictureDto);
                    }

                    // Cancellation is checked after every image, whether or not it was eligible,
                    // so a long scan can be stopped.
                    _cancellationTokenSource.Token.ThrowIfCancellationRequested();
                }
            }

            return picturesToUploadDto;
        }
        
        /// <summary>
        /// Nothing happens when no handler is subscribed.
        /// </summary>
        private void ChangeWorkProgress(int itemNumber, int itemsTotal)
        {
            WorkProgressChangedHandler?.Invoke(new SyncProgressInfo()
            {
                ItemNumber = itemNumber,
                ItemsTotal = itemsTotal
            });
        }

        /// <summary>
        /// A null info throws, an uploaded picture is rejected first, and the rest are judged by
        /// the kind of record the picture belongs to, with any kind not listed here accepted.
        /// </summary>
        private async Task<bool> CanPictureBeUploaded(ImageInfo imageInfo)
        {
            if (imageInfo == null)
            {
                throw new System.ArgumentException("imageInfo is null");
            }

            if (imageInfo.IsUploaded)
            {
                return false;
            }

            var pictureAssignedTo = _imageStorageService.GetInfoWherePictureIsAssignedTo(imageInfo);

            if (pictureAssignedTo == PictureAssignedTo.WorkPackage)
            {
                return CanWorkPackagePictureBeUploaded(imageInfo);
            }
            if (pictureAssignedTo == PictureAssignedTo.InspectionTask)
            {
                return CanInspectionPictureBeUploaded(imageInfo);
            }
            if (pictureAssignedTo == PictureAssignedTo.RequestForm)
            {
                return await CanRequestFormPictureBeUploaded(imageInfo);
            }
            if (pictureAssignedTo == PictureAssignedTo.Movement)
            {
                return CanMovementPictureBeUploaded(imageInfo);
            }

            return true;
        }

        private bool CanWorkPackagePictureBeUploaded(ImageInfo imageInfo)
        {
            // A missing id throws instead of returning false, which aborts the whole scan,
            // including a count or an upload in progress.
            if (string.IsNullOrEmpty(imageInfo.WorkPackageId))
            {
                throw new System.ArgumentException("imageInfo.WorkPackageId is null or empty");
            }

            // The id must parse as a long, so "123" passes and a non-numeric id such as "tmp-5"
            // keeps the picture on the device.
            return long.TryParse(imageInfo.WorkPackageId, out _);
        }

        private bool CanInspectionPictureBeUploaded(ImageInfo imageInfo)
        {
            if (string.IsNullOrEmpty(imageInfo.InspectionId))
            {
                throw new System.ArgumentException("imageInfo.InspectionId is null or empty");
            }

            return long.TryParse(imageInfo.InspectionId, out _);
        }
        
        private async Task<bool> CanRequestFormPictureBeUploaded(ImageInfo imageInfo)
        {
            if (string.IsNullOrEmpty(imageInfo.RequestFormId))
            {
                throw new System.ArgumentException("imageInfo.RequestFormId is null or empty");
            }
            
            // The service is asked before the numeric check, so it is called even for ids that
            // would fail to parse, and both results must be true.
            bool requestFormExists = await _requestService.CanRequestPictureBeUploaded(imageInfo.RequestFormId);
            return long.TryParse(imageInfo.RequestFormId, out _) && requestFormExists;
        }
        
        private bool CanMovementPictureBeUploaded(ImageInfo imageInfo)
        {
            if (string.IsNullOrEmpty(imageInfo.MovementId))
            {
                throw new System.ArgumentException("imageInfo.MovementId is null or empty");
            }

            return long.TryParse(imageInfo.MovementId, out _);
        }
    }
}
