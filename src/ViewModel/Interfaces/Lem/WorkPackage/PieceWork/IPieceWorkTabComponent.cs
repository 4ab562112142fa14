/*
 * A piece-work tab variant whose accessibility refresh takes a list of AccessoryViewModel items.
 */
using ZalreTia.ViewModel.LEM.PieceWork.PieceWorkListPage;
using System.Collections.Generic;
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.PieceWork;

public interface IPieceWorkTabComponent : ITabComponent
{
    void RefreshTabsAccessibility(List<AccessoryViewModel> accessoryViewModelList);
}
