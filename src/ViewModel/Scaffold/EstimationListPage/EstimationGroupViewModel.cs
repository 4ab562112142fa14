/*
 * Holds a group of estimation view models in an observable range collection and carries the
 * requisition label that names the group.
 */
using AutoMapper;
using GalaSoft.MvvmLight.Command;
using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.DataServices;
using ZalreTia.Interfaces.Helpers;
using ZalreTia.Interfaces.Managers;
using ZalreTia.ViewModel.Common;
using ZalreTia.ViewModel.Interfaces;
using ZalreTia.ViewModel.Scaffold.ScaffoldDetailPage;
using ZalreTia.ViewModel.Scaffold.ScaffoldSearchPage;
using ZalreTia.Interfaces.Services;
using ZalreTia.CommonNoninjectables.Models;
using Microsoft.Maui.Controls;
using CommunityToolkit.Maui.Views;

namespace ZalreTia.ViewModel.Scaffold.EstimationListPage
{
    public class EstimationGroupViewModel : ObservableCollectionRange<EstimationViewModel>
    {
        /// <summary>
        /// A plain auto-property, so changing it after binding raises no property change
        /// notification.
        /// </summary>
        public String RequisitionLabel { get; set; }
    }
}
