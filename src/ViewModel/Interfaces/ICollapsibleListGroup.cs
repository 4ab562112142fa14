/*
 * A named, non-generic list group with a settable IsExpanded flag.
 */
using System.Collections;

namespace ZalreTia.ViewModel.Interfaces;

public interface ICollapsibleListGroup : IList, ICollection, IEnumerable
{
    string Name { get; }
    bool IsExpanded { get; set; }
}
