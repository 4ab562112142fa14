/*
 * Generic page persistence: Init, new and local-only flags, and the initial TPageState.
 */
using System.Threading.Tasks;

namespace ZalreTia.ViewModel.Interfaces;

public interface IPersistenceLogic<TPageState>
{
    Task Init();
    bool IsLocalOnly { get; }
    bool IsNew { get; }
    Task<TPageState> GetInitialPageState();
}
