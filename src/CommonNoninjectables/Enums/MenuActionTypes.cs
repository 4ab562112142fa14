/*
 * Menu action kinds; None is zero and so the default value.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum MenuActionTypes
{
    None,
    PrivacyPolicy,
    Feedback,
    ViewLog,
    SettingsPage,
    About,
    Help,
    JobsiteChange
}
