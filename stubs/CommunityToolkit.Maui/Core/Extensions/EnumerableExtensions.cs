// Stand-in for CommunityToolkit.Maui.Core's ToObservableCollection extension (package CommunityToolkit.Maui), written for this build.
using System.Collections.ObjectModel;

namespace CommunityToolkit.Maui.Core.Extensions;

public static class EnumerableExtensions
{
    /// <summary>Copies the items, in order, into a new ObservableCollection.</summary>
    public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source)
    {
        ArgumentNullException.ThrowIfNull(source);
        return new ObservableCollection<T>(source);
    }
}
