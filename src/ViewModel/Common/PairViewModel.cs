namespace ZalreTia.ViewModel.Common
{
    /// <summary>
    /// Id and label pair for bindable lists; only Label raises change notifications.
    /// </summary>
    public class PairViewModel : ViewModelBase
    {
        /// <summary>
        /// Unique id of the pair
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Label which is  displayed 
        /// </summary>
        private string _label;

        public string Label
        {
            get
            {
                return _label;
            }
            set
            {
                this.SetProperty(ref _label, value);
            }
        }

        /// <summary>
        /// Plain property, so changing it does not notify bindings.
        /// </summary>
        public bool IsDeleted { get; set; }
    }
}
