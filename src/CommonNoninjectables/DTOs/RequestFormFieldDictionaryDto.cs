/*
 * Describes one request-form field: its id, display name and the database column it maps to, flags
 * saying whether its name, each of three workflow settings and its mandatory state may be changed,
 * and a default criteria string.
 */
namespace ZalreTia.CommonNoninjectables.DTOs
{
    public class RequestFormFieldDictionaryDto
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string DatabaseFieldName { get; set; }

        public bool IsNameChangeable { get; set; }

        public bool IsWorkflow1Changeable { get; set; }

        public bool IsWorkflow2Changeable { get; set; }

        public bool IsWorkflow3Changeable { get; set; }

        public bool IsMandatoryChangeable { get; set; }

        public string DefaultCriteria { get; set; }

    }
}
