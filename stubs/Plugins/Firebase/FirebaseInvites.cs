// Stand-in for Firebase Invites (Firebase.Invites): no invitation arrives, and the invite dialog is closed without sending any.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Firebase.Invites
{
    public static class FirebaseInvites
    {
        public static event EventHandler<InviteReceivedEventArgs> InviteReceived
        {
            add { }
            remove { }
        }

        public static event EventHandler<EventArgs> InviteNotReceived
        {
            add { }
            remove { }
        }

        public static event EventHandler<InviteErrorReceivedEventArgs> ErrorReceived
        {
            add { }
            remove { }
        }

        public static Task<SendInviteResult> SendInviteAsync(Invite invite)
        {
            Console.Error.WriteLine("FirebaseInvites.SendInviteAsync " + invite.DeepLinkUrl + " (dialog closed)");
            return Task.FromResult(new SendInviteResult());
        }

        public static Task ConvertInvitationAsync(string invitationId)
        {
            return Task.CompletedTask;
        }
    }

    public class Invite
    {
        public string TitleText { get; set; }

        public string MessageText { get; set; }

        public string CallToActionText { get; set; }

        public Uri DeepLinkUrl { get; set; }
    }

    public class SendInviteResult
    {
        public IEnumerable<string> InvitationIds { get; } = new List<string>();
    }

    public class InviteReceivedEventArgs : EventArgs
    {
        public string InvitationId { get; }

        public Uri DeepLink { get; }
    }

    public class InviteErrorReceivedEventArgs : EventArgs
    {
    }
}
