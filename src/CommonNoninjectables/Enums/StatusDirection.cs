namespace ZalreTia.CommonNoninjectables.Enums;

/// <summary>
/// None is -1, Next is 1 and Previous is 3; the default value 0 matches no member.
/// </summary>
public enum StatusDirection
{
    None = -1,
    Next = 1,
    Previous = 3
}
