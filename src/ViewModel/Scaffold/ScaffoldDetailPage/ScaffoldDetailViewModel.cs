/*
 * Immutable label and value pair for a detail row; a null or empty detail becomes "-", so Detail
 * is never empty.
 */
namespace ZalreTia.ViewModel.Scaffold.ScaffoldDetailPage
{
    public class ScaffoldDetailViewModel
    {
        public ScaffoldDetailViewModel(string label, string detail)
        {
            Label = label;
            Detail = string.IsNullOrEmpty(detail) ? "-" : detail;
        }

        public string Label { get; }

        public string Detail { get; }
    }
}
