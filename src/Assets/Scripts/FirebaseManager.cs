/*
 * Connects the app to Firebase services and routes what they deliver to other managers. Start
 * checks the Firebase dependencies, repairing them if needed, and only then registers handlers for
 * messaging, dynamic links and invites. The messaging token handler stores the device token in
 * userToken, which SubscribeEvent needs before it will forward a subscription to ApiManager.
 * Incoming data messages become commands for AppManager, and received dynamic links go to
 * DeeplinksManager.ParseLink. Static helpers send analytics events; LogEventOnce uses PlayerPrefs
 * to fire an event only while its key is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using UnityEngine;

using Firebase;
using Firebase.Analytics;
using Firebase.Messaging;
using Firebase.Invites;
using Firebase.DynamicLinks;

namespace QuavoTo
{
    public class FirebaseManager : SingletonMonoBehaviour<FirebaseManager>
    {
        /// <summary>
        /// Device messaging token. Only OnTokenReceived sets it, so it stays null until Firebase
        /// has initialized and issued a token.
        /// </summary>
        private string userToken;
        /// <summary>
        /// Starts as unavailable and is overwritten by Start with the result of the dependency
        /// check.
        /// </summary>
        private DependencyStatus dependencyStatus = DependencyStatus.UnavailableOther;

        /// <summary>
        /// Does nothing until a token has arrived. With remoteRegist false the topic is also
        /// subscribed on the device; in both cases ApiManager receives the topic, the token and the
        /// flag.
        /// </summary>
        public void SubscribeEvent(string eventKey, bool remoteRegist = true)
        {
            // 토큰 등록 되면..
            if (string.IsNullOrEmpty(userToken)) return;

            // Subscribe locally
            if(!remoteRegist) FirebaseMessaging.Subscribe(eventKey);
            // Subscribe remote
            SingletonMonoBehaviour<ApiManager>.Instance.RequestSubscribeEvent(eventKey, userToken, remoteRegist);
        }

        /// <summary>
        /// Builds an invite whose deep link is url parsed as a Uri, so a malformed url throws here
        /// before anything is sent; the send result goes to HandleSentInvite.
        /// </summary>
        public void SendInvite(string title, string message, string url, string callToActionText = "")
        {
            Invite invite = new Invite();
            invite.TitleText = title;
            invite.MessageText = message;
            invite.CallToActionText = callToActionText;
            invite.DeepLinkUrl = new Uri(url);

            FirebaseInvites.SendInviteAsync(invite).ContinueWith(HandleSentInvite);
        }

        /// <summary>
        /// Asks Firebase for a short dynamic link pointing at baseUrl, with iOS and Android
        /// parameters keyed by this app's identifier. Cancellation or failure calls cbFailed, and
        /// success calls cb with the short link as a string; either callback may be null.
        /// </summary>
        void GenerateDynamicLink(string baseUrl, Action<string> cb, Action cbFailed)
        {
            var components = new DynamicLinkComponents(
              // The base Uri
              // This URL must be whitelisted in the Firebase console.
              new System.Uri(baseUrl),
              // The dynamic links domain configured in the Firebase console.
              "links.example")
            {
                IOSParameters = new IOSParameters(Application.identifier),
                AndroidParameters = new AndroidParameters(Application.identifier)
            };

            var options = new DynamicLinkOptions
            {
                PathLength = DynamicLinkPathLength.Short
            };
            DynamicLinks.GetShortLinkAsync(components, options).ContinueWith(task => {

                if (task.IsCanceled)
                {
                    if (cbFailed != null) cbFailed();
                    return;
                }
                if (task.IsFaulted)
                {
                    if (cbFailed != null) cbFailed();
                    return;
                }

                var shortLink = task.Result;
                if(cb != null) cb(shortLink.Url.OriginalString);
                var warnings = new System.Collections.Generic.List<string>(shortLink.Warnings);
                if(warnings.Count > 0)
                {
                }
            });
        }

        /// <summary>
        /// Runs only after dependencies report Available. Messaging is registered first, so the
        /// token handler is in place before the other services start.
        /// </summary>
        void InitializeFirebase()
        {
            InitializeMessaging();
            InitializeDynamicLink();
            InitializeInvite();
        }

        void InitializeDynamicLink()
        {
            DynamicLinks.DynamicLinkReceived += OnDynamicLink;
        }

        void OnDynamicLink(object sender, EventArgs args)
        {
            // Expects the received-link event args, and hands the link's original string to
            // DeeplinksManager for parsing.
            var dynamicLinkEventArgs = args as ReceivedDynamicLinkEventArgs;

            SingletonMonoBehaviour<DeeplinksManager>.Instance.ParseLink(dynamicLinkEventArgs.ReceivedDynamicLink.Url.OriginalString);
        }

        void InitializeInvite()
        {
            FirebaseInvites.InviteReceived += OnInviteReceived;
            FirebaseInvites.InviteNotReceived += OnInviteNotReceived;
            FirebaseInvites.ErrorReceived += OnErrorReceived;
        }

        void HandleSentInvite(Task<SendInviteResult> sendTask)
        {
            if (sendTask.IsCanceled)
            {
            }
            else if (sendTask.IsFaulted)
            {
            }
            else if (sendTask.IsCompleted)
            {
                var count = sendTask.Result.InvitationIds.Count();
                foreach (var invitationId in sendTask.Result.InvitationIds)
                {
                }
            }
        }

        void HandleConversionResult(Task convertTask)
        {
            if (convertTask.IsCanceled)
            {
            }
            else if (convertTask.IsFaulted)
            {
            }
            else if (convertTask.IsCompleted)
            {
            }
        }

        void OnInviteReceived(object sender, InviteReceivedEventArgs e)
        {
            // An empty invitation id is skipped; otherwise the invitation is converted and the
            // result goes to HandleConversionResult.
            if (e.InvitationId != string.Empty)
            {
                FirebaseInvites.ConvertInvitationAsync(e.InvitationId).ContinueWith(HandleConversionResult);
            }
            if (e.DeepLink.ToString() != string.Empty)
            {
            }
        }

        void OnInviteNotReceived(object sender, EventArgs e)
        {
        }

        void OnErrorReceived(object sender, InviteErrorReceivedEventArgs e)
        {
        }

        void InitializeMessaging()
        {
            FirebaseMessaging.MessageReceived += OnMessageReceived;
            FirebaseMessaging.TokenReceived += OnTokenReceived;
        }

        public void OnMessageReceived(object sender, MessageReceivedEventArgs e)
        {
            var notification = e.Message.Notification;
            if (notification != null)
            {
            }

            if (e.Message.From.Length > 0)
            {
            }

            // Command Message
            if (e.Message.Data.Count > 0)
            {
                // Splits the data payload: the value under the key "command" names the command,
                // and every other pair becomes a parameter. For data {command: open, id: 7},
                // AppManager gets "open" with {id: 7}. A payload with no command key, or an empty
                // command value, dispatches nothing.
                string strCommand = string.Empty;
                Dictionary<string, string> param = new Dictionary<string, string>();
                foreach (KeyValuePair<string, string> iter in e.Message.Data)
                {
                    if (string.Equals(iter.Key, "command"))
                    {
                        strCommand = iter.Value;
                    }
                    else
                    {
                        param.Add(iter.Key, iter.Value);
                    }
                }
                if (!string.IsNullOrEmpty(strCommand))
                {
                    SingletonMonoBehaviour<AppManager>.Instance.AddCommand(strCommand, param);
                }
            }
        }

        public void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            userToken = token.Token;
        }

        // Use this for initialization
        void Start()
        {
            // If dependencies are missing, FixDependenciesAsync tries to repair them and the check
            // runs again. Handlers are registered only when the result is Available; otherwise no
            // token, messages or links are ever received, and SubscribeEvent stays inert.
            dependencyStatus = FirebaseApp.CheckDependencies();
            if (dependencyStatus != DependencyStatus.Available)
            {
                FirebaseApp.FixDependenciesAsync().ContinueWith(task =>
                {
                    dependencyStatus = FirebaseApp.CheckDependencies();
                    if (dependencyStatus == Firebase.DependencyStatus.Available)
                    {
                        InitializeFirebase();
                    }
                    else
                    {
                    }
                });
            }
            else
            {
                InitializeFirebase();
            }
        }

        #region Events
        /// <summary>
        /// The event name doubles as a PlayerPrefs key set to "1" after logging, so later calls
        /// skip the event while that key exists, across app restarts. Any other PlayerPrefs entry
        /// with the same name also blocks it.
        /// </summary>
        public static void LogEventOnce(string _event)
        {
            if (!PlayerPrefs.HasKey(_event))
            {
                FirebaseAnalytics.LogEvent(_event);
                PlayerPrefs.SetString(_event, "1");
            }
        }

        public static void LogEvent(string _event)
        {
            FirebaseAnalytics.LogEvent(_event);
        }

        public static void SetUserProperty(string key, string value)
        {
            FirebaseAnalytics.SetUserProperty(key, value);
        }

        public static void LogLoginEvent()
        {
        }

        public static void LogFirstDrama(int dramaId)
        {
        }

        public static void LogFirstDownloadStart()
        {
        }

        public static void LogFirstDownloadEnd()
        {
        }

        public static void LogFirstChapterEnd()
        {
        }

        public static void LogChapterEnd(int chapterId)
        {
        }

        public static void LogFirstChoice()
        {
        }

        public static void LogFirstPremiumChoice()
        {
        }

        public static void LogRefillTicket()
        {
        }

        public static void LogRetention()
        {
        }
        #endregion
    }
}
