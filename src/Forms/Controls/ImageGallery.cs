/*
 * Builds a scrolling thumbnail gallery from image lists, either as one flat block or as a header
 * plus a block for each group item. Setting ItemsSource, or Width becoming positive, rebuilds
 * _mainLayout from scratch; each block is a vertical ContentLayout of horizontal rows, with column
 * count and thumbnail size derived from Width, ThumbnailSize and Spacing. Thumbnails are placed
 * starting from the last list element, carry a date parsed from the file name, and are dimmed over
 * an upload icon when uploaded. Group items raising PropertyChanged toggle their block's
 * visibility in place, and ScrollToItem scrolls to the header with a matching Id.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using System.Collections;
using System.Windows.Input;
using System.Linq;
using ZalreTia.CommonNoninjectables.Classes;
using System.IO;
using ZalreTia.Interfaces.Helpers;
using ServiceLocator = CommonServiceLocator.ServiceLocator;
using ZalreTia.ViewModel.Common;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.ViewModel.Interfaces;
using System.ComponentModel;
using CommunityToolkit.Maui.Core.Extensions;
using Microsoft.Maui.ApplicationModel;
using ZalreTia.Forms.Controls;
using System.Globalization;
using Microsoft.Maui.Graphics;

namespace ZalreTia.Forms.Controls
{
    /// <summary>
    /// The ScrollView's Content is always _mainLayout; every rebuild clears and refills it rather
    /// than creating a new root.
    /// </summary>
    public class ImageGallery : ScrollView
    {
        private readonly IFileHelper _fileHelper;
        /// <summary>
        /// Root vertical stack holding, in order, the header and content blocks and a trailing
        /// footer spacer.
        /// </summary>
        private readonly StackLayout _mainLayout;

        /// <summary>
        /// _headerLayout, _contentLayout and _rowLayout hold the block currently being built; each
        /// is overwritten for the next group, so a helper that appends to one must run after the
        /// helper that creates it.
        /// </summary>
        private StackLayout _headerLayout;
        private StackLayout _contentLayout;
        private StackLayout _rowLayout;
        /// <summary>
        /// Thumbnails per row, recomputed from Width; while it is zero or below,
        /// AddImageToProperCell places no images.
        /// </summary>
        private int _columnsCount;
        private bool _isHideChanging = false;
        /// <summary>
        /// Keeps the old ItemsSource value from a change that arrived while Width was not positive,
        /// so the rebuild triggered by Width can unsubscribe that list's items.
        /// </summary>
        private object _oldItemsSourceObject = null;

        public ImageGallery()
        {
            _fileHelper = ServiceLocator.Current.GetInstance<IFileHelper>();

            _mainLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            // Has an effect only once Width is positive; PrepareContentLayout recalculates again
            // before each block.
            CalculateColumnsCount();
        }

        public IList<string> ItemsSource
        {
            get
            {
                return (IList<string>)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }

        public GalleryThumbnailSizes ThumbnailSize
        {
            get
            {
                return (GalleryThumbnailSizes)GetValue(ThumbnailSizeProperty);
            }
            set
            {
                SetValue(ThumbnailSizeProperty, value);
            }
        }

        public double Spacing
        {
            get
            {
                return (double)GetValue(SpacingProperty);
            }
            set
            {
                SetValue(SpacingProperty, value);
            }
        }

        public bool HideUploaded
        {
            get
            {
                return (bool)GetValue(HideUploadedProperty);
            }

            set
            {
                SetValue(HideUploadedProperty, value);
            }
        }

        public ICommand OpenPictureCommand
        {
            get
            {
                return (ICommand)GetValue(OpenPictureCommandProperty);
            }

            set
            {
                SetValue(OpenPictureCommandProperty, value);
            }
        }

        public ICommand DeletePictureCommand
        {
            get
            {
                return (ICommand)GetValue(DeletePictureCommandProperty);
            }

            set
            {
                SetValue(DeletePictureCommandProperty, value);
            }
        }

        public DataTemplate GroupHeaderTemplate
        {
            get
            {
                return (DataTemplate)GetValue(GroupHeaderTemplateProperty);
            }
            set
            {
                SetValue(GroupHeaderTemplateProperty, value);
            }
        }

        public ICommand HeaderTappedCommand
        {
            get
            {
                return (ICommand)GetValue(HeaderTappedCommandProperty);
            }

            set
            {
                SetValue(HeaderTappedCommandProperty, value);
            }
        }

        public ICommand LongPressingPictureCommand
        {
            get
            {
                return (ICommand)GetValue(LongPressingPictureCommandProperty);
            }

            set
            {
                SetValue(LongPressingPictureCommandProperty, value);
            }
        }

        public ScrollToItem ScrollToItem
        {
            get
            {
                return (ScrollToItem)GetValue(ScrollToItemProperty);
            }

            set
            {
                SetValue(ScrollToItemProperty, value);
            }
        }

        /// <summary>
        /// Every set triggers ItemsSourceChanged, which either rebuilds the whole gallery or, with
        /// no positive Width yet, just records the old value.
        /// </summary>
        public static BindableProperty ItemsSourceProperty = BindableProperty.Create(propertyName: "ItemsSource", typeof(IList), typeof(ImageGallery), null, propertyChanged: (bindableObject, oldValue, newValue) =>
        {
            var imageGallery = (ImageGallery)bindableObject;
            imageGallery.ItemsSourceChanged(oldValue, newValue);
        });

        /// <summary>
        /// Changing the size recomputes _columnsCount only; existing thumbnails are not rebuilt
        /// until the next ItemsSource or Width change.
        /// </summary>
        public static BindableProperty ThumbnailSizeProperty = BindableProperty.Create(propertyName: "ThumbnailSize", typeof(GalleryThumbnailSizes), typeof(ImageGallery), GalleryThumbnailSizes.Medium, propertyChanged: (bindableObject, oldValue, newValue) =>
        {
            ((ImageGallery)bindableObject).CalculateColumnsCount();
        });

        /// <summary>
        /// Defaults to true, so grouped galleries show only images not yet uploaded unless this is
        /// turned off.
        /// </summary>
        public static BindableProperty HideUploadedProperty = BindableProperty.Create(propertyName: "HideUploaded", typeof(bool), typeof(ImageGallery), true, propertyChanged: (bindableObject, oldValue, newValue) =>
        {
            ((ImageGallery)bindableObject)._isHideChanging = true;
        });

        /// <summary>
        /// Default gap of 2 between thumbnails and between the blocks of _mainLayout.
        /// </summary>
        public static BindableProperty SpacingProperty = BindableProperty.Create(propertyName: "Spacing", typeof(double), typeof(ImageGallery), 2d);

        public static BindableProperty OpenPictureCommandProperty = BindableProperty.Create(propertyName: "OpenPictureCommand", typeof(ICommand), typeof(ImageGallery));

        public static BindableProperty DeletePictureCommandProperty = BindableProperty.Create(propertyName: "DeletePictureCommand", typeof(ICommand), typeof(ImageGallery));

        public static BindableProperty GroupHeaderTemplateProperty = BindableProperty.Create(propertyName: "GroupHeaderTemplate", typeof(DataTemplate), typeof(ImageGallery));

        public static BindableProperty HeaderTappedCommandProperty = BindableProperty.Create(propertyName: "HeaderTappedCommand", typeof(ICommand), typeof(ImageGallery));

        public static BindableProperty LongPressingPictureCommandProperty = BindableProperty.Create(propertyName: "LongPressingPictureCommand", typeof(ICommand), typeof(ImageGallery));

        /// <summary>
        /// Each new value scrolls to the header whose Id matches the value's item, if that header
        /// has been built.
        /// </summary>
        public static BindableProperty ScrollToItemProperty = BindableProperty.Create(propertyName: "ScrollToItem", typeof(ScrollToItem), typeof(ImageGallery), null, propertyChanged: (bindableObject, oldValue, newValue) =>
        {
            var imageGallery = (ImageGallery)bindableObject;
            imageGallery.ScrollToItemChanged(newValue);
        });

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // A positive width is what makes a rebuild possible, so a width change replays the
            // last ItemsSource change with the stored old value.
            if (propertyName == "Width")
            {
                if (Width > 0)
                {
                    ItemsSourceChanged(_oldItemsSourceObject, GetValue(ItemsSourceProperty));
                }
            }
            base.OnPropertyChanged(propertyName);
        }

        private void ItemsSourceChanged(object oldObject, object newObject)
        {
            // Without a width the column count and thumbnail size can't be computed, so building
            // is deferred until OnPropertyChanged sees a positive Width.
            if (Width <= 0)
            {
                _oldItemsSourceObject = oldObject;
                return;
            }

            _mainLayout.Children.Clear();
            _mainLayout.Spacing = Spacing;

            // The order of checks matters: a List of ImageInfo is also an IList, so testing the
            // typed list first keeps flat lists out of the grouped path.
            if (newObject is IList<ImageInfo> pictures)
            {
                CreateSimpleGallery(pictures);
            }
            else if (newObject is IList items)
            {
                CreateGroupedGallery(items, oldObject);
            }
            AddFooter();
            // Setting null first makes the next assignment a real change of Content even though
            // _mainLayout is the same instance as before.
            Content = null;
            Content = _mainLayout;

            _isHideChanging = false;
        }

        private void CreateSimpleGallery(IList<ImageInfo> imagesPathList)
        {
            // Flat lists are shown without HideUploaded filtering and without a header or Id.
            PrepareContentLayout(imagesPathList);

            _mainLayout.Children.Add(_contentLayout);
        }

        private void CreateGroupedGallery(IList itemsSource, object oldObject)
        {
            if (itemsSource is null)
                return;

            // Unsubscribing before subscribing keeps each item at one handler across repeated
            // rebuilds. A second handler would run the same visibility update twice.
            // Items of a replaced list stop updating this gallery.
            if (oldObject is IList oldItems && oldObject != itemsSource)
                foreach (var oldItem in oldItems.OfType<INotifyPropertyChanged>())
                    oldItem.PropertyChanged -= OnVisibleChanged;
            // Subscriptions made here let OnVisibleChanged show or hide a group's block without
            // rebuilding the gallery.
            ReattachHeaderVisibleChangeEvent(itemsSource);

            // The foreach casts every element to PairViewModel; only those that also implement
            // IGalleryGrouping produce a header and a content block, the rest are skipped.
            foreach (PairViewModel item in itemsSource)
            {
                if (item is not IGalleryGrouping group)
                    continue;

                var images = GetImagesToDisplay(group.Images);
                PrepareHeaderFromTemplate(item);
                // The block gets the item's Id so OnVisibleChanged can find it later, and starts
                // hidden when the group's IsContentVisible is false.
                PrepareContentLayout(images, group.IsContentVisible, item?.Id);

                _mainLayout.Children.Add(_headerLayout);
                _mainLayout.Children.Add(_contentLayout);
            }
        }

        private void PrepareHeaderFromTemplate(PairViewModel item)
        {
            // GroupHeaderTemplate must be set for grouped sources; a fresh view is created for
            // each group.
            var view = (View)GroupHeaderTemplate.CreateContent();

            // The header's Id matches the item's Id, which is how ScrollToItemChanged finds it.
            _headerLayout = new HeaderLayout
            {
                Id = item?.Id,
                Children =
                {
                    view
                },
                GestureRecognizers =
                {
                    new TapGestureRecognizer
                    {
                        Command = new Command(() => HeaderTappedCommand?.Execute(item?.Id))
                    }
                }
            };

            // The template view is bound to the group item itself, so header bindings resolve
            // against that PairViewModel.
            _ = (BindableObject)view is { } bindable ? bindable.BindingContext = item : null;
        }

        private void PrepareContentLayout(IList<ImageInfo> itemsSource, bool isVisible = true, string id = null)
        {
            // Refreshing the count here makes thumbnails follow the current Width and
            // ThumbnailSize.
            CalculateColumnsCount();

            _contentLayout = new ContentLayout
            {
                Id = id,
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                IsVisible = isVisible
            };

            if (itemsSource is not null && itemsSource.Count > 0)
            {
                var counter = 0;

                // Walks the list backwards while counter counts up from zero, so the last element
                // lands in the first cell; with 3 columns, elements 9, 8, 7 of ten fill row one
                // and element 0 sits alone in row four.
                for (var i = itemsSource.Count - 1; i > -1; i--)
                {
                    var image = itemsSource[i];
                    var picture = CreateImage(image);
                    AddImageToProperCell(picture, counter, image.IsUploaded, ExtractDateTimeFromFileName(image.FilePath));
                    counter++;
                }
            }
        }

        private bool IsAnyNotUploaded(List<ImageInfo> images)
        {
            return images.Any(x => !x.IsUploaded);
        }

        private List<ImageInfo> GetImagesToDisplay(List<ImageInfo> images)
        {
            if (images == null)
            {
                return new List<ImageInfo>();
            }

            // With HideUploaded on, only images whose IsUploaded is false remain; with it off,
            // every image is kept.
            return images.Where(x => !HideUploaded || (HideUploaded && !x.IsUploaded)).ToList();
        }

        private string ExtractDateTimeFromFileName(string path)
        {
            var dateTimeString = string.Empty;

            if (!string.IsNullOrEmpty(path))
            {
                string cleanFileName = _fileHelper.GetFileNameWithoutExtension(path);
                // Reads fixed positions of the extension-less name: characters 0-3 year, 4-5
                // month, 6-7 day, 9-10 hour and 11-12 minute, skipping character 8 and using zero
                // seconds; a shorter name or non-digits there make Substring or int.Parse throw.
                var dateTime = new DateTime(int.Parse(cleanFileName.Substring(0, 4)), int.Parse(cleanFileName.Substring(4, 2)), int.Parse(cleanFileName.Substring(6, 2)), int.Parse(cleanFileName.Substring(9, 2)), int.Parse(cleanFileName.Substring(11, 2)), 0);
                // Joins the current culture's short date and short time with three spaces; a null
                // or empty path yields an empty string.
                dateTimeString = dateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern) + "   " + dateTime.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern);
            }

            return dateTimeString;
        }

        private Microsoft.Maui.Controls.Image CreateImage(ImageInfo imageInfo)
        {
            // The thumbnail file, not the full image, is opened, and the lambda below hands back
            // this one stream.
            var fileStream = _fileHelper.OpenRead(imageInfo.ThumbnailFilePath);

            var image = new Microsoft.Maui.Controls.Image
            {
                AutomationId = "Image",
                Source = ImageSource.FromStream(() => fileStream),
                Aspect = Aspect.AspectFill,
                WidthRequest = GetImageSize(),
                HeightRequest = GetImageSize(),
                Margin = new Thickness(Spacing, Spacing, 0, 0),
            };

            image.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(() =>
                {
                    // Passes the ImageInfo of the tapped thumbnail, not its index.
                    OpenPictureCommand.Execute(imageInfo);
                })
            });

            return image;
        }

        private void AddImageToProperCell(Microsoft.Maui.Controls.Image image, double index, bool isUploaded, string imageDateInfo)
        {
            if (_columnsCount <= 0)
            {
                return;
            }

            // A new row starts whenever the cell index is a multiple of the column count; with 4
            // columns, indexes 0, 4 and 8 each open a row.
            if (index % _columnsCount == 0)
            {
                AddRowLayout();
            }

            // The gray, white and black resources are cast to Color further on, so they must exist
            // as colors.
            Application.Current.Resources.TryGetValue("gray", out var grayColor);
            Application.Current.Resources.TryGetValue("white", out var whiteColor);
            Application.Current.Resources.TryGetValue("black", out var blackColor);
            var container = new Grid();
            // One column and one row make all children overlap in the same cell, later ones drawn
            // above earlier ones: watermark, then image, then date label.
            container.ColumnDefinitions.Add(new ColumnDefinition());

            if (isUploaded)
                AppendWatermark(grayColor, container);

            container.RowDefinitions.Add(new RowDefinition());
            // At 0.3 opacity the uploaded image lets the watermark added beneath it show through.
            image.Opacity = isUploaded ? 0.3d : 1;
            container.Children.Add(image);
            AppendDateLabel(imageDateInfo, whiteColor, blackColor, container);

            _rowLayout.Children.Add(container);
        }

        private static void AppendDateLabel(string imageDateInfo, object whiteColor, object blackColor, Grid container)
        {
            var dateLabel = new Microsoft.Maui.Controls.Label
            {
                Text = imageDateInfo,
                BackgroundColor = (Microsoft.Maui.Graphics.Color)blackColor,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.End,
                Opacity = 0.6d,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Microsoft.Maui.Controls.Label)),
                TextColor = (Microsoft.Maui.Graphics.Color)whiteColor,
                Margin = new Thickness(0d, 0d, 0d, -1d)
            };

            container.Children.Add(dateLabel);
        }

        private void AppendWatermark(object grayColor, Grid container)
        {
            var watermark = new FontAwesomeLabel
            {
                HeightRequest = 80,
                WidthRequest = 80,
                FontSize = 40,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                IconAwesomeTag = Icon.FA_cloud_upload,
                Opacity = 0.5,
                TextColor = (Microsoft.Maui.Graphics.Color)grayColor
            };

            container.Children.Add(watermark);
        }

        private void AddRowLayout()
        {
            _rowLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };

            // The row is appended to the block being built, so _contentLayout must already be set.
            _contentLayout.Children.Add(_rowLayout);
        }

        private void CalculateColumnsCount()
        {
            if (Width > 0)
            {
                var widthScreenDivByThumbnailSize = Math.Floor(Width / Convert.ToDouble(ThumbnailSize));
                _columnsCount = Convert.ToInt32(widthScreenDivByThumbnailSize);
            }
        }

        private double GetImageSize()
        {
            if (Width <= 0)
            {
                return 0;
            }

            // Leaves room for columns + 1 gaps of Spacing and floors the share; with a width of
            // 400, 3 columns and Spacing 2, (400 - 8) / 3 = 130.67 gives 130.
            double imgSize = (Width - ((_columnsCount + 1) * Spacing)) / _columnsCount;
            return Math.Floor(imgSize);
        }

        private void ReattachHeaderVisibleChangeEvent(IList items)
        {
            foreach (var item in items)
            {

                if (item is INotifyPropertyChanged viewModel)
                {
                    // Removing before adding keeps one handler on an item that is already
                    // subscribed from an earlier rebuild.
                    viewModel.PropertyChanged -= OnVisibleChanged;
                    viewModel.PropertyChanged += OnVisibleChanged;
                }
            }
        }

        private void AddFooter()
        {
            // An empty 80-unit spacer after the last block, so the final row can scroll clear of
            // the bottom edge.
            _mainLayout.Children.Add(new StackLayout()
            {
                HeightRequest = 80,
            });
        }

        /// <summary>
        /// This runs for every property change raised by a group item, not only for visibility
        /// changes. Each notification sets the matching block's visibility from the item's
        /// IsContentVisible state.
        /// </summary>
        private void OnVisibleChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is PairViewModel header && header is IGalleryGrouping group)
            {
                // Searches only direct children of _mainLayout for the ContentLayout sharing the
                // item's Id; with no match the event changes nothing.
                var foundContentLayout = (ContentLayout)_mainLayout.Children
                    .FirstOrDefault(layout =>
                    {
                        return layout is ContentLayout contentLayout && contentLayout is not null && contentLayout.Id == header.Id;
                    });

                if (foundContentLayout is not null)
                {
                    // Items may raise events off the UI thread, so the visibility change is posted
                    // to the main thread, reading IsContentVisible when it runs.
                    MainThread.BeginInvokeOnMainThread(() => foundContentLayout.IsVisible = group.IsContentVisible);
                }
            }
        }

        private void ScrollToItemChanged(object newValue)
        {
            if (newValue is ScrollToItem scrollToItem && scrollToItem.Item is PairViewModel header)
            {
                // Looks up the built header by the item's Id; the custom Id hides Element.Id, so
                // the string Id set when building is compared.
                var headerLayout = (HeaderLayout)_mainLayout.Children
                   .FirstOrDefault(layout => layout is HeaderLayout customHeader && customHeader.Id == header.Id);

                if (headerLayout is not null)
                {
                    // Animated scroll started without awaiting; Position decides where the header
                    // ends up in the viewport.
                    ScrollToAsync(headerLayout, scrollToItem.Position, true);
                }
            }
        }
    }

    /// <summary>
    /// Marks a group header in _mainLayout and carries the group item's Id for scroll lookups.
    /// </summary>
    public class HeaderLayout : StackLayout
    {
        public new string Id { get; set; }
    }

    /// <summary>
    /// Marks a block of thumbnail rows and carries the group item's Id so its visibility can be
    /// toggled.
    /// </summary>
    public class ContentLayout : StackLayout
    {
        public new string Id { get; set; }
    }

    /// <summary>
    /// Groups an SKPaint and an SKPath in one object.
    /// </summary>
    public class LineInfo
    {
        public SkiaSharp.SKPaint Paint { get; set; }

        public SkiaSharp.SKPath Path { get; set; }
    }
}
