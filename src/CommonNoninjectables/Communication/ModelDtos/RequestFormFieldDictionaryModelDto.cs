/*
 * Describes a request form field: display name, database field name, and flags saying whether the
 * name, the mandatory setting and each workflow may be changed.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos
{
    public class RequestFormFieldDictionaryModelDto : BaseModelDto
    {
        public string Name { get; set; }
        public string DatabaseFieldName { get; set; }
        public bool IsNameChangeable { get; set; }
        public bool IsWorkflow1Changeable { get; set; }
        public bool IsWorkflow2Changeable { get; set; }
        public bool IsWorkflow3Changeable { get; set; }
        public bool IsMandatoryChangeable { get; set; }
    }
}
