// Stand-in for the Facebook SDK for Unity (Facebook.Unity.FB): initializes at once; the share dialog is closed by the user, so a share answers cancelled.
using System;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public static class FB
    {
        public static void Init(InitDelegate onInitComplete)
        {
            Console.Error.WriteLine("FB.Init");
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            Console.Error.WriteLine("FB.ActivateApp");
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            Console.Error.WriteLine("FB.ShareLink " + contentURL + " (dialog closed)");
            if (callback != null) callback(new ShareResult());
        }

        private class ShareResult : IShareResult
        {
            public bool Cancelled
            {
                get { return true; }
            }

            public string Error
            {
                get { return null; }
            }

            public string RawResult
            {
                get { return "{\"cancelled\":true}"; }
            }

            public string PostId
            {
                get { return null; }
            }
        }
    }
}
