/*
 * Serializable toggle state whose IsVisible starts as true unless it is set otherwise.
 */
namespace ZalreTia.CommonNoninjectables.DTOs;

[Serializable]
public class SwitchDto : AbstractBaseDto
{
    public bool IsToggled { get; set; }
    public bool IsVisible { get; set; } = true;
}
