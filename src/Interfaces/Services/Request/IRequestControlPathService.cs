/*
 * Change-propagation path for request controls: whether a control may propagate, clearing, and
 * mapping a sender field to its change source.
 */
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Request.Controls;

namespace ZalreTia.Interfaces.Services.Request;

public interface IRequestControlPathService
{
    bool IsNew { get; }
    bool CanPropagate(IRequestControl thisControl);
    void Clear();
    RequestFormDatabaseField GetChangeSource(RequestFormDatabaseField sender);
}
