/*
 * Shows or hides one toolbar item on a MAUI page according to a bool property of the page's view
 * model, which is read by reflection. The constructor subscribes to the view model's
 * PropertyChanged and the page's Appearing events. Both paths call SetIsVisible, which reads the
 * named property and can negate it. It then either adds the held item or removes the page item
 * with the same AutomationId. That AutomationId is the only link between the held item and the
 * page's collection.
 */
using Microsoft.Maui.Controls;
using ZalreTia.Forms.Controls;
using ZalreTia.ViewModel.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ZalreTia.Forms.UiHelpers
{
    //Usage Example:
    //Syntax for the bool negation in the XAML binding doesn't work for some reason.
    //--- In resources ---
    //<customctrl:CustomToolBarItem x:Key="test" AutomationId="121" local:Icon="sample.png" />
    //--- In view ---
    //<ContentPage ...>
    //    <ContentPage.ToolbarItems>
    //        <customctrl:CustomToolBarItem StaticResource = "test" Command="{Binding TestCommand}" />
    //    </ContentPage.ToolbarItems>
    //</ContentPage>
    //--- In tool bar helper and view model ---
    // new UiHelpers.ToolbarItem(this, ViewModel, nameof(viewModelIsProperyVisible), (CustomToolBarItem)Resources["customToolBarItem"]);

    public class ToolbarItem
    {
        private PageViewModel _viewModel;
        private Page _page;
        /// <summary>
        /// Must name a property on the view model that holds a bool, or SetIsVisible fails when it
        /// casts the value.
        /// </summary>
        private string _isVisiblePropertyName;
        private bool _shouldNegateTheVisibilityControlProperty;
        private CustomToolBarItem _toolBarItem;

        public ToolbarItem(Page page,
            PageViewModel viewModel,
            string visibilityControlPropertyName,
            CustomToolBarItem toolBarItem,
            bool shouldNegateTheVisibilityControlProperty = false)
        {

            _viewModel = viewModel;
            _viewModel.PropertyChanged += _vm_PropertyChanged;

            _page = page;
            _page.Appearing += _page_Appearing;

            _toolBarItem = toolBarItem;
            _isVisiblePropertyName = visibilityControlPropertyName;
            _shouldNegateTheVisibilityControlProperty = shouldNegateTheVisibilityControlProperty;

            // Add and remove find the item only by AutomationId, so an item without one could
            // never be matched on the page.
            if (string.IsNullOrEmpty(toolBarItem.AutomationId))
            {
                throw new ArgumentException($"Automation id has to be set");
            }
        }

        private void _page_Appearing(object sender, EventArgs e)
        {
            SetIsVisible();
        }

        /// <summary>
        /// Removes the first page item whose AutomationId equals id and does nothing when none
        /// matches. Every page toolbar item is cast to CustomToolBarItem.
        /// </summary>
        public void RemoveToolbarItemByAutomationId(string id)
        {
            CustomToolBarItem? toolbarItem = null;

            foreach (var item in _page.ToolbarItems)
            {
                if (((CustomToolBarItem)item).AutomationId == id)
                {
                    toolbarItem = (CustomToolBarItem)item;
                    break;
                }
            }

            if (toolbarItem == null)
                return;

            _page.ToolbarItems.Remove(toolbarItem);
        }

        public void AddToolbarItemByAutomationId(string id)
        {
            // Adds the held item rather than one looked up by id, and only when no page item has
            // that id yet, so repeated events don't add duplicates.
            if (_page.ToolbarItems.Any(x => ((CustomToolBarItem)x).AutomationId == id))
                return;

            _page.ToolbarItems.Add(_toolBarItem);
        }

        private void _vm_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Changes to other properties are ignored.
            if (e.PropertyName == _isVisiblePropertyName)
            {
                SetIsVisible();
            }
        }

        private void SetIsVisible()
        {
            var isVisible = (bool)GetPropertyValue(_viewModel, _isVisiblePropertyName);

            // With negation on, a property value of false shows the item and true hides it.
            if ((_shouldNegateTheVisibilityControlProperty ? !isVisible : isVisible))
            {
                AddToolbarItemByAutomationId(_toolBarItem.AutomationId);
                return;
            }
            RemoveToolbarItemByAutomationId(_toolBarItem.AutomationId);
        }

        private object GetPropertyValue(object obj, string propertyName)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));

            if (string.IsNullOrWhiteSpace(propertyName))
                throw new ArgumentException("Property name cannot be empty", nameof(propertyName));

            // GetProperty with only a name finds public properties alone, so a non-public property
            // counts as not found.
            PropertyInfo? prop = obj.GetType().GetProperty(propertyName);
            if (prop == null)
                throw new Exception("Property " + propertyName + " not found on " + obj.GetType().Name);

            return prop.GetValue(obj);
        }
    }
}
