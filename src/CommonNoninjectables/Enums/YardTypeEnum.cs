namespace ZalreTia.CommonNoninjectables.Enums;

public enum YardTypeEnum
{
    /// <summary>
    /// Single yard type with the fixed value 10000001; the default value 0 matches nothing.
    /// </summary>
    StandingScaffolds = 10000001
}
