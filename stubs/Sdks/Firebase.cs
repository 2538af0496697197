// Stand-in for Firebase Cloud Messaging (Firebase.Messaging): there is no push service, so no device token ever arrives.
using System;

namespace Firebase.Messaging
{
    public sealed class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; private set; }
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
    }
}
