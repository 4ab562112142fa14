/*
 * Holds a shared string constant for the unit name used for counted items.
 */
namespace ZalreTia.ViewModel.Common
{
    public class Consts
    {
        public const string MeasurementUnit_pieces = "pieces";
    }
}
