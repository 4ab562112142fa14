/*
 * Pairs a jobsite identifier with its label, both as strings.
 */
namespace ZalreTia.CommonNoninjectables.Classes
{
    public class JobsitesInfo
    {
        public string Id { get; set; }
        public string Label { get; set; }
    }
}
