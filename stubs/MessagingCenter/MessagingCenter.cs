// Stand-in for MAUI's MessagingCenter (package Microsoft.Maui.Controls, where 10.0.100 made it internal),
// written for this build: only the overloads ZalreTia calls.
namespace Microsoft.Maui.Controls;

/// <summary>
/// Messages by name: a message reaches the subscribers registered for that name, that sender type and
/// that argument type (none for the one-argument overloads), and, when a subscriber gave a source, only
/// messages from that source. Delivery is synchronous, on the sending thread, in subscription order.
/// Subscribers are held strongly until they unsubscribe.
/// </summary>
public static class MessagingCenter
{
    private sealed record Key(string Message, Type SenderType, Type ArgsType);

    private sealed class Subscription
    {
        public object Subscriber;
        public object Source;
        public Action<object, object> Callback;
        public volatile bool Removed;
    }

    private static readonly Dictionary<Key, List<Subscription>> Subscriptions = new();

    public static void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback, TSender source = null)
        where TSender : class
    {
        ArgumentNullException.ThrowIfNull(callback);
        Add(subscriber, new Key(message, typeof(TSender), null), source, (sender, _) => callback((TSender)sender));
    }

    public static void Subscribe<TSender, TArgs>(object subscriber, string message, Action<TSender, TArgs> callback, TSender source = null)
        where TSender : class
    {
        ArgumentNullException.ThrowIfNull(callback);
        Add(subscriber, new Key(message, typeof(TSender), typeof(TArgs)), source, (sender, args) => callback((TSender)sender, (TArgs)args));
    }

    public static void Send<TSender>(TSender sender, string message) where TSender : class =>
        Deliver(new Key(message, typeof(TSender), null), sender, null);

    public static void Send<TSender, TArgs>(TSender sender, string message, TArgs args) where TSender : class =>
        Deliver(new Key(message, typeof(TSender), typeof(TArgs)), sender, args);

    public static void Unsubscribe<TSender>(object subscriber, string message) where TSender : class =>
        Remove(subscriber, new Key(message, typeof(TSender), null));

    public static void Unsubscribe<TSender, TArgs>(object subscriber, string message) where TSender : class =>
        Remove(subscriber, new Key(message, typeof(TSender), typeof(TArgs)));

    private static void Add(object subscriber, Key key, object source, Action<object, object> callback)
    {
        ArgumentNullException.ThrowIfNull(subscriber);
        ArgumentNullException.ThrowIfNull(key.Message, "message");
        lock (Subscriptions)
        {
            if (!Subscriptions.TryGetValue(key, out var list))
                Subscriptions[key] = list = new List<Subscription>();
            list.Add(new Subscription { Subscriber = subscriber, Source = source, Callback = callback });
        }
    }

    private static void Remove(object subscriber, Key key)
    {
        ArgumentNullException.ThrowIfNull(subscriber);
        ArgumentNullException.ThrowIfNull(key.Message, "message");
        lock (Subscriptions)
        {
            if (!Subscriptions.TryGetValue(key, out var list))
                return;
            foreach (var s in list.Where(s => ReferenceEquals(s.Subscriber, subscriber)))
                s.Removed = true;
            list.RemoveAll(s => s.Removed);
            if (list.Count == 0)
                Subscriptions.Remove(key);
        }
    }

    private static void Deliver(Key key, object sender, object args)
    {
        ArgumentNullException.ThrowIfNull(sender);
        ArgumentNullException.ThrowIfNull(key.Message, "message");
        Subscription[] targets;
        lock (Subscriptions)
        {
            if (!Subscriptions.TryGetValue(key, out var list))
                return;
            targets = list.ToArray();
        }

        // A callback may unsubscribe itself or others; those removed meanwhile are skipped.
        foreach (var s in targets)
        {
            if (!s.Removed && (s.Source == null || ReferenceEquals(s.Source, sender)))
                s.Callback(sender, args);
        }
    }
}
