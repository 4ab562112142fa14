/*
 * Base contract for tabbed view models: a TabViewModel list and settable visibility.
 */
using ZalreTia.ViewModel.Common;
using System.Collections.Generic;

namespace ZalreTia.ViewModel.Interfaces;

public interface ITabComponent
{
    List<TabViewModel> Tabs { get; }
    bool TabsAreVisible { get; set; }
}
