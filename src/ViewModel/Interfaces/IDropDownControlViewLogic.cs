using System.Collections.Generic;

namespace ZalreTia.ViewModel.Interfaces;

/// <summary>
///     Includes basic methods that can later used to generalize <see cref="DropDownControl"/> properties and make those
///     methods avaiable not only to specific page, but be inherited by any viewmodel which wants to implement <see cref="DropDownControl"/>
///     using specific logic.
/// </summary>
/// <typeparam name="TViewModel"><see cref="DropDownControlBindableProperties"/></typeparam>
public interface IDropDownControlViewLogic<TViewModel, in TPageState>
{
    /// <summary>
    /// Each member reads only the page state, so the control can be fully rebuilt from the state
    /// after any change.
    /// </summary>
    List<TViewModel> GetControlSourceData(TPageState pageState);
    TViewModel GetControlSelectedItem(TPageState pageState);
    bool GetControlIsVisible(TPageState pageState);
    bool GetControlIsEnabled(TPageState pageState);
    bool GetControlIsMandatory(TPageState pageState);
}
