namespace ZalreTia.Interfaces.Managers;

/// <summary>
/// Marks a class whose public members make up the named interface, which is kept in step with it.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class GenerateInterfaceAttribute : Attribute
{
    public GenerateInterfaceAttribute(Type interfaceType, string className)
    {
        InterfaceType = interfaceType;
        ClassName = className;
    }

    public Type InterfaceType { get; }
    public string ClassName { get; }
}
