/*
 * A SignatureInfo that also records which kind of inspection signature it is, fixed at
 * construction.
 */
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.CommonNoninjectables.Classes
{
    public class InspectionSignatureInfo : SignatureInfo
    {
        /// <summary>
        /// The file path is optional and defaults to null; the id and path go to the SignatureInfo
        /// constructor.
        /// </summary>
        public InspectionSignatureInfo(
            string id,
            InspectionSignatureType inspectionSignatureType,
            string filePath = null)
            : base(id, filePath)
        {
            InspectionSignatureType = inspectionSignatureType;
        }

        public InspectionSignatureType InspectionSignatureType { get; }
    }
}
