/*
 * Builds and coordinates the controls of a request form. Group headers and controls are created,
 * laid out and kept in two lists; each control's concrete class is found by reflection from its
 * field's enum name inside the namespace and assembly passed to SetNamespace, so that call must
 * come before any control is registered. SetRequestModel must come before LoadControlsData, which
 * reads the model. Controls tell their dependents to refresh through BroadcastTo, which finds
 * registered controls by type, and the path service decides whether propagation may go on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Models;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Forms.Controls.RequestFormControls.AbstractControls;
using ZalreTia.Interfaces.Managers;
using CommonServiceLocator;
using ZalreTia.Interfaces.Services.Request;
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Forms.Services
{
    public class RequestFormControllerService: IRequestFormControllerService
    {
        /// <summary>
        /// Together with the assembly string, this forms the assembly-qualified name that
        /// GetControlType resolves.
        /// </summary>
        private string _namespaceString;
        private string _assemblyString;
        private IRequestService _requestService;

        public RequestFormControllerService(IRequestControlPathService requestControlPathService, IRequestService requestService)
        {
            Path = requestControlPathService;
            _requestService = requestService;
        }

        public IRequestControlPathService Path { get; }

        public RequestModel RequestModel { get; private set; }

        public string TemplateId { get; set; }

        public List<IRequestControlGroupHeaderLabel> ControlGroupHeaderList { get; } = new List<IRequestControlGroupHeaderLabel>();

        public List<IRequestControl> ControlList { get; } = new List<IRequestControl>();

        public void SetNamespace(string namespaceString, string assemblyString)
        {
            _namespaceString = namespaceString;
            _assemblyString = assemblyString;
        }

        public void SetRequestModel(RequestModel requestModel)
        {
            RequestModel = requestModel;
        }

        public IRequestControlGroupHeaderLabel RegisterAndReturnControlGroupHeader(RequestControlGroup requestControlGroup)
        {
            IRequestControlGroupHeaderLabel control = new RequestControlGroupHeaderLabel();
            control.Text = requestControlGroup.GroupName;
            control.SetLayout();
            ControlGroupHeaderList.Add(control);
            return control;
        }

        public IRequestControl RegisterAndReturnControl(RequestControl requestControl, IRequestControlGroupHeaderLabel parentControlGroupHeader)
        {
            IRequestControl control = CreateControl(requestControl.RequestFormDatabaseField);
            control.Label = new RequestControlLabel(requestControl.Label);
            // For a field named X, the label gets "X_Label" and the control itself gets "X".
            control.Label.AutomationId = $"{requestControl.RequestFormDatabaseField}_Label";
            control.FieldType = requestControl.RequestFormDatabaseField;
            control.AutomationId = requestControl.RequestFormDatabaseField.ToString();
            control.ParentGroupHeaderLabel = parentControlGroupHeader;
            control.SetLayout();
            ControlList.Add(control);
            return control;
        }

        public void BroadcastTo(IRequestControl sender, List<RequestFormDatabaseField> dependents, bool isDirty, bool valueChanged)
        {
            if (dependents == null || dependents.Count == 0)
                return;

            // Because | binds tighter than &&, this reads as valueChanged && (CanPropagate |
            // isDirty). So a dirty sender updates its dependents even when the path forbids it.
            // When valueChanged is true, CanPropagate runs regardless of isDirty, since | does not
            // short-circuit.
            if (valueChanged && Path.CanPropagate(sender) | isDirty)
            {
                // A dependent with no registered control of its type is skipped by the
                // null-conditional call.
                foreach (var dependent in dependents)
                    GetControl(dependent)?.Update();
            }
        }

        public void BroadcastTo(IRequestControl sender, List<RequestFormDatabaseField> dependents)
        {
            // Not dirty and value changed, so propagation depends only on Path.CanPropagate.
            BroadcastTo(sender,dependents,false,true);
        }

        public void LoadControlsData()
        {
            var requestStateService = ServiceLocator.Current.GetInstance<IRequestStateService>();
            // Every control loads its data before any is updated, so updates that reach dependents
            // find them already loaded.
            ControlList.ForEach(control => control.LoadData());
            ControlList.ForEach(control =>
            {
                // A read-only request that has not been edited disables each control. Otherwise a
                // new request runs the full Update, which may notify dependents, while an existing
                // one refreshes without propagation.
                if (_requestService.RequestIsReadOnly(RequestModel) && !RequestModel.IsEdited)
                {
                    control.IsEnabled = false;
                }
                else
                {
                    if (requestStateService.IsNew())
                    {
                        control.Update();
                    }
                    else
                    {
                        control.UpdateWithoutPropagation();
                    }
                }
            });
        }

        public ValidationResult ValidateControlList()
        {
            // Checks controls in registration order and returns the first invalid result. An empty
            // list counts as valid.
            foreach (var control in ControlList)
            {
                var controlValidationResult = control.Validate();
                if (!controlValidationResult.IsValid)
                {
                    return controlValidationResult;
                }
            }

            return ValidationResult.ValidResult;
        }

        public void ClearPath()
        {
            Path.Clear();
        }

        private IRequestControl CreateControl(RequestFormDatabaseField requestFormDatabaseField)
        {
            var controlType = GetControlType(requestFormDatabaseField);

            // If the type cannot be found, it is null and Activator.CreateInstance throws. A found
            // type needs a parameterless constructor, and a type that is not an IRequestControl
            // yields null through as.
            return Activator.CreateInstance(controlType) as IRequestControl;
        }

        private IRequestControl GetControl(RequestFormDatabaseField requestFormDatabaseField) {
            var controlType = GetControlType(requestFormDatabaseField);

            // Matches on exact runtime type, so if two controls share a field type, only the first
            // registered one is returned.
            var control = this.ControlList.FirstOrDefault(x => x.GetType() == controlType);

            return control;
        }


        private Type GetControlType(RequestFormDatabaseField requestFormDatabaseField)
        {
            var fieldName = Enum.GetName(typeof(RequestFormDatabaseField), requestFormDatabaseField);
            // With namespace "A.B", assembly "Asm" and enum name "X", this resolves "A.B.X, Asm".
            // Type.GetType returns null when no such type exists.
            return Type.GetType($"{_namespaceString}.{fieldName}, {_assemblyString}");
        }
    }
}
