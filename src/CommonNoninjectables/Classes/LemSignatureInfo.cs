/*
 * A SignatureInfo tagged with a LemSignatureType. Unlike InspectionSignatureInfo, the type has a
 * public setter, so it can change after construction.
 */
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.CommonNoninjectables.Classes
{
    public class LemSignatureInfo : SignatureInfo
    {
        public LemSignatureInfo(string id, LemSignatureType type, string filePath = null) : base(id, filePath)
        {
            LemSignatureType = type;
        }

        public LemSignatureType LemSignatureType { get; set; }
    }
}
