/*
 * Base for request-form toggle controls that wraps a RequestFormSwitch beside a caption and
 * exposes the switch's state through IRequestSwitch. Subclasses implement the abstract members and
 * can pass a logic object to the protected Update overloads, which read the current value, get a
 * SwitchDto from the logic and apply it through RefreshView. A user toggle, on the switch or by
 * tapping the label, clears the controller's path and broadcasts to the Dependents. SetLayout
 * needs Label assigned first, since it renders the label and then searches for it among the
 * children.
 */
using CommonServiceLocator;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Forms.Interfaces;
using ZalreTia.Interfaces.Data;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Request.Logic;
using ZalreTia.Interfaces.Services.Request;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace ZalreTia.Forms.Controls.RequestFormControls.AbstractControls
{
    public abstract class AbstractSwitch : Grid, IRequestSwitch
    {
        protected IRequestStateService _requestStateService;
        protected IRequestFormControllerService _requestFormControllerService;
        protected IAppDataContainer _data;
        protected IRequestService _requestService;
        private readonly IResourceService _resourceService;
        private readonly Grid _controlLayoutContainer = new Grid();
        /// <summary>
        /// The real toggle: IsEnabled and IsToggled read and write this switch, not the Grid
        /// itself.
        /// </summary>
        private readonly RequestFormSwitch _entry = new RequestFormSwitch();

        protected AbstractSwitch()
        {
            _requestStateService = ServiceLocator.Current.GetInstance<IRequestStateService>();
            _requestFormControllerService = ServiceLocator.Current.GetInstance<IRequestFormControllerService>();
            _data = ServiceLocator.Current.GetInstance<IAppDataContainer>();
            _requestService = ServiceLocator.Current.GetInstance<IRequestService>();
            _resourceService = ServiceLocator.Current.GetInstance<IResourceService>();
            // Hooked once for the control's lifetime, so every user interaction with the switch
            // goes through OnUserInteracting.
            _entry.UserInteracting += OnUserInteracting;
            _entry.AutomationId = "AbstractSwitch";
        }

        #region IRequestSwitch / IRequestControl

        public RequestFormDatabaseField FieldType { get; set; }
        public List<RequestFormDatabaseField> Dependents { get; set; }
        public IRequestControlLabel Label { get; set; }
        public IRequestControlGroupHeaderLabel ParentGroupHeaderLabel { get; set; }
        public bool IsMandatory { get; set; }

        public bool IsEnabled
        {
            get => _entry.IsEnabled;
            set => _entry.IsEnabled = value;
        }

        /// <summary>
        /// Hides Grid.IsVisible so that setting it through this type also makes the group header
        /// re-check its visibility; ParentGroupHeaderLabel must be set before this setter runs, and
        /// setting visibility through a Grid reference skips the header update.
        /// </summary>
        public new bool IsVisible
        {
            get => base.IsVisible;
            set
            {
                base.IsVisible = value; 
                ParentGroupHeaderLabel.UpdateVisibility();
            }
        }

        public bool IsToggled
        {
            get => _entry.IsToggled;
            set => _entry.IsToggled = value;
        }

        public bool GetValue() => IsToggled;

        /// <summary>
        /// Applies a logic result to the view; the IsVisible step also refreshes the group header.
        /// </summary>
        public void RefreshView(SwitchDto dto)
        {
            IsToggled = dto.IsToggled;
            IsEnabled = dto.IsEnabled;
            IsVisible = dto.IsVisible;
        }

        /// <summary>
        /// A switch always reports valid here, whatever IsMandatory holds.
        /// </summary>
        public ValidationResult Validate() => ValidationResult.ValidResult;

        #endregion

        #region Abstract methods

        public abstract void Update();
        public abstract void UpdateWithoutPropagation();
        public abstract void LoadData();
        public abstract void SetValue(bool value);

        #endregion

        #region Visuals 

        /// <summary>
        /// The switch is right-aligned in its own container, the resource service places label and
        /// container as one row of two columns, and only afterwards can the label be found and made
        /// tappable.
        /// </summary>
        public void SetLayout()
        {
            _entry.HorizontalOptions = LayoutOptions.End;
            _entry.Margin = new Thickness(0, 2, 0, 2);
            _controlLayoutContainer.Children.Add(_entry);
            _resourceService.RenderOneRowTwoColumn(this, _controlLayoutContainer, Label);
            HandleLabelTapping();
        }

        private void HandleLabelTapping()
        {
            //handle tapping on label
            var tapGestureRecognizer = new TapGestureRecognizer();
            // Tapping the caption acts like tapping the switch: ignored while disabled, otherwise
            // the value flips and the same broadcast as a direct toggle runs.
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                if (!IsEnabled) return;
                IsToggled = !IsToggled;
                OnUserInteracting(this, EventArgs.Empty);
            };

            // Only the first Label directly among this grid's children gets the gesture; its
            // existing recognizers are cleared so this handler is the only one. With no label
            // found, nothing happens.
            var label = Children.OfType<Label>().FirstOrDefault();
            label?.GestureRecognizers?.Clear();
            label?.GestureRecognizers?.Add(tapGestureRecognizer);
        }

        #endregion

        #region Processing logic 

        /// <summary>
        /// The value is read before the logic runs so the broadcast can say whether it changed,
        /// e.g. true before and dto.IsToggled false gives a changed flag of true.
        /// </summary>
        protected void Update(IAbstractSwitchLogic logic)
        {
            var actualValue = GetValue();
            var dto = logic.Update();
            RefreshView(dto);
            _requestFormControllerService.BroadcastTo(this, Dependents, dto.IsDirty, ValueChanged(actualValue, dto.IsToggled));
        }

        /// <summary>
        /// Keeps the switch's current value over whatever the logic returned, applying only enabled
        /// and visible state, and broadcasts nothing.
        /// </summary>
        protected void UpdateWithoutPropagation(IAbstractSwitchLogic logic)
        {
            var actualValue = GetValue();
            var dto = logic.Update();
            dto.IsToggled = actualValue;
            RefreshView(dto);
        }

        /// <summary>
        /// Clears the controller's path before broadcasting, which Update does not do; no dirty or
        /// changed flags are passed here.
        /// </summary>
        private void OnUserInteracting(object sender, EventArgs e)
        {
            _requestFormControllerService.ClearPath();
            _requestFormControllerService.BroadcastTo(this, Dependents);
        }

        private bool ValueChanged(bool previousValue, bool actualValue) => previousValue != actualValue;

        #endregion
    }
}
