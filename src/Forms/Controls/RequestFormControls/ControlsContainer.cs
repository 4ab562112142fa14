/*
 * Hosts a request form that is built at run time. Setting TemplateId loads the template's groups
 * and fields, asks the controller service to register and create a header and a control for each,
 * stacks them into a new layout and appends that layout to this container. The service keeps the
 * registered control and header lists, the template id and the request model, so RequestModel
 * changes are forwarded to it too. After rendering, the service loads control data and a
 * RequestPageControlsLoaded message is broadcast. The constructor resolves its dependencies from
 * the service locator.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;
using CommonServiceLocator;
using ZalreTia.Interfaces;


namespace ZalreTia.Forms.Controls.RequestFormControls
{
    public class ControlsContainer : StackLayout
    {
        #region private fields and properties

        private readonly IRequestFormControllerService _requestFormControllerService;
        private readonly IRequestDataService _requestDataService;
        private readonly IMessagingHelper _messagingHelper;
        private readonly IOperationHelper _operation;
        private readonly ILoggerManager _loggerManager;
        private readonly NotifyBase _notifyBase;

        #endregion

        #region constructor

        public ControlsContainer()
        {
            _requestFormControllerService = ServiceLocator.Current.GetInstance<IRequestFormControllerService>();
            _requestDataService = ServiceLocator.Current.GetInstance<IRequestDataService>();
            _messagingHelper = ServiceLocator.Current.GetInstance<IMessagingHelper>();
            _operation = ServiceLocator.Current.GetInstance<IOperationHelper>();
            _loggerManager = ServiceLocator.Current.GetInstance<ILoggerManager>();

            // Serves as the sender object for the loaded message.
            _notifyBase = new NotifyBase();
        }

        #endregion

        #region properties and bindable properties

        /// <summary>
        /// This property is bound two-way, and its change callback starts the whole build of the
        /// form.
        /// </summary>
        public static readonly BindableProperty TemplateIdProperty = BindableProperty.Create(
            propertyName: "TemplateId",
            returnType: typeof(string),
            declaringType: typeof(ControlsContainer),
            defaultValue: string.Empty,
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindableObject, oldValue, newValue) => ((ControlsContainer)bindableObject).TemplateIdPropertyChanged((string)newValue));
        public string TemplateId
        {
            get => (string)GetValue(TemplateIdProperty);
            set => SetValue(TemplateIdProperty, value);
        }

        public static readonly BindableProperty RequestModelProperty = BindableProperty.Create(
            propertyName: "RequestModel",
            returnType: typeof(RequestModel),
            declaringType: typeof(ControlsContainer),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: (bindableObject, oldValue, newValue) => ((ControlsContainer)bindableObject).RequestModelPropertyChanged((RequestModel)newValue));
        public RequestModel RequestModel
        {
            get => (RequestModel)GetValue(RequestModelProperty);
            set => SetValue(RequestModelProperty, value);
        }

        #endregion

        #region property changed methods

        private void TemplateIdPropertyChanged(string templateId)
        {
            // Runs as an async operation through the operation helper, so the property setter
            // returns before the groups are fetched and rendered.
            _operation.ExecAsync(async () =>
            {
                // The default value string.Empty also ends up here, so clearing the template
                // builds nothing and leaves the existing children in place.
                if (string.IsNullOrEmpty(templateId))
                {
                    return;
                }

                // The template id and namespace are set on the service before any control is
                // registered, because registration happens afterwards inside
                // RenderGroupWithControls.
                _requestFormControllerService.TemplateId = templateId;
                _requestFormControllerService.SetNamespace("ZalreTia.Forms.Controls.RequestFormControls.BusinessControls", "ZalreTia");
                List<RequestControlGroup> requestControlGroupList = await GetRequestControlGroupList(templateId);

                StackLayout parentStackLayout = new StackLayout { Spacing = 4 };
                // Clearing the service's lists first stops controls and headers from a previous
                // template from staying registered alongside the new ones.
                _requestFormControllerService.ControlList.Clear();
                _requestFormControllerService.ControlGroupHeaderList.Clear();
                foreach (RequestControlGroup requestControlGroup in requestControlGroupList)
                {
                    RenderGroupWithControls(parentStackLayout, requestControlGroup);
                }

                // The new layout is appended to Children rather than replacing the existing
                // content.
                this.Children.Add(parentStackLayout);
                // This is called only after every control is registered, so data loading reaches
                // the full set of controls.
                _requestFormControllerService.LoadControlsData();

                _messagingHelper.SendMessage(_notifyBase, MessagesTypes.RequestPageControlsLoaded);
            });


        }

        private void RequestModelPropertyChanged(RequestModel requestModel)
        {
            // Forwards the bound model to the service, which is where controls read the request
            // model from.
            _requestFormControllerService.SetRequestModel(requestModel);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds one RequestControlGroup per template group, fetching each group's fields with a
        /// separate awaited call, one group after another.
        /// </summary>
        private async Task<List<RequestControlGroup>> GetRequestControlGroupList(string templateId)
        {
            _loggerManager.Start(nameof(GetRequestControlGroupList));

            List<RequestControlGroup> requestControlGroupList = new List<RequestControlGroup>();
            List<RequestFormTemplateGroupModel> requestFormTemplateGroupModelList = await _requestDataService.GetFormTemplateGroupModelList(templateId);
            // Groups sort by Column, then by Order: (1,2), (0,5), (1,1) come out as (0,5), (1,1),
            // (1,2).
            foreach (RequestFormTemplateGroupModel requestFormTemplateGroupModel in requestFormTemplateGroupModelList.OrderBy(x => x.Column).ThenBy(x => x.Order))
            {
                RequestControlGroup requestControlGroup = new RequestControlGroup
                {
                    GroupName = requestFormTemplateGroupModel.Label,
                    RequestFormDatabaseFieldList = new List<RequestControl>()
                };

                List<RequestFormFieldDictionaryDto> requestFormFieldDictionaryDtoList = await _requestDataService.GetRequestFormFieldDictionaryModelsByGroupId(requestFormTemplateGroupModel.Id);
                foreach (RequestFormFieldDictionaryDto requestFormFieldDictionaryDto in requestFormFieldDictionaryDtoList)
                {
                    // A field entry with a null Id becomes a blank space control.
                    RequestFormDatabaseField requestFormDatabaseField = RequestFormDatabaseField.BlankSpaceControl;
                    if (requestFormFieldDictionaryDto.Id != null)
                    {
                        // Enum.Parse needs the Id to match a RequestFormDatabaseField member name;
                        // otherwise it throws ArgumentException.
                        requestFormDatabaseField = (RequestFormDatabaseField)Enum.Parse(typeof(RequestFormDatabaseField), requestFormFieldDictionaryDto.Id);
                    }

                    // The control's label comes from the field entry's DefaultCriteria.
                    requestControlGroup.RequestFormDatabaseFieldList.Add(new RequestControl
                    {
                        RequestFormDatabaseField = requestFormDatabaseField,
                        Label = requestFormFieldDictionaryDto.DefaultCriteria
                    });
                }

                requestControlGroupList.Add(requestControlGroup);
            }

            _loggerManager.End("4158563", nameof(GetRequestControlGroupList));

            return requestControlGroupList;
        }

        private void RenderGroupWithControls(StackLayout stackLayout, RequestControlGroup requestControlGroup)
        {
            _loggerManager.Start(nameof(RenderGroupWithControls));

            IRequestControlGroupHeaderLabel controlGroupHeader = _requestFormControllerService.RegisterAndReturnControlGroupHeader(requestControlGroup);
            // The header is added before its controls so it appears above them in the stack, and
            // each control is registered against this header.
            stackLayout.Children.Add((View)controlGroupHeader);
            foreach (RequestControl requestControl in requestControlGroup.RequestFormDatabaseFieldList)
            {
                View control = (View)_requestFormControllerService.RegisterAndReturnControl(requestControl, controlGroupHeader);
                stackLayout.Children.Add(control);
            }

            _loggerManager.End("4103133", nameof(RenderGroupWithControls));
        }
        #endregion
    }
}
