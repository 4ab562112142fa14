/*
 * Display model for one scaffold search result, adding description, area and project names to
 * PairViewModel.
 */
using ZalreTia.ViewModel.Common;

namespace ZalreTia.ViewModel.Scaffold.ScaffoldSearchPage
{
    public class ScaffoldViewModel : PairViewModel
    {
        public string Description { get; set; }

        public string AreaName { get; set; }

        public string ProjectName { get; set; }
    }
}
