/*
 * Sends one movement, its details record, and the articles moved with it.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.CommonNoninjectables.DTOs;

public class UploadMovementDataDto
{
    public MovementModel MovementModel { get; set; }
    public MovementDetailsModel MovementDetails { get; set; }
    public IEnumerable<ArticlesOfMovementModel> ArticlesOfMovementList { get; set; }
}
