/*
 * Declares a page view model whose asynchronous OnLoading receives a
 * TimeRecordingTabPageViewModel.
 */
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.LEM.WeatherPage {
    public interface IWeatherPageViewModel {
        Task OnLoading( TimeRecordingTabPageViewModel timeRecordingTabPageViewModel );
    }
}
