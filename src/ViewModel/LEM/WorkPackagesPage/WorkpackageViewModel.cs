/*
 * Presents one entry in the work package list by reading its labels from a WorkPackageListItemDto
 * and holding its workers in a range-capable observable collection. TotalHours and Workers raise
 * change notifications through SetProperty, while the movement, read-only and sync flags are plain
 * properties that raise none.
 */
using System.Linq;
using System.Collections.Generic;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.LEM.WorkPackagesPage
{
    public class WorkPackageViewModel : ViewModelBase
    {
        private readonly WorkPackageListItemDto? _workPackageDto;
        private double _totalHours;
        private ObservableCollectionRange<WorkerViewModel>? _workers;
        
        public WorkPackageViewModel(WorkPackageListItemDto? workPackageDto, List<WorkerViewModel>? workerViewModelList)
        {
            _workPackageDto = workPackageDto;
            Workers = new ObservableCollectionRange<WorkerViewModel>();

            // A null worker list leaves Workers empty rather than null.
            if (workerViewModelList != null)
            {
                // Workers are added in FullName order, sorted with the default string comparer.
                Workers.AddRange(workerViewModelList.OrderBy(x => x.FullName));
            }
        }

        /// <summary>
        /// Null when there is no DTO, so IsLocalOnly below is false in that case.
        /// </summary>
        public string Id => _workPackageDto?.WorkPackageId;

        public string ScaffoldLabel => _workPackageDto?.Scaffold ?? string.Empty;
        
        public string Label => _workPackageDto?.WorkType ?? string.Empty;

        /// <summary>
        /// This tests only for null, so a Scaffold value of "" still counts as productive.
        /// </summary>
        public bool IsProductive => _workPackageDto?.Scaffold != null;

        /// <summary>
        /// With WorkType "Erect" and Scaffold "S12" this gives "Erect - S12"; with no scaffold it
        /// gives "Erect", and with no DTO it gives "".
        /// </summary>
        public string? LabelToDisplay => $"{Label}{(IsProductive ? " - " + ScaffoldLabel : "")}";

        public double TotalHours
        {
            get => _totalHours;
            set => SetProperty(ref _totalHours, value);
        }

        public ObservableCollectionRange<WorkerViewModel>? Workers
        {
            get => _workers;
            set => SetProperty(ref _workers, value);
        }

        public bool IsNewMovementPossible { get; set; }

        public bool HasMovement { get; set; }
        
        public string? MovementType { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsPreparedToSync { get; set; }

        public bool IsLocalOnly => Id?.StartsWith("_") == true;
    }
}
