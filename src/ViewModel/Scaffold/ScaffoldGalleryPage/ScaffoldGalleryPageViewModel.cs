/*
 * Backs a page that lists scaffolds as collapsible groups, each holding the locally stored photos
 * filed under that scaffold, and lets the user take, pick, open and delete those photos. The list
 * is rebuilt from storage: GetImagesToShow gathers image infos for every id that has images and
 * filters them by work package and inspection, and UpdateScaffolds turns the scaffold ids left in
 * that set into groups sorted by label. Adding a scaffold spans navigation. A command subscribes
 * to a message and pushes a search or barcode page. The handler stores a pending list in
 * _newScaffolds, which LoadPage picks up when this page loads again. _lastTouchedScaffoldId
 * decides which group shows its empty header, and each group's expanded state is carried over
 * whenever the collection is replaced.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Consts;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Services;
using ZalreTia.ViewModel.BarcodeScan;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Pictures;
using ZalreTia.ViewModel.Scaffold.ScaffoldSearchPage;

namespace ZalreTia.ViewModel.Scaffold.ScaffoldGalleryPage
{

    public class ScaffoldGalleryPageViewModel : PageViewModel
    {
        private readonly IAppSettingsHelper _appSettings;
        private readonly IPhotoHelper _photoHelper;
        private readonly IImageStorageService _imageStorageService;
        private readonly IJobsiteManager _jobsiteManager;
        private readonly IConstService _consts;
        private readonly IInspectionDataService _inspectionDataService;
        private readonly ILemManager _lemManager;
        private readonly IWorkPackageManager _workPackageManager;
        private readonly IScaffoldDataService _scaffoldDataService;
        private readonly IImageStorageHelper _imageStorageHelper;
        private readonly IPermissionService _permissionService;
        private readonly IThreadManager _threadManager;

        /// <summary>
        /// Each command is built on the first read of its property and cached in these fields, so
        /// every binding gets the same instance.
        /// </summary>
        private ICommand _addScaffoldCommand;
        private ICommand _removeAllScaffoldPicturesCommand;
        private ICommand _deletePictureCommand;
        private ICommand _useCameraCommand;
        private ICommand _useGalleryCommand;
        private ICommand _openPictureCommand;
        private ICommand _headerTappedCommand;
        private ICommand _collapseAllCommand;
        private ICommand _expandAllCommand;
        private ICommand _showUploadedCommand;
        private ICommand _barcodeScanCommand;
        private ICommand _addCommand;

        private ObservableCollection<ScaffoldGroupViewModel> _scaffolds;
        /// <summary>
        /// Pending group list set by AddScaffold(ScaffoldViewModel) while another page is on top;
        /// LoadPage shows it once and sets it back to null.
        /// </summary>
        private List<ScaffoldGroupViewModel> _newScaffolds;
        private ScrollToItem _scrollToItem;
        /// <summary>
        /// Id of the scaffold the user last added or photographed; it drives IsEmptyHeaderVisible
        /// in both CreateGroupViewModel overloads and the scroll target.
        /// </summary>
        private string _lastTouchedScaffoldId;
        private bool _addMenuIsExpanded;
        /// <summary>
        /// Filled in LoadPage and read by CreateGroupViewModel(ScaffoldModel) to resolve area and
        /// project names; before the first load both are null and the names stay null.
        /// </summary>
        private IEnumerable<ProjectModel> _projectsCache;
        private IEnumerable<AreaModel> _areasCache;
        /// <summary>
        /// Starts as a completed task so LoadPage does not wait when no barcode was scanned.
        /// </summary>
        private Task _barcodeLookup = Task.CompletedTask;

        public ScaffoldGalleryPageViewModel(INavigationService navigationService,
            ICommandFactory commandFactory,
            IPopupHelper popupHelper,
            IMessagingHelper messagingHelper,
            ILoggerManager loggerManager,
            IPhotoHelper photoHelper,
            IImageStorageService imageStorageService,
            IJobsiteManager jobsiteManager,
            IAppSettingsHelper appSettings,
            ZalreTia.Interfaces.IOperationHelper operation,
            ITranslationService translationService,
            IConstService consts,
            IInspectionDataService inspectionDataService,
            ILemManager lemManager,
            IWorkPackageManager workPackageManager,
            IScaffoldDataService scaffoldDataService,
            IImageStorageHelper imageStorageHelper,
            IPermissionService permissionService,
            IThreadManager threadManager)
            : base(navigationService,
                  commandFactory,
                  popupHelper,
                  messagingHelper,
                  loggerManager,
                  translationService,
                  operation)
        {
            _imageStorageService = imageStorageService;
            _photoHelper = photoHelper;
            _jobsiteManager = jobsiteManager;
            _appSettings = appSettings;
            _consts = consts;
            _inspectionDataService = inspectionDataService;
            _lemManager = lemManager;
            _workPackageManager = workPackageManager;
            _scaffoldDataService = scaffoldDataService;
            _imageStorageHelper = imageStorageHelper;
            _permissionService = permissionService;
            _threadManager = threadManager;
        }

        public bool AddMenuIsExpanded
        {
            get => _addMenuIsExpanded;

            set => SetProperty(ref _addMenuIsExpanded, value);
        }

        public ObservableCollection<ScaffoldGroupViewModel> Scaffolds
        {
            // Created lazily so the FirstOrDefault lookups elsewhere in the class work on an empty
            // list before the first load.
            get => _scaffolds ?? (_scaffolds = new ObservableCollection<ScaffoldGroupViewModel>());

            set => SetProperty(ref _scaffolds, value);
        }

        public ScrollToItem ScrollToItem
        {
            get => _scrollToItem;
            set => SetProperty(ref _scrollToItem, value);
        }

        public bool ShowUploaded
        {
            // Stored as the string "1" or "0"; a missing setting falls back to "0", so the flag is
            // off by default.
            get => _appSettings.GetAppSettingOrDefault(_consts.AppSettings.SHOW_UPLOADED_IMAGES, "0").IsEqualTo("1");

            // A setter cannot await, so the save, the change notification and the refresh are
            // started through Operation.ExecAsync, and the setter returns before the list is
            // rebuilt.
            set => Operation.ExecAsync(async () =>
            {
                _appSettings.SaveAppSetting(_consts.AppSettings.SHOW_UPLOADED_IMAGES, value ? "1" : "0");
                OnPropertyChanged(nameof(ShowUploaded));
                await UpdateScaffolds();
            });
        }

        public ICommand AddCommand => _addCommand
                                         ?? (_addCommand = CommandFactory.CreateCommand(
                                             () => Operation.UserAction(() => { AddMenuIsExpanded = !AddMenuIsExpanded; })));

        public ICommand ShowUploadedCommand => _showUploadedCommand
                                                  ?? (_showUploadedCommand = CommandFactory.CreateCommand(
                                                      () => Operation.UserAction(() =>
                                                      {
                                                          // Flipping the property runs the setter above, which
                                                          // saves the new value and refreshes the groups.
                                                          ShowUploaded = !ShowUploaded;
                                                      })));

        public ICommand AddScaffoldCommand => _addScaffoldCommand ?? (_addScaffoldCommand = CommandFactory.CreateCommand(
                                                  () => Operation.UserActionAsync(async () =>
                                                  {
                                                      AddMenuIsExpanded = false;
                                                      // The subscription is made before the push so the
                                                      // search page's selection reaches AddScaffold; the
                                                      // handler unsubscribes itself, so each push handles
                                                      // at most one selection.
                                                      MessagingHelper
                                                          .Subscribe<ScaffoldSearchPageViewModel, ScaffoldViewModel>(
                                                              this,
                                                              MessagesTypes.ListItemSelected,
                                                              AddScaffold);
                                                      await NavigationService.PushViewAsync<ScaffoldSearchPageViewModel>();
                                                  })));

        /// <summary>
        /// The group whose photo buttons were used arrives as the command parameter; the same
        /// pattern holds for the gallery and remove-all commands below.
        /// </summary>
        public ICommand UseCameraCommand => _useCameraCommand ?? (_useCameraCommand = CommandFactory.CreateCommand<ScaffoldGroupViewModel>(scaffold => Operation.UserActionAsync(async () =>
        {
            await GetPictureFromCamera(scaffold);
        })));

        public ICommand UseGalleryCommand => _useGalleryCommand ?? (_useGalleryCommand = CommandFactory.CreateCommand<ScaffoldGroupViewModel>(scaffold => Operation.UserActionAsync(async () =>
        {
            await GetPictureFormGallery(scaffold);
        })));

        public ICommand RemoveAllScaffoldPicturesCommand => _removeAllScaffoldPicturesCommand ?? (_removeAllScaffoldPicturesCommand = CommandFactory.CreateCommand<ScaffoldGroupViewModel>(scaffold => Operation.UserActionAsync(async () =>
        {
            await RemoveAllScaffoldPictures(scaffold);
        })));

        public ICommand OpenPictureCommand => _openPictureCommand
            ?? (_openPictureCommand = CommandFactory.CreateCommand<ImageInfo>(
                imageInfo => Operation.UserActionAsync(async () => { await OpenPicture(imageInfo); })));

        /// <summary>
        /// A single photo is removed only after the confirmation popup inside
        /// ShowConfirmBeforeDeletingPictureAsync.
        /// </summary>
        public ICommand DeletePictureCommand => _deletePictureCommand ?? (_deletePictureCommand =
                                                    CommandFactory.CreateCommand<ImageInfo>(imageInfo =>
                                                        Operation.UserActionAsync(async () =>
                                                        {
                                                            await ShowConfirmBeforeDeletingPictureAsync(imageInfo);
                                                        })));

        /// <summary>
        /// The parameter is a scaffold id; an id with no matching group is ignored by
        /// OnHeaderTapped.
        /// </summary>
        public ICommand HeaderTappedCommand => _headerTappedCommand
                                               ?? (_headerTappedCommand = CommandFactory.CreateCommand<string>(scaffoldId =>
                                                   Operation.UserAction(() => { OnHeaderTapped(scaffoldId); })));

        public ICommand CollapseAllCommand => _collapseAllCommand
                                              ?? (_collapseAllCommand = CommandFactory.CreateCommand(() =>
                                                  Operation.UserAction(CollapseAll)));

        public ICommand ExpandAllCommand => _expandAllCommand
                                            ?? (_expandAllCommand = CommandFactory.CreateCommand(() =>
                                                Operation.UserAction(ExpandAll)));

        public ICommand BarcodeScanCommand => _barcodeScanCommand ?? (_barcodeScanCommand =
                                                  CommandFactory.CreateCommand(() => Operation.UserActionAsync(async () =>
                                                  {
                                                      var isPermissionGranted =
                                                          await _permissionService.CheckCameraPermissionGrantedAsync();
                                                      // Without camera permission the command ends here,
                                                      // with no subscription made and the add menu left as
                                                      // it was.
                                                      if (isPermissionGranted is false)
                                                      {
                                                          _loggerManager.End();
                                                          return;
                                                      }

                                                      AddMenuIsExpanded = false;
                                                      // Same subscribe-then-push pattern as
                                                      // AddScaffoldCommand, but the scan page sends a
                                                      // label string, which the string overload of
                                                      // AddScaffold turns into a scaffold.
                                                      MessagingHelper
                                                          .Subscribe<BarcodeScanPageViewModel, string>(this,
                                                              MessagesTypes.BarcodeResult,
                                                              AddScaffold);

                                                      await NavigationService.PushViewAsync<BarcodeScanPageViewModel>();
                                                  })));


        protected override async Task LoadPage()
        {
            _loggerManager.Start();
            _projectsCache = await _jobsiteManager.GetProjectList(false);
            _areasCache = await _jobsiteManager.GetAreaList(false);
            // The scan page goes back while the scanned label is still being looked up, so the
            // lookup has to end before the added scaffold is taken up here.
            await _barcodeLookup;

            // A pending list means a scaffold was just added. It is shown as it stands, including
            // a new group with no photos yet. UpdateScaffolds would drop that group, because it
            // only builds groups for scaffold ids found in stored images.
            if (_newScaffolds != null)
            {
                List<ScaffoldGroupViewModel> scaffolds = _newScaffolds;
                List<ImageInfo> allImagesToShow = await GetImagesToShow();
                CreateScaffolds(scaffolds, allImagesToShow);
                _newScaffolds = null;
            }
            else
            {
                await UpdateScaffolds();
            }

            _loggerManager.End();
        }

        /// <summary>
        /// Page entry point; all loading work is in LoadPage so it runs the same way on every
        /// appearance.
        /// </summary>
        public override async Task OnLoading()
        {
            _loggerManager.Start();
            await LoadPage();
            _loggerManager.End();
        }

        public override void DeviceOrientationChanged()
        {
            // Reassigning a new collection with the same items makes SetProperty raise a change,
            // so the bound list lays out again for the new orientation.
            Scaffolds = new ObservableCollection<ScaffoldGroupViewModel>(Scaffolds);
        }

        /// <summary>
        /// Handles a scanned label by looking up the scaffold, then hands a ScaffoldViewModel to
        /// the other overload, so scans and search selections end in the same pending-list logic.
        /// </summary>
        private void AddScaffold(object sender, string scaffoldLabel)
        {
            _loggerManager.Start();
            // Unsubscribing first means a later scan result is not handled twice by this same
            // subscription.
            MessagingHelper.Unsubscribe<BarcodeScanPageViewModel, string>(this, MessagesTypes.BarcodeResult);

            // The lookup is not awaited here; it is stored so LoadPage can await it before reading
            // _newScaffolds.
            _barcodeLookup = Operation.ExecAsync(async () =>
            {
                List<ScaffoldModel> scaffoldList =
                    await _scaffoldDataService.GetScaffoldList(x => x.Label == scaffoldLabel);
                // Labels are matched exactly; if several scaffolds share a label, the first one
                // returned is used.
                ScaffoldModel scaffold = scaffoldList.FirstOrDefault();
                if (scaffold is null)
                {
                    await PopupHelper.ShowMessageAsync(TranslationService.GetText("group:Mobile_Picture;key:BarcodeScanPage_Message_InformationTitle"),
                        String.Format(TranslationService.GetText("group:Mobile_Picture;key:BarcodeScanPage_Message_Scaffold{0}NotFound"),
                            scaffoldLabel), TranslationService.GetText("group:Mobile_Picture;key:BarcodeScanPage_Message_OK"));

                    // When the label is unknown, nothing is added; the scan page has already
                    // gone back to the gallery by itself.
                    _loggerManager.End();
                    return;
                }

                // Area and project are fetched through the manager rather than the caches; the
                // null-conditional access leaves both names null when the area is missing.
                AreaModel area = await _jobsiteManager.GetArea(scaffold.AreaId);
                ProjectModel project = await _jobsiteManager.GetProject(area?.ProjectId);

                ScaffoldViewModel viewModel = new ScaffoldViewModel()
                {
                    Id = scaffold.Id,
                    Label = scaffold.Label,
                    Description = scaffold.Description,
                    AreaName = area?.Label,
                    ProjectName = project?.Label,
                };

                AddScaffold(sender, viewModel);
            });

            _loggerManager.End();
        }

        /// <summary>
        /// Builds the pending list for LoadPage from a copy of the current groups, so groups
        /// already on screen and their images survive the next load.
        /// </summary>
        private void AddScaffold(object sender, ScaffoldViewModel scaffold)
        {
            _loggerManager.Start();
            MessagingHelper.Unsubscribe<ScaffoldSearchPageViewModel, ScaffoldViewModel>(this,
                MessagesTypes.ListItemSelected);

            // A scaffold without an id adds nothing and leaves _newScaffolds null, so the next
            // LoadPage rebuilds from storage.
            if (!String.IsNullOrEmpty(scaffold.Id))
            {
                ScaffoldGroupViewModel scaffoldExist = Scaffolds.FirstOrDefault(x => x.Id == scaffold.Id);
                if (scaffoldExist != null)
                {
                    // An already listed scaffold is not added twice; its group is marked to show
                    // its empty header and becomes the last touched one.
                    scaffoldExist.IsEmptyHeaderVisible = true;
                    _newScaffolds = new List<ScaffoldGroupViewModel>(Scaffolds);
                    _lastTouchedScaffoldId = scaffold.Id;
                }
                else
                {
                    _newScaffolds = new List<ScaffoldGroupViewModel>(Scaffolds);
                    // CreateGroupViewModel runs before _lastTouchedScaffoldId is updated, so its
                    // header flag is computed against the previous value.
                    ScaffoldGroupViewModel viewModel = CreateGroupViewModel(scaffold);

                    _newScaffolds.Add(viewModel);
                    _lastTouchedScaffoldId = viewModel.Id;
                }
            }
            _loggerManager.End();
        }

        /// <summary>
        /// Rebuilds the whole list from stored images: gather visible image infos, make one group
        /// per scaffold that still exists, then attach the images and sort.
        /// </summary>
        private async Task UpdateScaffolds()
        {
            _loggerManager.Start();
            var allImagesToShow = await GetImagesToShow();

            List<ScaffoldGroupViewModel> scaffolds = await MapScaffoldsWithImagesToViewModel(allImagesToShow);
            
            CreateScaffolds(scaffolds, allImagesToShow);

            _loggerManager.End();
        }

        /// <summary>
        /// Attaches each group's images and swaps in a new label-sorted collection. Expanded state
        /// is copied from the group with the same id in the collection being replaced.
        /// </summary>
        private void CreateScaffolds(List<ScaffoldGroupViewModel> scaffolds, List<ImageInfo> allImagesToShow)
        {
            _loggerManager.Start();
            var list = new List<ScaffoldGroupViewModel>();
            for (int i = 0; i < scaffolds.Count; i++)
            {
                ScaffoldGroupViewModel scaffold = scaffolds[i];
                List<ImageInfo> images = GetAllScaffoldImages(allImagesToShow, scaffold.Id);
                // A group already on screen and collapsed stays collapsed after the rebuild; a
                // group not on screen yet starts expanded because of the ?? true fallback.
                bool contentVisible = Scaffolds.FirstOrDefault(x => x.Id.Equals(scaffold.Id))?.IsContentVisible ?? true;
                // Groups with no images keep whatever Images and IsContentVisible they already
                // had.
                if (images.Count() > 0)
                {
                    scaffold.Images = new List<ImageInfo>(images);

                    scaffold.IsContentVisible = contentVisible;
                }

                list.Add(scaffolds[i]);
            }
            var tmp = list.OrderBy(x => x.Label);
            Scaffolds = new ObservableCollection<ScaffoldGroupViewModel>(tmp);
            _loggerManager.End();
        }

        /// <summary>
        /// One group per distinct scaffold id among the images, in first-seen order. Example:
        /// images for A, A, B and C, where C is no longer in the scaffold list, give groups A and
        /// B.
        /// </summary>
        private async Task<List<ScaffoldGroupViewModel>> MapScaffoldsWithImagesToViewModel(List<ImageInfo> allImagesToShow)
        {
            _loggerManager.Start();
            var result = new List<ScaffoldGroupViewModel>();
            List<ScaffoldModel> allScaffolds = await _scaffoldDataService.GetScaffoldList();
            allImagesToShow.Select(i => i.ScaffoldId).Distinct().ToList().ForEach(id =>
            {
                ScaffoldModel scaffold = allScaffolds.FirstOrDefault(s => s.Id.Equals(id));
                if (scaffold != null)
                {
                    result.Add(CreateGroupViewModel(scaffold));
                }
            });

            _loggerManager.End();
            return result;
        }

        /// <summary>
        /// Exact id match; the result is a new list, so callers can hold it without affecting the
        /// source.
        /// </summary>
        private List<ImageInfo> GetAllScaffoldImages(List<ImageInfo> imagesList, string scaffoldId)
        {
            return imagesList.Where(i => i.ScaffoldId == scaffoldId).ToList();
        }

        /// <summary>
        /// Photos taken for the scaffold itself are those with neither an inspection id nor a work
        /// package id.
        /// </summary>
        private List<ImageInfo> GetScaffoldPictureToShow(List<ImageInfo> imageInfos)
        {
            return imageInfos.Where(i => string.IsNullOrEmpty(i.InspectionId) && string.IsNullOrEmpty(i.WorkPackageId))
                .ToList();
        }

        /// <summary>
        /// Keeps only images whose work package belongs to one of the LEMs returned by the LEM
        /// manager. It makes one GetAll call per LEM id, so the cost grows with the number of LEMs.
        /// </summary>
        private async Task<List<ImageInfo>> GetWorkPackagePictureToShow(List<ImageInfo> imageInfos)
        {
            _loggerManager.Start();

            List<string> lemIdList = (await _lemManager.GetAll(false, true)).Select(i => i.Id).ToList();
            List<WorkPackageModel> workPackageToShowList = new List<WorkPackageModel>();
            foreach (string id in lemIdList)
            {
                workPackageToShowList.AddRange(await _workPackageManager.GetAll(id));
            }

            List<string> workPackageIdList = workPackageToShowList.Select(w => w.Id).ToList();
            var workPackageInfos = imageInfos
                .Where(i => !string.IsNullOrEmpty(i.WorkPackageId) && workPackageIdList.Contains(i.WorkPackageId))
                .ToList();

            _loggerManager.End();
            return workPackageInfos;
        }

        /// <summary>
        /// Keeps only images whose inspection id is among the inspections returned by the data
        /// service; images with an empty inspection id are left out here.
        /// </summary>
        private async Task<List<ImageInfo>> GetInspectionPictureToShow(List<ImageInfo> imageInfos)
        {
            _loggerManager.Start();
            List<InspectionTaskModel> inspectionToShowList = await _inspectionDataService.GetAll(true, true);
            List<string> inspectionToShowIds = inspectionToShowList.Select(i => i.Id).ToList();
            List<ImageInfo> pictureList = imageInfos
                .Where(i => !string.IsNullOrEmpty(i.InspectionId) && inspectionToShowIds.Contains(i.InspectionId))
                .ToList();

            _loggerManager.End();
            return pictureList;    
        }

        /// <summary>
        /// Collects image infos from the gallery folder of every id storage reports as holding
        /// images, then joins three filtered subsets: plain scaffold photos, work package photos
        /// and inspection photos.
        /// </summary>
        private async Task<List<ImageInfo>> GetImagesToShow()
        {
            _loggerManager.Start();
            List<string> ids = _imageStorageService.GetIdsContainingImages();

            var imageList = new List<ImageInfo>();
            ids.ForEach(id =>
            { imageList.AddRange(_imageStorageService.GetImageInfos(_imageStorageHelper.GetPath(ImageStorageFolder.ScaffoldGalleryImage, id)));
            });

            var imagesToShow = new List<ImageInfo>();
            List<ImageInfo> scaffoldImageInfos = GetScaffoldPictureToShow(imageList);
            List<ImageInfo> workPackageImageInfos = await GetWorkPackagePictureToShow(imageList);
            List<ImageInfo> inspectionImagesInfo = await GetInspectionPictureToShow(imageList);

            // Order is scaffold, work package, inspection; an image that matches none of the three
            // filters is not shown.
            imagesToShow.AddRange(scaffoldImageInfos);
            imagesToShow.AddRange(workPackageImageInfos);
            imagesToShow.AddRange(inspectionImagesInfo);

            _loggerManager.End();
            return imagesToShow;
        }

        /// <summary>
        /// Names come from the caches filled in LoadPage. The header is shown only for the last
        /// touched scaffold, which highlights the group the user just worked on after a rebuild.
        /// </summary>
        private ScaffoldGroupViewModel CreateGroupViewModel(ScaffoldModel scaffold)
        {
            AreaModel area = _areasCache?.FirstOrDefault(a => a.Id.Equals(scaffold.AreaId));
            ProjectModel project = _projectsCache?.FirstOrDefault(p => p.Id.Equals(area?.ProjectId));

            return new ScaffoldGroupViewModel
            {
                Id = scaffold.Id,
                Label = scaffold.Label,
                Description = scaffold.Description,
                AreaName = area?.Label,
                ProjectName = project?.Label,
                IsEmptyHeaderVisible = _lastTouchedScaffoldId == scaffold.Id
            };
        }

        /// <summary>
        /// Unlike the ScaffoldModel overload, the header is also shown when no scaffold was touched
        /// yet, so a group added into an untouched list shows its empty header.
        /// </summary>
        private ScaffoldGroupViewModel CreateGroupViewModel(ScaffoldViewModel scaffold)
        {
            return new ScaffoldGroupViewModel
            {
                Id = scaffold.Id,
                Label = scaffold.Label,
                Description = scaffold.Description,
                AreaName = scaffold.AreaName,
                ProjectName = scaffold.ProjectName,
                IsEmptyHeaderVisible = _lastTouchedScaffoldId == null || _lastTouchedScaffoldId == scaffold.Id
            };
        }

        /// <summary>
        /// Scrolls once to the last touched group and clears the id, so a later call does nothing
        /// until another scaffold is touched.
        /// </summary>
        private void ScrollToLastTouchedScaffold()
        {
            if (!String.IsNullOrEmpty(_lastTouchedScaffoldId))
            {
                ScrollTo(_lastTouchedScaffoldId);
                _lastTouchedScaffoldId = null;
            }
        }

        /// <summary>
        /// An id with no group on screen is skipped without scrolling.
        /// </summary>
        private void ScrollTo(string newScaffoldId)
        {
            ScaffoldGroupViewModel element = Scaffolds.FirstOrDefault(x => x.Id.Equals(newScaffoldId));
            if (element != null)
            {
                // On iOS the ScrollToItem assignment is posted to the main thread; other platforms
                // set it directly on the calling thread.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    MainThread.BeginInvokeOnMainThread(() =>
                    {
                        ScrollToItem = new ScrollToItem(element, ScrollToPosition.Start);
                    });
                }
                else
                {
                    ScrollToItem = new ScrollToItem(element, ScrollToPosition.Start);
                }
            }
        }

        /// <summary>
        /// Saves a picked photo under the scaffold's folder, expands its group and rebuilds the
        /// list, keeping IsLoadingData set for the whole operation.
        /// </summary>
        private async Task GetPictureFormGallery(ScaffoldGroupViewModel scaffold)
        {
            _loggerManager.Start();
            IsLoadingData = true;

            Stream imageStream = await _photoHelper.GetFromGalleryAsync();
            // Both null and Stream.Null count as a cancelled pick; the loading flag is reset
            // before the early return.
            if (imageStream != null && imageStream != Stream.Null)
            {
                await SaveImage(imageStream, scaffold.Id);

                SetScaffoldGroupVisibility(scaffold.Id, true);
            }
            else
            {
                IsLoadingData = false;
                _loggerManager.End();
                return;
            }

            await UpdateScaffolds();

            IsLoadingData = false;
            _loggerManager.End();
        }

        /// <summary>
        /// Asks before deleting all of a scaffold's photos. With zero photos it only refreshes, and
        /// because refreshes build groups from stored images, an imageless group then drops out of
        /// the list.
        /// </summary>
        private async Task RemoveAllScaffoldPictures(ScaffoldGroupViewModel scaffold)
        {
            _loggerManager.Start();

            if (scaffold != null)
            {
                int imagesCount = scaffold.ImagesCount;
                if (imagesCount == 0)
                {
                    await UpdateScaffolds();
                }
                else
                {
                    // One photo gets the singular message with only the label; more than one gets
                    // the plural message, which is filled with the count first and then the label.
                    string message = imagesCount == 1
                        ? string.Format(
                            TranslationService.GetText(
                                "group:Mobile_Picture;key:ScaffoldGalleryPage_Message_AreYouSureToDeletePhotoFromDeviceForScaffold{0}"),
                            scaffold.Label)
                        : string.Format(
                            TranslationService.GetText(
                                "group:Mobile_Picture;key:ScaffoldGalleryPage_Message_AreYouSureToDeleteFromDevicePhotos{0}ForScaffold{1}"),
                            imagesCount, scaffold.Label);


                    bool delete = await PopupHelper.ShowConfirmAsync(
                        TranslationService.GetText("group:Mobile_Picture;key:ScaffoldGalleryPage_Message_ConfirmationTitle"),
                        message, TranslationService.GetText("group:Mobile_Picture;key:ScaffoldGalleryPage_Message_OK"),
                        TranslationService.GetText("group:Mobile_Picture;key:ScaffoldGalleryPage_Message_Cancel"));

                    if (delete)
                    {
                        await DeletePicturesAsync(scaffold);
                    }
                }
            }

            _loggerManager.End();
        }

        /// <summary>
        /// Marks the scaffold as last touched before opening the camera, then saves the shot under
        /// that scaffold, expands its group and refreshes.
        /// </summary>
        private async Task GetPictureFromCamera(ScaffoldGroupViewModel scaffold)
        {
            _loggerManager.Start();
            IsLoadingData = true;
            _lastTouchedScaffoldId = scaffold.Id;

            (Stream Stream, string FilePath) imageStreamData = await _photoHelper.GetFromCameraAsync();

            // A missing stream or file path is treated as a cancelled capture, and nothing is
            // saved.
            if (imageStreamData.Stream is null || imageStreamData.FilePath is null)
            {
                IsLoadingData = false;
                _loggerManager.End();
                return;
            }

            // The using block disposes the camera stream once it is saved; the temporary file is
            // deleted only after that.
            using (imageStreamData.Stream)
            {
                await SaveImage(imageStreamData.Stream, scaffold.Id);

                SetScaffoldGroupVisibility(scaffold.Id, true);
            }

            if (!string.IsNullOrEmpty(imageStreamData.FilePath))
            {
                File.Delete(imageStreamData.FilePath);
            }

            await UpdateScaffolds();

            IsLoadingData = false;
            _loggerManager.End();
        }

        private async Task SaveImage(Stream imageStream, string scaffoldId)
        {
            if (imageStream != null)
            {
                // The name comes from DateTime.Now as year, month, day, a literal T, hours,
                // minutes, seconds, milliseconds and a literal Z, with no separators, since each
                // '' is an empty literal.
                string fileName = DateTime.Now.ToString("yyyy''MM''dd'T'HH''mm''ss''fff'Z'",
                    CultureInfo.InvariantCulture);
                // The ImageInfo carries the scaffold id, which GetAllScaffoldImages and
                // MapScaffoldsWithImagesToViewModel later use to put the photo back into its
                // group.
                await _imageStorageService.SaveImageFromStream(imageStream,
                    _imageStorageHelper.GetPath(ImageStorageFolder.ScaffoldGalleryImage, scaffoldId), fileName,
                    new ImageInfo() { ScaffoldId = scaffoldId });
            }
        }

        /// <summary>
        /// Only changes a group already on screen; the next rebuild copies this state over through
        /// CreateScaffolds.
        /// </summary>
        private void SetScaffoldGroupVisibility(String scaffoldId, bool visible)
        {
            ScaffoldGroupViewModel scaffoldGroup = Scaffolds.FirstOrDefault(x => x.Id.Equals(scaffoldId));
            if (scaffoldGroup != null)
            {
                scaffoldGroup.IsContentVisible = visible;
            }
        }

        /// <summary>
        /// Pushes the picture page first, then passes the chosen image by message instead of as a
        /// navigation argument.
        /// </summary>
        private async Task OpenPicture(ImageInfo imageInfo)
        {
            _loggerManager.Start();
            await NavigationService.PushViewAsync<PicturePageViewModel>();
            MessagingHelper.SendMessage(this, MessagesTypes.PictureSelected, imageInfo);
            _loggerManager.End();
        }

        /// <summary>
        /// Toggles one group between expanded and collapsed; other groups are left as they are.
        /// </summary>
        private void OnHeaderTapped(string id)
        {
            ScaffoldGroupViewModel scaffold = Scaffolds.FirstOrDefault(x => x.Id.Equals(id));
            if (scaffold != null)
            {
                scaffold.IsContentVisible = !scaffold.IsContentVisible;
            }
        }

        /// <summary>
        /// CollapseAll and ExpandAll set every current group to the same state; groups built later
        /// take that state from CreateScaffolds.
        /// </summary>
        private void CollapseAll()
        {
            foreach (ScaffoldGroupViewModel scaffold in Scaffolds)
            {
                scaffold.IsContentVisible = false;
            }
        }

        private void ExpandAll()
        {
            foreach (ScaffoldGroupViewModel scaffold in Scaffolds)
            {
                scaffold.IsContentVisible = true;
            }
        }

        /// <summary>
        /// Asks before deleting one photo. The refresh runs whether the user confirms or cancels.
        /// </summary>
        private async Task ShowConfirmBeforeDeletingPictureAsync(ImageInfo imageInfo)
        {
            _loggerManager.Start();
            bool delete = await PopupHelper.ShowConfirmAsync(
                TranslationService.GetText("group:Mobile_Picture;key:ScaffoldGalleryPage_Message_ConfirmationTitle"),
                TranslationService.GetText(
                    "group:Mobile_Picture;key:ScaffoldGalleryPage_Message_AreYouSureToDeletePhotoFromDevice"),
                TranslationService.GetText("group:Mobile_Picture;key:ScaffoldGalleryPage_Message_OK"),
                TranslationService.GetText("group:Mobile_Picture;key:ScaffoldGalleryPage_Message_Cancel"));

            if (delete)
            {
                await DeletePictureAsync(imageInfo);
            }

            await UpdateScaffolds();
            _loggerManager.End();
        }

        /// <summary>
        /// Removes the single image through the storage service; the caller refreshes the list
        /// afterwards.
        /// </summary>
        private async Task DeletePictureAsync(ImageInfo imageInfo)
        {
            _loggerManager.Start();
            _imageStorageService.DeleteImage(imageInfo);
            await Task.CompletedTask;
            _loggerManager.End();
        }

        /// <summary>
        /// Deletes the scaffold's whole gallery folder rather than each file, then rebuilds, so the
        /// group disappears when no photos remain.
        /// </summary>
        private async Task DeletePicturesAsync(ScaffoldGroupViewModel scaffold)
        {
            _loggerManager.Start();
            _imageStorageService
                .DeleteImagesDirectory(_imageStorageHelper.GetPath(ImageStorageFolder.ScaffoldGalleryImage,
                    scaffold?.Id));

            await UpdateScaffolds();
            _loggerManager.End();
        }
    }
}
