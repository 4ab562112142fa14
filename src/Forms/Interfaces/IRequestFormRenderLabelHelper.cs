/*
 * Supplies the label text for the three cost code fields.
 */
namespace ZalreTia.Forms.Interfaces;

public interface IRequestFormRenderLabelHelper
{
    string GetCostCode1Label();
    string GetCostCode2Label();
    string GetCostCode3Label();
}
