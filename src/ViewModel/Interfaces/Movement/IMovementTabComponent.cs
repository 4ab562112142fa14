namespace ZalreTia.ViewModel.Interfaces.Movement;

/// <summary>
/// Tab bar of the movement pages: metadata and articles.
/// </summary>
public interface IMovementTabComponent : ITabComponent
{
}
