using ZalreTia.CommonNoninjectables.DTOs;

namespace ZalreTia.Interfaces.Request.Logic;

/// <summary>
/// Shared helper the control logic classes use to build their DTOs.
/// </summary>
public interface IRequestLogicHelper
{
    /// <summary>
    /// Generic update method which used for updating DTOs in the Logic classes.
    /// It wraps all update methods to separate object to provide updating via functional programming.
    /// After call EnsureInitialized method which initializes Dependents and Validation Rules
    /// Should use primary constructor to initialize DTO class
    /// </summary>
    /// <typeparam name="T">requires extends from AbstractBaseDto</typeparam>
    /// <param name="dto">requires new instance of DTO</param>
    /// <param name="func">update method in the Logic class</param>
    /// <example>return _requestLogicHelper.Update(new MultiSwitchDto(this.AutomationId), AssignValue);</example>
    T Update<T>(T dto, Func<T, T> func) where T : AbstractBaseDto;
}
