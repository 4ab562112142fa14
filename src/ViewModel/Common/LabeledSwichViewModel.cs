/*
 * A pair item holding a switch value and whether it can be changed; both setters go through the
 * inherited SetProperty helper.
 */
namespace ZalreTia.ViewModel.Common
{
    public class LabeledSwichViewModel : PairViewModel
    {
        private bool _value;
        public bool Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        private bool _isEnabled;
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetProperty(ref _isEnabled, value); }
        }
    }
}
