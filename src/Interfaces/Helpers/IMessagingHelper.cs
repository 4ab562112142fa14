/*
 * Declares publish/subscribe messaging keyed by a MessagesTypes value and a sender type TSender,
 * with an optional TArgs payload.
 */
using ZalreTia.CommonNoninjectables.Enums;

namespace ZalreTia.Interfaces.Helpers;

public interface IMessagingHelper
{
    /// <summary>
    /// Each SendMessage overload has Subscribe, SubscribeOnce and Unsubscribe counterparts with the
    /// same type parameters. The class constraint limits TSender to reference types.
    /// </summary>
    void SendMessage<TSender, TArgs>(TSender sender, MessagesTypes messageTypes, TArgs args)
            where TSender : class;

    void SendMessage<TSender>(TSender sender, MessagesTypes messageTypes)
        where TSender : class;

    /// <summary>
    /// source defaults to null, which is valid because TSender is a class. Unsubscribe takes the
    /// same subscriber object and message type.
    /// </summary>
    void Subscribe<TSender>(object subscriber, MessagesTypes messageTypes, Action<TSender> callback, TSender source = null)
        where TSender : class;

    void Subscribe<TSender, TArgs>(object subscriber, MessagesTypes messageTypes, Action<TSender, TArgs> callback, TSender source = null)
        where TSender : class;

    void SubscribeOnce<TSender>(object subscriber, MessagesTypes messageTypes, Action<TSender> callback, TSender source = null)
        where TSender : class;

    void SubscribeOnce<TSender, TArgs>(object subscriber, MessagesTypes messageTypes, Action<TSender, TArgs> callback, TSender source = null)
        where TSender : class;

    void Unsubscribe<TSender, TArgs>(object subscriber, MessagesTypes messageTypes)
            where TSender : class;

    void Unsubscribe<TSender>(object subscriber, MessagesTypes messageTypes)
        where TSender : class;
}
