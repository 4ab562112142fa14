/*
 * Lets one caller await a yes/no answer that another caller supplies later through SetResult, with
 * IsAlreadyAnswered tracking whether an answer has come and Reset starting a new round.
 */
using ZalreTia.Interfaces.Services;

namespace ZalreTia.Services.Services
{
    public class AwaiterForAnswerService : IAwaiterForAnswerService
    {
        TaskCompletionSource<bool> _isWaitingForAnswerTask;
        public bool IsAlreadyAnswered { get; private set; }

        public AwaiterForAnswerService()
        {
            Reset();
        }

        public void MarkAsAlreadyAnswered()
        {
            IsAlreadyAnswered = true;
        }

        public async Task<bool> WaitForAnswer()
        {
            return await _isWaitingForAnswerTask.Task;
        }

        public void SetResult(bool result)
        {
            // TrySetResult ignores later calls, so only the first answer after a Reset reaches
            // waiters.
            _isWaitingForAnswerTask.TrySetResult(result);
            IsAlreadyAnswered = true;
        }

        public void Reset()
        {
            // Callers still awaiting the previous task are not completed by this replacement.
            _isWaitingForAnswerTask = new TaskCompletionSource<bool>();
            IsAlreadyAnswered = false;
        }
    }
}
