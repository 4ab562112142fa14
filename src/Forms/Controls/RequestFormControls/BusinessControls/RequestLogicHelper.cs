using Force.DeepCloner;

using ZalreTia.CommonNoninjectables.DTOs;
using ZalreTia.CommonNoninjectables.Extensions;
using ZalreTia.Interfaces.Request.Logic;

namespace ZalreTia.Forms.Controls.RequestFormControls.BusinessControls;

/// <summary>
/// Represents a helper for handling logic in Request forms, such as value comparison and updates.
/// </summary>
public class RequestLogicHelper : IRequestLogicHelper
{
    /// <summary>
    /// Runs the change on a deep copy and marks the result dirty when the copy no longer matches
    /// the original.
    /// </summary>
    public T Update<T>(T dto, Func<T, T> func)
        where T : AbstractBaseDto
    {
        var oldDto = dto.DeepClone();
        var newDto = func(oldDto);
        // The comparison uses the clone passed to func, so mutations made in place by func are
        // what mark the dto dirty.
        newDto.IsDirty = !dto.CompareObjects(oldDto);
        return newDto;
    }
}
