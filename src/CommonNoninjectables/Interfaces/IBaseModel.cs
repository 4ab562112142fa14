/*
 * Base model contract: a string Id and an IsDeleted flag, both settable.
 */
namespace ZalreTia.CommonNoninjectables.Interfaces;

public interface IBaseModel
{
    string Id { get; set; }
    bool IsDeleted { get; set; }
}
