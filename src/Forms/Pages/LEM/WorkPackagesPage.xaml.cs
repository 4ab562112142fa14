#pragma warning disable
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;

#nullable enable
namespace ZalreTia.Forms.Pages.LEM
{
    public partial class WorkPackagesPage : Microsoft.Maui.Controls.ContentView
    {
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        [global::System.Diagnostics.CodeAnalysis.MemberNotNull("List")]
        private void InitializeComponent()
        {
            var __resources0 = new Microsoft.Maui.Controls.ResourceDictionary();
            var __ExtendedCollectionView0 = new global::ZalreTia.Forms.Controls.ExtendedCollectionView();
            var @root = new Microsoft.Maui.Controls.AbsoluteLayout();

            object? FindStaticResource(string key)
            {
                if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
                    return value;
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                    return value;
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }

            /*
            x:Name="List"
            */
            INameScope __nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, __nameScope);
            __nameScope.RegisterName("List", __ExtendedCollectionView0);
            if (__ExtendedCollectionView0.StyleId == null)
                __ExtendedCollectionView0.StyleId = "List";
            List = __ExtendedCollectionView0;

            this.Resources = __resources0;
            __resources0.Add("cnvFontSize", new global::ZalreTia.Forms.Converters.HeightToFontSizeConverter());
            __resources0.Add("cnvItalic", new global::ZalreTia.Forms.Converters.BooleanToItalicAttributeConverter());
            __resources0.Add("cnvTime", new global::ZalreTia.Forms.Converters.TimeConverter());
            __resources0.Add("TimeConverter", new global::ZalreTia.Forms.Converters.TimeConverter());
            __resources0.Add("cnvInverseBoolean", new global::ZalreTia.Forms.Converters.InverseBooleanConverter());
            __resources0.Add("WorkerIconVisibilityConverter", new global::ZalreTia.Forms.Converters.WorkerIconVisibilityConverter());
            __resources0.Add("IsFullHdConverter", new global::ZalreTia.Forms.Converters.IsFullHdConverter());
            var __style0 = new Microsoft.Maui.Controls.Style(typeof(Microsoft.Maui.Controls.Label))
            {
                Setters =
                {
                    new Setter() { Property = Microsoft.Maui.Controls.Label.TextColorProperty, Value = FindStaticResource("gray"), },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, Value = Microsoft.Maui.TextAlignment.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Value = Microsoft.Maui.TextAlignment.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, Value = Colors.Transparent, },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.LineBreakModeProperty, Value = Microsoft.Maui.LineBreakMode.NoWrap, },
                    new Setter() { Property = Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Value = LayoutOptions.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.View.VerticalOptionsProperty, Value = LayoutOptions.Center, },
                },
            };
            __resources0.Add("displayLabelStyleClock", (Microsoft.Maui.Controls.Style)__style0);
            var __style1 = new Microsoft.Maui.Controls.Style(typeof(Microsoft.Maui.Controls.Label))
            {
                Setters =
                {
                    new Setter() { Property = Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Value = LayoutOptions.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.TextColorProperty, Value = FindStaticResource("primary"), },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, Value = Microsoft.Maui.TextAlignment.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Value = Microsoft.Maui.TextAlignment.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, Value = Colors.Transparent, },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.LineBreakModeProperty, Value = Microsoft.Maui.LineBreakMode.NoWrap, },
                },
            };
            __resources0.Add("displayLabelStyleDuration", (Microsoft.Maui.Controls.Style)__style1);
            var __style2 = new Microsoft.Maui.Controls.Style(typeof(Microsoft.Maui.Controls.Label))
            {
                Setters =
                {
                    new Setter() { Property = Microsoft.Maui.Controls.Label.TextColorProperty, Value = Colors.LightGray, },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.VerticalTextAlignmentProperty, Value = Microsoft.Maui.TextAlignment.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.Label.HorizontalTextAlignmentProperty, Value = Microsoft.Maui.TextAlignment.Center, },
                    new Setter() { Property = Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Value = LayoutOptions.Center, },
                },
            };
            __resources0.Add("placeholderLabelStyle", (Microsoft.Maui.Controls.Style)__style2);
            var __style3 = new Microsoft.Maui.Controls.Style(typeof(Microsoft.Maui.Controls.Label))
            {
                Setters =
                {
                    new Setter() { Property = Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Value = LayoutOptions.Center, },
                },
            };
            __resources0.Add("spinnerHeaderStyle", (Microsoft.Maui.Controls.Style)__style3);
            /*
            AutomationId="WorkPackageListPage"
            */
            this.SetValue(Microsoft.Maui.Controls.Element.AutomationIdProperty, "WorkPackageListPage");
            this.Resources = __resources0;
            /*
            AutomationId="WorkPackagesList"
            AbsoluteLayout.LayoutBounds="1, 1, 1, 1"
            AbsoluteLayout.LayoutFlags="All"
            */
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.Element.AutomationIdProperty, "WorkPackagesList");
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(1.0, 1.0, 1.0, 1.0));
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.All);
            /*
            ItemsSource="{Binding Path=WorkPackagesPageViewModel.WorkPackageGroupList}"
            */
            __ExtendedCollectionView0.SetBinding(Microsoft.Maui.Controls.ItemsView.ItemsSourceProperty, new Microsoft.Maui.Controls.Binding("WorkPackagesPageViewModel.WorkPackageGroupList"));
            /*
            IsGrouped="True"
            */
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.GroupableItemsView.IsGroupedProperty, true);
            /*
            ItemsLayout="VerticalList"
            */
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.StructuredItemsView.ItemsLayoutProperty, new Microsoft.Maui.Controls.ItemsLayoutTypeConverter().ConvertFromInvariantString("VerticalList"));

            var __dataTemplate0 = new Microsoft.Maui.Controls.DataTemplate();
            var __groupHeaderTemplateLoader = new GroupHeaderTemplateLoader();
            __groupHeaderTemplateLoader.parentValues = new object[] { __dataTemplate0, __ExtendedCollectionView0, @root, this };
            __groupHeaderTemplateLoader.root = this;
            __dataTemplate0.LoadTemplate = new global::System.Func<object>(__groupHeaderTemplateLoader.LoadDataTemplate);
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.GroupableItemsView.GroupHeaderTemplateProperty, __dataTemplate0);

            var __dataTemplate1 = new Microsoft.Maui.Controls.DataTemplate();
            var __itemTemplateLoader = new ItemTemplateLoader();
            __itemTemplateLoader.parentValues = new object[] { __dataTemplate1, __ExtendedCollectionView0, @root, this };
            __itemTemplateLoader.root = this;
            __dataTemplate1.LoadTemplate = new global::System.Func<object>(__itemTemplateLoader.LoadDataTemplate);
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.ItemsView.ItemTemplateProperty, __dataTemplate1);

            var __Label6 = new Microsoft.Maui.Controls.Label();
            var __ContentView0 = new Microsoft.Maui.Controls.ContentView();
            var __StackLayout0 = new Microsoft.Maui.Controls.StackLayout();
            __ContentView0.SetValue(Microsoft.Maui.Controls.View.MarginProperty, new Microsoft.Maui.Thickness(0.0, 40.0));
            __ContentView0.SetValue(Microsoft.Maui.Controls.ContentView.ContentProperty, __Label6);
            __StackLayout0.Children.Add(__ContentView0);
            __ExtendedCollectionView0.SetValue(Microsoft.Maui.Controls.StructuredItemsView.FooterProperty, __StackLayout0);

            @root.Children.Add(__ExtendedCollectionView0);
            /*
            AutomationId="AddWkpgButton"
            AbsoluteLayout.LayoutBounds="0.94, 0.96, -1, -1"
            AbsoluteLayout.LayoutFlags="XProportional, YProportional"
            Button.CornerRadius="30"
            HeightRequest="60" WidthRequest="60"
            FontSize="30"
            */
            var __FontAwesomeButton0 = new global::ZalreTia.Forms.Controls.FontAwesomeButton();
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.Element.AutomationIdProperty, "AddWkpgButton");
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutBoundsProperty, new Microsoft.Maui.Graphics.Rect(0.94, 0.96, -1.0, -1.0));
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.AbsoluteLayout.LayoutFlagsProperty, Microsoft.Maui.Layouts.AbsoluteLayoutFlags.PositionProportional);
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.Button.TextProperty, ZalreTia.ViewModel.Common.Icon.FA_plus);
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.Button.CornerRadiusProperty, 30);
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.VisualElement.HeightRequestProperty, 60.0);
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.VisualElement.WidthRequestProperty, 60.0);
            __FontAwesomeButton0.SetValue(Microsoft.Maui.Controls.Button.FontSizeProperty, 30.0);
            __FontAwesomeButton0.TextColor = (Microsoft.Maui.Graphics.Color)FindStaticResource("white")!;
            __FontAwesomeButton0.BackgroundColor = (Microsoft.Maui.Graphics.Color)FindStaticResource("primary")!;
            __FontAwesomeButton0.SetBinding(Microsoft.Maui.Controls.VisualElement.IsVisibleProperty, new Microsoft.Maui.Controls.Binding()
            {
                Path = "IsReadOnly",
                Mode = Microsoft.Maui.Controls.BindingMode.OneWay,
                Converter = (Microsoft.Maui.Controls.IValueConverter?)FindStaticResource("cnvInverseBoolean"),
            });
            __FontAwesomeButton0.SetBinding(Microsoft.Maui.Controls.Button.CommandProperty, new Microsoft.Maui.Controls.Binding()
            {
                Path = "WorkPackagesPageViewModel.NewWorkPackageCommand",
                Mode = Microsoft.Maui.Controls.BindingMode.OneWay,
            });
            @root.Children.Add(__FontAwesomeButton0);
            this.Content = @root;
        }
    }
}
