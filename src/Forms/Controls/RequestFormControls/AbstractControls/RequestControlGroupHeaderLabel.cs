/*
 * Section header drawn above a group of request controls: a centered large label coloured from the
 * application's "primary" and "lighterGray" resources, with red and light gray as fallbacks. Each
 * control calls UpdateVisibility when its own visibility changes, and the header then shows itself
 * only while some control in the controller's list names it as parent and is visible.
 */
using CommonServiceLocator;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using ZalreTia.Forms.Interfaces;
using ZalreTia.Interfaces.Request.Controls;
using ZalreTia.Interfaces.Services.Request;
using System.Linq;

namespace ZalreTia.Forms.Controls.RequestFormControls.AbstractControls
{
    public class RequestControlGroupHeaderLabel : Grid, IRequestControlGroupHeaderLabel
    {
        protected readonly IRequestFormControllerService _requestFormControllerService;
        protected readonly IResourceService _resourceService;

        private readonly Label _groupHeaderLabel = new();

        public RequestControlGroupHeaderLabel()
        {
            _requestFormControllerService = ServiceLocator.Current.GetInstance<IRequestFormControllerService>();
            _resourceService = ServiceLocator.Current.GetInstance<IResourceService>();
        }

        #region IRequestControlGroupHeaderLabel

        public string Text
        {
            get => _groupHeaderLabel.Text;
            set => _groupHeaderLabel.Text = value;
        }

        public new bool IsVisible
        {
            get => base.IsVisible;
            set => base.IsVisible = value;
        }

        #endregion

        public void SetLayout()
        {
            Application.Current.Resources.TryGetValue("primary", out var primaryColor);
            Application.Current.Resources.TryGetValue("lighterGray", out var backgroundColor);

            // TryGetValue leaves the out value null for a missing key, so the fallback applies; a
            // resource of another type would make the cast throw.
            _groupHeaderLabel.TextColor = (Color) (primaryColor ?? MauiConsts.Colors.Red);
            _groupHeaderLabel.HorizontalOptions = LayoutOptions.Center;
            _groupHeaderLabel.HorizontalTextAlignment = TextAlignment.Center;
            _groupHeaderLabel.VerticalTextAlignment = TextAlignment.Center;
            _groupHeaderLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
            _groupHeaderLabel.BackgroundColor = (Color) (backgroundColor ?? MauiConsts.Colors.LightGray);
            _groupHeaderLabel.Padding = new Thickness(0, 4, 0, 4);
            // The label's own background colour is passed on so the rendered row matches it.
            _resourceService.RenderOneRowOneColumn(this, _groupHeaderLabel, _groupHeaderLabel.BackgroundColor);
        }

        public void UpdateVisibility()
        {
            // Scans the controller's whole control list; a header with no visible controls, or
            // none at all, is hidden.
            IsVisible = _requestFormControllerService.ControlList.Any(x => x.ParentGroupHeaderLabel == this && x.IsVisible);
        }
    }
}
