namespace ZalreTia.ViewModel.Interfaces;

/// <summary>
/// Marks a component that is neither a page nor a page view model but may still pass objects to
/// pages through the navigation bucket.
/// </summary>
public interface INavigable
{
}
