/*
 * Carries an article's number, label and active flag, plus a weight that may be null.
 */
using ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base;

namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos;

public class ArticleModelDto : BaseModelDto
{
    public string Number { get; set; }
    public string Label { get; set; }
    public double? Weight { get; set; }
    public bool IsActive { get; set; }
}
