using Microsoft.Maui.Controls;
using ZalreTia.Forms.Controls;
using ZalreTia.Forms.Pages.Custom;
using ZalreTia.Forms.Views.Movement;
using ZalreTia.ViewModel;
using ZalreTia.ViewModel.BLL;
using ZalreTia.ViewModel.BLL.FleetWorkPackages;
using ZalreTia.ViewModel.BLL.Movements;
using ZalreTia.ViewModel.BLL.WorkPackages;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.DataObjects;
using ZalreTia.ViewModel.Dependencies;
using ZalreTia.ViewModel.Resources;
using Telerik.Maui.Controls.DataGrid;


namespace ZalreTia.Forms.Pages.Movement;

///<summary>
/// Page including list of <see cref="MovementDo"/>
/// It can include also:
/// <table class="description">
///    <tr><th>Movements Type</th><th colspan="3">active pages</th></tr>
///    <tr><th>Receiving</th>        <td><see cref="MovementHandlingPage"/></td>               <td><see cref="FleetWorkPackageManagement"/></td>  <td><see cref="WorkPackageManagement"/></td></tr>
///    <tr><th>Flow in/out</th>      <td><see cref="MovementsInflowPage"/></td>                <td><see cref="FleetWorkPackageManagement"/></td>  <td><see cref="WorkPackageManagement"/></td></tr>
///    <tr><th>Outgoing</th>         <td><see cref="MovementHandlingPage"/></td>               <td></td>                                         <td></td></tr>
/// </table>
/// <br/>
/// <b>Normal mode only</b> (if movement is not read only):<br/>
/// Movement Item can be deleted if:
/// <ul>
///   <li>Movement is not read only</li>
///   <li>the logged user must be considered as owner or Inflow and Outflow is not allowed.</li>
/// </ul>
/// <table class="description">
///    <tr><th></th><th>Harmed Movement</th><th>Not Harmed Movement</th></tr>
///    <tr><th>Owner</th>          <td>Remove Movement</td>           <td>Remove Movement</td></tr>
///    <tr><th>Fleet user</th>     <td>Remove Inflow, Outflow</td>    <td>Remove Movement</td></tr>
///    <tr><th>Project WP user</th><td>Remove Inflow, Outflow</td>    <td>Remove Inflow, Outflow</td></tr>
/// </table>
/// <br/>
/// <b>Mode</b> (No Harmed Movement):<br/>
/// Movements can be tapped and loaded into the <see cref="References.movementEdit"/> with different command depending on the ownership of the movement
/// <table class="description">
///    <tr><th></th><th>Receiving</th><th>Flow in</th><th>Flow in/out</th><th>Outflow</th></tr>
///    <tr><th>Owner</th>          <td colspan="4">Edit Movement</td></tr>
///    <tr><th>Fleet / WP User</th><td>Edit Flow in</td>         <td>Edit Flow in</td>         <td>Edit Flow in</td>         <td>Edit Flow Out</td></tr>
///    <tr><th>Not Owned</th>      <td>Deny loading data into <see cref="References.movementEdit"/> </td></td><td>Edit Flow in</td><td>Edit Flow in</td><td>Deny loading data into <see cref="References.movementEdit"/></td></tr>
/// </table>
/// <br/>
/// (<i>Examples:<ul> <li>a <i>Receiving movement</i> can be tapped to be edited only the Owner</li> <li>a tapped <i>Flow in</i> allow the user to edit it if he has participated to that fleet or work package</li></ul></i>)
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class MovementListPage : TelvavikPathContentPage
{
    #region commands

    /// <summary> Command to add a new Movement, using page parameters received by <see cref="MovementEditPage"/>  </summary>
    public Command AddMovementCommand { get; }
    /// <summary> Command to change pictures management from old manually photo method and the new one </summary>
    public new Command AddPicturesCommand { get; }
    /// <summary> Handler of change picture management command</summary>
    public void AddPictureComand()
    {
        // Flips the device-scoped setting, so the choice applies to every user of this device and
        // survives restarts.
        AppMgr.SaveSetting(SettingKey.ENABLE_PICTURE_MANAGEMENT, !AppMgr.GetBooleanSetting(SettingKey.ENABLE_PICTURE_MANAGEMENT), scope: SettingScope.Device);
        // The setting is not observable, so the view model must raise the change itself for the
        // photo buttons bound to IsMobilePictureManagementOn to show or hide.
        pageVM.OnPropertyChanged(nameof(pageVM.IsMobilePictureManagementOn));
        // Reapplies the current search text so the grid redraws with the new picture state.
        FilterDataGrid(movementSearchBar.Text);
    }

    /// <summary> Handler of <see cref="AddMovementCommand"/> which will call the <see cref="MovementEditPage"/> to create a new movement of type <see cref="MovementType.RECEIVING"/>  </summary>
    private async void AddMovement()
    {
        // CheckNoPendingChanges returns true when there are pending changes and takes this method
        // as a retry action. ValidateDataBeforeSwitchingPage does the same for the work package
        // selector. The body runs only when both report nothing to resolve; otherwise this method
        // runs again once the user has dealt with the prompt.
        if (!pageVM.CheckNoPendingChanges(() => AddMovement()) && !(await workPackSelctCtrl.ValidateDataBeforeSwitchingPage(afterValidationAction: () => AddMovement())))
        {
            // Blocks further edits while the edit page opens, so repeated taps cannot open it
            // twice. It is re-enabled only if opening fails; otherwise the edit page is
            // responsible for it.
            pageVM.CanEditPage = false;
            // A new movement starts dated now and shares the page's value lists. It gets no
            // UpdateCommand, unlike the edit path.
            Parameter param = new Parameter { IsNew = true, DataObject = new MovementDo { Date = DateTime.Now }, Type = typeof(MovementDo).AssemblyQualifiedName, ValueLists = pageVM.ValueLists };
            if (!await MovementEditPage.MovementEditPageFromMovementListPage(this, param, workPackSelctCtrl.SelectedWorkPackage)) pageVM.CanEditPage = true;
        }
    }

    /// <summary> Command to edit existing Movement, using item selection and page parameters received by <see cref="MovementEditPage"/>  </summary>
    public Command MovementEditCommand { get; }
    /// <summary> open a MovementEditPage to be edited</summary>
    /// <param name="movementDo">Mode to be edited</param>
    private async void EditMovement(MovementDo movementDo)
    {
        // Same pending-changes and validation gate as AddMovement, with this call and the same
        // movement as the retry action.
        if (!pageVM.CheckNoPendingChanges(() => EditMovement(movementDo)) && !(await workPackSelctCtrl.ValidateDataBeforeSwitchingPage(afterValidationAction: () => EditMovement(movementDo))))
        {
            pageVM.CanEditPage = false;
            // A linked work package takes precedence over a linked fleet work package. If neither
            // matches an entry of the sync-validated list, the selector keeps its current
            // selection.
            if (movementDo.LinkedWorkPackage != null && SelectableWorkPackDos.VALIDATE_FOR_SYNC_SelectableWorkPackDos.FirstOrDefault(wpDo => wpDo.WorkPackageId == movementDo.LinkedWorkPackage.Id) is SelectableWorkPackDo selWorkPackDo_WP)
                workPackSelctCtrl.SelectedWorkPackage = selWorkPackDo_WP;
            else if (movementDo.LinkedFleetWorkPackage != null && SelectableWorkPackDos.VALIDATE_FOR_SYNC_SelectableWorkPackDos.FirstOrDefault(wpDo => wpDo.FleetWorkPackageId == movementDo.LinkedFleetWorkPackage.Id) is SelectableWorkPackDo selWorkPackDo_FWP)
                workPackSelctCtrl.SelectedWorkPackage = selWorkPackDo_FWP;

            // After saving, the edit page calls UpdateCommand, which reapplies the current search
            // text so the edited row is filtered again.
            Parameter param = new() { UpdateCommand = () => FilterDataGrid(movementSearchBar.Text), IsNew = false, ValueLists = pageVM.ValueLists, DataObject = movementDo, Owner = pageVM.Owner, Type = typeof(MovementDo).AssemblyQualifiedName };
            if (!await MovementEditPage.MovementEditPageFromMovementListPage(this, param, workPackSelctCtrl.SelectedWorkPackage)) pageVM.CanEditPage = true;
        }
    }

    /// <summary> Command to delete a MovementDo  </summary>
    public Command MovementDeleteCommand { get; set; }
    /// <summary> delete a movements from the select one - it removes the movement from the filtered list </summary>
    /// <param name="movementDo">The movements to be deleted</param>
    private void DeleteMovement(MovementDo movementDo)
    {
        // Retries this delete with the same movement once pending changes have been resolved.
        if (!pageVM.CheckNoPendingChanges(() => DeleteMovement(movementDo)))
        {
            if (movementDo != null)
            {
                // A delivery linked to a fleet work package is never deleted from here. The user
                // only gets a message, and the callback does nothing.
                if (movementDo.IsDelivery && movementDo.LinkedFleetWorkPackage != null)
                    AppMgr.ShowMessage(MessageText.MovementDeliveryCannotBeDeleted, () =>
                    {
                        return;
                    });
                else
                    AppMgr.QuestionYesNo(MessageText.MovementDeleteQuestion, yesAction: () => { pageVM.RemoveMovement(movementDo); PageParam.UpdateCommand(); Navigation.NavigateBackAsync(); });
            }
            else throw new ArgumentException("Movement cannot be null");
        }
    }

    /// <summary> Command to lock a MovementDo  </summary>
    public Command MovementLockedCommand { get; set; }
    /// <summary> handler of <see cref="MovementLockedCommand"/> </summary>
    /// <param name="movementDo">The movements to be deleted</param>
    private void SwitchLockedFlagMovement(MovementDo movementDo)
    {
        // Retries the lock switch once pending changes have been resolved.
        if (!pageVM.CheckNoPendingChanges(() => SwitchLockedFlagMovement(movementDo)))
        {
            if (movementDo != null)
            {
                // Builds a fresh instance of the item template rather than using the tapped row.
                // The colour read here is therefore the one set in CreateMovementItemTemplate,
                // gray, not a bound value.
                StackLayout itemStack = (StackLayout)movementsList.ItemTemplate.CreateContent();
                // The casts depend on the order in CreateMovementItemTemplate. Child 10 of the
                // item grid is readOnlyButtons, after the link icon, id stack, left label, five
                // type icons, right label and editButtons. Its child 1 is the padlock, after the
                // photo button. Adding, removing or reordering children there breaks this.
                Grid itemGrid = (Grid)itemStack.Children[0];
                FontAwesomeLabel padlockIcon = (FontAwesomeLabel)((HorizontalStackLayout)itemGrid.Children[10]).Children[1];

                // This branch is taken for any colour other than gray or black. It is also taken
                // for gray when the current path is not a delivery. It always ends with a question
                // and returns without reaching the editability check below.
                if ((!(padlockIcon.TextColor == Colors.Gray || padlockIcon.TextColor == Colors.Black)) || (!PERIpath.IsDelivery && padlockIcon.TextColor == Colors.Gray))
                {
                    // Gray or black counts as locked here, so the user is asked to unlock.
                    if (padlockIcon.TextColor == Colors.Gray || padlockIcon.TextColor == Colors.Black)
                    {
                        // Movements without external fleet or work package data get the plain
                        // unlock question. A fleet-linked delivery gets its own question instead.
                        if (!pageVM.Owner.HasExternalMovementData(movementDo))
                        {
                            if(movementDo.IsDelivery && movementDo.LinkedFleetWorkPackage != null)
                            {
                                // The yes action runs with a user activity check. Choosing no does
                                // nothing.
                                AppMgr.QuestionYesNo(MessageText.MovementDeliveryUnlockQuestion, yesAction: () => pageVM.SwitchLockedFlagMovement(movementDo),
                                    noAction: () =>
                                    {
                                        return;
                                    }, yesActionWithUserActivityCheck: true);
                            }
                            else AppMgr.QuestionYesNo(MessageText.MovementUnlockQuestion, yesAction: () => pageVM.SwitchLockedFlagMovement(movementDo));
                        }
                        else
                            AppMgr.QuestionYesNo(MessageText.MovementUnlockQuestionFleetOrWorkPack, yesAction: () => pageVM.SwitchLockedFlagMovement(movementDo));
                    }
                    else AppMgr.QuestionYesNo(MessageText.MovementLockQuestion, yesAction: () => pageVM.SwitchLockedFlagMovement(movementDo));
                    return;
                }

                // Reached only for gray on a delivery path. Locking is offered only when the owner
                // may edit this movement.
                if (pageVM.CanEditMovement(movementDo, pageVM.Owner))
                {
                    if (movementDo.LinkedFleetWorkPackage != null)
                    {
                        // Outside the delivery path, a fleet-linked movement gets the fleet or
                        // work package wording and returns. On the delivery path it falls through
                        // to the plain lock question.
                        if (!PERIpath.IsDelivery)
                        {
                            AppMgr.QuestionYesNo(MessageText.MovementLockQuestionFleetOrWorkPack, yesAction: () => pageVM.SwitchLockedFlagMovement(movementDo));
                            return;
                        }
                    }

                    AppMgr.QuestionYesNo(MessageText.MovementLockQuestion, yesAction: () => pageVM.SwitchLockedFlagMovement(movementDo));
                }
                else
                    AppMgr.ShowMessage(MessageText.MovementDeleteNotAllowed);
            }
            else throw new ArgumentException("MovementDo cannot be null");
        }
    }

    /// <summary> Value Added Tax Command, directed to the VAT document url </summary>
    public Command VATCommand { get; }

    /// <summary> Open the VAT document page</summary>
    private async void VAT() => await Browser.Default.OpenAsync("https://www.documents.example/upload/file/0000000101/mehrwertsteuer-vat.pdf.pdf");
    #endregion

    #region fields
    /// <summary> Actual <see cref="PageParam"/> in this page </summary>
    private Parameter PageParam { get; set; } = AppMgr.StoreForGetPageParam(currentPerson: currentPerson, pageEnum: PageEnum.MovementListPage);
    /// <summary> The Actual Item selected by user  </summary>
    private MovementDo tappedMovement;

    /// <summary> the available status of the sync </summary>
    public bool ValidateForSync { get => pageVM.Owner.ValidateForSync; }
    /// <summary> A property indicating That the last sync upload has some errors </summary>
    public bool HasSyncErrors { get => pageVM.Owner.HasSyncErrors; }

    /// <summary> Selectable Work Packages DOs </summary>
    public SelectableWorkPackDos SelectableWorkPackDos { get; } = new SelectableWorkPackDos(AppMgr.GetSortedDOs<FleetWorkPackageDo>(currentPerson, sorted: true, nameOfTheSorting: nameof(FleetWorkPackageDo.FleetWorkPackageNr)), AppMgr.GetSortedDOs<WorkPackageDo>(currentPerson, sorted: true, nameOfTheSorting: nameof(FleetWorkPackageDo.FleetWorkPackageNr)));

    /// <summary> Flag wenn eine Validierung gerade durchgeführt wird </summary>
    private bool IsValidating = false;
    #endregion

    #region columns templates
    /// <summary> <see cref="ColumnsFactory.SortLockedColumnTemplate"/> </summary>
    public LockColumnTemplate LockColumnTemplate { get; set; }
    /// <summary> <see cref="ColumnsFactory.DateColumnTemplate"/> </summary>
    public DataGridColumnTemplate DateColumnTemplate { get; set; }
    /// <summary> <see cref="ColumnsFactory.NumberColumnTemplate"/> </summary>
    public DataGridColumnTemplate NumberColumnTemplate { get; set; }
    /// <summary> Template for columns containing  links for external documents, inferred by extensions, max 30  char long </summary>
    public DataGridColumnTemplate LinkColumnMaxThirtyCharTemplate { get; set; }
    /// <summary> Template for columns containing  links for external documents, inferred by extensions </summary>
    public DataGridColumnTemplate LinkColumnTemplate { get; set; }
    /// <summary> <see cref="ColumnsFactory.DateColumnTemplate"/> full widht long </summary>
    public DataGridColumnTemplate DateLongColumnTemplate { get; set; }
    /// <summary> <see cref="ColumnsFactory.TextColumnTemplate"/> full width long </summary>
    public DataGridColumnTemplate LongTextColumnTemplate { get; set; }
    /// <summary> <see cref="ColumnsFactory.TextColumnTemplate"/> full width long </summary>
    public DataGridColumnTemplate TextSelectewDataFilterColumnTemplate { get; set; }
    /// <summary> <see cref="ColumnsFactory.CheckboxColumnTemplate"/>  </summary>
    public DataGridColumnTemplate BooleanColumnTemplate { get; set; }
    /// <summary> <see cref="ColumnsFactory.BooleanImageColumnTemplate"/>  </summary>
    public DataGridColumnTemplate BooleanImageColumnTemplate { get; set; }
    #endregion

    #region structure
    /// <summary> Constructor </summary>
    public MovementListPage()
    {
        InitializeComponent();
        // pageVM must exist before the commands are built, since every handler reads it.
        BindingContext = pageVM = new MovementListPageVM() { ParentPageTitle = Title };

        AddPicturesCommand = new Command(AddPictureComand);
        AddMovementCommand = new Command(AddMovement);
        MovementEditCommand = new Command(param => EditMovement((MovementDo)param));
        MovementDeleteCommand = new Command(param => DeleteMovement((MovementDo)param));
        MovementLockedCommand = new Command(param => SwitchLockedFlagMovement((MovementDo)param));
        VATCommand = new Command(VAT);
    }

    /// <summary> OnAppearing of the content page </summary>
    protected override async void OnAppearing()
    {
        NavigationPage.SetHasBackButton(this, false);
        NavigationPage.SetHasNavigationBar(this, true);

        // Toolbar icons are added and the page refreshed before the toolbar items are looked up
        // below.
        await this.AddTaskBarIcons().RefreshCurrentPage(PageParam);

        #region butttons
        // Toolbar items are found by AutomationId. A missing item just leaves that button without
        // a handler. Handlers are attached on every appearance; search and VAT replace earlier ones.
        if (ToolbarItems.FirstOrDefault(i => i.AutomationId == "Search") is ToolbarItem searchTbi)
        {
            searchTbi.Clicked -= SearchTbi_Clicked;
            searchTbi.Clicked += SearchTbi_Clicked;
        }

        if (ToolbarItems.FirstOrDefault(i => i.AutomationId == "VATButton") is ToolbarItem vatTbi)
        {
            vatTbi.Clicked -= VatTbi_Clicked;
            vatTbi.Clicked += VatTbi_Clicked;
        }

        if (ToolbarItems.FirstOrDefault(i => i.AutomationId == "AddMovements") is ToolbarItem addTbi)
        {
            addTbi.Clicked += (s, e) =>
            {
                // Pressing Add re-enables the add item only when it is shown and was disabled by a
                // row selection.
                if (pageVM.ShowAddMovementItem && !tbiAddMovement.IsEnabled)
                {
                    tbiAddMovement.IsEnabled = true;
                    pageVM.OnPropertyChanged(nameof(pageVM.IsMobilePictureManagementOn));
                }
            };
            DataGridView dataGridView = pageVM.ColumnsFactory.DataGrid.View;
            // Selecting a row disables the add item. This applies only to editable pages where the
            // add item is shown.
            dataGridView.SelectionChanged += (s, e) => { if (e.AddedItems.Count() > 0 && !PERIpath.IsReadOnly && pageVM.ShowAddMovementItem) tbiAddMovement.IsEnabled = false; };
        }
        #endregion

        // Refreshes the sync bar before the pending-changes check can return early.
        menuHeader.NotifyPropertyChanged(); //Update SyncBar

        // With pending changes, OnAppearing is re-run after they are resolved, and no page
        // parameter is processed now.
        if (pageVM.CheckNoPendingChanges(() => this.OnAppearing()))
            return;

        // A page parameter already stored on the view model means a popup returned one. That path
        // handles it and skips the default setup.
        if (pageVM.PageParam != null)
        {
            OnPageParamChanged();
            return;
        }

        // The default update refreshes the filtered list and does not reapply the search text.
        PageParam.UpdateCommand = () => pageVM.RefreshFilteredMovementList();
        pageVM.PageParam = PageParam;
    }

    /// <summary> Handler of the search toolbar item </summary>
    private void SearchTbi_Clicked(object s, EventArgs e)
    {
        // Toggles the filter area. On showing it, the margin is reset and the picker's
        // selection, if any, is cleared, so an old filter choice does not stay applied.
        bool isSearchVisible = !((LinearLayout)pageVM.ColumnsFactory.DataGrid.CellDecorator).IsVisible;

        if (isSearchVisible)
        {
            AppMgr.SetMargin(filterLayoutContainer, top: 0);

            if (pageVM.ColumnsFactory.DataGrid.CellDecorator is Picker aPicker)
                aPicker.SelectedItem = null;
        }

        ((LinearLayout)pageVM.ColumnsFactory.DataGrid.CellDecorator).IsVisible = isSearchVisible;
    }

    /// <summary> Handler of the VAT toolbar item </summary>
    private void VatTbi_Clicked(object s, EventArgs e) => VAT();

    /// <summary> Navigated event </summary>
    /// <param name="args">Event args</param>
    protected async override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
        SetTaskBarIconsVisibility();

        // The selector must get owner, person and selectable packages before the refresh and
        // selection below use them.
        workPackSelctCtrl.Owner = pageVM.Owner;
        workPackSelctCtrl.IconButtonDO = pageVM.IconButtonDO;
        workPackSelctCtrl.CurrentPerson = currentPerson;
        workPackSelctCtrl.NewSelectedWorkPack = null;
        workPackSelctCtrl.SelectableWorkPackDos = SelectableWorkPackDos;
        workPackSelctCtrl.PickerFleetType = PickerFleetType.SelfOnly;
        await pageVM.RefreshPage(PageParam); pageVM.OnPropertyChanged(nameof(LabelHighlited));

        // An entry without a fleet work package matches a highlighted item without a fleet work
        // package id; otherwise the ids must be equal. Without a highlighted work package nothing
        // is selected.
        SelectableWorkPackDo selWorkPackDo = pageVM.WorkPackHighlighted == null ? null : SelectableWorkPackDos.SelectableWorkPackDosAll.FirstOrDefault(d => (d.FleetWorkPackageDo == null && pageVM.WorkPackHighlighted.FleetWorkPackageId == null) || (d.FleetWorkPackageDo?.Id == pageVM.WorkPackHighlighted.FleetWorkPackageId));

        // The selection is assigned between two toggles, so the picker ends in the active state it
        // had before.
        PickerHelper.ToggleActiveState(workPackSelctCtrl.ValuePicker);
        workPackSelctCtrl.ValuePicker.SelectedItem = selWorkPackDo;
        PickerHelper.ToggleActiveState(workPackSelctCtrl.ValuePicker);

        if (pageVM.WorkPackHighlighted != null)
            labelShowHighlighted.LabelText = AppResources.MovementListPage_LabelHighlited + pageVM.WorkPackHighlighted.WorkPackageNr;
        else
            labelShowHighlighted.LabelText = string.Empty;

        // After a selection the toolbar and read-only state are refreshed. The layout button stays
        // hidden until the user dismisses the selection message, and is then recreated.
        workPackSelctCtrl.SelectWorkPackDo(afterSelectAction: () =>
        {
            SetTaskBarIconsVisibility(); pageVM.OnPropertyChanged(nameof(pageVM.IsReadOnly));

            IconButtonDO iconButtonDO = (IconButtonDO)this.GetLayoutButton(LayoutButtonDOEnum.IconButtonDO);
            iconButtonDO.IsVisible = false;

            AppMgr.ShowMessage(AppResources.LayoutButton_Selection, () =>
            {
                iconButtonDO.IsVisible = true;
                pageVM.LayoutButtonDOCreationCmd();
            });
        });

        // When CleanPageParameter reports true, the grid is refiltered only while customer
        // receivings are shown, and the delayed filter below is skipped.
        if (AppMgr.CleanPageParameter(PageParam))
        {
            if (pageVM.ShowReceivingsFromCustomer)
                FilterDataGrid(movementSearchBar.Text);

            return;
        }

        // The short delay lets the grid finish loading before the search text is applied.
        await Task.Delay(200); FilterDataGrid(movementSearchBar.Text);
    }

    /// <summary> Disable this page from <seealso cref="HamburgerMenuPage"/> </summary>
    public override bool ActivationState => false;
    #endregion

    #region ui
    /// <summary>
    /// Page LayoutButton Creation Command
    /// </summary>
    public async void LayoutButtonDOCreation()
    {

        // The user guide text is looked up with the view model as key. A missing key throws.
        bool? response = await PromptDialogHelper.ShowPrompt_YES_NO("Info", AppSettings.UserGuidesDictionary[pageVM]);

        // Only an explicit no sets the flag; a dismissed prompt (null) leaves it unchanged.
        if (response == false)
        {
            IsValidating = true;
            
            return;
        }
        
    }

    /// <summary> Filter data ui grid </summary>
    /// <param name="filterPattern">Filter text</param>
    private void FilterDataGrid(string filterPattern)
    {
        // Any filtering resets the lock column to sort position 0 and drops the stored sort, so
        // the previous sort is not reapplied.
        if (LockColumnTemplate.SortOrderIndex != 0)
        {
            LockColumnTemplate.SortOrderIndex = 0;

            PageParam.LastSort = null;
            PageParam.LastSortDictionary = null;
        }

        // With null the sort reset above still happens, but the search text and grid filter stay
        // as they are.
        if (filterPattern == null)
            return;

        movementSearchBar.Text = filterPattern;

        // The view model and the grid keep the same filter string. The grid's active filter is
        // cleared right after being set.
        pageVM.CurrentFilterString = pageVM.ColumnsFactory.DataGrid.ActiveFilter = filterPattern;
        pageVM.ColumnsFactory.DataGrid.ClearActiveFilter();

        // Filters are combined with OR only when the text parses both as an integer and as a date.
        if (int.TryParse(pageVM.CurrentFilterString, out int i) && DateTime.TryParse(pageVM.CurrentFilterString, out DateTime d))
            pageVM.ColumnsFactory.DataGrid.SetActiveFilterToOr();
    }

    /// <summary>
    /// tap picture event
    /// </summary>
    /// <param name="sender"><see cref="View"/> handler sender, grid tapped</param>
    /// <param name="e">Identifies the tap timespan duration <see cref="TappedEventArgs"/></param>
    private async void Picture_Tapped(object sender, EventArgs e)
    {
        // Taps are ignored while the page is not editable. The sender's DataContext must be a
        // MovementDo.
        if (pageVM.CanEditPage && sender is Telerik.Maui.Controls.DataGrid.DataGridImageColumn grid)
        {
            // Gives the image load time to start before the picture request.
            await Task.Delay(100); //wait for task that load the image
            bool changed = await AppMgr.PictureRequest(this, PageParam, (MovementDo)grid.DataContext);
            if (changed)
            {
                grid.SourceValueConverter.ClearCachedSourceImage();
                // A new handler is added for every successful change, and every one of them reacts
                // to later property changes of that column.
                grid.PropertyChanged += async delegate
                {
                    await Task.Delay(100); // Wait for property changes
                    // With an image, the column is shown and the default icon hidden. Without one,
                    // the default icon is shown again.
                    if (((MovementDo)grid.DataContext).GetItemImageExists)
                    {
                        grid.IsVisible = true;
                        await Task.Delay(200); // Wait for taskView layout refresh
                        grid.SourceValueConverter.ClearCachedSourceImage(); //Refresh and display image
                        grid.RowDataTemplateColumnAttached.TemplateView.IsVisible = false; //Hide defaultTemplate icon
                    }
                    else
                    {
                        grid.RowDataTemplateColumnAttached.TemplateView.IsVisible = true; //Open Defaulttemplate
                    }
                    ((MovementDo)grid.DataContext).NotifyPictureStateChange();
                    // Refilters so the list reflects the new picture state.
                    FilterDataGrid(movementSearchBar.Text);
                };
            }
        }
    }
    #endregion

    #region item template
    /// <summary> Looks up a static resource of the page or of the application </summary>
    /// <param name="key">Resource key</param>
    private object GetStaticResource(string key) => Resources.TryGetValue(key, out object value) ? value : Application.Current.Resources[key];

    /// <summary> Creates the item template of the movements list: id, labels, movement type icons, action buttons and sync indicator </summary>
    private DataTemplate CreateMovementItemTemplate() => new DataTemplate(() =>
    {
        // The fixed 25-unit first column holds the link icon. Columns 2 and 4 size to the type
        // icon and action buttons, and column 3 takes the rest for the right label.
        Grid itemGrid = new Grid
        {
            AutomationId = "ListViewItem",
            ColumnDefinitions =
            {
                new ColumnDefinition(new GridLength(25)),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Auto)
            },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            }
        };
        // The string passed after each converter is its converter parameter.
        itemGrid.SetBinding(VisualElement.BackgroundColorProperty, new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)GetStaticResource("cnvPrimaryColor"), "white"));
        itemGrid.SetBinding(VisualElement.OpacityProperty, new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)GetStaticResource("cnvBoolToOpacity"), "0.7"));

        FontAwesomeLabel linkIcon = new FontAwesomeLabel { Margin = new Thickness(3, 0, 5, 0), VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Start, TextColor = (Color)GetStaticResource("black"), HeightRequest = 20, WidthRequest = 20, FontSize = 12 };
        linkIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, Icon.FA_link);
        linkIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsLinkedWithWorkPackage", BindingMode.OneWay));
        // Spans both rows, so the link icon stays centred beside the two lines.
        itemGrid.Add(linkIcon, 0, 0);
        Grid.SetRowSpan(linkIcon, 2);

        StackLayout idStack = new StackLayout { Orientation = StackOrientation.Horizontal };
        // The id row is shown only for read-only movements.
        idStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly"));
        idStack.Children.Add(new Label { AutomationId = "MovementId", Text = "Id:", TextColor = (Color)GetStaticResource("primary"), Margin = new Thickness(0, 0, 0, -20), FontSize = 10 });
        Label idLabel = new Label { AutomationId = "MovementId", Margin = new Thickness(0, 0, 0, -20), TextColor = (Color)GetStaticResource("primary"), FontSize = 10 };
        idLabel.SetBinding(Label.FontAttributesProperty, new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)GetStaticResource("cnvItalicFont")));
        idLabel.SetBinding(Label.TextProperty, new Binding("Id", BindingMode.OneWay));
        idStack.Children.Add(idLabel);
        itemGrid.Add(idStack, 1, 0);
        Grid.SetColumnSpan(idStack, 3);

        // The width cap and tail truncation keep long left texts from pushing the type icon and
        // right label aside.
        Label leftLabel = new Label { AutomationId = "LeftLabel", VerticalOptions = LayoutOptions.Center, MaximumWidthRequest = 150, LineBreakMode = LineBreakMode.TailTruncation };
        leftLabel.SetBinding(Label.FontAttributesProperty, new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)GetStaticResource("cnvItalicFont")));
        leftLabel.SetBinding(Label.TextProperty, new Binding("LeftLabel", BindingMode.OneWay));
        itemGrid.Add(leftLabel, 1, 1);

        // All type icons go into the same cell. Their IsVisible bindings decide which one shows,
        // and each opens the edit command for its row.
        FontAwesomeLabel CreateTypeIcon(string automationId, string visibilityPath, string icon)
        {
            FontAwesomeLabel typeIcon = new FontAwesomeLabel { AutomationId = automationId, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, HeightRequest = 25, WidthRequest = 45, FontSize = 25, Margin = new Thickness(7) };
            typeIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding(visibilityPath, BindingMode.OneWay));
            typeIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, icon);
            // The command is resolved from the list's binding context, not from the row item. The
            // "." parameter passes the row's MovementDo.
            typeIcon.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("BindingContext.MovementEditCommand", source: movementsList));
            typeIcon.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
            itemGrid.Add(typeIcon, 2, 1);
            return typeIcon;
        }

        CreateTypeIcon("DeliveryTruckIcon", "IsDelivery", Icon.FA_truck_container);
        // Return reuses the delivery truck, mirrored, so the two can be told apart.
        CreateTypeIcon("ReturnTruckIcon", "IsReturn", Icon.FA_truck_container).RotationY = 180;
        CreateTypeIcon("TransferTruckIcon", "IsTransfer", Icon.FA_transfer).Rotation = 90;
        CreateTypeIcon("InflowIcon", "IsInflow", Icon.FA_inbox_in);
        CreateTypeIcon("OutflowIcon", "IsOutflow", Icon.FA_inbox_out);

        Label rightLabel = new Label { AutomationId = "RightLabel", VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.Start, LineBreakMode = LineBreakMode.TailTruncation };
        rightLabel.SetBinding(Label.FontAttributesProperty, new Binding("IsHarmed", BindingMode.OneWay, (IValueConverter)GetStaticResource("cnvItalicFont")));
        rightLabel.SetBinding(Label.TextProperty, new Binding("RightLabel", BindingMode.OneWay));
        itemGrid.Add(rightLabel, 3, 1);

        FontAwesomeLabel CreateActionIcon(string automationId, string icon)
        {
            FontAwesomeLabel actionIcon = new FontAwesomeLabel { AutomationId = automationId, VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, HeightRequest = 45, WidthRequest = 45, FontSize = 20, Margin = new Thickness(10) };
            actionIcon.SetValue(FontAwesomeLabel.IconAwesomeTagProperty, icon);
            return actionIcon;
        }

        FontAwesomeLabel CreatePhotoButton()
        {
            FontAwesomeLabel photoButton = CreateActionIcon("MovementPhotoButton", Icon.FA_camera_alt);
            photoButton.TextColor = (Color)GetStaticResource("gray");
            photoButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.IsMobilePictureManagementOn", BindingMode.OneWay, source: movementsList));
            photoButton.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("BindingContext.AddPicturesCommand", source: movementsList));
            photoButton.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
            return photoButton;
        }

        // editButtons and readOnlyButtons share cell (4, 0) with inverse IsReadOnly bindings, so
        // only one group is visible per row.
        HorizontalStackLayout editButtons = new HorizontalStackLayout();
        editButtons.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", BindingMode.OneWay, (IValueConverter)GetStaticResource("cnvInverseBoolean")));
        FontAwesomeLabel removeButton = CreateActionIcon("RemoveMovementButton", Icon.FA_trash_alt);
        // The delete icon colour follows IsNotHarmed, using the same converter and parameter as
        // the row background.
        removeButton.SetBinding(Label.TextColorProperty, new Binding("IsNotHarmed", BindingMode.OneWay, (IValueConverter)GetStaticResource("cnvPrimaryColor"), "white"));
        removeButton.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("BindingContext.MovementDeleteCommand", BindingMode.OneWay, source: movementsList));
        removeButton.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
        editButtons.Children.Add(removeButton);
        editButtons.Children.Add(CreatePhotoButton());
        itemGrid.Add(editButtons, 4, 0);
        Grid.SetRowSpan(editButtons, 2);

        HorizontalStackLayout readOnlyButtons = new HorizontalStackLayout();
        readOnlyButtons.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadOnly", BindingMode.OneWay));
        readOnlyButtons.Children.Add(CreatePhotoButton());
        FontAwesomeLabel padlockIcon = CreateActionIcon("PadlockIcon", Icon.FA_locked);
        // The padlock starts gray. SwitchLockedFlagMovement reads this colour from a fresh
        // template instance.
        padlockIcon.TextColor = (Color)GetStaticResource("gray");
        padlockIcon.SetBinding(FontAwesomeLabel.CommandProperty, new Binding("BindingContext.MovementLockedCommand", BindingMode.OneWay, source: movementsList));
        padlockIcon.SetBinding(FontAwesomeLabel.CommandParameterProperty, new Binding("."));
        readOnlyButtons.Children.Add(padlockIcon);
        itemGrid.Add(readOnlyButtons, 4, 0);
        Grid.SetRowSpan(readOnlyButtons, 2);

        BoxView readyToSyncIndicator = new BoxView { AutomationId = "ReadyToSyncIndicator", Margin = new Thickness(5), BackgroundColor = (Color)GetStaticResource("darkGreen"), VerticalOptions = LayoutOptions.FillAndExpand, WidthRequest = 3 };
        readyToSyncIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadyToSync"));
        itemGrid.Add(readyToSyncIndicator, 5, 0);
        Grid.SetRowSpan(readyToSyncIndicator, 2);

        // The transparent bar occupies the same cell when the movement is not ready to sync,
        // keeping the column width stable.
        BoxView notReadyToSyncIndicator = new BoxView { Margin = new Thickness(5), BackgroundColor = Colors.Transparent, VerticalOptions = LayoutOptions.FillAndExpand, WidthRequest = 3 };
        notReadyToSyncIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsReadyToSync", converter: (IValueConverter)GetStaticResource("cnvInverseBoolean")));
        itemGrid.Add(notReadyToSyncIndicator, 5, 0);
        Grid.SetRowSpan(notReadyToSyncIndicator, 2);

        // The grid is wrapped in a StackLayout. SwitchLockedFlagMovement relies on this when it
        // casts the template content and takes child 0.
        return new StackLayout { Children = { itemGrid } };
    });
    #endregion

    #region ui popup backup

    /// <summary> On page param changed method, called from OnAppearing to manage events generated by popup page </summary>
    private void OnPageParamChanged()
    {
        // Nothing to handle without a parameter.
        if (PageParam == null)
            return;

        // Sync ids are taken before the update command is set up, from the fleet or work package
        // the parameter points to.
        List<long> movementSyncIds = pageVM.Owner.GetFleetOrWorkPackDo(PageParam, currentPerson.Person).MovementSyncIds;

        // A parameter from a popup may arrive without an update command; the default list refresh
        // is used then.
        if (PageParam.UpdateCommand is null)
        {
            PageParam.UpdateCommand = () => pageVM.RefreshFilteredMovementList();
            pageVM.PageParam = PageParam;
        }
        // A refresh from a caller with other value lists is ignored.
        if (PageParam.IsRefreshCaller && PageParam.ValueLists.Id != pageVM.ValueLists.Id) return;
        // Anything that is not a movement, or a movement controlled internally, leads to the sync
        // question. Choosing no drops the parameter on the view model.
        if ((!(PageParam.DataObject is MovementDo mDo)) || mDo.IsControlledInternally)
            AppMgr.QuestionYesNo(MessageText.MovementSync21Question, yesAction: () => SyncMovementsAndBackup(pageVM, movementSyncIds),
                noAction: () => { pageVM.PageParam = null; }, yesActionWithUserActivityCheck: true);
        else if (PageParam.SendByMailCommand is null) AppMgr.SyncNForce();
    }
    #endregion
}
