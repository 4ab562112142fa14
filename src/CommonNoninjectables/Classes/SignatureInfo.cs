namespace ZalreTia.CommonNoninjectables.Classes
{
    /// <summary>
    /// One entry of a signature index file: the owner's id and the path of its signature image.
    /// </summary>
    public class SignatureInfo
    {
        public SignatureInfo(string id, string filePath = null)
        {
            Id = id;
            FilePath = filePath;
        }

        public string Id { get; private set; }

        public string FilePath { get; private set; }

        /// <summary>
        /// Points the entry at the owner's new id, e.g. the server id after an upload.
        /// </summary>
        public void UpdateId(string id)
        {
            Id = id;
        }
    }
}
