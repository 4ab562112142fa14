/*
 * A gallery group identified by Id that holds ImageInfo items, with flags for content and
 * empty-header visibility.
 */
using ZalreTia.CommonNoninjectables.Classes;

namespace ZalreTia.ViewModel.Interfaces;

public interface IGalleryGrouping
{
    public string Id { get; set; }
    public List<ImageInfo> Images { get; set; }
    public bool IsContentVisible { get; set; }
    public bool IsEmptyHeaderVisible { get; set; }
}
