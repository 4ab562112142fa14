/*
 * Drives the request form as a person would, through the services that Get resolves. NewForm
 * stores a template, its two groups and its nine fields through the sync executor, then sets the
 * current jobsite and user and fills the app data container. It then builds a ControlsContainer
 * and waits for the RequestPageControlsLoaded message before handing back the form controller.
 * Pick and Type work on the Telerik combo box or numeric input found in each control's visual
 * tree, so a change runs through the same view events as on screen. The tests then check the form,
 * the mandatory validator, the volume and linear-meter logic, the request state and the control
 * path service against the form just built.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Telerik.Maui.Controls;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Communication.Interfaces;
using ZalreTia.Forms.Controls.RequestFormControls;
using ZalreTia.Host;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Request.Validation;
using ZalreTia.Interfaces.Services;
using ZalreTia.Interfaces.Services.Request;
using static ZalreTia.Tests.AppFixture;

namespace ZalreTia.Tests;

/// <summary>
/// The request form's rules through the request services as the Locator joins them: a
/// template with a General group (Unit, Area mandatory, Requisition type) and a Scaffold group
/// (length, width, height, volume, legs, linear meters), built as the request page builds it.
/// </summary>
[Collection(nameof(AppCollection))]
public class RequestFormTests
{
    /// <summary>
    /// The same id ties together the template row, its groups' RequestFormTemplateId and the
    /// request created in NewForm, and the request state must report it back.
    /// </summary>
    private const string TemplateId = "901";

    [Fact]
    public async Task MandatoryValidatorRefusesAMissingMandatoryFieldAndAcceptsItFilled()
    {
        // Unit and Requisition type are picked and Area is left empty, so Area is the one
        // mandatory field still missing.
        var form = await NewForm();
        Pick(form, RequestFormDatabaseField.ProjectControl, "HEX");
        Pick(form, RequestFormDatabaseField.RequisitionTypeControl, "Erect");
        var area = Control(form, RequestFormDatabaseField.AreaControl);

        // ValidateControlList names the missing field by its label, here "Area".
        var missing = form.ValidateControlList();
        Assert.False(missing.IsValid);
        Assert.Equal("Area", missing.Message);
        // The same Area control is refused or accepted according to the valueIsEmpty flag, as this
        // call and the one after the pick show.
        Assert.False(Get<IRequestMandatoryValidator>().Validate(area, valueIsEmpty: true).IsValid);

        // Picking HEX010 fills the last mandatory field, so the whole list now validates.
        Pick(form, RequestFormDatabaseField.AreaControl, "HEX010");
        Assert.True(form.ValidateControlList().IsValid);
        Assert.True(Get<IRequestMandatoryValidator>().Validate(area, valueIsEmpty: false).IsValid);
    }

    [Fact]
    public async Task VolumeAndLinearMetersAreComputedFromTheDimensions()
    {
        // The sizes are typed in metres: 10 × 1.5 × 4 gives a volume of 60, and 6 legs × 4 m
        // height give 24 linear metres.
        var form = await NewForm();
        Pick(form, RequestFormDatabaseField.RequisitionTypeControl, "Erect");
        Type(form, RequestFormDatabaseField.ScaffoldLenghtControl, 10);
        Type(form, RequestFormDatabaseField.ScaffoldWidthControl, 1.5);
        Type(form, RequestFormDatabaseField.ScaffoldHeightControl, 4);
        Type(form, RequestFormDatabaseField.NumberOfLegsControl, 6);

        // Number reads what the computed fields' numeric inputs display, with an empty input read
        // as 0.
        Assert.Equal(60, Number(form, RequestFormDatabaseField.VolumeControl));
        Assert.Equal(24, Number(form, RequestFormDatabaseField.LinearMetersControl));
        // The logic computes in the stored units (cm, cm³): 1000 × 150 × 400 and 6 × 400.
        Assert.Equal(60_000_000, Get<IVolumeControlLogic>().Update().Value);
        // Linear metres in the stored unit: 6 legs × 400 cm = 2,400.
        Assert.Equal(2_400, Get<ILinearMetersControlLogic>().Update().Value);
        // Volume is derived from the dimensions, and Update reports its control as not editable.
        Assert.False(Get<IVolumeControlLogic>().Update().IsEnabled);
    }

    [Fact]
    public async Task ControlPathAndRequestStateFollowTheTemplateGroups()
    {
        var form = await NewForm();
        var state = Get<IRequestStateService>();

        // The headers follow the groups' Order (General 1, Scaffold 2), although NewForm stores
        // Scaffold first.
        Assert.Equal(["General", "Scaffold"], form.ControlGroupHeaderList.Select(x => x.Text));
        // NewForm puts fields 0–2 into group 910 (General) by its i < 3 rule, and the other six
        // into Scaffold.
        Assert.All(form.ControlList.Take(3), c => Assert.Same(form.ControlGroupHeaderList[0], c.ParentGroupHeaderLabel));
        Assert.All(form.ControlList.Skip(3), c => Assert.Same(form.ControlGroupHeaderList[1], c.ParentGroupHeaderLabel));
        Assert.Equal(TemplateId, state.GetTemplateId());
        Assert.True(state.IsNew());
        // The two areas of project 1 are offered, sorted here because the item source's own order
        // is not part of the check.
        Assert.Equal(["HEX010", "HEX012"], state.AreaDto.ItemSource.Select(x => x.Label).Order());
        Assert.True(state.AreaDto.IsMandatory);
        Assert.Null(state.DisciplineDto.SelectedItem);
        // Discipline has no data, so its ItemSource may be null; ?? [] lets Assert.Empty cover
        // both cases.
        Assert.Empty(state.DisciplineDto.ItemSource ?? []);

        // The path service records which controls a change has passed through: Area and then
        // Project may propagate, but a second Area call is refused.
        var path = Get<IRequestControlPathService>();
        var area = Control(form, RequestFormDatabaseField.AreaControl);
        var project = Control(form, RequestFormDatabaseField.ProjectControl);
        Assert.True(path.IsNew);
        // With nothing on the path yet, a field is its own change source.
        Assert.Equal(RequestFormDatabaseField.ScaffoldControl, path.GetChangeSource(RequestFormDatabaseField.ScaffoldControl));
        Assert.True(path.CanPropagate(area));
        Assert.True(path.CanPropagate(project));
        Assert.False(path.CanPropagate(area));
        // Once Area has started the path, a change on Project is traced back to Area.
        Assert.Equal(RequestFormDatabaseField.AreaControl, path.GetChangeSource(RequestFormDatabaseField.ProjectControl));
        // Clear empties the path, so the service counts as new again.
        path.Clear();
        Assert.True(path.IsNew);
    }

    /// <summary>
    /// The template in the database and the app's memory, and a new request built on it as the
    /// request page's controls container builds it (registered controls, loaded data).
    /// </summary>
    private static async Task<IRequestFormControllerService> NewForm()
    {
        // UpdateAfterDownload stores the data as a sync download would. Each dictionary id is the
        // field enum's int value as a string, and this links each criterion to its field type.
        // Criterion ids 920+i and group links 940+i with Order = i keep the fields in the order of
        // Fields. RequestList is empty, so there are no earlier requests.
        await Get<IDataSyncExecutor>().UpdateAfterDownload(new SyncDto
        {
            Jobsite = [Jobsite],
            Projects = [new ProjectModel { Id = "1", Label = "HEX" }],
            Areas = [new AreaModel { Id = "1", Label = "HEX010", ProjectId = "1" }, new AreaModel { Id = "2", Label = "HEX012", ProjectId = "1" }],
            Persons = [new PersonModel { Id = "100", FirstName = "Anna", LastName = "Leader", IsActive = true, IsRequestor = true }],
            RequestFormTemplateList = [new RequestFormTemplateModel { Id = TemplateId, Label = "Standard request", IsActive = true, AssignedToRequisitionTypeErect = true, AssignedToRequisitionTypeDismantle = true }],
            RequestFormTemplateGroupList =
            [
                new RequestFormTemplateGroupModel { Id = "911", RequestFormTemplateId = TemplateId, Label = "Scaffold", Column = 1, Order = 2 },
                new RequestFormTemplateGroupModel { Id = "910", RequestFormTemplateId = TemplateId, Label = "General", Column = 1, Order = 1 }
            ],
            RequestFormFieldDictionary = Fields.Select(f => new RequestFormFieldDictionaryModel { Id = ((int)f.Field).ToString(), Name = f.Label }).ToList(),
            JobsiteSpecificRequestFormCriteriaList = Fields.Select((f, i) => new JobsiteSpecificRequestFormCriteriaModel
            {
                Id = (920 + i).ToString(), RequestFormFieldDictionaryId = ((int)f.Field).ToString(), DefaultCriteria = f.Label,
                Mandatory = f.Mandatory, Workflow1 = true, WorkFlow2 = true, WorkFlow3 = true
            }).ToList(),
            RequestFormTemplateGroupJobsiteCriteriaList = Fields.Select((f, i) => new RequestFormTemplateGroupJobsiteCriteriaModel
            {
                Id = (940 + i).ToString(), RequestFormTemplateGroupId = i < 3 ? "910" : "911", JobsiteSpecificRequestFormCriteriaId = (920 + i).ToString(), Order = i
            }).ToList(),
            RequestList = []
        });
        // The current jobsite and user are set before FillAsync, so the container fill sees them
        // together with the stored data.
        var memory = Get<IPersistedMemoryService>();
        memory.CurrentJobsiteModel = Jobsite;
        memory.CurrentUser = new UserModel { Id = "1", PersonId = "100", Requestor = true, RequestFormApprover = true, IsActive = true };
        await Get<IAppDataContainerService>().FillAsync();

        // The form's views read the named font sizes, as the host's platform gives them, and the app's
        // colours (App.xaml), which the App brings.
        DependencyService.Register<IFontNamedSizeService, FontNamedSizes>();
        // ??= keeps an Application created by an earlier test in the collection, so only the first
        // call installs these colour resources.
        Application.Current ??= new Application
        {
            Resources = new ResourceDictionary
            {
                ["primary"] = Color.FromArgb("#E85F4F"), ["lighterGray"] = Color.FromArgb("#EDEDED"), ["disabled"] = Colors.Silver, ["gray"] = Colors.Gray
            }
        };
        // The controller is taken before the container is built. The tests read its control list
        // afterwards, so it is the instance the container fills.
        var form = Get<IRequestFormControllerService>();
        // The subscription is made before the container is created, so a load message sent during
        // construction is not missed. TrySetResult ignores any repeated message.
        var loaded = new TaskCompletionSource();
        var listener = new object();
        Get<IMessagingHelper>().Subscribe<CommonNoninjectables.Classes.NotifyBase>(listener, MessagesTypes.RequestPageControlsLoaded, _ => loaded.TrySetResult());
        // The container is not kept. Setting RequestModel and TemplateId leads to the loading that
        // ends in RequestPageControlsLoaded.
        _ = new ControlsContainer { RequestModel = Get<IRequestService>().Create(TemplateId), TemplateId = TemplateId };
        // WaitAsync throws a TimeoutException after 30 seconds, so a form that never loads fails
        // the test instead of hanging it.
        await loaded.Task.WaitAsync(TimeSpan.FromSeconds(30));
        // Removing this call's handler keeps later NewForm calls from reaching a completion source
        // that is already done.
        Get<IMessagingHelper>().Unsubscribe<CommonNoninjectables.Classes.NotifyBase>(listener, MessagesTypes.RequestPageControlsLoaded);
        return form;
    }

    /// <summary>
    /// One jobsite instance serves both the download and the persisted memory, so both use the same
    /// JobsiteId.
    /// </summary>
    private static readonly JobsiteModel Jobsite = new()
    {
        Id = JobsiteId, Label = "HEX jobsite", LengthUnitType = 4, AreaUnitType = 13, VolumeUnitType = 27, WeightUnitType = 30, TemperatureUnitType = 35,
        IsRequestFormEnabled = true
    };

    /// <summary>
    /// The array's order counts: the index decides the group (the first three go to General) and
    /// the field's Order. The enum names are used as they stand.
    /// </summary>
    private static readonly (RequestFormDatabaseField Field, string Label, bool Mandatory)[] Fields =
    [
        (RequestFormDatabaseField.ProjectControl, "Unit", true),
        (RequestFormDatabaseField.AreaControl, "Area", true),
        (RequestFormDatabaseField.RequisitionTypeControl, "Requisition type", true),
        (RequestFormDatabaseField.ScaffoldLenghtControl, "Length", false),
        (RequestFormDatabaseField.ScaffoldWidthControl, "Width", false),
        (RequestFormDatabaseField.ScaffoldHeightControl, "Height", false),
        (RequestFormDatabaseField.VolumeControl, "Volume", false),
        (RequestFormDatabaseField.NumberOfLegsControl, "Number of legs", false),
        (RequestFormDatabaseField.LinearMetersControl, "Linear meters", false)
    ];

    /// <summary>
    /// Single throws when the form has no control, or more than one, for the field.
    /// </summary>
    private static IRequestControl Control(IRequestFormControllerService form, RequestFormDatabaseField field) =>
        form.ControlList.Single(c => c.FieldType == field);

    /// <summary>The person picks the item from the field's drop-down.</summary>
    private static void Pick(IRequestFormControllerService form, RequestFormDatabaseField field, string text)
    {
        // The item is matched by its display text, and Single throws when no item or several items
        // carry that text.
        var combo = ((Element)Control(form, field)).GetVisualTreeDescendants().OfType<RadComboBox>().Single();
        combo.SelectFromDropDown(combo.ItemsSource.Cast<object>().Single(i => combo.GetDisplayText(i) == text));
    }

    /// <summary>The person types the number into the field and moves on.</summary>
    private static void Type(IRequestFormControllerService form, RequestFormDatabaseField field, double value)
    {
        // Focus is set before the value and cleared after it, in the order that a person's typing
        // and moving on produce.
        var input = ((Element)Control(form, field)).GetVisualTreeDescendants().OfType<RadNumericInput>().Single();
        ((IView)input).IsFocused = true;
        input.Value = value;
        ((IView)input).IsFocused = false;
    }

    /// <summary>
    /// An input with no value reads as 0.
    /// </summary>
    private static double Number(IRequestFormControllerService form, RequestFormDatabaseField field) =>
        ((Element)Control(form, field)).GetVisualTreeDescendants().OfType<RadNumericInput>().Single().Value ?? 0;
}
