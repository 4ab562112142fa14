/*
 * Reset that takes a MobileAppFactoryResetReason, plus two parameterless reset variants.
 */
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Interfaces.Services;

public interface IAppService
{
    Task Reset(MobileAppFactoryResetReason factoryResetReason);
    Task ResetAppCompatibilityVersionChanged();
    Task ResetAppNewVersionDetected();
}
