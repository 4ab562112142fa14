/*
 * Carries a dated shift record with weather, an optional temperature, comments, a team id, a
 * numeric label and a mobile id.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class LemModelDto : BaseModelDto
    {
        public bool NightShift { get; set; }
        public DateTime Date { get; set; }
        public string Weather { get; set; }
        public int? Temperature { get; set; }
        public string Comments { get; set; }
        public long? TeamId { get; set; }
        public long Label { get; set; }
        public long? MobileId { get; set; }
    }
}
