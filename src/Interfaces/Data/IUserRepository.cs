/*
 * Adds parameterless async and synchronous user lookups to the generic UserModel repository.
 */
using ZalreTia.CommonNoninjectables.Models;

namespace ZalreTia.Interfaces.Data;

public interface IUserRepository : IRepository<UserModel>
{
    Task<UserModel> GetAsync();
    UserModel Get();
}
