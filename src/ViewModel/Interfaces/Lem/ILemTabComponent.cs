using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Interfaces.Lem;

public interface ILemTabComponent : ITabComponent
{
    void RefreshTabsAccessibility();
}
