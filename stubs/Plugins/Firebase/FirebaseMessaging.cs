// Stand-in for Firebase Cloud Messaging (Firebase.Messaging.FirebaseMessaging): a locally made registration token and the pushes the player delivers.
using System;
using System.Collections.Generic;

namespace Firebase.Messaging
{
    public static class FirebaseMessaging
    {
        private static EventHandler<TokenReceivedEventArgs> s_TokenReceived;
        private static string s_Token;

        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        // As the SDK does once it is registered: a new listener is given the device's token.
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived
        {
            add
            {
                s_TokenReceived += value;
                if (s_Token == null)
                {
                    IssueToken();
                }
                else
                {
                    value(null, new TokenReceivedEventArgs(s_Token));
                }
            }
            remove
            {
                s_TokenReceived -= value;
            }
        }

        public static void Subscribe(string topic)
        {
            Console.Error.WriteLine("FirebaseMessaging.Subscribe " + topic);
        }

        // Issues a new registration token (as on first start or a token refresh) and hands it to the listeners.
        public static string IssueToken()
        {
            s_Token = Guid.NewGuid().ToString("N");
            Raise(s_TokenReceived, new TokenReceivedEventArgs(s_Token));
            return s_Token;
        }

        // A push with these data arrives on the phone.
        public static void Deliver(IDictionary<string, string> data)
        {
            Raise(MessageReceived, new MessageReceivedEventArgs(new FirebaseMessage(new Dictionary<string, string>(data))));
        }

        // Listeners on destroyed components (from an earlier run of the engine) are skipped.
        private static void Raise<T>(EventHandler<T> handlers, T args)
        {
            if (handlers == null) return;
            foreach (EventHandler<T> handler in handlers.GetInvocationList())
            {
                if (handler.Target is UnityEngine.Object obj && obj == null) continue;
                handler(null, args);
            }
        }
    }

    public class FirebaseNotification
    {
    }

    public class FirebaseMessage
    {
        internal FirebaseMessage(IDictionary<string, string> data)
        {
            Data = data;
        }

        public string From
        {
            get { return string.Empty; }
        }

        public IDictionary<string, string> Data { get; }

        public FirebaseNotification Notification
        {
            get { return null; }
        }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        internal MessageReceivedEventArgs(FirebaseMessage message)
        {
            Message = message;
        }

        public FirebaseMessage Message { get; }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        internal TokenReceivedEventArgs(string token)
        {
            Token = token;
        }

        public string Token { get; }
    }
}
