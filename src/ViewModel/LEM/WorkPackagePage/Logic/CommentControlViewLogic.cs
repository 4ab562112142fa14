/*
 * Maps page state to the comment box: editable unless the page is read-only, with its text taken
 * from the work description.
 */
using ZalreTia.Interfaces.Data;
using ZalreTia.ViewModel.Enums;
using ZalreTia.ViewModel.Interfaces.Lem.WorkPackage.Logic;

namespace ZalreTia.ViewModel.LEM.WorkPackagePage.Logic;

public class CommentControlViewLogic : ICommentControlViewLogic
{
    public bool GetControlIsEnabled(WorkPackagePageState pageState)
    {
        return pageState.PageMode != PageMode.ReadOnly;
    }

    public string GetControlValue(WorkPackagePageState pageState)
    {
        return pageState.WorkDescription;
    }
}
