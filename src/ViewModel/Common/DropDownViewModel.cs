/*
 * A pair item with an optional description that is shown only when it holds text.
 */
namespace ZalreTia.ViewModel.Common
{
    public class DropDownViewModel : PairViewModel
    {
        public string Description { get; set; }
        public bool DescriptionIsVisible
        {
            get { return !string.IsNullOrEmpty(Description); }
        }
    }
}
