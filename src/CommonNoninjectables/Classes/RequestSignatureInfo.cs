namespace ZalreTia.CommonNoninjectables.Classes
{
    /// <summary>
    /// Signature file info of a request, with the label of the workflow step it was signed for.
    /// </summary>
    public class RequestSignatureInfo : SignatureInfo
    {
        public RequestSignatureInfo(string id, string filePath, string fileLabel) : base(id, filePath)
        {
            FileLabel = fileLabel;
        }

        public string FileLabel { get; }

        public bool IsUploaded { get; set; }

        public void MarkAsUploaded()
        {
            IsUploaded = true;
        }
    }
}
