/*
 * Serializable settings holder with a single flag, XrAppFunctionalityVisible.
 */
namespace ZalreTia.CommonNoninjectables.DTOs;

[Serializable]
public class WebConfigSettingsDto
{
    public bool XrAppFunctionalityVisible { get; set; }
}
