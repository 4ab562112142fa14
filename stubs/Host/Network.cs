// Stand-in for the phone's network indicator, written for this build: counts the app's HTTP requests
// that are open, so the host waits for them before it calls the app idle.
using System.Diagnostics;

namespace ZalreTia.Host;

sealed class Network : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
{
    static int _open;

    public static int Open => Volatile.Read(ref _open);

    public static void Watch() => DiagnosticListener.AllListeners.Subscribe(new Network());

    public void OnNext(DiagnosticListener listener)
    {
        if (listener.Name == "HttpHandlerDiagnosticListener")
            listener.Subscribe(this);
    }

    public void OnNext(KeyValuePair<string, object> value)
    {
        if (value.Key == "System.Net.Http.HttpRequestOut.Start")
            Interlocked.Increment(ref _open);
        else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
            Interlocked.Decrement(ref _open);
    }

    public void OnCompleted()
    {
    }

    public void OnError(Exception error)
    {
    }
}
