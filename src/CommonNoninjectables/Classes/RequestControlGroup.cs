using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.CommonNoninjectables.Classes
{
    /// <summary>
    /// One group of a request form template with the fields it shows, in order.
    /// </summary>
    public class RequestControlGroup
    {
        public string GroupName { get; set; }
        public List<RequestControl> RequestFormDatabaseFieldList { get; set; }
    }

    /// <summary>
    /// One field of a request form group and its label.
    /// </summary>
    public class RequestControl
    {
        public RequestFormDatabaseField RequestFormDatabaseField { get; set; }
        public string Label { get; set; }
    }
}
