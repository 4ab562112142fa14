/*
 * One tab with an index, icon, command and automation id on top of the labelled pair. IsEnabled
 * starts true and notifies bindings when it changes.
 */
using ZalreTia.ViewModel.Common;
using System.Windows.Input;

namespace ZalreTia.ViewModel.Common
{
    public class TabViewModel : PairViewModel
    {
        public int Index { get; set; }
        public string Icon { get; set; }
        public ICommand Command { get; set; }
        public string LabelAutomationId { get; set; }

        private bool _isEnabled = true;

        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                this.SetProperty(ref _isEnabled, value);
            }
        }
    }
}
