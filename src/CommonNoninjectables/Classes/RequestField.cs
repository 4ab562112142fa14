namespace ZalreTia.CommonNoninjectables.Classes
{
    /// <summary>
    /// State of one request form field as the jobsite's criteria set it.
    /// </summary>
    public class RequestField
    {
        public RequestField(string name, bool isMandatory)
        {
            Name = name;
            IsMandatory = isMandatory;
        }

        public string Name { get; }
        public bool IsMandatory { get; }
    }
}
