/*
 * Wraps the MAUI MessagingCenter so senders and subscribers address messages by a MessagesTypes
 * member, whose ToString text becomes the message name. A delivery matches only when the sender
 * type, the argument type and that name all agree. Subscribe and SendMessage forward directly.
 * SubscribeOnce instead registers through one proxy object per subscriber type, held in a shared
 * dictionary, and removes that proxy's earlier subscription to the same message before adding the
 * new one.
 */
using Microsoft.Maui.Controls;
using ZalreTia.CommonNoninjectables.Enums;
using ZalreTia.Interfaces.Helpers;

namespace ZalreTia.Services.Helpers
{
    public class MessagingHelper : IMessagingHelper
    {
        /// <summary>
        /// Maps each subscriber's runtime type to the proxy object that holds its SubscribeOnce
        /// registrations; nothing removes entries, so a proxy lives as long as this helper.
        /// </summary>
        private Dictionary<Type, object> types = new Dictionary<Type, object>();

        public void SendMessage<TSender>(TSender sender, MessagesTypes messageTypes) where TSender: class
        {
            MessagingCenter.Send(sender, messageTypes.ToString());
        }

        public void SendMessage<TSender, TArgs>(TSender sender, MessagesTypes messageTypes, TArgs args) where TSender: class
        {
            MessagingCenter.Send(sender, messageTypes.ToString(), args);
        }

        public void Subscribe<TSender>(object subscriber, MessagesTypes messageTypes, Action<TSender> callback, TSender source = null) where TSender : class
        {
            MessagingCenter.Subscribe(subscriber, messageTypes.ToString(), callback, source);
        }

        public void SubscribeOnce<TSender>(object subscriber, MessagesTypes messageTypes, Action<TSender> callback, TSender source = null) where TSender : class
        {
            // The key is the type, not the instance, so two instances of the same class share one
            // proxy and the later call replaces the earlier one's subscription to this message.
            // Because the proxy is registered instead of subscriber, calling Unsubscribe with
            // subscriber does not remove it.
            var type = subscriber.GetType();
            if (types.TryGetValue(type, out object value))
            {
                MessagingCenter.Unsubscribe<TSender>(value, messageTypes.ToString());
            }
            else
            {
                value = new object();
                types.Add(type, value);
            }
            MessagingCenter.Subscribe(value, messageTypes.ToString(), callback, source);
        }

        public void Subscribe<TSender, TArgs>(object subscriber, MessagesTypes messageTypes, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            MessagingCenter.Subscribe(subscriber, messageTypes.ToString(), callback, source);
        }

        public void SubscribeOnce<TSender, TArgs>(object subscriber, MessagesTypes messageTypes, Action<TSender, TArgs> callback, TSender source = null) where TSender : class
        {
            var type = subscriber.GetType();
            if (types.TryGetValue(type, out object value))
            {
                MessagingCenter.Unsubscribe<TSender, TArgs>(value, messageTypes.ToString());
            }
            else
            {
                value = new object();
                types.Add(type, value);
            }
            MessagingCenter.Subscribe(value, messageTypes.ToString(), callback, source);
        }

        public void Unsubscribe<TSender>(object subscriber, MessagesTypes messageTypes) where TSender: class
        {
            MessagingCenter.Unsubscribe<TSender>(subscriber, messageTypes.ToString());
        }

        public void Unsubscribe<TSender, TArgs>(object subscriber, MessagesTypes messageTypes) where TSender: class
        {
            MessagingCenter.Unsubscribe<TSender, TArgs>(subscriber, messageTypes.ToString());
        }
    }
}
