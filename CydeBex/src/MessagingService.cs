/*
 * Wraps Xamarin.Forms MessagingCenter around the MessageType enum: the member's name is the
 * message string. Sender and subscriber are typed as object so that Send and Subscribe match.
 * MessageSubscriptionToken gives each instance a fresh GUID string as its Id.
 */
using System;
using Xamarin.Forms;

namespace CydeBex
{
    public static class MessagingService
    {
        public static void Send(MessageType msgType, object sender)
        {
            EventService.Log("Broadcast: {0} (from {1})", msgType, sender);
            MessagingCenter.Send(sender, msgType.ToString());
        }

        public static void Subscribe(MessageType msgType, object subscriber, Action handler)
        {
            // The sender is discarded here; use the Action<object> overload to receive it.
            MessagingCenter.Subscribe<object>(subscriber, msgType.ToString(), (obj) =>
            {
                handler();
            });
        }

        public static void Subscribe(MessageType msgType, object subscriber, Action<object> handler)
        {
            MessagingCenter.Subscribe<object>(subscriber, msgType.ToString(), (sender) =>
            {
                handler(sender);
            });
        }

        public static void Unsubscribe(MessageType msgType, object subscriber)
        {
            // Removes this subscriber's handlers for that message, covering both Subscribe
            // overloads since both register with object.
            MessagingCenter.Unsubscribe<object>(subscriber, msgType.ToString());
        }
    }

    public class MessageSubscriptionToken
    {
        public MessageSubscriptionToken()
        {
            Id = Guid.NewGuid().ToString();
        }

        public string Id
        {
            get;
            private set;
        }
    }
}
