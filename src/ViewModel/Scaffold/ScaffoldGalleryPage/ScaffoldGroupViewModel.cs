/*
 * Bindable view model for one gallery group, holding its image list, its visibility flags and the
 * description, area and project texts. HasImages, HasNoImages and ImagesCount are derived from
 * Images and have no backing fields.
 */
using System.Collections.Generic;
using System.Linq;
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;

namespace ZalreTia.ViewModel.Scaffold.ScaffoldGalleryPage
{
    public class ScaffoldGroupViewModel : PairViewModel, IGalleryGrouping
    {
        private List<ImageInfo> _images;
        private bool _isContentVisible;
        private bool _isHeaderVisible;
        private string _description;
        private string _areaName;
        private string _projectName;

        public List<ImageInfo> Images
        {
            get { return _images; }
            set
            {
                SetProperty(ref _images, value);
                // The HasImages and HasNoImages changes are raised only when a non-null list is
                // assigned. Assigning null updates Images alone.
                if (value is not null)
                {
                    OnPropertyChanged(nameof(HasNoImages));
                    OnPropertyChanged(nameof(HasImages));
                }
            }
        }

        public bool IsContentVisible
        {
            get => _isContentVisible;
            set => SetProperty(ref _isContentVisible, value);
        }

        public bool IsEmptyHeaderVisible
        {
            get => _isHeaderVisible;
            set => SetProperty(ref _isHeaderVisible, value);
        }

        public string Description
        {
            get => _description;
            set => SetProperty(ref _description, value);
        }

        public string AreaName
        {
            get => _areaName;
            set => SetProperty(ref _areaName, value);
        }

        public string ProjectName
        {
            get => _projectName;
            set => SetProperty(ref _projectName, value);
        }

        /// <summary>
        /// A null list and an empty list both count as having no images, and ImagesCount gives 0
        /// for null.
        /// </summary>
        public bool HasNoImages => Images == null || !Images.Any();
        public bool HasImages => !HasNoImages;
        public int ImagesCount => Images?.Count ?? 0;
    }
}
