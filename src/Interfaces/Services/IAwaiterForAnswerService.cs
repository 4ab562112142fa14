namespace ZalreTia.Interfaces.Services;

/// <summary>
/// Contract for awaiting a bool answer, with set-result, reset and already-answered members.
/// </summary>
public interface IAwaiterForAnswerService
{
    bool IsAlreadyAnswered { get; }
    void MarkAsAlreadyAnswered();
    Task<bool> WaitForAnswer();
    void SetResult(bool result);
    void Reset();
}
