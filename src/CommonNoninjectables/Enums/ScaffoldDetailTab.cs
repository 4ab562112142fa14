/*
 * Scaffold detail tabs; Details is zero and the default tab value.
 */
namespace ZalreTia.CommonNoninjectables.Enums;

public enum ScaffoldDetailTab
{
    Details,
    StandingMaterial
}
