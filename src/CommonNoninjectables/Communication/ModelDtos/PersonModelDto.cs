/*
 * Describes a person with first and last name, contact text, and separate active, inspector,
 * worker and requestor flags that can be combined.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class PersonModelDto : BaseModelDto
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public bool IsActive { get; set; }
        public bool IsInspector { get; set; }
        public bool IsWorker { get; set; }
        public bool IsRequestor { get; set; }
        public string ContactInformation { get; set; }
    }
}
