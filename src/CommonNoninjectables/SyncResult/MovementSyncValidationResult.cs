/*
 * Reports whether one movement and its details id passed sync validation, with an error code and
 * per-article quantity results. The list stays null until a caller assigns it.
 */
using ZalreTia.CommonNoninjectables.Classes;
using ZalreTia.CommonNoninjectables.Interfaces;
using ZalreTia.ViewModel.Enums;

namespace ZalreTia.CommonNoninjectables.SyncResult
{
    public class MovementSyncValidationResult : ISyncValidationResult
    {

        public string MovementId { get; set; }

        public string MovementDetailsId { get; set; }

        public bool IsValid { get; set; }
        public SyncMovementErrorCode ErrorCode { get; set; }
        
        public List<ArticleQuantityValidationResult> ArticleQuantityValidationResultList { get; set; }
    }
}
