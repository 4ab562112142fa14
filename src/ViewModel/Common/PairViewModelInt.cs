namespace ZalreTia.ViewModel.Common
{
    /// <summary>
    /// Pair view model which uses integer for id.
    /// </summary>
    public class PairViewModelInt : ViewModelBase
    {
        /// <summary>
        /// Unique integer id of the pair
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Label which is displayed 
        /// </summary>
        public string Label { get; set; }
    }
}
