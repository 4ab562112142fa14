/*
 * Base for model DTOs: a long Id and a deletion flag.
 */
namespace ZalreTia.CommonNoninjectables.Communication.ModelDtos.Base
{
    public class BaseModelDto
    {
        public long Id { get; set; }
        public bool IsDeleted { get; set; }
    }
}
